/*
 * Reads and writes Unicode text on the clipboard through Coredll.dll calls, copying characters
 * between strings and native memory with pointers.
 */
using System;
using System.Runtime.InteropServices;
using System.Text;

namespace KooFind
{
	public class Zwischenablage
	{

		/// <summary>
		/// Standard clipboard format number for UTF-16 text.
		/// </summary>
		private const uint CF_UNICODETEXT = 13;
		private static IntPtr hMem = IntPtr.Zero;


		[DllImport("Coredll.dll")] 
		private static extern bool OpenClipboard(IntPtr hWndNewOwner);

		[DllImport("Coredll.dll")] 
		private static extern bool CloseClipboard();

		[DllImport("Coredll.dll")] 
		private static extern bool EmptyClipboard();

		[DllImport("Coredll.dll")] 
		private static extern bool IsClipboardFormatAvailable(uint uFormat);

		[DllImport("Coredll.dll")] 
		private static extern IntPtr GetClipboardData(uint uFormat);

		[DllImport("Coredll.dll")] 
		private static extern IntPtr SetClipboardData(uint uFormat, IntPtr hMem);

		[DllImport("Coredll.dll")] 
		private static extern IntPtr LocalAlloc(int uFlags, int uBytes);



		public Zwischenablage()
		{
			
		}
		
		public static bool IsDataAvailable
		{
			get
			{
				return IsClipboardFormatAvailable(CF_UNICODETEXT);
			}
		}

		public static bool SetData(String strText)
		{
			if (!OpenClipboard(IntPtr.Zero))
			{
				return false;
			}
			
			// Allocates 2 bytes per UTF-16 character plus the terminating NUL, for example 12
			// bytes for "abcde".
			hMem = LocalAlloc(0 ,((strText.Length+1) * 2));

			if (hMem.ToInt32() == 0)
			{
				return false;
			}

			CopyToPointer(hMem, strText);

			EmptyClipboard();
			// The block is handed to the clipboard here and is not freed by this class.
			SetClipboardData(CF_UNICODETEXT, hMem);
			CloseClipboard();

			return true;
		}

		public static string GetData()
		{
			string s = "";
			// Returns an empty string when no Unicode text is present, the clipboard cannot be
			// opened or no handle comes back.
			if (!IsDataAvailable)
			{
				return "";
			}

			if (!OpenClipboard(IntPtr.Zero))
			{
				return "";
			}

			IntPtr hMem = GetClipboardData(CF_UNICODETEXT);

			if (hMem.ToInt32() == 0)
			{
				CloseClipboard();
				return "";
			}

			s = ConvertToString(hMem);
			CloseClipboard();
			return s;

		}

		private unsafe static void CopyToPointer(IntPtr dest, String src)
		{
			char* destc = (char*)dest.ToPointer();
			int i = 0;

			for (; i < src.Length; i++)
			{
				destc[i] = src[i];
			}

			destc[i] = '\0';
		}

		private unsafe static string ConvertToString(IntPtr src)
		{
			char* destc = (char*)src.ToPointer();
			StringBuilder x = new StringBuilder();
			int i = 0;

			// Reads up to the first NUL, which CopyToPointer always writes after the text.
			for (i = 0; destc[i] != '\0'; i++)
			{
				x.Append(destc[i]);
			}

			return x.ToString();
		}
	}
}
