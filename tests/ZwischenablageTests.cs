/*
 * Drives the main window through its copy and paste buttons: pasting before any copy changes
 * nothing, target fields copied after a UTM conversion paste unchanged into the source boxes, and
 * converting them back to degrees lands near the original point.
 */
using System.Windows.Forms;
using Xunit;

namespace KooFind.Tests
{
    public class ZwischenablageTests
    {
        [Fact]
        public void KopierenUndEinfuegenUeberDasFenster()
        {
            using (Hauptfenster fenster = new Hauptfenster())
            {
                fenster.Show();
                // Nothing copied yet: Einfügen leaves the boxes as they are.
                FensterTests.Quelle(fenster, 0, Proj.Geodaetisch, Einheit.Grad, "50", "9", "100");
                FensterTests.Suche<Button>(fenster, "Einfügen").PerformClick();
                Assert.Equal("50", FensterTests.Suche<TextBox>(fenster, "quelle1").Text);
                Assert.Equal("100", FensterTests.Suche<TextBox>(fenster, "quelle3").Text);

                FensterTests.Ziel(fenster, 0, Proj.UTM, Einheit.Meter);
                FensterTests.Suche<Button>(fenster, "Umrechnen").PerformClick();
                string[] utm = FensterTests.Zielfelder(fenster);
                FensterTests.Suche<Button>(fenster, "Kopieren").PerformClick();
                // Emptying the source boxes first means the next assertion can only pass if the
                // pasted text came from the copy, not from leftover input.
                FensterTests.Quelle(fenster, 0, Proj.UTM, Einheit.Meter, "", "", "");
                FensterTests.Suche<Button>(fenster, "Einfügen").PerformClick();
                Assert.Equal(utm, new string[] { FensterTests.Suche<TextBox>(fenster, "quelle1").Text, FensterTests.Suche<TextBox>(fenster, "quelle2").Text, FensterTests.Suche<TextBox>(fenster, "quelle3").Text });

                FensterTests.Ziel(fenster, 0, Proj.Geodaetisch, Einheit.Grad);
                FensterTests.Suche<Button>(fenster, "Umrechnen").PerformClick();
                // Strings are compared exactly, so this pins both the output formatting and the
                // drift from 50 in the eighth decimal after the round trip.
                Assert.Equal(new string[] { "49.99999998", "9.00000000", "100.00" }, FensterTests.Zielfelder(fenster));
            }
        }
    }
}
