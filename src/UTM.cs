/*
 * Converts between geographic coordinates held in koo3d (latitude in N_B_H_X, longitude in
 * E_L_R_Y, in radians) and grid coordinates that carry a text zone. Between -80° and 84° latitude
 * it uses a transverse Mercator with scale 0.9996, false easting 500000 and false northing
 * 10000000 in the south. The zone text is then a two-digit zone, a band letter and a two-letter
 * 100 km square. Beyond those limits it uses PolarStereo with 2000000 offsets, and the zone text
 * is a polar letter plus two grid letters. nachLatLon reads the zone text to choose the way back,
 * both methods report any failure as false with a NaN result, and h_Z is copied unchanged.
 */
using System;

namespace KooFind
{
    public class UTM
    {
        public bool vonLatLon(int Ellipsoid, koo3d LatLon, out koo3d eastnort)
        {
            try
            {
                eastnort = new koo3d("", Double.NaN, Double.NaN, Double.NaN);
                // The longitude must already lie in [-π, π]; anything else fails through this
                // throw and the catch below.
                if (LatLon.E_L_R_Y < -Math.PI || LatLon.E_L_R_Y > Math.PI)
                    throw new Exception();

                if (LatLon.N_B_H_X < MIN_LAT || LatLon.N_B_H_X > MAX_LAT)
                {
                    double UStereo_East; double UStereo_North;
                    double k_False_Easting = 0.0, k_False_Northing = 0.0, k_Origin_Long = 0.0;

                    double Lat_Ref;
                    bool north;
                    if (LatLon.N_B_H_X < 0)
                    {
                        Lat_Ref = -MAX_ORIGIN_LAT;
                        north = false;
                    }
                    else
                    {
                        Lat_Ref = MAX_ORIGIN_LAT;
                        north = true;
                    }
                    // The projection is built with zero offsets so that the sign of UStereo_East
                    // can choose the half; the 2000000 is added afterwards. The k_False values are
                    // then reused as the starting offsets of the letter grids.
                    PolarStereo UStereo = new PolarStereo(Ellipsoid,Lat_Ref, k_Origin_Long, k_False_Easting, k_False_Northing);
                    UStereo.vonLatLon(LatLon.N_B_H_X, LatLon.E_L_R_Y, out UStereo_East, out UStereo_North);
                    eastnort.E_L_R_Y = 2000000 + UStereo_East;
                    eastnort.N_B_H_X = 2000000 + UStereo_North;
                    int zoneLatLet;
                    if (north)
                    {
                        if (UStereo_East >= 0)
                        {
                            eastnort.Zone = "Z ";
                            zoneLatLet = alphabet.IndexOf("A");
                            k_False_Easting = 2000000;
                            k_False_Northing = 1300000;
                        }
                        else
                        {
                            eastnort.Zone = "Y ";
                            zoneLatLet = alphabet.IndexOf("J");
                            k_False_Easting = 800000;
                            k_False_Northing = 1300000;
                        }
                    }
                    else
                    {
                        if (UStereo_East >= 0)
                        {
                            eastnort.Zone = "B ";
                            zoneLatLet = alphabet.IndexOf("A");
                            k_False_Easting = 2000000;
                            k_False_Northing = 800000;
                        }
                        else
                        {
                            eastnort.Zone = "A ";
                            zoneLatLet = alphabet.IndexOf("J");
                            k_False_Easting = 800000;
                            k_False_Northing = 800000;
                        }
                    }
                    // The column letter starts at A on the eastern half and at J on the western
                    // half and advances one letter per 100 km from the offset. Example: in the
                    // north, UStereo_East = 150000 gives easting 2150000 and index 0 + 1, which is
                    // B.
                    zoneLatLet += (int)((eastnort.E_L_R_Y - k_False_Easting) / 100000);
                    // Each test skips two letters, leaving gaps in the column sequence after L and
                    // U on the western half and after C and L on the eastern half.
                    if (UStereo_East < 0)
                    {
                        if (zoneLatLet > alphabet.IndexOf("L")) zoneLatLet += 2;
                        if (zoneLatLet > alphabet.IndexOf("U")) zoneLatLet += 2;
                    }
                    else
                    {
                        if (zoneLatLet > alphabet.IndexOf("C")) zoneLatLet += 2;
                        if (zoneLatLet > alphabet.IndexOf("L")) zoneLatLet += 2;
                    }
                    eastnort.Zone += alphabet.Substring(zoneLatLet, 1);
                    // The row letter counts 100 km steps from the false northing. In the north,
                    // UStereo_North = -300000 gives northing 1700000, and (1700000 − 1300000) /
                    // 100000 = 4 gives E.
                    zoneLatLet = (int)(((eastnort.N_B_H_X - k_False_Northing) / 100000));
                    eastnort.Zone += alphabet.Substring(zoneLatLet, 1);
                }
                else
                {
                    if (LatLon.E_L_R_Y < 0)
                        LatLon.E_L_R_Y += 6.283185307279586;
                    
                    int Zone;
                    // Example: 13.4° gives 31 + 2.23, which is zone 33. -74° arrives as about 286°
                    // and gives 47.7 − 29, which is zone 18.
                    if (LatLon.E_L_R_Y < Math.PI)
                    {
                        Zone = (int)(31 + (LatLon.E_L_R_Y * par.von_rad[0] / 6.0));
                    }
                    else
                    {
                        Zone = (int)(((LatLon.E_L_R_Y * par.von_rad[0]) / 6.0) - 29);
                    }
                    if (Zone > 60)
                        Zone = 1;

                    // The central meridian is a degree value scaled by par.nach_rad[0]. Zone 33
                    // gives 15°; zone 18 gives 285°, which transMerc.SetParam later moves to -75°.
                    if (Zone >= 31)
                        Central_Meridian = (((6 * Zone) - 183) * par.nach_rad[0]);
                    else
                        Central_Meridian = (((6 * Zone) + 177) * par.nach_rad[0]);
                    // With Override set, the point is placed in the neighbouring zone on its side
                    // of the central meridian, wrapping between 1 and 60, and the meridian is then
                    // recomputed.
                    if (UTM_Override)
                    {
                        if (LatLon.E_L_R_Y - Central_Meridian < 0)
                            Zone--;
                        else
                            Zone++;
                        if (Zone < 1)
                            Zone = 60;
                        if (Zone > 60)
                            Zone = 1;
                        if (Zone >= 31)
                            Central_Meridian = (((6.0 * Zone) - 183.0) * par.nach_rad[0]);
                        else
                            Central_Meridian = (((6.0 * Zone) + 177.0) * par.nach_rad[0]);
                    }

                    string ZString;
                    // The band index is (latitude in degrees + 80) / 8, so 48° gives 16, which is
                    // U. X is listed twice so that both 72–80° and 80–84° give X.
                    ZString = Streifen_sel.Substring((int)(((LatLon.N_B_H_X * par.von_rad[0]) + 80) / 8), 1);

                    if (LatLon.N_B_H_X < 0.0)
                        False_Northing = 10000000.0;
                    else
                        False_Northing = 0.0;

                    transMerc MercGrid = new transMerc(Ellipsoid,0.0, Central_Meridian, 500000.0, False_Northing, 0.9996);

                    eastnort.Zone = Zone.ToString("d2") + ZString;
                    if (!MercGrid.vonLatLon(LatLon.N_B_H_X, LatLon.E_L_R_Y, out eastnort.E_L_R_Y, out eastnort.N_B_H_X))
                        throw new Exception();
                    string Square;
                    try
                    {
                        int Col, Row;
                        int Calc_East = par.Round(eastnort.E_L_R_Y);
                        int Calc_North = par.Round(eastnort.N_B_H_X);

                        // Column letters repeat every three zones, offset by 0, 8 or 16 over 24
                        // letters. Row letters repeat every two zones, offset by 0 or 5 over the
                        // first 20 letters. Example: zone 33, easting 400000 and northing 5300000
                        // give column 4 + 16 − 1 = 19, which is V, and row 13 + 1 − 1 = 13, which
                        // is P, so the text becomes 33U VP at 48°.
                        switch (Zone % 3)
                        {
                            case 1:
                                Col = (int)(Calc_East / 100000.0);
                                break;
                            case 2:
                                Col = (int)(Calc_East / 100000.0) + 8;
                                break;
                            default:
                                Col = Calc_East / 100000 + 16;
                                break;
                        }
                        Col = (Col - 1) % 24;

                        if (Zone % 2 == 1)
                            Row = (int)(Calc_North / 100000.0) % 20 + 1;
                        else
                            Row = (int)(Calc_North / 100000.0) % 20 + 6;
                        Row = (Row - 1) % 20;
                        Square = alphabet.Substring(Col, 1) + alphabet.Substring(Row, 1);
                        eastnort.Zone += (" " + Square);
                    }
                    catch
                    {
                        // A failure in the square lookup does not fail the conversion; the zone
                        // text ends in ?? instead.
                        eastnort.Zone += " ??";
                    }

                    // Even after a successful projection, an easting outside 100000–900000 or a
                    // northing outside 0–10000000 makes the conversion fail.
                    if (eastnort.E_L_R_Y < MIN_EASTING || eastnort.E_L_R_Y > MAX_EASTING)
                        throw new Exception();
                    if (eastnort.N_B_H_X < MIN_NORTHING || eastnort.N_B_H_X > MAX_NORTHING)
                        throw new Exception();
                }
                eastnort.h_Z = LatLon.h_Z;
                return true;
            }
            catch
            {
                eastnort = new koo3d("", Double.NaN, Double.NaN, Double.NaN);
                return false;
            }
        }

        public bool nachLatLon(int Ellipsoid, koo3d eastnort, out koo3d LatLon)
        {
            try
            {
                LatLon = new koo3d("", Double.NaN, Double.NaN, Double.NaN);
                // A zone text that does not start with a digit selects the polar way back, and its
                // first character, which may also be + or -, gives the hemisphere.
                if (!Char.IsDigit(eastnort.Zone[0]))
                {
                    if (eastnort.E_L_R_Y < 0 || eastnort.E_L_R_Y > 4000000)
                        throw new Exception();
                    if (eastnort.N_B_H_X < 0 || eastnort.N_B_H_X > 4000000)
                        throw new Exception();
                    double Lat_Mean;
                    if (eastnort.Zone[0] == 'Z' || eastnort.Zone[0] == 'Y' || eastnort.Zone[0]=='+')
                    {
                        Lat_Mean = MAX_ORIGIN_LAT;
                    }
                    else if (eastnort.Zone[0] == 'A' || eastnort.Zone[0] == 'B' || eastnort.Zone[0]=='-')
                    {
                        Lat_Mean = -MAX_ORIGIN_LAT;
                    }
                    else
                    {
                        throw new Exception();
                    }
                    PolarStereo nachPolar = new PolarStereo(Ellipsoid,Lat_Mean, 0, 2000000, 2000000);
                    nachPolar.nachLatLon(eastnort.E_L_R_Y, eastnort.N_B_H_X, out LatLon.N_B_H_X, out LatLon.E_L_R_Y);
                    // Polar results between -79.5° and 83.5° are rejected, which leaves half a
                    // degree of overlap with the limits of -80° and 84°.
                    if (LatLon.N_B_H_X < 0 &&
                        LatLon.N_B_H_X > -79.5 * par.nach_rad[0])
                        throw new Exception();
                    if (LatLon.N_B_H_X >= 0 &&
                        LatLon.N_B_H_X < 83.5 * par.nach_rad[0])
                        throw new Exception();
                }
                else
                {
                    if (eastnort.E_L_R_Y < MIN_EASTING || eastnort.E_L_R_Y > MAX_EASTING)
                        throw new Exception();
                    if (eastnort.N_B_H_X < MIN_NORTHING || eastnort.N_B_H_X > MAX_NORTHING)
                        throw new Exception();
                    // The zone must be written with two digits, as vonLatLon does with "d2"; for
                    // "3U" the parse throws and the method returns false.
                    int Set_Zone = Int32.Parse(eastnort.Zone.Substring(0, 2));
                    if (Set_Zone >= 31)
                        Central_Meridian = (6 * Set_Zone - 183) * par.nach_rad[0];
                    else
                        Central_Meridian = (6 * Set_Zone + 177) * par.nach_rad[0];
                    // The point is southern if the text contains '-' anywhere or if the first of
                    // the letters C to M appears at index 2, the band letter. "33C ..." is
                    // southern, while "33N HC" is northern because its first match, H, is at index
                    // 4.
                    if ((eastnort.Zone.IndexOf('-') > -1) || (eastnort.Zone.IndexOfAny("CDEFGHJKLM".ToCharArray()) == 2))
                        False_Northing = 10000000.0;
                    else
                        False_Northing = 0.0;

                    transMerc nachMercGrid = new transMerc(Ellipsoid,0.0, Central_Meridian, 500000.0, False_Northing, 0.9996);
                    if (!nachMercGrid.nachLatLon(eastnort.E_L_R_Y, eastnort.N_B_H_X, out LatLon.N_B_H_X, out LatLon.E_L_R_Y))
                        throw new Exception();
                    if (LatLon.N_B_H_X < -80.5 * par.nach_rad[0] ||
                        LatLon.N_B_H_X > 84.5 * par.nach_rad[0])
                        throw new Exception();
                }
                LatLon.h_Z = eastnort.h_Z;
                return true;
            }
            catch
            {
                LatLon = new koo3d("", Double.NaN, Double.NaN, Double.NaN);
                return false;
            }
        }

        /// <summary>
        /// These are the latitude limits of the transverse Mercator branch; points outside them
        /// take the polar branch.
        /// </summary>
        private readonly double MIN_LAT = -80 * par.nach_rad[0];
        private readonly double MAX_LAT = 84 * par.nach_rad[0];
        private readonly double MIN_EASTING = 100000;
        private readonly double MAX_EASTING = 900000;
        private readonly double MIN_NORTHING = 0;
        private readonly double MAX_NORTHING = 10000000;
        /// <summary>
        /// This latitude is the reference for PolarStereo in both directions, negated for the
        /// south.
        /// </summary>
        private readonly double MAX_ORIGIN_LAT = 81.114528 * par.nach_rad[0];

        private string Streifen_sel = "CDEFGHJKLMNPQRSTUVWXX";
        private string alphabet = "ABCDEFGHJKLMNPQRSTUVWXYZ";
        private bool UTM_Override = false;
        /// <summary>
        /// Central_Meridian and False_Northing are working values that each conversion overwrites
        /// and reads only within that call.
        /// </summary>
        private double Central_Meridian = 0.0;
        private double False_Northing = 0.0;

        /// <summary>
        /// This flag affects only vonLatLon; nachLatLon takes the zone from the text.
        /// </summary>
        public bool Override
        {
            get { return UTM_Override; }
            set { UTM_Override = value; }
        }

    }
}
