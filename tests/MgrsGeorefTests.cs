using Xunit;

namespace KooFind.Tests
{
    public class MgrsGeorefTests
    {
        private static string[] Umrechnen(int datum, Proj proj, Einheit einheit, string a, string b, string h, int zieldat, Proj zielproj, Einheit zieleinheit)
        {
            return UmrechnenTests.Umrechnen(datum, proj, einheit, new string[] { a, b, h }, zieldat, zielproj, zieleinheit, false);
        }

        // The digits are metres in the 100 km square, scaled by how many there are per half.
        [Theory]
        [InlineData("00000 38631", "32U 500000.00", "5538631.00")]
        [InlineData("01234 38631", "32U 501234.00", "5538631.00")]
        [InlineData("12 38", "32U 512000.00", "5538000.00")]
        public void MgrsDigitsScaledByCount(string ziffern, string ost, string nord)
        {
            string[] utm = Umrechnen(0, Proj.MGRS, Einheit.Meter, "32UNA", ziffern, "0", 0, Proj.UTM, Einheit.Meter);
            Assert.Equal(ost, utm[0]);
            Assert.Equal(nord, utm[1]);
        }

        // Column Z and row V are the 24th and 20th letters.
        [Theory]
        [InlineData("53.3", "15", "33U WV")]
        [InlineData("0.5", "17.9", "33N ZA")]
        public void MgrsSquareLettersAtTheEndOfTheAlphabet(string b, string l, string zone)
        {
            Assert.Equal(zone, Umrechnen(0, Proj.Geodaetisch, Einheit.Grad, b, l, "0", 0, Proj.MGRS, Einheit.Meter)[0]);
        }

        // With a datum change the result keeps the projection asked for.
        [Theory]
        [InlineData(Proj.MGRS, Einheit.Meter, "32U MA", "99925 36225")]
        [InlineData(Proj.GEOREF, Einheit.GradMin, "NKJE", "59938 58702")]
        public void DatumChangeKeepsTargetProjection(Proj zielproj, Einheit einheit, string erst, string zweit)
        {
            string[] erg = Umrechnen(1, Proj.GK3Grad, Einheit.Meter, "3500000", "5538000", "100", 0, zielproj, einheit);
            Assert.Equal(erst, erg[0]);
            Assert.Equal(zweit, erg[1]);
        }

        // An all-zero half (central meridian), a leading zero, row V and column Z.
        [Theory]
        [InlineData(50.0, 9.0)]
        [InlineData(50.0, 9.01)]
        [InlineData(53.3, 15.0)]
        [InlineData(0.5, 17.9)]
        public void MgrsRoundTripWithinOneAndAHalfMetres(double b, double l)
        {
            string[] mgrs = Umrechnen(0, Proj.Geodaetisch, Einheit.Grad, b.ToString(Parser.nFEn), l.ToString(Parser.nFEn), "0", 0, Proj.MGRS, Einheit.Meter);
            string[] zurueck = Umrechnen(0, Proj.MGRS, Einheit.Meter, mgrs[0], mgrs[1], mgrs[2], 0, Proj.Geodaetisch, Einheit.Grad);
            Assert.InRange(UmrechnenTests.Abstand(b, l, zurueck), 0, 1.5);
        }
    }
}
