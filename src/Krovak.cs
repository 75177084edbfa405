/*
 * Converts geographic coordinates in radians to and from Krovak oblique conic grid values. The
 * path goes from the ellipsoid to a conformal sphere, then through a rotation by alphac about an
 * oblique pole, then into a cone with pseudo standard parallel phi1. The constructor precomputes
 * the sphere and cone constants from the ellipsoid. Both conversions use these constants and
 * return false with NaN coordinates on any exception.
 */
using System;

namespace KooFind
{
	public class Krovak
	{
		private double phic = 49.5*Math.PI/180;
		private double lamc = 24.8333333333333*Math.PI/180;
		private double phi1 = 78.5*Math.PI/180;
		private double alphac = 30.2881397527778*Math.PI/180;
		private double kc = 0.9999;
		private double pi4 = Math.PI/4;

		private double e;
		private double B;
		private double A;
		private double gamma0;
		private double t0;
		private double n;
		private double r0;


		public Krovak(int ellipsoid)
		{
			double e2 = par.Ellipsoid.e2[ellipsoid];
			e = Math.Sqrt(e2);

			// If anything here throws, the empty catch leaves the constants that were not yet set
			// at 0.
			try
			{
				double sinphic = Math.Sin(phic);
				B = Math.Sqrt(1 + (e2)/(1 - e2)*Math.Pow(Math.Cos(phic),4));
				A = par.Ellipsoid.a[ellipsoid]*Math.Sqrt(1-e2)/(1-e2*Math.Pow(sinphic,2));
				gamma0 = Math.Asin(sinphic/B);
				double es = e*sinphic;
				t0 = Math.Tan(pi4 + gamma0/2)*(Math.Pow((1 + es)/(1 - es),e*B/2)/Math.Pow(Math.Tan(pi4+phic/2),B));
				n = Math.Sin(phi1);
				r0 = kc*A/Math.Tan(phi1);
			}
			catch
			{
			}
		}


		
		public bool vonLatLon(KooFind.koo3d LatLon, out KooFind.koo3d XYZ)
		{

			XYZ = new koo3d("",Double.NaN,Double.NaN,Double.NaN);
			try 
			{
				// LatLon.Lat==-90 or LatLon.Lat=90
				if (LatLon.N_B_H_X<-Math.PI/2 && LatLon.N_B_H_X>-Math.PI/2 - 0.8e-5) LatLon.N_B_H_X = -Math.PI/2;
				else if (LatLon.N_B_H_X>Math.PI/2 && LatLon.N_B_H_X<Math.PI/2 + 0.8e-5) LatLon.N_B_H_X = Math.PI/2;
				else if (LatLon.N_B_H_X<-Math.PI/2 || LatLon.N_B_H_X>Math.PI/2)
					throw new Exception();

				if (LatLon.E_L_R_Y<-Math.PI || LatLon.E_L_R_Y>2.0*Math.PI) throw new Exception();
				if (LatLon.E_L_R_Y>Math.PI) LatLon.E_L_R_Y -= 2.0*Math.PI;

				double es = e*Math.Sin(LatLon.N_B_H_X);
				double U =2*(Math.Atan(t0*Math.Pow(Math.Tan(LatLon.N_B_H_X/2 + pi4),B)/Math.Pow((1 + es)/(1 - es),e*B/2))- pi4);
				
				// The longitude difference is counted positive west of lamc and scaled by B.
				double deltaV = B*(lamc-LatLon.E_L_R_Y);
				
				double cosU = Math.Cos(U);
				double V = Math.Asin(Math.Cos(alphac)*Math.Sin(U)+Math.Sin(alphac)*cosU*Math.Cos(deltaV));
				double theta = Math.Asin(cosU*Math.Sin(deltaV)/Math.Cos(V));
				double deltaRo = n*theta;
				// Where V equals phi1 the power ratio is 1, so Ro equals r0 = kc·A/tan(phi1).
				double Ro = r0*Math.Pow(Math.Tan(pi4+phi1/2),n)/Math.Pow(Math.Tan(V/2 + pi4),n);
				XYZ.E_L_R_Y = Ro*Math.Sin(deltaRo);
				XYZ.N_B_H_X = Ro*Math.Cos(deltaRo);
				XYZ.h_Z = LatLon.h_Z;

				return true;
			}
			catch
			{
				XYZ = new koo3d("",Double.NaN,Double.NaN,Double.NaN);
				return false;
			}
		}


		public bool nachLatLon(KooFind.koo3d XYZ, out KooFind.koo3d LatLon)
		{
			LatLon = new koo3d("",Double.NaN,Double.NaN,Double.NaN);
			try 
			{
				double Ro = Math.Sqrt(Math.Pow(XYZ.N_B_H_X,2) + Math.Pow(XYZ.E_L_R_Y,2));
				double deltaRo = Math.Atan(XYZ.E_L_R_Y/XYZ.N_B_H_X);
				double theta = deltaRo/Math.Sin(phi1);
				// Inverts the cone radius formula of vonLatLon. Here U is the latitude in the
				// oblique system and V the conformal sphere latitude, the reverse of the forward
				// method's naming. theta undoes deltaRo = n·theta, since n is sin(phi1).
				double U =2*(Math.Atan(Math.Pow((r0/Ro),(1/n))*Math.Tan(pi4 + phi1/2))-pi4);
				
				double cosU = Math.Cos(U);
				double V = Math.Asin(Math.Cos(alphac)*Math.Sin(U) - Math.Sin(alphac)*cosU*Math.Cos(theta));
				LatLon.N_B_H_X = V;
				double deltaV = Math.Asin(cosU*Math.Sin(theta)/Math.Cos(V));
				double LatV = 0.0;

				double Br = 1/B;
				double t0Pow = Math.Pow(t0,-Br);
				double tanVPow = Math.Pow(Math.Tan(V/2 + pi4),Br);
				double halfE = e/2;
				int iter = 0;
				// Fixed-point iteration for geodetic latitude, seeded with the sphere latitude V.
				// It stops once a step changes the value by no more than 1e-15, or after 30
				// rounds.
				do
				{
					iter++;
					LatV = LatLon.N_B_H_X;
					double es = e*Math.Sin(LatV);
					LatLon.N_B_H_X = 2*(Math.Atan(t0Pow*tanVPow* 
						Math.Pow((1 + es)/(1 - es),halfE))- pi4);
				} while(Math.Abs(LatV-LatLon.N_B_H_X) > 1e-15 && iter<30);

				// Inverse of deltaV = B·(lamc - longitude).
				LatLon.E_L_R_Y = lamc-deltaV/B;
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
