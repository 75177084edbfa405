/*
 * Converts latitudes of ±85° to UTM text, which for these points carries a letter-only zone, and
 * back to degrees through the same Parser and Rechnen calls the window makes.
 */
using Xunit;

namespace KooFind.Tests
{
    public class PolarTests
    {
        // Source text to UTM text and back, as the window joins Parser and Rechnen.
        [Theory]
        [InlineData("85", "30", "Z", 2277728.70, 1518959.78)]
        [InlineData("85", "-30", "Y", 1722271.30, 1518959.78)]
        [InlineData("-85", "30", "B", 2277728.70, 2481040.22)]
        public void PolarGridBothWays(string b, string l, string zone, double east, double north)
        {
            Parser p = new Parser();
            koordinate q = p.KooParse(0, Proj.Geodaetisch, Einheit.Grad, b, l, "0");
            string[] utm = p.ToKooString(new Rechnen().Umrech(q, 0, Proj.UTM, false), Einheit.Meter, 2);
            // The zone is the text before the first space of the easting.
            string[] teile = utm[0].Split(' ');
            Assert.Equal(zone, teile[0]);
            Assert.Equal(east, double.Parse(teile[1], Parser.nFEn), 2);
            // The rows mirror about 2000000: eastings 2277728.70 and 1722271.30 sum to 4000000, as
            // do northings 1518959.78 and 2481040.22.
            Assert.Equal(north, double.Parse(utm[1], Parser.nFEn), 2);

            koordinate z = p.KooParse(0, Proj.UTM, Einheit.Meter, utm[0], utm[1], utm[2]);
            string[] zurueck = p.ToKooString(new Rechnen().Umrech(z, 0, Proj.Geodaetisch, false), Einheit.Grad, 2);
            Assert.Equal(double.Parse(b), double.Parse(zurueck[0], Parser.nFEn), 7);
            Assert.Equal(double.Parse(l), double.Parse(zurueck[1], Parser.nFEn), 7);
        }
    }
}
