using Xunit;

namespace KooFind.Tests
{
    /// <summary>
    /// The conversion branches the window reaches, through KooParse, Umrech and ToKooString.
    /// </summary>
    public class UmrechnenTests
    {
        internal static string[] Umrechnen(int datum, Proj proj, Einheit einheit, string[] texte, int zieldat, Proj zielproj, Einheit zieleinheit, bool ueber)
        {
            Parser p = new Parser();
            koordinate q = p.KooParse(datum, proj, einheit, texte[0], texte[1], texte[2]);
            return p.ToKooString(new Rechnen().Umrech(q, zieldat, zielproj, ueber), zieleinheit, 2);
        }

        // Each projection forward with a datum shift and back to WGS84, within the printed precision.
        [Theory]
        [InlineData(Proj.UTM, 1, Einheit.Meter, 50.0, 9.0, 0.05)]
        [InlineData(Proj.GK3Grad, 1, Einheit.Meter, 50.0, 9.0, 0.05)]
        [InlineData(Proj.GK6Grad, 2, Einheit.Meter, 52.0, 11.0, 0.05)]
        [InlineData(Proj.Geodaetisch, 7, Einheit.GradMinSek, 52.0, 13.0, 0.05)]
        [InlineData(Proj.Geozentrisch, 8, Einheit.Meter, 48.0, 2.0, 0.05)]
        [InlineData(Proj.MGRS, 8, Einheit.Meter, 48.0, 2.0, 1.0)]
        [InlineData(Proj.GEOREF, 1, Einheit.GradMin, 50.0, 9.0, 2.0)]
        [InlineData(Proj.AT_TM, 9, Einheit.Meter, 47.5, 13.5, 0.05)]
        [InlineData(Proj.BMN, 9, Einheit.Meter, 47.5, 10.5, 0.05)]
        [InlineData(Proj.LV03, 10, Einheit.Meter, 46.95, 7.44, 0.05)]
        [InlineData(Proj.LV95, 11, Einheit.Meter, 46.5, 9.0, 0.05)]
        [InlineData(Proj.Krovak, 12, Einheit.Meter, 50.0, 14.5, 0.05)]
        public void JedeProjektionHinUndZurueck(Proj proj, int datum, Einheit einheit, double b, double l, double meter)
        {
            string[] hin = Umrechnen(0, Proj.Geodaetisch, Einheit.Grad, new string[] { b.ToString(Parser.nFEn), l.ToString(Parser.nFEn), "100" }, datum, proj, einheit, false);
            string[] zurueck = Umrechnen(datum, proj, einheit, hin, 0, Proj.Geodaetisch, Einheit.Grad, false);
            Assert.InRange(Abstand(b, l, zurueck), 0, meter);
            Assert.Equal(100, double.Parse(zurueck[2], Parser.nFEn), 1);
        }

        /// <summary>
        /// Metres on WGS84 from b, l (degrees) to the position printed in degrees.
        /// </summary>
        internal static double Abstand(double b, double l, string[] texte)
        {
            double riwi, entf;
            Assert.True(new RiwiEntf(0, b * par.nach_rad[0], l * par.nach_rad[0],
                double.Parse(texte[0], Parser.nFEn) * par.nach_rad[0], double.Parse(texte[1], Parser.nFEn) * par.nach_rad[0]).Ergebniss(out riwi, out entf));
            return entf;
        }

        // Datum shift with a fixed and with the automatic DHDN datum, and back to WGS84.
        [Theory]
        [InlineData(1, "3500074.53", "5540407.11")]
        [InlineData(-1, "3500075.08", "5540407.37")]
        public void DatumWechselNachDhdn(int zieldat, string rechts, string hoch)
        {
            string[] erg = Umrechnen(0, Proj.Geodaetisch, Einheit.Grad, new string[] { "50", "9", "100" }, zieldat, Proj.GK3Grad, Einheit.Meter, false);
            Assert.Equal(rechts, erg[0]);
            Assert.Equal(hoch, erg[1]);
        }

        [Fact]
        public void DatumWechselVonDhdnNachWgs84()
        {
            string[] erg = Umrechnen(1, Proj.GK3Grad, Einheit.Meter, new string[] { "3500000", "5538000", "100" }, 0, Proj.Geodaetisch, Einheit.GradMinSek, false);
            Assert.Equal("49 58 42.0925", erg[0]);
            Assert.Equal("8 59 56.2586", erg[1]);
        }

        // Override takes the neighbour zone on the point's side of the central meridian.
        [Theory]
        [InlineData(Proj.UTM, false, "32U ")]
        [InlineData(Proj.UTM, true, "33U ")]
        [InlineData(Proj.GK3Grad, false, "3")]
        [InlineData(Proj.GK3Grad, true, "4")]
        public void OverrideNimmtNachbarzone(Proj proj, bool ueber, string anfang)
        {
            string[] erg = Umrechnen(0, Proj.Geodaetisch, Einheit.Grad, new string[] { "50", "10", "0" }, 1, proj, Einheit.Meter, ueber);
            Assert.StartsWith(anfang, erg[0]);
            Assert.Equal(anfang.Length + 9, erg[0].Length);
        }

        // A zone given by one digit alone, as "32" is by two.
        [Fact]
        public void UtmZoneMitEinerZiffer()
        {
            string[] erg = Umrechnen(0, Proj.UTM, Einheit.Meter, new string[] { "5 500000", "5538631", "0" }, 0, Proj.Geodaetisch, Einheit.Grad, false);
            Assert.Equal(new string[] { "50.00000267", "-153.00000000", "0.00" }, erg);
        }

        // A source outside its grid fails before it is projected, so no zone is made from NaN.
        [Fact]
        public void QuelleAusserhalbDesGittersGibtKeineZone()
        {
            koordinate q = new Parser().KooParse(0, Proj.UTM, Einheit.Meter, "32U 950000", "5538631", "0");
            koordinate z = new Rechnen().Umrech(q, 0, Proj.GK3Grad, false);
            Assert.Equal("", z.Zone);
            Assert.True(double.IsNaN(z.E_L_R_Y));
        }

        // A wrong form, an empty box and a unit that does not fit the projection give NaN.
        [Theory]
        [InlineData(Proj.Geodaetisch, Einheit.Grad, "abc")]
        [InlineData(Proj.Geodaetisch, Einheit.Grad, "")]
        [InlineData(Proj.Geodaetisch, Einheit.Meter, "50")]
        public void AbgelehnteEingabeGibtNaN(Proj proj, Einheit einheit, string breite)
        {
            string nan = double.NaN.ToString();
            Assert.Equal(new string[] { nan, nan, nan }, Umrechnen(0, proj, einheit, new string[] { breite, "9", "0" }, 1, Proj.GK3Grad, Einheit.Meter, false));
        }
    }
}
