/*
 * Converts coordinates between geodetic datums and map projections. A koordinate carries the axis
 * values together with the datum index, projection and zone that say how to read them. koo3d is
 * the lighter value triple passed between the projection classes. Rechnen.Umrech is the entry
 * point: when the datums match it only reprojects through Projwechsler. Otherwise it goes source
 * projection → geocentric → seven-parameter shift → lat/lon on the target ellipsoid → target
 * projection. Failures come back as NaN coordinates, not exceptions, and a Rechnen instance keeps
 * the parameters of the last datum it loaded between calls.
 */
using System;
using System.Windows.Forms;

namespace KooFind
{
    /// <summary>
    /// A complete coordinate: the axis values plus the datum, projection and zone needed to
    /// interpret them.
    /// </summary>
    public class koordinate
    {
        public double E_L_R_Y;
        public double N_B_H_X;
        public string Zone = "";
        public Proj Projektion = Proj.keine;
        /// <summary>
        /// Index into the par.Datum tables. -1 asks Umrech to choose a datum by latitude, and a
        /// value at or beyond par.Datum.Bezeichnung.Length names an ellipsoid directly as value
        /// minus that length.
        /// </summary>
        public int Datum = 0;
        public double Hoehe_Z = 0;

        /// <summary>
        /// Drops Datum and Projektion and keeps zone, axes and height; Projwechsler relies on this
        /// to pass a geodetic or GEOREF source on unchanged.
        /// </summary>
        public static implicit operator koo3d(koordinate obj)
        {
            return new koo3d(obj.Zone, obj.E_L_R_Y, obj.N_B_H_X, obj.Hoehe_Z);
        }
        /// <summary>
        /// Element order is N_B_H_X, E_L_R_Y, Hoehe_Z, which differs from the order of the
        /// constructor arguments.
        /// </summary>
        public static implicit operator double[] (koordinate obj)
        {
            return new double[] { obj.N_B_H_X, obj.E_L_R_Y, obj.Hoehe_Z };
        }
        /// <summary>
        /// Being private, this constructor forces callers to supply all six values through the
        /// public constructor.
        /// </summary>
        private koordinate()
        {
            // Default Konstruktor nicht zugänglich machen
        }
        public koordinate(int Datum, Proj Projektion, string Zone, double E_L_R_Y, double N_B_H_X, double Hoehe_Z)
        {
            this.Datum = Datum;
            this.Projektion = Projektion;
            this.Zone = Zone;
            this.E_L_R_Y = E_L_R_Y;
            this.N_B_H_X = N_B_H_X;
            this.Hoehe_Z = Hoehe_Z;
        }
    }
    /// <summary>
    /// Value triple plus zone exchanged with the projection classes. A default-constructed koo3d,
    /// as built in Formel, has a null Zone rather than "".
    /// </summary>
    public struct koo3d
    {
        public double E_L_R_Y;
        public double N_B_H_X;
        public double h_Z;
        public string Zone;

        /// <summary>
        /// Explicit because the result gets datum 0 and Proj.keine. Passing it to Umrech unchanged
        /// makes Projwechsler throw on Proj.keine and yields a NaN result.
        /// </summary>
        public static explicit operator koordinate(koo3d obj)
        {
            return new koordinate(0, Proj.keine, obj.Zone, obj.E_L_R_Y, obj.N_B_H_X, obj.h_Z);
        }
        public koo3d(double E_L_R_Y, double N_B_H_X)
        {
            this.E_L_R_Y = E_L_R_Y;
            this.N_B_H_X = N_B_H_X;
            this.h_Z = 0;
            this.Zone = "";
        }
        public koo3d(double E_L_R_Y, double N_B_H_X, double h_Z)
        {
            this.E_L_R_Y = E_L_R_Y;
            this.N_B_H_X = N_B_H_X;
            this.h_Z = h_Z;
            this.Zone = "";
        }
        public koo3d(string Zone, double E_L_R_Y, double N_B_H_X, double h_Z)
        {
            this.Zone = Zone;
            this.E_L_R_Y = E_L_R_Y;
            this.N_B_H_X = N_B_H_X;
            this.h_Z = h_Z;
        }

    }

    /// <summary>
    /// The parameter fields below hold the seven values of the datum most recently loaded by
    /// setPara and are shared by every call on the same instance.
    /// </summary>
    public class Rechnen
    {
        private double dx = 0;
        private double dy = 0;
        private double dz = 0;
        private double rx = 0;
        private double ry = 0;
        private double rz = 0;
        private double m = 0;
        /// <summary>
        /// Sign applied to all seven parameters in Formel: +1 applies a datum's shift and -1
        /// reverses it.
        /// </summary>
        private int fak = 1;
        /// <summary>
        /// Datum whose parameters are cached. It starts at 0 with all parameters 0, so a first
        /// request for datum 0 skips the table read and keeps zeros.
        /// </summary>
        private int dtDatum = 0;

        /// <summary>
        /// Always stores the sign but reloads the seven table values only when the datum differs
        /// from the cached one; alternating datums therefore reloads each time.
        /// </summary>
        private void setPara(int datum, int fak, koo3d XYZ)
        {

            this.fak = fak;
            if (datum != dtDatum)
            {
                dtDatum = datum;

                dx = par.Datum.dx[datum];
                dy = par.Datum.dy[datum];
                dz = par.Datum.dz[datum];
                rx = par.Datum.rx[datum];
                ry = par.Datum.ry[datum];
                rz = par.Datum.rz[datum];
                m = par.Datum.m[datum];
            }

        }
        /// <summary>
        /// Small-angle Helmert transformation: each output axis is input plus shift, plus rotation
        /// cross terms from the other two axes, plus m times itself, each term scaled by fak.
        /// Example: dx = 100, all others 0, X = 4,000,000 gives 4,000,100 with fak = 1 and
        /// 3,999,900 with fak = -1.
        /// </summary>
        private koo3d Formel(koo3d XYZ)
        {
            try
            {
                koo3d erg = new koo3d();
                erg.N_B_H_X = XYZ.N_B_H_X + dx * fak - rz * fak * XYZ.E_L_R_Y + ry * fak * XYZ.h_Z + m * fak * XYZ.N_B_H_X;
                erg.E_L_R_Y = XYZ.E_L_R_Y + dy * fak + rz * fak * XYZ.N_B_H_X - rx * fak * XYZ.h_Z + m * fak * XYZ.E_L_R_Y;
                erg.h_Z = XYZ.h_Z + dz * fak - ry * fak * XYZ.N_B_H_X + rx * fak * XYZ.E_L_R_Y + m * fak * XYZ.h_Z;
                return erg;
            }
            catch
            {
                // Any exception becomes a NaN triple with an empty zone, which Umrech later turns
                // into its own NaN result.
                return new koo3d("", double.NaN, double.NaN, double.NaN);
            }
        }

        /// <summary>
        /// Datum 0 is the pivot. With source 3 and target 2, datum 3 is applied forward and datum 2
        /// in reverse. With source 3 and target 0, only the forward step runs. With source 0 and
        /// target 2, only the reverse step runs. Input and output are geocentric triples.
        /// </summary>
        public koo3d siebenParaTrans(int quelldatum, int zieldatum, koo3d XYZ)
        {
            koo3d erg;
            if (quelldatum != 0)
            {
                setPara(quelldatum, 1, XYZ);
                erg = Formel(XYZ);
                if (zieldatum != 0)
                {
                    // Loading the target parameters replaces the cached source parameters, so the
                    // next call with the source datum reloads them.
                    setPara(zieldatum, -1, XYZ);
                    erg = Formel(erg);
                }
            }
            else
            {
                setPara(zieldatum, -1, XYZ);
                erg = Formel(XYZ);
            }
            return erg;
        }
        /// <summary>
        /// Override is passed to the target projectors. On any failure the result has NaN values,
        /// Proj.keine and Datum 0.
        /// </summary>
        public koordinate Umrech(koordinate quelle, int zieldat, Proj zielproj, bool Override)
        {
            bool BER_OK = true;
            koo3d luw = new koo3d("", double.NaN, double.NaN, double.NaN);
            int quellell, zielell;
            koordinate ziel;
            GK gkr;
            UTM utmr;
            AT_TM atmr;
            CH1903Koo chr;
            Krovak krr;
            geoZent gzr;
            try
            {
                // NaN input is rejected at once so the catch returns the uniform NaN result.
                if (double.IsNaN(quelle.E_L_R_Y) || double.IsNaN(quelle.N_B_H_X)) { throw new Exception(); }
                #region Herausfinden des Ziel und Quellellipsoids
                // Automatic target datum: the source is unprojected to lat/lon on ellipsoid 1, and
                // its latitude is compared with thresholds scaled by par.nach_rad[0] into the unit
                // luw uses. Example: 49° gives 4, 51° gives 3 and 53° gives 2.
                if (zieldat == -1)
                {
                    luw = Projwechsler(quelle, 1, Proj.Geodaetisch, false);
                    zieldat = 3;

                    if (luw.N_B_H_X < 50.3333333333333*par.nach_rad[0])
                    {
                        zieldat = 4;
                    }
                    else if (luw.N_B_H_X > 52.3333333333333*par.nach_rad[0])
                    {
                        zieldat = 2;
                    }

                    // zielell holds the ellipsoid of the target datum. Further down it drives the
                    // geocentric-to-lat/lon step and the target projection. quellell holds the
                    // ellipsoid of the source datum and is used to unproject the source.
                    zielell = 1;
                }
                else if (zieldat >= par.Datum.Bezeichnung.Length)
                {
                    // Example: with 10 named datums, zieldat 12 selects ellipsoid 2.
                    zielell = zieldat - par.Datum.Bezeichnung.Length;
                }
                else
                {
                    zielell = par.Datum.Ellipsoid[zieldat];
                }

                // Same latitude rule for the source. It writes into quelle.Datum, so the caller's
                // object keeps the chosen datum and a later call with it skips auto-selection.
                if (quelle.Datum == -1)
                {
                    luw = Projwechsler(quelle, 1, Proj.Geodaetisch, false);
                    quelle.Datum = 3;
                    if (luw.N_B_H_X < 50.3333333333333 * par.nach_rad[0])
                    {
                        quelle.Datum = 4;
                    }
                    else if (luw.N_B_H_X > 52.3333333333333 * par.nach_rad[0])
                    {
                        quelle.Datum = 2;
                    }

                    quellell = 1;
                }
                else if (quelle.Datum >= par.Datum.Bezeichnung.Length)
                {
                    quellell = quelle.Datum - par.Datum.Bezeichnung.Length;
                }
                else
                {
                    quellell = par.Datum.Ellipsoid[quelle.Datum];
                }
                #endregion
                #region Quellkoordinate in Zielkoordinate umrechnen
                // Equal datums need no shift: only the projection changes, on the source
                // ellipsoid, and the datum is kept.
                if (quelle.Datum == zieldat)
                {
                    luw = Projwechsler(quelle, quellell, zielproj, Override);
                    return new koordinate(quelle.Datum, zielproj, luw.Zone, luw.E_L_R_Y, luw.N_B_H_X, luw.h_Z);
                }
                else
                {
                    // Different datums: unproject on the source ellipsoid to geocentric, shift
                    // through the datum-0 pivot, then re-project on the target ellipsoid below.
                    luw = Projwechsler(quelle, quellell, Proj.Geozentrisch, false);
                    luw = siebenParaTrans(quelle.Datum, zieldat, luw);
                    // Starts with zero values and the Geozentrisch tag; each case sets the tag,
                    // and the values are copied from luw after the switch.
                    ziel = new koordinate(zieldat, Proj.Geozentrisch, "", 0, 0, 0);
                    gzr = new geoZent(zielell);
                    switch (zielproj)
                    {
                        case Proj.GK3Grad:
                            gkr = new GK(Override);
                            // The assignment followed by &= makes a failure in either the lat/lon
                            // step or the projection step end at the check after the switch.
                            BER_OK = gzr.nachLatLon(luw, out luw);
                            BER_OK &= gkr.vonLatLon(zielell, luw, out luw, false);
                            ziel.Projektion = Proj.GK3Grad;
                            break;
                        case Proj.GK6Grad:
                            gkr = new GK(Override);
                            BER_OK = gzr.nachLatLon(luw, out luw);
                            BER_OK &= gkr.vonLatLon(zielell, luw, out luw, true);
                            ziel.Projektion = Proj.GK6Grad;
                            break;
                        case Proj.UTM:
                            utmr = new UTM();
                            utmr.Override = Override;
                            BER_OK = gzr.nachLatLon(luw, out luw);
                            BER_OK &= utmr.vonLatLon(zielell, luw, out luw);
                            ziel.Projektion = Proj.UTM;
                            break;
                        // MGRS output is produced as UTM without Override, and the result is
                        // tagged Proj.MGRS.
                        case Proj.MGRS:
                            utmr = new UTM();
                            BER_OK = gzr.nachLatLon(luw, out luw);
                            BER_OK &= utmr.vonLatLon(zielell, luw, out luw);
                            ziel.Projektion = Proj.MGRS;
                            break;
                        case Proj.Geodaetisch:
                        // GEOREF output holds plain lat/lon values and differs from Geodaetisch
                        // only in its tag.
                        case Proj.GEOREF:
                            BER_OK = gzr.nachLatLon(luw, out luw);
                            ziel.Projektion = zielproj;
                            break;
                        // luw is already geocentric in the target datum, so no conversion runs.
                        case Proj.Geozentrisch:
                            ziel.Projektion = Proj.Geozentrisch;
                            break;
                        case Proj.AT_TM:
                            atmr = new AT_TM(Override);
                            BER_OK = gzr.nachLatLon(luw, out luw);
                            BER_OK &= atmr.vonLatLon(zielell, luw, out luw, false);
                            ziel.Projektion = Proj.AT_TM;
                            break;
                        case Proj.BMN:
                            atmr = new AT_TM(Override);
                            BER_OK = gzr.nachLatLon(luw, out luw);
                            BER_OK &= atmr.vonLatLon(zielell, luw, out luw, true);
                            ziel.Projektion = Proj.BMN;
                            break;
                        case Proj.LV03:
                            chr = new CH1903Koo(zielell);
                            BER_OK = gzr.nachLatLon(luw, out luw);
                            BER_OK &= chr.vonLatLon(luw, out luw, false);
                            ziel.Projektion = Proj.LV03;
                            break;
                        case Proj.LV95:
                            chr = new CH1903Koo(zielell);
                            BER_OK = gzr.nachLatLon(luw, out luw);
                            BER_OK &= chr.vonLatLon(luw, out luw, true);
                            ziel.Projektion = Proj.LV95;
                            break;
                        case Proj.Krovak:
                            krr = new Krovak(zielell);
                            BER_OK = gzr.nachLatLon(luw, out luw);
                            BER_OK &= krr.vonLatLon(luw, out luw);
                            ziel.Projektion = Proj.Krovak;
                            break;
                    }
                    // A failed step becomes an exception so the catch returns the NaN coordinate.
                    if (!BER_OK) { throw new Exception(); }
                    // The zone comes from the target projector, for example a UTM zone.
                    ziel.Zone = luw.Zone;
                    ziel.E_L_R_Y = luw.E_L_R_Y;
                    ziel.N_B_H_X = luw.N_B_H_X;
                    ziel.Hoehe_Z = luw.h_Z;
                    return ziel;
                }
                #endregion
            }
            catch
            {
                return new koordinate(0, Proj.keine, "", double.NaN, double.NaN, double.NaN);
            }
        }

        /// <summary>
        /// Changes projection on one ellipsoid with no datum shift. The first switch unprojects the
        /// source to lat/lon, and the second projects that to zielproj. Source projectors are built
        /// without Override; target projectors receive it, except MGRS.
        /// </summary>
        private koo3d Projwechsler(koordinate quelle, int Ellipsoid, Proj zielproj, bool Override)
        {
            bool BER_OK = true;
            GK gkr;
            UTM utmr;
            geoZent gzr;
            koo3d luw;
            AT_TM atmr;
            CH1903Koo chr;
            Krovak krr;
            try
            {
                switch (quelle.Projektion)
                {
                    case Proj.GK3Grad:
                        gkr = new GK();
                        BER_OK = gkr.nachLatLon(Ellipsoid, quelle, out luw, false);
                        break;
                    case Proj.GK6Grad:
                        gkr = new GK();
                        BER_OK = gkr.nachLatLon(Ellipsoid, quelle, out luw, true);
                        break;
                    case Proj.UTM:
                    case Proj.MGRS:
                        utmr = new UTM();
                        BER_OK = utmr.nachLatLon(Ellipsoid, quelle, out luw);
                        break;
                    case Proj.Geodaetisch:
                    case Proj.GEOREF:
                        // Geodetic or GEOREF input is already lat/lon and passes through the
                        // implicit conversion.
                        luw = quelle;
                        break;
                    case Proj.Geozentrisch:
                        gzr = new geoZent(Ellipsoid);
                        BER_OK = gzr.nachLatLon(quelle, out luw);
                        break;
                    case Proj.AT_TM:
                        atmr = new AT_TM();
                        BER_OK = atmr.nachLatLon(Ellipsoid, quelle, out luw, false);
                        break;
                    case Proj.BMN:
                        atmr = new AT_TM();
                        BER_OK = atmr.nachLatLon(Ellipsoid, quelle, out luw, true);
                        break;
                    case Proj.LV03:
                        chr = new CH1903Koo(Ellipsoid);
                        BER_OK = chr.nachLatLon(quelle, out luw, false);
                        break;
                    case Proj.LV95:
                        chr = new CH1903Koo(Ellipsoid);
                        BER_OK = chr.nachLatLon(quelle, out luw, true);
                        break;
                    case Proj.Krovak:
                        krr = new Krovak(Ellipsoid);
                        BER_OK = krr.nachLatLon(quelle, out luw);
                        break;
                    // Proj.keine or any unlisted projection throws, which returns a NaN triple.
                    default:
                        throw new Exception();
                }
                if (!BER_OK) { throw new Exception(); }
                switch (zielproj)
                {
                    case Proj.GK3Grad:
                        gkr = new GK(Override);
                        BER_OK = gkr.vonLatLon(Ellipsoid, luw, out luw, false);
                        break;
                    case Proj.GK6Grad:
                        gkr = new GK(Override);
                        BER_OK = gkr.vonLatLon(Ellipsoid, luw, out luw, true);
                        break;
                    case Proj.UTM:
                        utmr = new UTM();
                        utmr.Override = Override;
                        BER_OK = utmr.vonLatLon(Ellipsoid, luw, out luw);
                        break;
                    case Proj.MGRS:
                        utmr = new UTM();
                        BER_OK = utmr.vonLatLon(Ellipsoid, luw, out luw);
                        break;
                    case Proj.Geozentrisch:
                        gzr = new geoZent(Ellipsoid);
                        BER_OK = gzr.vonLatLon(luw, out luw);
                        break;
                    case Proj.AT_TM:
                        atmr = new AT_TM(Override);
                        BER_OK = atmr.vonLatLon(Ellipsoid, luw, out luw, false);
                        break;
                    case Proj.BMN:
                        atmr = new AT_TM(Override);
                        BER_OK = atmr.vonLatLon(Ellipsoid, luw, out luw, true);
                        break;
                    case Proj.LV03:
                        chr = new CH1903Koo(Ellipsoid);
                        BER_OK = chr.vonLatLon(luw, out luw, false);
                        break;
                    case Proj.LV95:
                        chr = new CH1903Koo(Ellipsoid);
                        BER_OK = chr.vonLatLon(luw, out luw, true);
                        break;
                    case Proj.Krovak:
                        krr = new Krovak(Ellipsoid);
                        BER_OK = krr.vonLatLon(luw, out luw);
                        break;
                    case Proj.Geodaetisch:
                    case Proj.GEOREF:
                        // Lat/lon from the first switch is already the requested form.
                        break;
                    default:
                        throw new Exception();
                }
                if (!BER_OK) { throw new Exception(); }
                return luw;
            }
            catch
            {
                // Every failure, whether a thrown exception or a false result from a projector,
                // ends here as a NaN triple with an empty zone.
                return new koo3d("", double.NaN, double.NaN, double.NaN);
            }
        }
    }
}
