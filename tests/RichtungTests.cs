/*
 * Tests the direction and distance to the search point as the window shows them and by calling
 * RiwiEntf directly. Angles are turned into and out of radians through entry 0 of the conversion
 * tables.
 */
using System;
using System.Windows.Forms;
using Xunit;

namespace KooFind.Tests
{
    public class RichtungTests
    {
        [Fact]
        public void SuchpunktUndRichtungImFenster()
        {
            using (Hauptfenster fenster = new Hauptfenster())
            {
                fenster.Show();
                FensterTests.Suche<ComboBox>(fenster, "winkel").SelectedIndex = (int)Winkel.grad;
                FensterTests.Quelle(fenster, 0, Proj.Geodaetisch, Einheit.Grad, "52.5", "13.4", "0");
                // Saves 52.5°, 13.4° as the search point in the static Settings.
                FensterTests.Suche<Button>(fenster, "Suchpunkt").PerformClick();
                FensterTests.Quelle(fenster, 0, Proj.Geodaetisch, Einheit.Grad, "50", "9", "0");
                FensterTests.Ziel(fenster, 0, Proj.UTM, Einheit.Meter);
                FensterTests.Suche<Button>(fenster, "Umrechnen").PerformClick();
                Label zeile = FensterTests.Suche<Label>(fenster, "richtung");
                Assert.Contains("46.1433 grad", zeile.Text);
                Assert.Contains("414271 m", zeile.Text);
                // Changing the list alone redraws the line: 46.143319 grad is 51.2704 gon.
                FensterTests.Suche<ComboBox>(fenster, "winkel").SelectedIndex = (int)Winkel.gon;
                Assert.Contains("51.2704 gon", zeile.Text);
                Assert.Equal((int)Winkel.gon, Settings.Winkel);

                // A refused position shows no figures.
                FensterTests.Quelle(fenster, 0, Proj.Geodaetisch, Einheit.Grad, "", "9", "0");
                FensterTests.Suche<Button>(fenster, "Umrechnen").PerformClick();
                Assert.DoesNotMatch("[0-9]", zeile.Text);
            }
        }

        private static double Rad(double grad)
        {
            // Degrees to radians with the factor of entry 0, the same entry the results are turned
            // back with.
            return grad * par.nach_rad[0];
        }

        /// <summary>
        /// Equal points give 0 and 0; one degree along the equator is 111319.491 m, 90° going east
        /// and 270° going west.
        /// </summary>
        [Theory]
        [InlineData(50.0, 9.0, 50.0, 9.0, 0.0, 0.0)]
        [InlineData(0.0, 1.0, 0.0, 2.0, 90.0, 111319.491)]
        [InlineData(0.0, 2.0, 0.0, 1.0, 270.0, 111319.491)]
        [InlineData(50.0, 9.0, 52.5, 13.4, 46.143319, 414271.387)]
        public void RichtungUndEntfernung(double b1, double l1, double b2, double l2, double grad, double meter)
        {
            double riwi, entf;
            Assert.True(new RiwiEntf(0, Rad(b1), Rad(l1), Rad(b2), Rad(l2)).Ergebniss(out riwi, out entf));
            Assert.Equal(grad, riwi * par.von_rad[0], 6);
            Assert.Equal(meter, entf, 3);
        }
    }
}
