/*
 * Converts geographic coordinates to and from three transverse Mercator zones, M28, M31 and M34,
 * whose central meridians lie at 10°20', 13°20' and 16°20' east. vonLatLon picks the zone by
 * longitude, can move it to a neighbouring zone, and passes that zone's parameters to transMerc.
 * nachLatLon takes the zone from the koo3d and runs the inverse. With BMN set, each zone gets its
 * own false easting and all zones use a false northing of -5000000. Failures return false with NaN
 * coordinates.
 */
using System;

namespace KooFind
{
	/// <summary>
	/// AT / GK / BMN
	/// </summary>
	public class AT_TM
	{
		/// <summary>
		/// When true, vonLatLon puts each point into an adjacent zone instead of its own.
		/// </summary>
		private bool GK_Override = false;
		/// <summary>
		/// Set by every conversion call before it is used.
		/// </summary>
		private double Central_Meridian = 0.0;

		public AT_TM()
		{

		}

		public AT_TM(bool Override)
		{
			this.GK_Override = Override;
		}


		/* Konversionsroutinen
		*/ 
		public bool vonLatLon(int Ellipsoid, KooFind.koo3d LatLon, out KooFind.koo3d rh, bool BMN)
		{
			rh = new koo3d("",Double.NaN,Double.NaN,Double.NaN);
			try
			{
				// Check Area AT
				if (LatLon.E_L_R_Y<(7+(20.0/60))*par.nach_rad[0] | LatLon.E_L_R_Y>(19+(20.0/60))*par.nach_rad[0]) throw new Exception();

				Double False_Northing = 0.0;	// BMN
				if (BMN) False_Northing = -5000000;
				
				Double False_Easting = 0.0;			// 750000

				// Longitudes outside 7°20' to 19°20' have already failed above. Zone borders lie
				// halfway between the central meridians, at 11°50' and 14°50', so 12° east falls
				// into M31.
				if (LatLon.E_L_R_Y<(11+(50.0/60.0))*par.nach_rad[0])
				{
					rh.Zone = "M28";
					Central_Meridian = (10+(20.0/60.0))*par.nach_rad[0];
					if (BMN) False_Easting = 150000;
				}
				else if (LatLon.E_L_R_Y<(14+(50.0/60.0))*par.nach_rad[0])
				{
					rh.Zone = "M31";
					Central_Meridian = (13+(20.0/60.0))*par.nach_rad[0];
					if (BMN) False_Easting = 450000;
				}
				else
				{
					rh.Zone = "M34";
					Central_Meridian = (16+(20.0/60.0))*par.nach_rad[0];
					if (BMN) False_Easting = 750000;
				}
				// Overwrite with GK
				if (GK_Override)
				{
					// M28 and M34 both become M31. An M31 point goes to M28 west of 13°20' and to
					// M34 east of it, so 12° east ends up in M28.
					if (rh.Zone == "M28" || rh.Zone == "M34")
					{
						rh.Zone = "M31";
						Central_Meridian = (13+(20.0/60.0))*par.nach_rad[0];
						if (BMN) False_Easting = 450000;
					}
					else if (LatLon.E_L_R_Y<(13+(20.0/60.0))*par.nach_rad[0])
					{
						rh.Zone = "M28";
						Central_Meridian = (10+(20.0/60.0))*par.nach_rad[0];
						if (BMN) False_Easting = 150000;
					}
					else
					{
						rh.Zone = "M34";
						Central_Meridian = (16+(20.0/60.0))*par.nach_rad[0];
						if (BMN) False_Easting = 750000;
					}
				}
				transMerc tm = new transMerc(Ellipsoid,0.0,Central_Meridian,False_Easting, False_Northing,1.0);
				if(!tm.vonLatLon(LatLon.N_B_H_X,LatLon.E_L_R_Y,out rh.E_L_R_Y,out rh.N_B_H_X)) throw new Exception();//out Y,out X
				rh.h_Z = LatLon.h_Z;
				return true;
			}
			catch
			{
				rh = new koo3d("",Double.NaN,Double.NaN,Double.NaN);
				return false;
			}
		}

		public bool nachLatLon(int Ellipsoid, KooFind.koo3d rh, out KooFind.koo3d LatLon, bool BMN)
		{
			LatLon = new koo3d("",Double.NaN,Double.NaN,Double.NaN);
			try
			{
				Double False_Northing = 0.0;	// BMN
				if (BMN) False_Northing = -5000000;
				
				Double False_Easting = 0.0;			// 750000
				// Any zone string other than M28 or M31, including an empty one, is handled as
				// M34.
				if (rh.Zone == "M28")
				{
					Central_Meridian = (10+(20.0/60.0))*par.nach_rad[0];
					if (BMN) False_Easting = 150000;
				}
				else if (rh.Zone == "M31")
				{
					Central_Meridian = (13+(20.0/60.0))*par.nach_rad[0];
					if (BMN) False_Easting = 450000;
				}
				else
				{
					Central_Meridian = (16+(20.0/60.0))*par.nach_rad[0];
					if (BMN) False_Easting = 750000;
				}
				transMerc tm = new transMerc(Ellipsoid,0.0,Central_Meridian,False_Easting,False_Northing,1.0);
				if(!tm.nachLatLon(rh.E_L_R_Y,rh.N_B_H_X,out LatLon.N_B_H_X,out LatLon.E_L_R_Y)) throw new Exception();
				LatLon.h_Z = rh.h_Z;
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
