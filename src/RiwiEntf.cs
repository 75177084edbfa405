using System;

namespace KooFind
{
    /// <summary>
    /// Direction and distance between two points on the ellipsoid by an iterative method; angles
    /// are radians, distance is in the units of a.
    /// </summary>
    public class RiwiEntf
    {
        private int Ellipsoid;
        private double Lat1, Lon1, Lat2, Lon2;

        private RiwiEntf() { }

        public RiwiEntf(int Ellipsoid, double Lat1, double Lon1, double Lat2, double Lon2)
        {
            this.Ellipsoid = Ellipsoid;
            this.Lat1 = Lat1;
            this.Lat2 = Lat2;
            this.Lon1 = Lon1;
            this.Lon2 = Lon2;
        }

        public bool Ergebniss(out double Riwi, out double Entf)
        {
            try
            {
                if (Lon1 > Math.PI)
                    Lon1 -= 2.0 * Math.PI;
                if (Lon2 > Math.PI)
                    Lon2 -= 2.0 * Math.PI;

                double f = par.Ellipsoid.f[Ellipsoid];
                double o = par.Ellipsoid.a[Ellipsoid];
                double T = 1E-10;
                
                // Points that coincide within 1e-10 rad return zero distance and direction without
                // iterating.
                if (Math.Abs(Lon1 - Lon2) <= T && Math.Abs(Lat1 - Lat2) <= T)
                {
                    Entf = 0.0;
                    Riwi = 0.0;
                    return true;
                }
                // Along the equator the distance is the arc of the equatorial radius, and the
                // direction is due east or due west.
                if (Math.Abs(Lat1) <= T && Math.Abs(Lat2) <= T)
                {
                    double dL = Math.IEEERemainder(Lon1 - Lon2, 2.0 * Math.PI);
                    Entf = Math.Abs(dL) * o;
                    if (dL < 0)
                        Riwi = Math.PI / 2.0;
                    else
                        Riwi = (3.0 * Math.PI) / 2.0;
                    return true;
                }
                // At most 100 passes; the loop stops once the longitude on the auxiliary sphere
                // changes by no more than 5e-14.
                int I = 100;
                double W = 5.0E-14;
                double n = 1.0 - f;
                // Reduced-latitude tangents (1 - f)·tanφ; a latitude of exactly ±90° makes the
                // cosine zero.
                double m = n * Math.Sin(Lat1) / Math.Cos(Lat1);
                double l = n * Math.Sin(Lat2) / Math.Cos(Lat2);
                double k = 1.0 / Math.Sqrt(m * m + 1);
                double j = 1.0 / Math.Sqrt(l * l + 1);
                double E = k * m;
                double D = k * j;
                double B = D * l;
                double P = B * m;
                double K = Lon2 - Lon1;
                for (int N = 0; N < I; N++)
                {
                    double J = Math.Sin(K);
                    double G = Math.Cos(K);
                    m = j * J;
                    l = B - E * j * G;
                    double d = Math.Sqrt(Math.Pow(m, 2.0) + Math.Pow(l, 2.0));
                    double O = D * G + P;
                    double M = Math.Atan2(d, O);
                    double C = D * J / d;
                    double R = 1.0 - C * C;
                    double Q = P + P;
                    // When R is zero the Q term is left as 2P, so the division is never made.
                    if (R > 0)
                        Q = -Q / R + O;
                    double S = Q * Q * 2.0 - 1.0;
                    double H = ((-3.0 * R + 4.0) * f + 4.0) * R * f / 16.0;
                    double L = K;
                    K = ((S * O * H + Q) * d * H + M) * C;
                    K = (1.0 - H) * K * f + Lon2 - Lon1;
                    if (Math.Abs(L - K) <= W)
                    {
                        P = Math.Atan2(m, l);
                        K = Math.Sqrt((1.0 / (n * n) - 1.0) * R + 1.0) + 1.0;
                        K = (K - 2.0) / K;
                        H = 1.0 - K;
                        H = (K * K / 4.0 + 1.0) / H;
                        L = (0.375 * K * K - 1.0) * K;
                        K = S * O;
                        D = 1.0 - 2.0 * S;
                        D = ((((d * d * 4.0 - 3.0) * D * Q * L / 6.0 - K) * L / 4.0 + Q) * d * L + M) * H * n * o;
                        Entf = D;
                        Riwi = P;
                        // Direction is normalised to 0..2π, measured from north through east.
                        if (Riwi < 0)
                            Riwi += 2.0 * Math.PI;
                        if (Riwi >= (2.0 * Math.PI))
                            Riwi -= (2.0 * Math.PI);
                        return true;
                    }
                }
                // Without convergence, for example near antipodal points, NaN is returned with
                // false.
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
