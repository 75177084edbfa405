using System;

namespace KooFind
{
    /// <summary>
    /// Polar stereographic projection on a chosen ellipsoid, scaled true at the latitude Lat;
    /// its sign picks the north or the south pole. All angles are radians, grid values metres.
    /// </summary>
    public class PolarStereo
    {
        /// <summary>
        /// Blocks construction without parameters so the scale is never left undefined.
        /// </summary>
        private PolarStereo() { }

        public PolarStereo(int Ellipsoid, double Lat, double Origin_Long, double False_Easting, double False_Northing)
        {
            PolarStereo_a = par.Ellipsoid.a[Ellipsoid];
            PolarStereo_e = Math.Sqrt(par.Ellipsoid.e2[Ellipsoid]);
            // The south pole is handled as the north pole of the mirrored sphere: latitudes,
            // longitudes and both grid axes change their sign.
            PolarStereo_Sued = Lat < 0;
            if (PolarStereo_Sued)
            {
                Lat = -Lat;
                Origin_Long = -Origin_Long;
            }
            PolarStereo_Origin_Long = Origin_Long;
            PolarStereo_False_Easting = False_Easting;
            PolarStereo_False_Northing = False_Northing;
            // a·m/t at the latitude of true scale turns t into the distance from the pole.
            double s = Math.Sin(Lat);
            PolarStereo_amt = PolarStereo_a * Math.Cos(Lat) / Math.Sqrt(1 - PolarStereo_e * PolarStereo_e * s * s) / TFunk(Lat);
        }

        /// <summary>
        /// Converts latitude/longitude in radians to easting and northing. Returns false for the
        /// pole opposite the projection's own.
        /// </summary>
        public bool vonLatLon(double Lat, double Lon, out double East, out double North)
        {
            try
            {
                if (PolarStereo_Sued)
                {
                    Lat = -Lat;
                    Lon = -Lon;
                }
                if (Lat <= -par.PI_Halbe)
                    throw new Exception();

                double rho = PolarStereo_amt * TFunk(Lat);
                double dlam = Lon - PolarStereo_Origin_Long;
                double x = rho * Math.Sin(dlam);
                double y = -rho * Math.Cos(dlam);
                if (PolarStereo_Sued)
                {
                    x = -x;
                    y = -y;
                }
                East = PolarStereo_False_Easting + x;
                North = PolarStereo_False_Northing + y;
                return true;
            }
            catch
            {
                East = Double.NaN;
                North = Double.NaN;
                return false;
            }
        }

        /// <summary>
        /// Inverse of vonLatLon: the latitude follows from t by fixed-point steps that stop once
        /// it changes by no more than 1e-12 rad.
        /// </summary>
        public bool nachLatLon(double East, double North, out double Lat, out double Lon)
        {
            try
            {
                double x = East - PolarStereo_False_Easting;
                double y = North - PolarStereo_False_Northing;
                if (PolarStereo_Sued)
                {
                    x = -x;
                    y = -y;
                }
                double t = Math.Sqrt(x * x + y * y) / PolarStereo_amt;
                double e = PolarStereo_e;
                // Starting guess is the spherical latitude; each step puts the eccentricity term
                // of the previous latitude back in.
                Lat = par.PI_Halbe - 2.0 * Math.Atan(t);
                double vorher;
                int i = 0;
                do
                {
                    vorher = Lat;
                    double es = e * Math.Sin(Lat);
                    Lat = par.PI_Halbe - 2.0 * Math.Atan(t * Math.Pow((1 - es) / (1 + es), e / 2.0));
                    i++;
                } while (Math.Abs(Lat - vorher) > 1E-12 && i < 30);
                if (Math.Abs(Lat - vorher) > 1E-12)
                    throw new Exception();

                // At the pole itself the direction is undefined, so the origin longitude is kept.
                Lon = PolarStereo_Origin_Long;
                if (t > 0)
                    Lon += Math.Atan2(x, -y);
                if (PolarStereo_Sued)
                {
                    Lat = -Lat;
                    Lon = -Lon;
                }
                if (Lon > Math.PI)
                    Lon -= 2.0 * Math.PI;
                if (Lon < -Math.PI)
                    Lon += 2.0 * Math.PI;
                return true;
            }
            catch
            {
                Lat = Double.NaN;
                Lon = Double.NaN;
                return false;
            }
        }

        private double PolarStereo_a;
        private double PolarStereo_e;
        private bool PolarStereo_Sued;
        private double PolarStereo_Origin_Long;
        private double PolarStereo_False_Easting;
        private double PolarStereo_False_Northing;
        private double PolarStereo_amt;

        /// <summary>
        /// tan(π/4 − φ/2) divided by the eccentricity term ((1 − e·sinφ)/(1 + e·sinφ))^(e/2).
        /// </summary>
        private double TFunk(double Lat)
        {
            double es = PolarStereo_e * Math.Sin(Lat);
            return Math.Tan(Math.PI / 4.0 - Lat / 2.0) / Math.Pow((1 - es) / (1 + es), PolarStereo_e / 2.0);
        }
    }
}
