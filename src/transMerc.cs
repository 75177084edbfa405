/*
 * Projects geographic latitude and longitude in radians to transverse Mercator easting and
 * northing and back, using power series in the longitude difference or in the easting. SetParam
 * caches the ellipsoid constants from par.Ellipsoid together with the origin, false easting, false
 * northing and scale factor. Both conversions read only these fields, so SetParam, usually through
 * the constructor, must run first. The private helpers supply the meridian arc length and the two
 * radii of curvature that the series need. A range check that rejects a point returns false with
 * zeros, and an exception returns false with NaN.
 */
using System;

namespace KooFind
{
    public class transMerc
    {
        /// <summary>
        /// Being private, it ensures that every instance comes through the public constructor and
        /// has its parameters set.
        /// </summary>
        private transMerc() { }

        public transMerc(int ellipsoid, double Origin_Latitude, double Central_Meridian, double False_Easting, double False_Northing, double Scale_Factor)
        {
            SetParam(ellipsoid, Origin_Latitude, Central_Meridian, False_Easting, False_Northing, Scale_Factor);
        }

        public void SetParam(int ellipsoid, double Origin_Latitude, double Central_Meridian, double False_Easting, double False_Northing, double Scale_Factor)
        {
            // The constants are reloaded only when the index differs from the cached one. For
            // index 0, which Ellipsoid starts with, the field initializers below are used and
            // par.Ellipsoid is not read.
            if (ellipsoid != Ellipsoid)
            {
                Ellipsoid = ellipsoid;
                transMerc_a = par.Ellipsoid.a[ellipsoid];
                transMerc_e2 = par.Ellipsoid.e2[ellipsoid];
                transMerc_ep2 = par.Ellipsoid.ep2[ellipsoid];
                transMerc_ap = par.Ellipsoid.ap[ellipsoid];
                transMerc_bp = par.Ellipsoid.bp[ellipsoid];
                transMerc_cp = par.Ellipsoid.cp[ellipsoid];
                transMerc_dp = par.Ellipsoid.dp[ellipsoid];
                transMerc_ep = par.Ellipsoid.ep[ellipsoid];

            }
            this.transMerc_Origin_Lat = Origin_Latitude;
            // A meridian given in (π, 2π], as UTM passes for zones below 31, is moved to the
            // negative side, so 285° becomes -75°.
            if (Central_Meridian > Math.PI)
                Central_Meridian -= 2.0 * Math.PI;
            this.transMerc_Origin_Long = Central_Meridian;
            this.transMerc_False_Northing = False_Northing;
            this.transMerc_False_Easting = False_Easting;
            this.transMerc_Scale_Factor = Scale_Factor;
        }

        public bool vonLatLon(double Lat, double Lon, out double East, out double North)
        {
            try
            {
                East = 0.0;
                North = 0.0;
                // Latitudes within 0.01° of a pole are refused, because the tangent powers below
                // grow without bound there.
                if (Lat < -89.99 * par.nach_rad[0] || Lat > 89.99 * par.nach_rad[0])
                    return false;

                if (Lon > Math.PI)
                    Lon -= 2.0 * Math.PI;

                // Points more than 90° from the central meridian are refused. The inner test
                // repeats the check with both values in [0, 2π), so a point just across the
                // antimeridian is kept: an origin of 3.1 with Lon -3.1 fails the first test, but
                // 3.18 against 3.1 passes.
                if (Lon < transMerc_Origin_Long - Math.PI / 2.0 || Lon > transMerc_Origin_Long + Math.PI / 2.0)
                {
                    double KoordLon, OriginLon;
                    if (Lon < 0)
                        KoordLon = Lon + 2 * Math.PI;
                    else KoordLon = Lon;
                    if (transMerc_Origin_Long < 0)
                        OriginLon = transMerc_Origin_Long + 2 * Math.PI;
                    else OriginLon = transMerc_Origin_Long;
                    if (KoordLon < OriginLon - Math.PI / 2.0 || KoordLon > OriginLon + Math.PI / 2.0)
                        return false;
                }

                double dlam;

                dlam = Lon - transMerc_Origin_Long;

                // dlam is wrapped into [-π, π]; in the example above, -6.2 becomes about 0.083.
                if (dlam > Math.PI)
                    dlam -= 2.0 * Math.PI;
                if (dlam < -Math.PI)
                    dlam += 2.0 * Math.PI;
                if (Math.Abs(dlam) < 2.0E-10)
                    dlam = 0.0;

                double s, c, c2, c3, c4, c5, c6, c7, tn, t2, t3, t4, t5, t6, tmd, tmdo, Nu, A, A2, A3, A4, A5, A6;
                double nu2, nu3, nu4, nu5;
                double A7, A8, A9;
                double Easting, Northing;


                s = Math.Sin(Lat);
                c = Math.Cos(Lat);

                c2 = c * c;
                c3 = c2 * c;
                c4 = c3 * c;
                c5 = c4 * c;
                c6 = c5 * c;
                c7 = c6 * c;

                tn = Math.Tan(Lat);

                t2 = tn * tn;
                t3 = t2 * tn;
                t4 = t3 * tn;
                t5 = t4 * tn;
                t6 = t5 * tn;

                // nu2 is ep2·cos²(Lat); nu3, nu4 and nu5 hold its square, cube and fourth power,
                // not the powers their names suggest.
                nu2 = transMerc_ep2 * c2;
                nu3 = nu2 * nu2;
                nu4 = nu3 * nu2;
                nu5 = nu4 * nu2;

                Nu = SPHSN(Lat);
                tmd = SPHTMD(Lat);
                tmdo = SPHTMD(transMerc_Origin_Lat);

                // The northing starts from the scaled arc length between the origin latitude and
                // Lat, and the even powers of dlam add the further terms. On the central meridian
                // only this term and the false northing remain.
                A = (tmd - tmdo) * transMerc_Scale_Factor;
                A2 = Nu * s * c * transMerc_Scale_Factor / 2.0;
                A3 = Nu * s * c3 * transMerc_Scale_Factor * (5.0 - t2 + 9.0 * nu2 + 4.0 * nu3) / 24.0;
                A4 = Nu * s * c5 * transMerc_Scale_Factor * (61.0 - 58.0 * t2 + t4 + 270.0 * nu2 - 330.0 * t2 * nu2 + 445.0
                    * nu3 + 324.0 * nu4 - 680.0 * t2 * nu3 + 88.0 * nu5 - 600.0 * t2 * nu4 - 192.0 * t2 * nu5) / 720.0;
                A5 = Nu * s * c7 * transMerc_Scale_Factor * (1385.0 - 3111.0 * t2 + 543.0 * t4 - t6) / 40320.0;
                Northing = transMerc_False_Northing + A + Math.Pow(dlam, 2) * A2 + Math.Pow(dlam, 4) * A3 + Math.Pow(dlam, 6)
                    * A4 + Math.Pow(dlam, 8) * A5;

                // The easting uses the odd powers of dlam, so with dlam = 0 it equals the false
                // easting.
                A6 = Nu * c * transMerc_Scale_Factor;
                A7 = Nu * c3 * transMerc_Scale_Factor * (1.0 - t2 + nu2) / 6.0;
                A8 = Nu * c5 * transMerc_Scale_Factor * (5.0 - 18.0 * t2 + t4 + 14.0 * nu2 - 58.0 * t2 * nu2 + 13.0 * nu3 + 4.0
                    * nu4 - 64.0 * t2 * nu3 - 24.0 * t2 * nu4) / 120.0;
                A9 = Nu * c7 * transMerc_Scale_Factor * (61.0 - 479.0 * t2 + 179.0 * t4 - t6) / 5040.0;
                Easting = transMerc_False_Easting + dlam * A6 + Math.Pow(dlam, 3) * A7 + Math.Pow(dlam, 5) * A8 + Math.Pow(dlam, 7)
                    * A9;

                East = Easting;
                North = Northing;
                return true;
            }
            catch
            {
                East = Double.NaN;
                North = Double.NaN;
                return false;
            }
        }

        public bool nachLatLon(double East, double North, out double Lat, out double Lon)
        {
            try
            {
                Lat = 0.0;
                Lon = 0.0;
                double c, fphi, tn, t2, t3, t4, nn, tmd, sr;
                double Easting;
                int i;
                double nu2, nu3, nu4, nu5;

                double tmd_Origin = SPHTMD(transMerc_Origin_Lat);

                // tmd is the arc length that the northing stands for. fphi, the latitude where the
                // meridian reaches that length, starts as tmd divided by the meridian radius at
                // the equator. It is then refined five times by dividing the remaining arc error
                // by the radius at the current estimate.
                tmd = tmd_Origin + (North - transMerc_False_Northing) / transMerc_Scale_Factor;
                sr = SPHSR(0.0);
                fphi = tmd / sr;

                for (i = 0; i < 5; i++)
                {
                    double tmd_fphi = SPHTMD(fphi);
                    sr = SPHSR(fphi);
                    fphi += (tmd - tmd_fphi) / sr;
                }

                sr = SPHSR(fphi);
                nn = SPHSN(fphi);
                c = Math.Cos(fphi);
                tn = Math.Tan(fphi);
                t2 = tn * tn;
                t3 = t2 * tn;
                t4 = t3 * tn;
                nu2 = transMerc_ep2 * Math.Pow(c, 2.0);
                nu3 = nu2 * nu2;
                nu4 = nu3 * nu2;
                nu5 = nu4 * nu2;
                Easting = East - transMerc_False_Easting;

                // Eastings within 0.1 mm of the false easting are treated as lying on the central
                // meridian.
                if (Math.Abs(Easting) < .0001)
                    Easting = 0;

                double x2, x4, x6, x8;
                x2 = tn / (2 * sr * nn * Math.Pow(transMerc_Scale_Factor, 2));
                x4 = tn * (5 + 3 * t2 + nu2 - 4 * Math.Pow(nu2, 2) - 9 * t2 * nu2) / (24 * sr * Math.Pow(nn, 3) * Math.Pow(transMerc_Scale_Factor, 4));
                x6 = tn * (61 + 90 * t2 + 46 * nu2 + 45 * t4 - 252 * t2 * nu2 - 3 * nu3 + 100 * nu4 - 66 * t2 * nu3 - 90 * t4 * nu2 + 88 * nu5 + 225 * t4 * nu3 + 84 * t2 * nu4 - 192 * t2 * nu5) / (720 * sr * Math.Pow(nn, 5) * Math.Pow(transMerc_Scale_Factor, 6));
                x8 = tn * (1385 + 3633 * t2 + 4095 * t4 + 1575 * Math.Pow(tn, 6)) / (40320 * sr * Math.Pow(nn, 7) * Math.Pow(transMerc_Scale_Factor, 8));

                // The leading term subtracts E²·x2, where x2 carries the sign of tan(fphi), so
                // distance from the central meridian pulls the latitude from fphi toward the
                // equator in both hemispheres.
                Lat = fphi - Math.Pow(Easting, 2) * x2 + Math.Pow(Easting, 4) * x4 - Math.Pow(Easting, 6) * x6 + Math.Pow(Easting, 8) * x8;

                double y1, y3, y5, y7;

                y1 = 1 / (nn * c * transMerc_Scale_Factor);
                y3 = (1 + 2 * t2 + nu2) / (6 * Math.Pow(nn, 3) * c * Math.Pow(transMerc_Scale_Factor, 3));
                y5 = (5 + 6 * nu2 + 28 * t2 - 3 * nu3 + 8 * t2 * nu2 + 24 * t4 - 4 * nu4 + 4 * t2 * nu3 + 24 * t2 * nu4) / (120 * Math.Pow(nn, 5) * c * Math.Pow(transMerc_Scale_Factor, 5));
                y7 = (61 + 662 * t2 + 1320 * t4 + 720 * Math.Pow(tn, 6)) / (5040 * Math.Pow(nn, 7) * c * Math.Pow(transMerc_Scale_Factor, 7));

                Lon = Easting * y1 - Math.Pow(Easting, 3) * y3 + Math.Pow(Easting, 5) * y5 - Math.Pow(Easting, 7) * y7;

                Lon = transMerc_Origin_Long + Lon;


                // A latitude beyond a pole is reflected back and the longitude turned by half a
                // circle; the loops repeat until the latitude lies within ±90°.
                while (Lat > 90 * par.nach_rad[0])
                {
                    Lat = Math.PI - Lat;
                    Lon += Math.PI;
                    if (Lon > Math.PI)
                        Lon -= 2.0 * Math.PI;
                }
                while (Lat < -90 * par.nach_rad[0])
                {
                    Lat = -(Lat + Math.PI);
                    Lon += Math.PI;
                    if (Lon > Math.PI)
                        Lon -= 2.0 * Math.PI;
                }


                // The final longitude is kept in [-π, π].
                if (Lon > Math.PI)
                    Lon -= (2.0 * Math.PI);
                if (Lon < -Math.PI)
                    Lon += (2.0 * Math.PI);

                return true;
            }
            catch
            {
                Lat = Double.NaN;
                Lon = Double.NaN;
                return false;
            }
        }

        /// <summary>
        /// These are the origin and grid parameters, all set by SetParam.
        /// </summary>
        private double transMerc_Origin_Lat = 0.0;
        private double transMerc_Origin_Long = 0.0;
        private double transMerc_False_Northing = 0.0;
        private double transMerc_False_Easting = 0.0;
        private double transMerc_Scale_Factor = 0.0;
        private int Ellipsoid = 0;
        private double transMerc_a = 6378137.0;
        private double transMerc_e2 = 0.0066943800230119975;
        private double transMerc_ep2 = 0.006739496775591672;
        private double transMerc_ap = 6367449.145770869;
        private double transMerc_bp = 16038.508741860653;
        private double transMerc_cp = 16.83261342886957;
        private double transMerc_dp = 0.021984404459012074;
        private double transMerc_ep = 3.114837166929984E-05;

        /// <summary>
        /// Gives the meridian arc length from the equator to Latitude as a series in sines of even
        /// multiples of the latitude, using the cached constants ap to ep.
        /// </summary>
        private double SPHTMD(double Latitude)
        {
            try
            {
                return
                    (transMerc_ap * Latitude) -
                    (transMerc_bp * Math.Sin(2.0 * Latitude)) +
                    (transMerc_cp * Math.Sin(4.0 * Latitude)) -
                    (transMerc_dp * Math.Sin(6.0 * Latitude)) +
                    (transMerc_ep * Math.Sin(8.0 * Latitude));
            }
            catch
            {
                return 0;
            }

        }

        /// <summary>
        /// Gives the radius of curvature in the prime vertical, a / √(1 − e²·sin²).
        /// </summary>
        private double SPHSN(double Latitude)
        {
            try
            {
                double sin2 = Math.Pow(Math.Sin(Latitude), 2);
                return transMerc_a / Math.Sqrt(1 - transMerc_e2 * sin2);
            }
            catch
            {
                return 0;
            }
        }

        /// <summary>
        /// Gives the meridian radius of curvature, a(1 − e²) / DENOM³; nachLatLon divides by it
        /// when refining fphi.
        /// </summary>
        private double SPHSR(double Latitude)
        {
            double sr;
            try
            {
                sr = transMerc_a * (1 - transMerc_e2) / Math.Pow(DENOM(Latitude), 3);
            }
            catch
            {
                sr = 0;
            }
            return sr;
        }

        private double DENOM(double Latitude)
        {
            double den;
            try
            {
                double sin2 = Math.Pow(Math.Sin(Latitude), 2);
                den = Math.Sqrt(1 - transMerc_e2 * sin2);
            }
            catch
            {
                den = 0;
            }
            return den;
        }
    }
}
