/*
 * Computes the azimuth and distance from one point to another on the ellipsoid chosen by an index
 * into par.Ellipsoid, with all angles in radians. The constructor stores the two points. Ergebniss
 * answers coincident points and points that both lie on the equator directly. Otherwise it
 * iterates on the longitude difference over reduced latitudes until the estimate settles, then
 * evaluates a series for the distance. Every failure, whether no convergence or an exception such
 * as a bad ellipsoid index, ends as false with both outputs NaN.
 */
using System;

namespace KooFind
{
    public class RiwiEntf
    {
        private int Ellipsoid;
        private double Lat1, Lon1, Lat2, Lon2;

        /// <summary>
        /// Being private, it leaves the five-argument constructor as the only way to create an
        /// instance from outside.
        /// </summary>
        private RiwiEntf() { }

        public RiwiEntf(int Ellipsoid, double Lat1, double Lon1, double Lat2, double Lon2)
        {
            this.Ellipsoid = Ellipsoid;
            this.Lat1 = Lat1;
            this.Lat2 = Lat2;
            this.Lon1 = Lon1;
            this.Lon2 = Lon2;
        }

        /// <summary>
        /// Riwi comes back in [0, 2π) and Entf in the length unit of the ellipsoid's a. The
        /// longitude shifts below are written back to the fields; repeat calls are not affected,
        /// because a shifted value is no longer above π.
        /// </summary>
        public bool Ergebniss(out double Riwi, out double Entf)
        {
            try
            {
                if (Lon1 > Math.PI)
                    Lon1 -= 2.0 * Math.PI;
                if (Lon2 > Math.PI)
                    Lon2 -= 2.0 * Math.PI;

                double f = par.Ellipsoid.f[Ellipsoid];
                double a = par.Ellipsoid.a[Ellipsoid];
                double tol = 1E-10;
                
                if (Math.Abs(Lon1 - Lon2) <= tol && Math.Abs(Lat1 - Lat2) <= tol)
                {
                    Entf = 0.0;
                    Riwi = 0.0;
                    return true;
                }
                if (Math.Abs(Lat1) <= tol && Math.Abs(Lat2) <= tol)
                {
                    // IEEERemainder folds the difference into [-π, π], so the short way round is
                    // taken: Lon1 = 3 and Lon2 = -3 give 6 − 2π ≈ -0.283, a distance of 0.283·a
                    // and, since dL is negative, an azimuth of π/2.
                    double dL = Math.IEEERemainder(Lon1 - Lon2, 2.0 * Math.PI);
                    Entf = Math.Abs(dL) * a;
                    if (dL < 0)
                        Riwi = Math.PI / 2.0;
                    else
                        Riwi = (3.0 * Math.PI) / 2.0;
                    return true;
                }
                int maxIter = 100;
                double eps = 5.0E-14;
                double oneMinusF = 1.0 - f;
                // tu1 and tu2 start as tangents of the reduced latitudes. Inside the loop the same
                // variables are reused for the two components whose Atan2 gives the azimuth.
                double tu1 = oneMinusF * Math.Sin(Lat1) / Math.Cos(Lat1);
                double tu2 = oneMinusF * Math.Sin(Lat2) / Math.Cos(Lat2);
                double cu1 = 1.0 / Math.Sqrt(tu1 * tu1 + 1);
                double cu2 = 1.0 / Math.Sqrt(tu2 * tu2 + 1);
                double su1 = cu1 * tu1;
                // s first holds cos u1·cos u2 for the loop and is overwritten with the distance
                // once the loop converges.
                double s = cu1 * cu2;
                double cu1su2 = s * tu2;
                double su1su2 = cu1su2 * tu1;
                double x = Lon2 - Lon1;
                for (int iter = 0; iter < maxIter; iter++)
                {
                    double sx = Math.Sin(x);
                    double cx = Math.Cos(x);
                    tu1 = cu2 * sx;
                    tu2 = cu1su2 - su1 * cu2 * cx;
                    double sy = Math.Sqrt(Math.Pow(tu1, 2.0) + Math.Pow(tu2, 2.0));
                    double cy = s * cx + su1su2;
                    double y = Math.Atan2(sy, cy);
                    double sa = s * sx / sy;
                    double c2a = 1.0 - sa * sa;
                    double cz = su1su2 + su1su2;
                    // When c2a is zero cz is left as 2·su1su2, so the division is never made.
                    if (c2a > 0)
                        cz = -cz / c2a + cy;
                    double e = cz * cz * 2.0 - 1.0;
                    double c = ((-3.0 * c2a + 4.0) * f + 4.0) * c2a * f / 16.0;
                    // d keeps the previous longitude estimate so the change can be tested against
                    // eps; after 100 passes without convergence the method gives up.
                    double d = x;
                    x = ((e * cy * c + cz) * sy * c + y) * sa;
                    x = (1.0 - c) * x * f + Lon2 - Lon1;
                    if (Math.Abs(d - x) <= eps)
                    {
                        Riwi = Math.Atan2(tu1, tu2);
                        x = Math.Sqrt((1.0 / (oneMinusF * oneMinusF) - 1.0) * c2a + 1.0) + 1.0;
                        x = (x - 2.0) / x;
                        c = 1.0 - x;
                        c = (x * x / 4.0 + 1.0) / c;
                        d = (0.375 * x * x - 1.0) * x;
                        x = e * cy;
                        s = 1.0 - 2.0 * e;
                        // The final factor (1 − f)·a is the semi-minor axis, which turns the
                        // series result into a distance.
                        s = ((((sy * sy * 4.0 - 3.0) * s * cz * d / 6.0 - x) * d / 4.0 + cz) * sy * d + y) * c * oneMinusF * a;
                        Entf = s;
                        // Atan2 yields values in (-π, π]; these two steps move the azimuth into
                        // [0, 2π).
                        if (Riwi < 0)
                            Riwi += 2.0 * Math.PI;
                        if (Riwi >= (2.0 * Math.PI))
                            Riwi -= (2.0 * Math.PI);
                        return true;
                    }
                }
                Entf = Double.NaN;
                Riwi = Double.NaN;
                return false;
            }
            catch
            {
                Entf = Double.NaN;
                Riwi = Double.NaN;
                return false;
            }
        }

    }
}
