/*
 * Averages a stream of position fixes and reports their spread. The caller passes the previous
 * Ergebnisse into each new Mitteln and keeps the returned copy, so the list of fixes, the running
 * sums and the index of the farthest fix carry over between calls. The first fix becomes the
 * reference point nullB/nullL, from which all planar offsets are measured.
 */
using System;
using System.Collections;

namespace KooFind
{
	public struct Messwerte
	{	
		public double L;
		public double B;
		public double h;
		public double width;
		public double height;
		public double zeit;
	}

	public struct Ergebnisse
	{	
		public double L;
		public double B;
		public double h;
		public double s2d;
		public double s3d;
		public double minZeit;
		public double mittelL;
		public double mittelB;
		public double mittelh;
		public double nullL;
		public double nullB;
		public double nullw;
		public double nullh;
		public double maxl;
		public int maxi;
		public double f50;
		public double f95;
		public ArrayList Messwerte;
	}

	public class Mitteln
	{
		private double Lon;
		private double Lat;
		private double Höhe;
		private TimeSpan jetzt;
		private Ergebnisse erg; 

		private Mitteln()
		{
		}

		public Mitteln(double Lon, double Lat, double Höhe, TimeSpan jetzt, Ergebnisse erg)
		{
			this.Lon = Lon;
			this.Lat = Lat;
			this.Höhe = Höhe;
			this.jetzt = jetzt;
			this.erg = erg;
		}

		public Ergebnisse Ergebniss()
		{
			try 
			{
				Messwerte mess;
				mess = new Messwerte();
				if (erg.Messwerte == null)
				{
					erg.L = Lon;
					erg.B = Lat;
					erg.h = Höhe;
					mess.L = Lon;
					mess.B = Lat;
					mess.h = Höhe;
					mess.width = 0;
					mess.height = 0;
					mess.zeit = jetzt.TotalSeconds;
					erg.Messwerte = new ArrayList();
					erg.Messwerte.Add(mess);
					erg.s2d = 0;
					erg.s3d = 0;
					erg.minZeit = jetzt.TotalSeconds;
					erg.mittelB = Lat;
					erg.mittelh = Höhe;
					erg.mittelL = Lon;
					erg.nullB = Lat;
					erg.nullL = Lon;
					erg.nullw = 0;
					erg.nullh = 0;
					erg.f50 = 0;
					erg.f95 = 0;
					erg.maxl = 0;
					erg.maxi = -1;
					return erg;				
				}
				erg.minZeit = Double.MaxValue;

				// Caps the list at 100 fixes. The fix that was farthest from the mean on the
				// previous call is dropped and taken out of the sums.
				if (erg.Messwerte.Count == 100)
				{
					mess = (Messwerte)erg.Messwerte[erg.maxi];
					erg.mittelL = erg.mittelL-mess.L;
					erg.mittelB = erg.mittelB-mess.B;
					erg.mittelh = erg.mittelh-mess.h;
					erg.Messwerte.RemoveAt(erg.maxi);
				}
				// mittelL, mittelB and mittelh hold sums, not means. Dividing by Count+1 before
				// the new fix is added gives the mean including that fix.
				erg.mittelB = erg.mittelB+Lat;
				erg.mittelL = erg.mittelL+Lon;
				erg.mittelh = erg.mittelh+Höhe;
				erg.B = erg.mittelB/(erg.Messwerte.Count+1);
				erg.L = erg.mittelL/(erg.Messwerte.Count+1);
				erg.h = erg.mittelh/(erg.Messwerte.Count+1);
				double entf = 0;
				double w = 0;
				// RiwiEntf's two outputs become a width/height offset through sin and cos, first
				// for the mean and then for the new fix, both measured from the reference point.
				RiwiEntf rs = new RiwiEntf(0,erg.nullB, erg.nullL,erg.B,erg.L);
				rs.Ergebniss(out w, out entf);
				erg.nullw = entf*Math.Sin(w);
				erg.nullh = -(entf*Math.Cos(w));

				rs = new RiwiEntf(0,erg.nullB,erg.nullL,Lat,Lon);
				rs.Ergebniss(out w, out entf);
				mess.L = Lon;
				mess.B = Lat;
				mess.h = Höhe;
				mess.width = entf*Math.Sin(w);
				mess.height = -(entf*Math.Cos(w));
				mess.zeit = jetzt.TotalSeconds;
				erg.Messwerte.Add(mess);
			
				double s2dg = 0;
				double s3dg = 0;
				erg.maxl = -1;
				ArrayList sortList = new ArrayList(erg.Messwerte.Count);
				for (int i=0; i<erg.Messwerte.Count; i++)
				{
					if (((Messwerte)erg.Messwerte[i]).zeit<erg.minZeit)
					{
						erg.minZeit = ((Messwerte)erg.Messwerte[i]).zeit;
					}
					// l is a fix's planar distance from the mean offset. It is inserted into
					// sortList in ascending order, and the largest l sets maxl and maxi for the
					// next eviction.
					double l = Math.Sqrt(Math.Pow(((Messwerte)erg.Messwerte[i]).width-erg.nullw,2) + Math.Pow(((Messwerte)erg.Messwerte[i]).height-erg.nullh,2));
					if (i==0)
						sortList.Add(l);
					else
					{
						bool yes = false;
						for (int j=0; j<sortList.Count; j++)
						{
							if (l<(double)sortList[j])
							{
								sortList.Insert(j,l);
								yes = true;
								break;
							}
						}
						if (!yes)
							sortList.Add(l);
					}
					if (l>erg.maxl)
					{
						erg.maxl = l;
						erg.maxi = i;
					}
					s2dg += Math.Pow(l,2);
					s3dg += Math.Pow(l,2) + Math.Pow(((Messwerte)erg.Messwerte[i]).h-erg.h,2);
				}
				// The first call returns earlier, so Count is at least 2 here.
				erg.s2d = Math.Sqrt(s2dg/(erg.Messwerte.Count-1));
				erg.s3d = Math.Sqrt(s3dg/(erg.Messwerte.Count-1));
				// For 5 distances, (5-1)·0.5 = 2 gives il = ih = 2, so sortList[2] is used. For 4
				// distances, 1.5 gives il = 1 and ih = 2, so their average is used. f95 applies
				// the same rule at 0.95.
				int il50 = (int)(((sortList.Count-1)*0.5));
				int ih50 = (int)(((sortList.Count-1)*0.5 + 0.5));
				erg.f50 = (il50==ih50) ? (double)sortList[il50] : ((double)sortList[il50]+(double)sortList[ih50])/2;
				il50 = (int)(((sortList.Count-1)*0.95));
				ih50 = (int)(((sortList.Count-1)*0.95 + 0.5));
				erg.f95 = (il50==ih50) ? (double)sortList[il50] : ((double)sortList[il50]+(double)sortList[ih50])/2;
				
				return erg;
			}
			catch 
			{
				// A default Ergebnisse has Messwerte null, so passing it back in restarts the
				// averaging from the next fix.
				return new Ergebnisse();
			}
		}
	}
}
