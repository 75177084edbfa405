/*
 * Converts coordinate text typed by a user into numbers and back again. It handles metric grid
 * values with optional zone prefixes, MGRS/UPS grid references, and angles given as decimal
 * values, degrees-minutes, degrees-minutes-seconds or GEOREF letters and digits. KooParse picks a
 * parser from the unit and projection and fills a koordinate; ToKooString picks a formatter from
 * the koordinate's projection and the unit and returns three strings. Most parsers follow one
 * pattern: turn commas into points, strip spaces, parse with the en-US format in nFEn, and on any
 * exception return false with NaN outputs. Angle parsers store their result scaled by
 * par.nach_rad[0], and the angle formatters scale back with par.von_rad[0].
 */
using System;
using System.Windows.Forms;
using System.Globalization;

namespace KooFind
{
    public class Parser
    {
        /// <summary>
        /// Shared en-US number format, so a point is the decimal separator whatever the current
        /// culture is; the parsers that use it first turn commas into points, so both separators
        /// are accepted.
        /// </summary>
        public static NumberFormatInfo nFEn = new CultureInfo("en-US", false).NumberFormat;

        public Parser() 
        {

        }

        /// <summary>
        /// Accepts either decimal separator and ignores spaces used for digit grouping, e.g. "1
        /// 234,5" becomes "1234.5" and parses to 1234.5. Because commas become points, a comma used
        /// as a thousands separator is not accepted. On failure output is NaN and false is
        /// returned, which callers test.
        /// </summary>
        public bool MeterParse(string input, out double output)
        {
            try
            {
                input = input.Replace(',', '.');
                input = input.Replace(" ", "");
                output = double.Parse(input, nFEn);
            }
            catch (Exception)
            {
                output = double.NaN;
                return false;
            }

            return true;
        }

        /// <summary>
        /// Rounds with par.Round to nachKomma places, then formats as fixed-point with nFEn, so the
        /// text has exactly nachKomma decimals and a point separator; NaN passes through as its
        /// string form.
        /// </summary>
        public string ToMeterString(double input, int nachKomma)
        {
            if (double.IsNaN(input)) { return double.NaN.ToString(); }

            input = par.Round(input, nachKomma);

            return input.ToString("f" + nachKomma.ToString(), nFEn);
        }

        /// <summary>
        /// Splits an easting that carries its zone as a prefix: the six digits directly before the
        /// decimal point, or before the end of the text, are the easting, and everything before
        /// them is the zone. On success Zone holds a normalised form ending in " ??", which
        /// ToKooString strips again by dropping the last three characters.
        /// </summary>
        public bool UTM_EParse(string input, out string Zone, out double output)
        {
            int pos;
            int zone;

            try
            {
                input = input.Replace(',', '.');
                input = input.Replace(" ", "");

                // pos marks the end of the integer part; with no point the whole text counts as
                // integer, so pos - 6 is where the six-digit easting starts. Text with fewer than
                // six integer digits makes Substring throw, and the parse fails.
                pos = input.IndexOf('.');
                if (pos == -1) { pos = input.Length; }

                // Leading zeros are dropped, so "032U" and "32U" give the same zone.
                Zone = input.Substring(0, pos - 6).TrimStart('0');

                // Two or more prefix characters, or a single digit, mean a numbered zone or a
                // letter followed by extra digits; a lone letter goes to the else branch.
                if (Zone.Length > 1 || (Zone.Length == 1 && Char.IsDigit(Zone[0])))
                {
                    // A letter first means a polar prefix whose easting has seven integer digits,
                    // so pos moves back one and only the letter is kept. E.g. "A2000000": pos 8,
                    // prefix "A2", pos becomes 7, Zone "A ??", and the easting read from position
                    // 1 is 2000000.
                    if (!Char.IsDigit(Zone[0]))
                    {
                        pos--;
                        Zone = Zone.Substring(0, 1).ToUpper();
                        if ("ABYZ+-".IndexOf(Zone) == -1) { throw new Exception(); }
                        Zone = Zone + " ??";
                    }
                    else
                    {
                        // A prefix ending in a digit has no band letter and gets "+" in its place;
                        // otherwise the last character is the band. E.g. "32U500000.5": pos 9,
                        // prefix "32U", zone 32, band "U", Zone "32U ??", easting 500000.5.
                        // "32500000" gives "32+ ??".
                        if (Char.IsDigit(Zone[(Zone.Length - 1)]))
                        {
                            zone = int.Parse(Zone.Substring(0, (Zone.Length)));
                            Zone = "+";
                        }
                        else
                        {
                            zone = int.Parse(Zone.Substring(0, (Zone.Length - 1)));
                            Zone = Zone.Substring((Zone.Length - 1), 1).ToUpper();
                        }
                        // The parse fails for zone numbers outside 1 to 60 and for band characters
                        // outside the list, which also admits "+" and "-".
                        if (zone > 60 || zone < 1) { throw new Exception(); }
                        if ("CDEFGHJKLMNPQRSTUVWX+-".IndexOf(Zone) == -1) { throw new Exception(); }
                        // The zone number is written with two digits, so zone 5 becomes "05".
                        Zone = zone.ToString("d2") + Zone + " ??";
                    }
                }
                else
                {
                    Zone = Zone.ToUpper();
                    if ("ABYZ+-".IndexOf(Zone) == -1) { throw new Exception(); }
                    Zone = Zone + " ??";
                }

                // Uses pos after any shift above, so the polar case keeps its seventh digit.
                input = input.Substring(pos - 6);

                output = double.Parse(input, nFEn);
            }
            catch (Exception)
            {
                output = double.NaN;
                Zone = "";
                return false;
            }

            return true;
        }

        /// <summary>
        /// Same split as UTM_EParse, but the prefix must be a plain number from 1 to 120 and is
        /// stored without leading zeros. E.g. "4 500000,00" becomes "4500000.00", pos 7, Zone "4",
        /// output 500000. An empty or non-numeric prefix makes int.Parse throw, which returns false
        /// with NaN.
        /// </summary>
        public bool GK_RParse(string input, out string Zone, out double output)
        {
            int pos;
            int zone;

            try
            {
                input = input.Replace(',', '.');
                input = input.Replace(" ", "");

                pos = input.IndexOf('.');
                if (pos == -1) { pos = input.Length; }

                Zone = input.Substring(0, pos - 6).TrimStart('0');

                zone = int.Parse(Zone);

                if (zone > 120 || zone < 1) { throw new Exception(); }
                Zone = zone.ToString();

                input = input.Substring(pos - 6);

                output = double.Parse(input, nFEn);
            }
            catch (Exception)
            {
                output = double.NaN;
                Zone = "";
                return false;
            }

            return true;
        }

        /// <summary>
        /// Removes every M or m, takes the first two remaining characters as the zone and prefixes
        /// "M", then parses the rest as the easting. E.g. "M31 450000" becomes "31450000", giving
        /// Zone "M31" and 450000. Text shorter than two characters fails.
        /// </summary>
        public bool AT_TMParse(string input, out string Zone, out double output)
        {
            try
            {
                input = input.Replace(',', '.');
                input = input.Replace(" ", "");

                input = input.Replace("M", "");
                input = input.Replace("m", "");

                Zone = "M" + input.Substring(0, 2);
                output = double.Parse(input.Substring(2), nFEn);
            }
            catch (Exception)
            {
                output = double.NaN;
                Zone = "";
                return false;
            }

            return true;
        }

        /// <summary>
        /// Reads a grid reference from two texts: koo1 holds the zone, band and square letters, or
        /// a polar letter and square letters; koo2 holds the digits, first half easting and second
        /// half northing. Full eastings and northings are rebuilt by adding the square's offsets to
        /// the digit values, and the reference letters go into Zone for display.
        /// </summary>
        public bool MGRS_Parse(string koo1, string koo2, out string Zone, out double east, out double north) 
        {
            int zone = 0;
            string band = "";
            string square = "";

            string bands = "ABCDEFGHJKLMNPQRSTUVWXYZ";
            // Indexed by the band letter's position in bands. The entry is a lower bound that the
            // northing offset is raised to in 2000000 steps below; an entry of 0 sets no bound.
            int[] laty = new int[24] { 0, 0, 1100000, 2000000, 2800000, 3700000, 4600000, 5500000, 6400000, 7300000, 8200000, 9100000, 0, 800000, 1700000, 2600000, 3500000, 4400000, 5300000, 6200000, 7000000, 7900000, 0, 0 };

            try
            {
                koo1 = koo1.Replace(" ", "");
                koo1 = koo1.TrimStart('0');
                koo2 = koo2.Replace(" ", "");

                // An odd digit count cannot split into equal easting and northing halves.
                if (koo2.Length % 2 == 1) { throw new Exception(); }
                east = double.Parse(koo2.Substring(0, (koo2.Length / 2)));
                // Short precision is scaled up to metres within the 100 km square by the number of
                // digits per half, e.g. "123" becomes 12300 and "01234" stays 1234.
                east *= Math.Pow(10, 5 - koo2.Length / 2);
                north = double.Parse(koo2.Substring(koo2.Length / 2));
                north *= Math.Pow(10, 5 - koo2.Length / 2);

                // A leading digit selects a zone-numbered reference; otherwise the first letter is
                // a polar one.
                if (Char.IsDigit(koo1[0]))
                {
                    //UTM

                    if (Char.IsDigit(koo1[1]))
                    {
                        // A second digit means a two-digit zone: "32UPU" gives zone 32 and leaves
                        // "UPU", while "4QFJ" gives zone 4 and leaves "QFJ".
                        zone = int.Parse(koo1.Substring(0,2));
                        koo1 = koo1.Substring(2);
                    }
                    else
                    {
                        zone = int.Parse(koo1.Substring(0,1));
                        koo1 = koo1.Substring(1);
                    }
                    band = koo1.Substring(0, 1).ToUpper();
                    square = koo1.Substring(1).ToUpper();

                    if (zone > 60 || zone < 1) { throw new Exception(); }
                    if ("CDEFGHJKLMNPQRSTUVWX+-".IndexOf(band) == -1) { throw new Exception(); }

                    Zone = zone.ToString("d2") + band + " " + square;

                    int z1, z2;
                    // Column and row letters become 1-based positions in bands, e.g. P becomes 14
                    // and U becomes 19.
                    z1 = bands.IndexOf(square.Substring(0,1)) + 1;
                    z2 = bands.IndexOf(square.Substring(1,1)) + 1;

                    // Column letters repeat every three zones, so zone % 3 picks which
                    // eight-letter block the column belongs to. E.g. zone 32 gives 2, so column P
                    // adds (14 - 8) * 100000 = 600000.
                    switch (zone % 3)
                    {
                        case 1: east += z1 * 100000; break;
                        case 2: east += (z1-8) * 100000; break;
                        case 0: east += (z1-16) * 100000; break;
                    }

                    int y0;
                    // E.g. zone 32 with band U reads laty[18], which is 5300000.
                    y0 = laty[bands.IndexOf(band)];

                    double yy0;
                    // Row letters start at different offsets in odd and even zones and then repeat
                    // every 2000000; the loop lifts the offset up to the band's bound. E.g. zone
                    // 32 is even and row U gives (19 - 6) * 100000 = 1300000. That is raised to
                    // 3300000, then 5300000, which equals the bound, so the loop stops.
                    if (zone % 2 == 1)
                    {
                        //Zone odd
                        yy0 = (z2 - 1) * 100000;
                        while (yy0 < y0) { yy0 += 2000000; }
                    }
                    else
                    {
                        //Zone even
                        yy0 = (z2 - 6) * 100000;
                        while (yy0 < y0) { yy0 += 2000000; }
                    }

                    north += yy0;
                }
                else
                {
                    //UPS

                    koo1 = koo1.ToUpper(); 
                    // koo1 is now a polar letter followed by a column letter and a row letter,
                    // e.g. "ZGB".
                    square = koo1.Substring(1);

                    int k0, k1, spZone;
                    double yy0, xx0;
                    // The polar letter fixes three things: the allowed column letter range k0 to
                    // k1, the highest allowed row letter spZone, and the base offsets added to the
                    // column and row steps.
                    switch (koo1[0])
                    {
                        case 'Y': //North Polar Grid West of Meridian
                            k0 = bands.IndexOf("J");
                            k1 = bands.IndexOf("Z");
                            spZone = bands.IndexOf("P");
                            yy0 = 800000; xx0 = 1300000;
                            break;
                        case 'Z': //North Polar Grid East of Meridian
                            k0 = bands.IndexOf("A");
                            k1 = bands.IndexOf("J");
                            spZone = bands.IndexOf("P");
                            yy0 = 2000000; xx0 = 1300000;
                            break;
                        case 'A': //South Polar Grid West of Meridian
                            k0 = bands.IndexOf("J");
                            k1 = bands.IndexOf("Z");
                            spZone = bands.IndexOf("Z");
                            yy0 = 800000; xx0 = 800000;
                            break;
                        case 'B': //South Polar Grid East of Meridian
                            k0 = bands.IndexOf("A");
                            k1 = bands.IndexOf("R");
                            spZone = bands.IndexOf("Z");
                            yy0 = 2000000; xx0 = 800000;
                            break;
                        default:
                            throw new Exception();
                    }

                    // Rejects columns outside the range, the column letters D, E, M, N, V and W,
                    // and rows beyond spZone. A column letter not in bands has index -1 and fails
                    // the lower bound, and input shorter than three letters throws on indexing.
                    if (bands.IndexOf(koo1[1]) < k0 ||
                        bands.IndexOf(koo1[1]) > k1 ||
                        bands.IndexOf(koo1[1]) == bands.IndexOf("D") ||
                        bands.IndexOf(koo1[1]) == bands.IndexOf("E") ||
                        bands.IndexOf(koo1[1]) == bands.IndexOf("M") ||
                        bands.IndexOf(koo1[1]) == bands.IndexOf("N") ||
                        bands.IndexOf(koo1[1]) == bands.IndexOf("V") ||
                        bands.IndexOf(koo1[1]) == bands.IndexOf("W") ||
                        bands.IndexOf(koo1[2]) > spZone)
                    {
                        throw new Exception();
                    }

                    double x0, z0;
                    x0 = bands.IndexOf(koo1[2]) * 100000 + xx0;
                    z0 = (bands.IndexOf(koo1[1]) - k0) * 100000 + yy0;
                    // Each skipped pair of column letters takes 200000 off, which keeps the
                    // columns contiguous. With a range starting at A the skipped pairs are D,E
                    // after C and M,N after L; with a range starting at J they are M,N and then
                    // V,W. E.g. "ZGB": z0 = 6 * 100000 + 2000000 = 2600000, minus 200000 because G
                    // comes after C, giving 2400000; x0 = 1 * 100000 + 1300000 = 1400000.
                    if (k0 != 0)
                    {
                        if (bands.IndexOf(koo1[1]) > bands.IndexOf("L"))
                        {
                            z0 -= 200000;
                        }
                        if (bands.IndexOf(koo1[1]) > bands.IndexOf("U"))
                        {
                            z0 -= 200000;
                        }
                    }
                    else
                    {
                        if (bands.IndexOf(koo1[1]) > bands.IndexOf("C"))
                        {
                            z0 -= 200000;
                        }
                        if (bands.IndexOf(koo1[1]) > bands.IndexOf("L"))
                        {
                            z0 -= 200000;
                        }
                    }

                    // Zone shows the polar letter, a space and the two square letters, e.g. "Z
                    // GB".
                    Zone = koo1.Substring(0,1) + " " + koo1.Substring(1);

                    // The column offset goes to east and the row offset goes to north.
                    east += z0;
                    north += x0;

                }
            }
            catch (Exception)
            {
                // Every output is cleared on any failure, including index errors from input that
                // is too short.
                Zone = ""; east = double.NaN; north = double.NaN;
                return false;
            }

            return true;        
        }

        /// <summary>
        /// Parses a decimal angle with either separator and reduces it with %, which keeps the
        /// sign: -370 becomes -10 and 370 becomes 10. The result is stored scaled by
        /// par.nach_rad[0].
        /// </summary>
        public bool GradParse(string input, out double output)
        {
            try
            {
                input = input.Replace(',', '.');
                input = input.Replace(" ", "");
                output = double.Parse(input, nFEn);
                output %= 360;
                output *= par.nach_rad[0];
            }
            catch (Exception)
            {
                output = double.NaN;
                return false;
            }

            return true;
        }

        /// <summary>
        /// Reverses GradParse's scaling by multiplying by par.von_rad[0], then rounds and prints
        /// with nachKomma decimals.
        /// </summary>
        public string ToGradString(double input, int nachKomma)
        {
            if (double.IsNaN(input)) { return double.NaN.ToString(); }

            input = par.Round(input * par.von_rad[0], nachKomma);

            return input.ToString("f" + nachKomma.ToString(), nFEn);
        }

        /// <summary>
        /// Accepts degrees and minutes either as separate tokens ("8 15.5") or packed, where the
        /// last two integer digits are minutes: "4730.5" gives 47 and 30.5, so 47.508333. A minus
        /// anywhere makes the whole value negative. Plain decimal degrees such as "47.5" have only
        /// two integer digits and are rejected.
        /// </summary>
        public bool GradMinParse(string input, out double output)
        {
            int pos;
            int dez;
            string[] splitted;
            string[] parts;

            try
            {
                dez = 1;

                output = 0;
                input = input.Replace(',', '.');
                input = input.Trim();

                // Every '-' is removed and the sign is applied once at the end, so the minutes
                // take the same sign as the degrees.
                if (input.IndexOf('-') > -1)
                {
                    input = input.Replace("-", "");
                    dez = -1;
                }

                parts = input.Split(' ');
                splitted = new string[2];

                // Takes the first two non-empty tokens, so repeated spaces are skipped and any
                // further tokens are ignored; a degree token longer than three characters fails.
                if (parts.Length > 1)
                {
                    int x = 0;
                    foreach (string y in parts)
                    {
                        if (y != "")
                        {
                            splitted[x] = y;
                            x++;
                        }
                        if (x == 2) { break; }
                    }
                    if (x == 1) { splitted[1] = "0"; }
                    if (x == 0 || splitted[0].Length > 3) { throw new Exception(); }
                }
                else
                {
                    // In the packed form the integer part must have three to five digits, the last
                    // two being minutes; fewer than three fails. E.g. "12345" gives degrees 123
                    // and minutes 45.
                    pos = 0;
                    pos = input.IndexOf('.');

                    if (pos == -1) { pos = input.Length; }
                    if (pos > 5) { throw new Exception(); }

                    if (pos > 2)
                    {
                        splitted[0] = input.Substring(0, pos - 2);
                        splitted[1] = input.Substring(pos - 2);
                    }
                    else
                    {
                        throw new Exception();
                    }
                }

                // Minutes are added as sixtieths of a degree before the sign is applied.
                output = (double.Parse(splitted[0], nFEn) + double.Parse(splitted[1], nFEn) / 60) * dez;

                // Same reduction and scaling as GradParse.
                output %= 360;
                output *= par.nach_rad[0];
            }
            catch (Exception)
            {
                output = double.NaN;
                return false;
            }

            return true;
        }

        /// <summary>
        /// Splits the absolute angle into whole degrees, whole minutes and the minute fraction,
        /// rounds the fraction, and carries upward when rounding reaches a whole minute. E.g.
        /// 47.9999999 with 2 decimals gives 47, 59 and about 0.99994; that rounds to 1.00, carries
        /// to 48 and 00, and prints "48 00.00".
        /// </summary>
        public string ToGradMinString(double input, int nachKomma)
        {
            if (double.IsNaN(input)) { return double.NaN.ToString(); }

            string sign = "";

            if (input < 0) 
            {
                sign = "-";
                input *= -1;
            }

            input *= par.von_rad[0];

            int deg = (int)input;
            int min = (int)((input - deg) * 60);
            double min2 = ((input - deg) * 60) - min;

            if ((min2 = par.Round(min2, nachKomma)) >= 1)
            {
                min2--;
                if ((min = min + 1) >= 60)
                {
                    min -= 60;
                    if ((deg = deg + 1) >= 360)
                    {
                        deg -= 360;
                    }
                }
            }

            // PadLeft(3) puts one space before the two-digit minutes. TrimStart('0') drops the
            // zero before the decimal point so the fraction attaches to the minutes; with 0
            // decimals it removes the fraction entirely.
            return sign + deg.ToString() + min.ToString("d2").PadLeft(3) + min2.ToString("f" + nachKomma.ToString(), nFEn).TrimStart('0');
        }

        /// <summary>
        /// Reads GEOREF input. koo1 has four letters: two 15-degree block letters, then two
        /// 1-degree letters, longitude first in each pair. koo2 holds longitude minutes, then
        /// latitude minutes, with equal digit counts. The results are shifted into -180..180 and
        /// -90..90 and scaled by par.nach_rad[0]; breite is the first out parameter.
        /// </summary>
        public bool GeorefParse(string koo1, string koo2, out double breite, out double laenge) 
        {
            try
            {
                string quads = "ABCDEFGHJKLMNPQRSTUVWXYZ";
                koo1 = koo1.Replace(" ", "");
                koo1 = koo1.ToUpper();
                if (koo1.Length != 4) { throw new Exception(); }
                
                koo2 = koo2.Replace(" ", "");
                if (koo2.Length % 2 == 1) { throw new Exception(); }
                laenge = int.Parse(koo2.Substring(0, koo2.Length / 2));
                breite = int.Parse(koo2.Substring(koo2.Length / 2));

                // Beyond two digits per half, the extra digits are decimals of minutes: "12345678"
                // splits into 1234 and 5678, which are divided by 10^2 to give 12.34 and 56.78
                // minutes.
                if (koo2.Length > 4)
                {
                    laenge /= Math.Pow(10, ((koo2.Length-4) / 2));
                    breite /= Math.Pow(10, ((koo2.Length-4) / 2));
                }
                laenge /= 60;
                breite /= 60;

                // E.g. "MKPG" with "1234": M is index 11 and P is 13, so the longitude is 165 + 13
                // + 12/60 = 178.2. K is 9 and G is 6, so the latitude is 135 + 6 + 34/60 =
                // 141.5667. After the shift these become -1.8 and 51.5667.
                laenge += (quads.IndexOf(koo1[0]) * 15);
                breite += (quads.IndexOf(koo1[1]) * 15);
                laenge += (quads.IndexOf(koo1[2]));
                breite += (quads.IndexOf(koo1[3]));
                laenge %= 360;
                breite %= 180;
                laenge -= 180;
                breite -= 90;

                laenge *= par.nach_rad[0];
                breite *= par.nach_rad[0];

                return true;
            }
            catch
            {
                breite = double.NaN;
                laenge = double.NaN;

                return false;
            }
        }
        /// <summary>
        /// Reverses GeorefParse, with koo1 as longitude and koo2 as latitude. They are shifted by
        /// Math.PI and Math.PI / 2 before scaling by par.von_rad[0], which makes them non-negative.
        /// The four letters are built into Zone, and the minutes are returned with three decimals
        /// as two five-digit groups: 12.345 and 34 minutes give "12345 34000".
        /// </summary>
        public string GeorefString(double koo1, double koo2, out string Zone) 
        {
            if (double.IsNaN(koo1) || double.IsNaN(koo2)) 
            {
                Zone = "";
                return double.NaN.ToString();
            }

            string quads = "ABCDEFGHJKLMNPQRSTUVWXYZ";
            koo1 = (koo1 + Math.PI) * par.von_rad[0];
            koo2 = (koo2 + (Math.PI / 2)) * par.von_rad[0];
            koo1 %= 360;
            // A latitude at the top edge is held just under 180, so deg_b / 15 stays a valid
            // letter index.
            if (koo2 >= 180) { koo2 = 179.9999; }

            int deg_l = (int)koo1;
            int min_l = (int)((koo1 - deg_l) * 60);
            double min2_l = ((koo1 - deg_l) * 60) - min_l;
            // Minute fractions are rounded to three decimals with the same carry as
            // ToGradMinString, matching the three digits printed below.
            if ((min2_l = par.Round(min2_l, 3)) >= 1)
            {
                min2_l--;
                if ((min_l = min_l + 1) >= 60)
                {
                    min_l -= 60;
                    if ((deg_l = deg_l + 1) >= 360)
                    {
                        deg_l -= 360;
                    }
                }
            }

            int deg_b = (int)koo2;
            int min_b = (int)((koo2 - deg_b) * 60);
            double min2_b = ((koo2 - deg_b) * 60) - min_b;
            if ((min2_b = par.Round(min2_b, 3)) >= 1)
            {
                min2_b--;
                if ((min_b = min_b + 1) >= 60)
                {
                    min_b -= 60;
                    if ((deg_b = deg_b + 1) >= 360)
                    {
                        deg_b -= 360;
                    }
                }
            }


            // deg / 15 gives the 15-degree block letter, and deg % 15 gives the 1-degree letter
            // within that block.
            Zone = "";
            Zone += quads.Substring(deg_l / 15, 1);
            Zone += quads.Substring(deg_b / 15, 1);
            deg_l %= 15;
            deg_b %= 15;
            Zone += quads.Substring(deg_l, 1);
            Zone += quads.Substring(deg_b, 1);

            string output = min_l.ToString("d2");
            // The minute fraction becomes three digits by truncating it to thousandths.
            output += ((int)(min2_l * 1000)).ToString("d3");
            output += " " + min_b.ToString("d2");
            output += ((int)(min2_b * 1000)).ToString("d3");

            return output;
        }

        /// <summary>
        /// Works like GradMinParse with seconds as a third part. Parts may be separate tokens, or
        /// packed with two minute digits and then the seconds before the point: "473015.5" gives
        /// 47, 30 and 15.5, so 47.504306.
        /// </summary>
        public bool GradMinSekParse(string input, out double output)
        {
            int pos;
            int dez;
            string[] splitted;
            string[] parts;

            try
            {
                dez = 1;

                output = 0;
                input = input.Replace(',', '.');
                input = input.Trim();

                if (input.IndexOf('-') > -1)
                {
                    input = input.Replace("-", "");
                    dez = -1;
                }

                parts = input.Split(' ');
                splitted = new string[3];

                // Up to three non-empty tokens are used, and missing seconds default to "0".
                if (parts.Length > 1)
                {
                    int x = 0;
                    foreach (string y in parts)
                    {
                        if (y != "")
                        {
                            splitted[x] = y;
                            x++;
                        }
                        if (x == 3) { break; }
                    }
                    if (x == 1) { splitted[1] = "0"; splitted[2] = "0"; }
                    if (x == 2) { splitted[2] = "0"; }
                    if (x == 0 || splitted[0].Length > 3) { throw new Exception(); }
                }
                else
                {
                    // The packed form needs five to seven integer digits; the seconds part keeps
                    // its decimal fraction.
                    pos = 0;
                    pos = input.IndexOf('.');

                    if (pos == -1) { pos = input.Length; }
                    if (pos > 7) { throw new Exception(); }

                    if (pos > 4)
                    {
                        splitted[0] = input.Substring(0, pos - 4);
                        splitted[1] = input.Substring(pos - 4, 2);
                        splitted[2] = input.Substring(pos - 2);
                    }
                    else
                    {
                        throw new Exception();
                    }
                }

                output = (double.Parse(splitted[0], nFEn) + double.Parse(splitted[1], nFEn) / 60 + double.Parse(splitted[2], nFEn) / 3600) * dez;

                output %= 360;
                output *= par.nach_rad[0];
            }
            catch (Exception)
            {
                output = double.NaN;
                return false;
            }

            return true;
        }

        /// <summary>
        /// Works like ToGradMinString one level further: the rounded second fraction can carry into
        /// seconds, minutes and degrees in turn. E.g. 59.9996 seconds with 3 decimals rounds up
        /// into the next minute.
        /// </summary>
        public string ToGradMinSekString(double input, int nachKomma)
        {
            string sign;
            int deg, min, sek;
            double sek2;
            if (double.IsNaN(input)) { return double.NaN.ToString(); }

            sign = "";

            if (input < 0) 
            {
                sign = "-";
                input *= -1;
            }

            input *= par.von_rad[0];

            deg = (int)input;
            min = (int)((input - deg) * 60);
            sek = (int)(((input - deg) * 60 - min) * 60);
            sek2 = (((input - deg) * 60 - min) * 60) - sek;

            if ((sek2 = par.Round(sek2, nachKomma)) >= 1)
            {
                sek2--;
                if ((sek = sek + 1) >= 60)
                {
                    sek -= 60;
                    if ((min = min + 1) >= 60)
                    {
                        min -= 60;
                        if ((deg = deg + 1) >= 360)
                        {
                            deg -= 360;
                        }
                    }
                }
            }

            return sign + deg.ToString() + min.ToString("d2").PadLeft(3) + sek.ToString("d2").PadLeft(3) + sek2.ToString("f" + nachKomma.ToString(), nFEn).TrimStart('0');
        }

        /// <summary>
        /// Builds a koordinate from three texts. The unit selects angle parsing; for metres, the
        /// projection selects which zone parser reads E_B_X. Any failure returns a koordinate built
        /// like the start value, with an empty zone and NaN values, so callers check its fields for
        /// NaN.
        /// </summary>
        public koordinate KooParse(int datum, Proj projektion, Einheit einheit, string E_B_X, string N_L_Y, string Hoehe_Z)
        {
            koordinate rein;
            bool go;

            try
            {
                // Start value with an empty zone and NaN values; the out arguments then fill its
                // fields one at a time.
                rein = new koordinate(datum, projektion, "", double.NaN, double.NaN, double.NaN);
                go = false;

                switch (einheit)
                {
                    case Einheit.Meter:
                        switch (projektion)
                        {
                            // Each case overwrites go, so only the last parse in that case sets
                            // it. An earlier failure leaves NaN in its field, which the check
                            // after the switch refuses.
                            case Proj.Geozentrisch:
                                // Geocentric input keeps the text order: the first text goes to
                                // N_B_H_X and the second to E_L_R_Y, the order in which
                                // ToKooString prints them.
                                go = MeterParse(E_B_X, out rein.N_B_H_X);
                                go = MeterParse(N_L_Y, out rein.E_L_R_Y);
                                go = MeterParse(Hoehe_Z, out rein.Hoehe_Z);
                                break;
                            case Proj.LV03:
                            case Proj.LV95:
                                // Here the first text is stored in E_L_R_Y and the second in
                                // N_B_H_X; ToKooString prints E_L_R_Y first, so the text order
                                // survives a round trip.
                                go = MeterParse(N_L_Y, out rein.N_B_H_X);
                                go = MeterParse(E_B_X, out rein.E_L_R_Y);
                                go = MeterParse(Hoehe_Z, out rein.Hoehe_Z);
                                break;
                            case Proj.Krovak:
                                go = MeterParse(N_L_Y, out rein.N_B_H_X);
                                go = MeterParse(E_B_X, out rein.E_L_R_Y);
                                go = MeterParse(Hoehe_Z, out rein.Hoehe_Z);
                                break;
                            case Proj.GK3Grad:
                                // Zoned projections read both zone and easting from the first
                                // text; the zone string is kept in rein.Zone for formatting.
                                go = GK_RParse(E_B_X, out rein.Zone, out rein.E_L_R_Y);
                                go = MeterParse(N_L_Y, out rein.N_B_H_X);
                                go = MeterParse(Hoehe_Z, out rein.Hoehe_Z);
                                break;
                            case Proj.GK6Grad:
                                go = GK_RParse(E_B_X, out rein.Zone, out rein.E_L_R_Y);
                                go = MeterParse(N_L_Y, out rein.N_B_H_X);
                                go = MeterParse(Hoehe_Z, out rein.Hoehe_Z);
                                break;
                            case Proj.AT_TM:
                            case Proj.BMN:
                                go = AT_TMParse(E_B_X, out rein.Zone, out rein.E_L_R_Y);
                                go = MeterParse(N_L_Y, out rein.N_B_H_X);
                                go = MeterParse(Hoehe_Z, out rein.Hoehe_Z);
                                break;
                            case Proj.UTM:
                                go = UTM_EParse(E_B_X, out rein.Zone, out rein.E_L_R_Y);
                                go = MeterParse(N_L_Y, out rein.N_B_H_X);
                                go = MeterParse(Hoehe_Z, out rein.Hoehe_Z);
                                break;
                            case Proj.MGRS:
                                // MGRS parses both texts together, letters then digits, and fills
                                // easting and northing in one call.
                                go = MGRS_Parse(E_B_X, N_L_Y, out rein.Zone, out rein.E_L_R_Y, out rein.N_B_H_X);
                                go = MeterParse(Hoehe_Z, out rein.Hoehe_Z);
                                break;
                        }
                        // A metre unit with a projection not listed above leaves go false and
                        // fails here.
                        if (!go) { throw new Exception(); }
                        break;
                    case Einheit.Grad:
                        // Angle units store the first text in N_B_H_X and the second in E_L_R_Y.
                        go = GradParse(E_B_X, out rein.N_B_H_X);
                        go = GradParse(N_L_Y, out rein.E_L_R_Y);
                        go = MeterParse(Hoehe_Z, out rein.Hoehe_Z);
                        break;
                    case Einheit.GradMin:
                        // GEOREF replaces degree-minute parsing: the first text holds the letters
                        // and the second the minute digits.
                        if (projektion == Proj.GEOREF)
                            go = GeorefParse(E_B_X, N_L_Y, out rein.N_B_H_X, out rein.E_L_R_Y);
                        else 
                        {
                            go = GradMinParse(E_B_X, out rein.N_B_H_X);
                            go = GradMinParse(N_L_Y, out rein.E_L_R_Y);
                        }
                        go = MeterParse(Hoehe_Z, out rein.Hoehe_Z);
                        break;
                    case Einheit.GradMinSek:
                        go = GradMinSekParse(E_B_X, out rein.N_B_H_X);
                        go = GradMinSekParse(N_L_Y, out rein.E_L_R_Y);
                        go = MeterParse(Hoehe_Z, out rein.Hoehe_Z);
                        break;
                }

                // Every branch ends with the height parse, so the height text must parse too; the
                // NaN tests catch an earlier parse that failed.
                if (!go || double.IsNaN(rein.E_L_R_Y) || double.IsNaN(rein.N_B_H_X)) { throw new Exception(); }

                return rein;
            }
            catch
            {
                return new koordinate(datum, projektion, "", double.NaN, double.NaN, double.NaN);
            }
        }

        /// <summary>
        /// Formats a koordinate as three strings in the order KooParse reads them. nachkomma is the
        /// number of decimals for metres; degrees get six more, minutes four more and seconds two
        /// more, so 2 gives 8, 6 and 4. NaN in either horizontal value, or any exception, yields
        /// three NaN strings.
        /// </summary>
        public string[] ToKooString (koordinate rein, Einheit einheit, int nachkomma) 
        {
            string[] output = new string[3];
            int nachkomma_Grad;
            int nachkomma_Andere;
            string[] output2;
            

            try
            {
                if (double.IsNaN(rein.E_L_R_Y) || double.IsNaN(rein.N_B_H_X)) { throw new Exception(); }
                nachkomma_Grad = nachkomma + 6;
                nachkomma_Andere = nachkomma;

                switch (rein.Projektion)
                {
                    case Proj.Geodaetisch:
                        switch (einheit)
                        {
                            case Einheit.GradMin:
                                output[0] = ToGradMinString(rein.N_B_H_X, nachkomma_Grad - 2);
                                output[1] = ToGradMinString(rein.E_L_R_Y, nachkomma_Grad - 2);
                                output[2] = ToMeterString(rein.Hoehe_Z, nachkomma_Andere);
                                break;
                            case Einheit.GradMinSek:
                                output[0] = ToGradMinSekString(rein.N_B_H_X, nachkomma_Grad - 4);
                                output[1] = ToGradMinSekString(rein.E_L_R_Y, nachkomma_Grad - 4);
                                output[2] = ToMeterString(rein.Hoehe_Z, nachkomma_Andere);
                                break;
                            default:
                                output[0] = ToGradString(rein.N_B_H_X, nachkomma_Grad);
                                output[1] = ToGradString(rein.E_L_R_Y, nachkomma_Grad);
                                output[2] = ToMeterString(rein.Hoehe_Z, nachkomma_Andere);
                                break;
                        }
                        break;
                    case Proj.GEOREF:
                        // GeorefString writes the letters into rein.Zone, which then becomes the
                        // first string.
                        output[1] = GeorefString(rein.E_L_R_Y, rein.N_B_H_X, out rein.Zone);
                        output[0] = rein.Zone;
                        output[2] = ToMeterString(rein.Hoehe_Z, nachkomma_Andere);
                        break;
                    case Proj.Geozentrisch:
                        output[0] = ToMeterString(rein.N_B_H_X, nachkomma_Andere);
                        output[1] = ToMeterString(rein.E_L_R_Y, nachkomma_Andere);
                        output[2] = ToMeterString(rein.Hoehe_Z, nachkomma_Andere);
                        break;
                    case Proj.LV03:
                    case Proj.LV95:
                        output[0] = ToMeterString(rein.E_L_R_Y, nachkomma_Andere);
                        output[1] = ToMeterString(rein.N_B_H_X, nachkomma_Andere);
                        output[2] = ToMeterString(rein.Hoehe_Z, nachkomma_Andere);
                        break;
                    case Proj.Krovak:
                        output[0] = ToMeterString(rein.E_L_R_Y, nachkomma_Andere);
                        output[1] = ToMeterString(rein.N_B_H_X, nachkomma_Andere);
                        output[2] = ToMeterString(rein.Hoehe_Z, nachkomma_Andere);
                        break;
                    case Proj.GK3Grad:
                        // The zone is written directly before the easting with no space, unlike
                        // the GK6Grad case.
                        output[0] = rein.Zone + ToMeterString(rein.E_L_R_Y, nachkomma_Andere);
                        output[1] = ToMeterString(rein.N_B_H_X, nachkomma_Andere);
                        output[2] = ToMeterString(rein.Hoehe_Z, nachkomma_Andere);
                        break;
                    case Proj.GK6Grad:
                        output[0] = rein.Zone + " " + ToMeterString(rein.E_L_R_Y, nachkomma_Andere);
                        output[1] = ToMeterString(rein.N_B_H_X, nachkomma_Andere);
                        output[2] = ToMeterString(rein.Hoehe_Z, nachkomma_Andere);
                        break;
                    case Proj.AT_TM:
                    case Proj.BMN:
                        output[0] = rein.Zone + " " + ToMeterString(rein.E_L_R_Y, nachkomma_Andere);
                        output[1] = ToMeterString(rein.N_B_H_X, nachkomma_Andere);
                        output[2] = ToMeterString(rein.Hoehe_Z, nachkomma_Andere);
                        break;
                    case Proj.UTM:
                        // Drops the trailing " ??" that UTM_EParse appended to the zone; a zone
                        // shorter than three characters throws and gives NaN strings.
                        output[0] = rein.Zone.Substring(0,(rein.Zone.Length - 3)) + " " + ToMeterString(rein.E_L_R_Y, nachkomma_Andere);
                        output[1] = ToMeterString(rein.N_B_H_X, nachkomma_Andere);
                        output[2] = ToMeterString(rein.Hoehe_Z, nachkomma_Andere);
                        break;
                    case Proj.MGRS:
                        output[0] = rein.Zone;
                        // Only the position inside the 100 km square is printed, as five digits
                        // each, which removes the square offsets that MGRS_Parse added; the square
                        // letters are in Zone.
                        output[1] = ((par.Round(rein.E_L_R_Y) % 100000).ToString("d5") + " " + (par.Round(rein.N_B_H_X) % 100000).ToString("d5"));
                        output[2] = ToMeterString(rein.Hoehe_Z, nachkomma_Andere);
                        break;
                    default:
                        // Projections without a formatter give "0" strings rather than NaN.
                        output[0] = "0";
                        output[1] = "0";
                        output[2] = "0";
                        break;
                }

                return output;
            }
            catch
            {
                output2 = new string[3];
                output2[0] = double.NaN.ToString();
                output2[1] = double.NaN.ToString();
                output2[2] = double.NaN.ToString();
                return output2;
            }

        }
    }
}
