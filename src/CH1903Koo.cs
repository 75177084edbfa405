/*
 * Projects between ellipsoidal latitude/longitude in radians and Swiss grid coordinates (LV03, or
 * LV95 when the flag is set) through a conformal sphere. The constructor derives the sphere radius
 * R, the longitude factor alpha, the base point's sphere latitude and the constant K from the
 * ellipsoid, and both conversions rely on these values. Each conversion returns false with NaN
 * coordinates if any step throws.
 */
using System;

namespace KooFind
{
	public class CH1903Koo
	{

		private double pi4 = Math.PI/4.0;
		// Breite in Radians, +N
		private double nullBreite = (46.0 + 57.0/60.0 + 8.66/60.0/60.0)/180.0*Math.PI;
		// Länge in Radians, +E
		private double nullLaenge = (7.0 + 26.0/60.0 + 22.50/60.0/60.0)/180.0*Math.PI;
		// Radius
		private double R; 		
		// Spherical Conversion Precalculations
		private double alpha; 				
		private double nullBreiteKugel; 
		private double K; 
		private double E;

		// Verbesserte Koordinaten von SwissGrid
		public CH1903Koo(int ellipsoid)
		{
			double e2 = par.Ellipsoid.e2[ellipsoid];
			E = Math.Sqrt(e2);
			
			try
			{
				double sinnB = Math.Sin(nullBreite);
				R = par.Ellipsoid.a[ellipsoid] * Math.Sqrt(1-e2) / (1-e2*Math.Pow(sinnB,2));
				alpha = Math.Sqrt(1+((e2)/(1-e2)*Math.Pow(Math.Cos(nullBreite),4)));
		
				nullBreiteKugel = Math.Asin(Math.Sin(nullBreite)/alpha);
		
				// K is chosen so that the base latitude maps exactly onto nullBreiteKugel in
				// vonLatLon, which puts the base point at the grid origin.
				K = Math.Log(Math.Tan(pi4+nullBreiteKugel/2)) - alpha * Math.Log(Math.Tan(pi4+nullBreite/2))   
					+ alpha * E/2 * Math.Log( (1+E*sinnB) / (1-E*sinnB) );
			}
			catch
			{
				// GRS80/WGS84
				R = 6378815.90365;
				// These constants are used only if the computation above throws; E keeps the value
				// derived from e2 before the try.
				alpha = 1.000729138430378;
		
				nullBreiteKugel = Math.Asin(Math.Sin(nullBreite)/alpha);
		
				K = 0.003066732377275;
			}
		}

		public bool vonLatLon(KooFind.koo3d LatLon, out KooFind.koo3d XYZ, bool LV95)
		{
			XYZ = new koo3d("",Double.NaN,Double.NaN,Double.NaN);
			try 
			{
				// LatLon.Lat==-90 or LatLon.Lat=90
				if (LatLon.N_B_H_X<-Math.PI/2 && LatLon.N_B_H_X>-Math.PI/2 - 0.8e-5) LatLon.N_B_H_X = -Math.PI/2;
				else if (LatLon.N_B_H_X>Math.PI/2 && LatLon.N_B_H_X<Math.PI/2 + 0.8e-5) LatLon.N_B_H_X = Math.PI/2;
				else if (LatLon.N_B_H_X<-Math.PI/2 || LatLon.N_B_H_X>Math.PI/2)
					throw new Exception();

				// Longitudes up to 2π are accepted and folded into (-π, π]. Latitudes up to 0.8e-5
				// rad past a pole are clamped to the pole; anything further fails.
				if (LatLon.E_L_R_Y<-Math.PI || LatLon.E_L_R_Y>2.0*Math.PI) throw new Exception();
				if (LatLon.E_L_R_Y>Math.PI) LatLon.E_L_R_Y -= 2.0*Math.PI;

				double sinLat = Math.Sin(LatLon.N_B_H_X);

				// Latitude of the eliposid
				double LatEli = -alpha * Math.Log(Math.Tan(pi4-LatLon.N_B_H_X/2)) - alpha*E/2*Math.Log((1+E*sinLat)/(1-E*sinLat)) + K;
				// Latitude of the sphere 
				double LatSph = 2*(Math.Atan(Math.Pow(Math.E,LatEli))-pi4);
				// Longitude of the sphere
				double LonSph = alpha*(LatLon.E_L_R_Y-nullLaenge);

				double sinBaseBreiteSph = Math.Sin(nullBreiteKugel);
				double cosBaseBreiteSph = Math.Cos(nullBreiteKugel);

				double cosLonSph = Math.Cos(LonSph);
				// Z and S are the longitude and the sine of the latitude on the sphere rotated so
				// that the base point lies on its equator.
				double Z = Math.Atan(Math.Sin(LonSph)/(sinBaseBreiteSph*Math.Tan(LatSph)+cosBaseBreiteSph*cosLonSph));

				double S = cosBaseBreiteSph*Math.Sin(LatSph)-sinBaseBreiteSph*Math.Cos(LatSph)*cosLonSph;

				// At the base point LatSph equals nullBreiteKugel and LonSph is 0, so Z and S are
				// both 0. The result is then 600000/200000, or 2600000/1200000 with LV95.
				XYZ.E_L_R_Y = R*Z+600000;
				XYZ.N_B_H_X = R/2*Math.Log((1+S)/(1-S))+200000;
				if (LV95)
				{
					XYZ.E_L_R_Y += 2000000;
					XYZ.N_B_H_X += 1000000;
				}
				XYZ.h_Z = LatLon.h_Z;
				return true;
			}
			catch
			{
				XYZ = new koo3d("",Double.NaN,Double.NaN,Double.NaN);
				return false;
			}
		}

		public bool nachLatLon(KooFind.koo3d XYZ, out KooFind.koo3d LatLon, bool LV95)
		{
			LatLon = new koo3d("",Double.NaN,Double.NaN,Double.NaN);
			try 
			{
				// The offsets are subtracted on XYZ itself before the inverse spherical formulas
				// are applied.
				XYZ.E_L_R_Y -= 600000;
				XYZ.N_B_H_X -= 200000;
				if (LV95)
				{
					XYZ.E_L_R_Y -= 2000000;
					XYZ.N_B_H_X -= 1000000;
				}

				double Z = (XYZ.E_L_R_Y/R);
				double S = 2*(Math.Atan(Math.Pow(Math.E,XYZ.N_B_H_X/R))-pi4);
				double sinBaseBreiteSph = Math.Sin(nullBreiteKugel);
				double cosBaseBreiteSph = Math.Cos(nullBreiteKugel);
				double cosZ = Math.Cos(Z);

				LatLon.N_B_H_X = Math.Asin(cosBaseBreiteSph*Math.Sin(S)+sinBaseBreiteSph*Math.Cos(S)*cosZ);
				LatLon.E_L_R_Y = nullLaenge + Math.Atan(Math.Sin(Z)/(cosBaseBreiteSph*cosZ-sinBaseBreiteSph*Math.Tan(S)))/alpha;

				// iterieren
				double tmp = 0.0;
				// Solves the ellipsoid term for latitude. tmp starts at 0, so the first guess is
				// latitude 0. E·ln tan(π/4+asin(E sinφ)/2) equals the (E/2)·ln((1+E sinφ)/(1-E
				// sinφ)) term used in vonLatLon. The loop stops below 1e-13 or after 30 rounds.
				double LatEliIn = 1/alpha*(Math.Log(Math.Tan(pi4+LatLon.N_B_H_X/2)) - K);
				int iter = 0;
				do
				{
					iter++;
					LatLon.N_B_H_X = 2*Math.Atan(Math.Pow(Math.E,tmp))-Math.PI/2;
					tmp = LatEliIn+E*Math.Log(Math.Tan(pi4+Math.Asin(E*Math.Sin(LatLon.N_B_H_X))/2));
				} while(Math.Abs(Math.Log(Math.Tan(pi4+LatLon.N_B_H_X/2))-tmp)>0.0000000000001 && iter<30);
				LatLon.h_Z = XYZ.h_Z;
				return true;
			}
			catch
			{
				LatLon = new koo3d("",Double.NaN,Double.NaN,Double.NaN);
				return false;
			}
		}


	}
}
