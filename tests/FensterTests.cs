/*
 * Helpers here find controls by name and fill the source and target blocks through the same list
 * indices the window uses; the other window tests call them too. Parallel runs are turned off, as
 * these tests open windows and change the static Settings.
 */
using System.Windows.Forms;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

namespace KooFind.Tests
{
    /// <summary>
    /// Drives the main window as a user would; needs a display (xvfb-run).
    /// </summary>
    public class FensterTests
    {
        internal static T Suche<T>(Form fenster, string name) where T : Control
        {
            // Searches nested controls too and takes the first match; with no match the empty
            // array is indexed and throws.
            return (T)fenster.Controls.Find(name, true)[0];
        }

        internal static void Quelle(Form fenster, int datum, Proj proj, Einheit einheit, string a, string b, string h)
        {
            Suche<ComboBox>(fenster, "quelleDatum").SelectedIndex = datum;
            // Minus one because the window's projection list leaves out the first Proj name.
            Suche<ComboBox>(fenster, "quelleProj").SelectedIndex = (int)proj - 1;
            Suche<ComboBox>(fenster, "quelleEinheit").SelectedIndex = (int)einheit;
            Suche<TextBox>(fenster, "quelle1").Text = a;
            Suche<TextBox>(fenster, "quelle2").Text = b;
            Suche<TextBox>(fenster, "quelle3").Text = h;
        }

        internal static void Ziel(Form fenster, int datum, Proj proj, Einheit einheit)
        {
            Suche<ComboBox>(fenster, "zielDatum").SelectedIndex = datum;
            Suche<ComboBox>(fenster, "zielProj").SelectedIndex = (int)proj - 1;
            Suche<ComboBox>(fenster, "zielEinheit").SelectedIndex = (int)einheit;
        }

        internal static string[] Zielfelder(Form fenster)
        {
            return new string[] { Suche<TextBox>(fenster, "ziel1").Text, Suche<TextBox>(fenster, "ziel2").Text, Suche<TextBox>(fenster, "ziel3").Text };
        }

        [Fact]
        public void UmrechnenZeigtZielkoordinate()
        {
            using (Hauptfenster fenster = new Hauptfenster())
            {
                fenster.Show();
                Quelle(fenster, 0, Proj.Geodaetisch, Einheit.Grad, "50", "9", "100");
                Ziel(fenster, 1, Proj.GK3Grad, Einheit.Meter);
                Suche<Button>(fenster, "Umrechnen").PerformClick();
                // Datum 1 with GK3Grad in metres gives the same figures as the DHDN case of the
                // conversion chain tests.
                Assert.Equal(new string[] { "3500074.53", "5540407.11", "50.74" }, Zielfelder(fenster));
            }
        }
    }
}
