/*
 * Checks averaging both through the window's Mitteln and Neu buttons and through chained Mitteln
 * calls, comparing the spread figures s2d, s3d, f50 and f95 and the readings kept.
 */
using System.Windows.Forms;
using Xunit;

namespace KooFind.Tests
{
    public class MittelnTests
    {
        [Fact]
        public void MittelnImFenster()
        {
            using (Hauptfenster fenster = new Hauptfenster())
            {
                fenster.Show();
                FensterTests.Ziel(fenster, 0, Proj.Geodaetisch, Einheit.Grad);
                Label mittel = FensterTests.Suche<Label>(fenster, "mittel");
                FensterTests.Quelle(fenster, 0, Proj.Geodaetisch, Einheit.Grad, "50", "9", "100");
                FensterTests.Suche<Button>(fenster, "Mitteln").PerformClick();
                FensterTests.Quelle(fenster, 0, Proj.Geodaetisch, Einheit.Grad, "50", "9.00001", "100");
                FensterTests.Suche<Button>(fenster, "Mitteln").PerformClick();
                // Two readings 0.00001° of longitude apart at 50° are about 0.717 m apart, so each
                // lies 0.358 m from the mean, which is the median f50, and s2d is the root of
                // 2·0.358² over 1, 0.507.
                Assert.Contains("s2d 0.507 m", mittel.Text);
                Assert.Contains("f50 0.358 m", mittel.Text);
                // A refused position is not added.
                FensterTests.Quelle(fenster, 0, Proj.Geodaetisch, Einheit.Grad, "", "9", "100");
                FensterTests.Suche<Button>(fenster, "Mitteln").PerformClick();
                FensterTests.Quelle(fenster, 0, Proj.Geodaetisch, Einheit.Grad, "50.00001", "9", "102");
                FensterTests.Suche<Button>(fenster, "Mitteln").PerformClick();
                Assert.Equal("3 Messwerte: 50.00000333  9.00000333  100.67\ns2d 0.764 m, s3d 1.385 m\nf50 0.605 m, f95 0.692 m", mittel.Text);

                // Neu empties the readings but leaves the boxes, so the next Mitteln counts the
                // last source again as the only reading.
                FensterTests.Suche<Button>(fenster, "Neu").PerformClick();
                FensterTests.Suche<Button>(fenster, "Mitteln").PerformClick();
                Assert.StartsWith("1 Messwerte: 50.00001000  9.00000000  102.00", mittel.Text);
            }
        }

        // Readings on the equator, x metres east of 0°, so that every distance is exact.
        private static Ergebnisse Reihe(params double[] meter)
        {
            Ergebnisse erg = new Ergebnisse();
            foreach (double x in meter)
                erg = new Mitteln(x / par.Ellipsoid.a[0], 0, 0, System.TimeSpan.Zero, erg).Ergebniss();
            return erg;
        }

        [Fact]
        public void ErsterMesswert()
        {
            Ergebnisse erg = Reihe(5);
            // A single reading has no spread, and maxi is -1.
            Assert.Equal(new double[] { 0, 0, 0, 0, -1 }, new double[] { erg.s2d, erg.s3d, erg.f50, erg.f95, erg.maxi });
            Assert.Single(erg.Messwerte);
        }

        // Distances from the mean, sorted: 0.25 1.25 2.25 3.75 (even) and 0 1 2 3 6 (odd);
        // s2d is the root of their summed squares over n - 1.
        [Theory]
        [InlineData(new double[] { 0, 1, 2, 6 }, 1.75, 3.0, 2.629956)]
        [InlineData(new double[] { 0, 1, 2, 3, 9 }, 2.0, 4.5, 3.535534)]
        public void MedianUnd95ProzentRang(double[] meter, double f50, double f95, double s2d)
        {
            Ergebnisse erg = Reihe(meter);
            // Odd row: the middle of 0 1 2 3 6 is 2. Even row: 1.75 is the mean of 1.25 and 2.25.
            // The f95 values 3.0 and 4.5 are each the mean of the top two distances.
            Assert.Equal(f50, erg.f50, 6);
            Assert.Equal(f95, erg.f95, 6);
            Assert.Equal(s2d, erg.s2d, 6);
        }

        // With no outlier (all readings the same) one of them is dropped all the same.
        [Theory]
        [InlineData(1000)]
        [InlineData(0)]
        public void BeiHundertWirdDerFernsteVerworfen(double ausreisser)
        {
            double[] meter = new double[101];
            meter[1] = ausreisser;
            Ergebnisse erg = Reihe(meter);
            // 101 readings go in and 100 stay; every kept one has longitude 0, so with 1000 the
            // outlier is the one dropped.
            Assert.Equal(100, erg.Messwerte.Count);
            foreach (Messwerte m in erg.Messwerte)
                Assert.Equal(0, m.L);
            Assert.Equal(0, erg.L * par.Ellipsoid.a[0], 6);
            Assert.Equal(0, erg.s2d, 6);
        }
    }
}
