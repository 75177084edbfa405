/*
 * Turns on visual styles and runs the main window on a single-threaded apartment thread until it
 * closes.
 */
using System;
using System.Windows.Forms;

namespace KooFind
{
    static class Program
    {
        [STAThread]
        static void Main()
        {
            Application.EnableVisualStyles();
            Application.Run(new Hauptfenster());
        }
    }
}
