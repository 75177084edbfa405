/*
 * Builds a two-column form in code and sends every action through one chain: Parser.KooParse reads
 * the source controls, Rechnen.Umrech converts the coordinate, and Parser.ToKooString prints it.
 * Each list index maps to a value by a fixed rule. The datum list has a last entry for -1, the
 * projection index is one less than the Proj value, and the unit index is the enum value. The
 * order of list entries therefore matters. The target datum and projection, the angle unit and the
 * search point live in the static Settings and are written with Settings.Update on each change.
 * Mitteln readings build up in erg until Neu replaces it.
 */
using System;
using System.Drawing;
using System.Windows.Forms;

namespace KooFind
{
    /// <summary>
    /// Main window: a typed source coordinate is read by Parser, converted by Rechnen.Umrech and
    /// printed in the target datum, projection and unit. Controls are laid out in code.
    /// </summary>
    public class Hauptfenster : Form
    {
        private ComboBox quelleDatum, quelleProj, quelleEinheit;
        private ComboBox zielDatum, zielProj, zielEinheit;
        private TextBox quelle1, quelle2, quelle3;
        private TextBox ziel1, ziel2, ziel3;
        /// <summary>
        /// Passed as the last argument of Umrech for target conversions; QuelleWgs84 passes false
        /// instead.
        /// </summary>
        private CheckBox zielOverride;
        /// <summary>
        /// Its index is stored as Settings.Winkel and picks both the factor in par.von_rad and the
        /// unit name printed after the direction.
        /// </summary>
        private ComboBox winkel;
        private Label richtung;
        private Label mittel;
        /// <summary>
        /// Readings gathered so far; each Mitteln click hands it to a new Mitteln and keeps the
        /// returned Ergebnisse, and Neu replaces it with an empty one.
        /// </summary>
        private Ergebnisse erg;

        public Hauptfenster()
        {
            Text = "KooFind";
            ClientSize = new Size(520, 385);

            GroupBox quelle = Gruppe("Quelle", 10);
            quelleDatum = Liste(quelle, "quelleDatum", 10, 20, 225, DatumNamen());
            quelleProj = Liste(quelle, "quelleProj", 10, 50, 225, ProjNamen());
            quelleEinheit = Liste(quelle, "quelleEinheit", 10, 80, 225, Enum.GetNames(typeof(Einheit)));
            quelle1 = Feld(quelle, "quelle1", 110, false);
            quelle2 = Feld(quelle, "quelle2", 140, false);
            quelle3 = Feld(quelle, "quelle3", 170, false);
            quelle3.Text = "0";
            quelleDatum.SelectedIndex = 0;
            // The projection list leaves out the first Proj name, so its index is the Proj value
            // less one.
            quelleProj.SelectedIndex = (int)Proj.Geodaetisch - 1;
            // The unit list comes from Enum.GetNames, which orders names by value, so the index
            // equals the Einheit value when the values run 0, 1, 2 without gaps.
            quelleEinheit.SelectedIndex = (int)Einheit.Grad;

            GroupBox ziel = Gruppe("Ziel", 265);
            zielDatum = Liste(ziel, "zielDatum", 10, 20, 225, DatumNamen());
            zielProj = Liste(ziel, "zielProj", 10, 50, 225, ProjNamen());
            zielEinheit = Liste(ziel, "zielEinheit", 10, 80, 225, Enum.GetNames(typeof(Einheit)));
            ziel1 = Feld(ziel, "ziel1", 110, true);
            ziel2 = Feld(ziel, "ziel2", 140, true);
            ziel3 = Feld(ziel, "ziel3", 170, true);
            zielOverride = new CheckBox();
            zielOverride.Name = "zielOverride";
            zielOverride.Text = "Override";
            zielOverride.Location = new Point(10, 198);
            ziel.Controls.Add(zielOverride);
            // The saved target is shown first; only a change made afterwards is saved.
            zielDatum.SelectedIndex = Settings.Datum == -1 ? zielDatum.Items.Count - 1 : Settings.Datum;
            // Settings.Projektion holds the Proj value itself, hence the minus one here and the
            // plus one when it is saved.
            zielProj.SelectedIndex = Settings.Projektion - 1;
            zielEinheit.SelectedIndex = (int)Einheit.Meter;
            // DatumVon turns the last entry back into -1 before it is stored.
            zielDatum.SelectedIndexChanged += delegate
            {
                Settings.Datum = DatumVon(zielDatum);
                Settings.Update();
            };
            zielProj.SelectedIndexChanged += delegate
            {
                Settings.Projektion = zielProj.SelectedIndex + 1;
                Settings.Update();
            };

            // Knopf names each button after its caption, which is how the tests find them.
            Knopf("Umrechnen", 10, 240, new EventHandler(Umrechnen_Click));
            Knopf("Kopieren", 110, 240, new EventHandler(Kopieren_Click));
            Knopf("Einfügen", 210, 240, new EventHandler(Einfuegen_Click));

            Knopf("Suchpunkt", 10, 270, new EventHandler(Suchpunkt_Click));
            winkel = Liste(this, "winkel", 110, 270, 90, Enum.GetNames(typeof(Winkel)));
            // Set before the handler is attached, so loading the saved unit does not write
            // Settings again.
            winkel.SelectedIndex = Settings.Winkel;
            winkel.SelectedIndexChanged += delegate
            {
                Settings.Winkel = winkel.SelectedIndex;
                Settings.Update();
                // Redrawn at once, so the direction line follows the new unit without another
                // Umrechnen click.
                ZeigeRichtung();
            };
            richtung = new Label();
            richtung.Name = "richtung";
            richtung.Location = new Point(10, 300);
            richtung.Width = 500;
            Controls.Add(richtung);

            Knopf("Mitteln", 10, 325, new EventHandler(Mitteln_Click));
            Knopf("Neu", 110, 325, delegate
            {
                erg = new Ergebnisse();
                mittel.Text = "";
            });
            mittel = new Label();
            mittel.Name = "mittel";
            mittel.Location = new Point(210, 320);
            mittel.Size = new Size(300, 60);
            Controls.Add(mittel);
        }

        /// <summary>
        /// Datum numbers as Umrech reads them: the datums, then the bare ellipsoids, then -1 for
        /// DHDN picked from the latitude.
        /// </summary>
        private static string[] DatumNamen()
        {
            string[] namen = new string[par.Datum.Bezeichnung.Length + par.Ellipsoid.Bezeichnung.Length + 1];
            par.Datum.Bezeichnung.CopyTo(namen, 0);
            par.Ellipsoid.Bezeichnung.CopyTo(namen, par.Datum.Bezeichnung.Length);
            namen[namen.Length - 1] = "DHDN(automatisch)";
            return namen;
        }

        private static int DatumVon(ComboBox liste)
        {
            // With three datums and two ellipsoids the list has six entries: index 5 gives -1,
            // index 3 gives 3, the first ellipsoid.
            return liste.SelectedIndex == liste.Items.Count - 1 ? -1 : liste.SelectedIndex;
        }

        /// <summary>
        /// Every projection but keine, so the list index is the Proj value less one.
        /// </summary>
        private static string[] ProjNamen()
        {
            string[] namen = Enum.GetNames(typeof(Proj));
            string[] ohneKeine = new string[namen.Length - 1];
            Array.Copy(namen, 1, ohneKeine, 0, ohneKeine.Length);
            return ohneKeine;
        }

        private void Umrechnen_Click(object sender, EventArgs e)
        {
            string[] texte = ZielTexte(QuellKoordinate());
            ziel1.Text = texte[0];
            ziel2.Text = texte[1];
            ziel3.Text = texte[2];
            ZeigeRichtung();
        }

        /// <summary>
        /// The source position, as ETRS89/WGS84 latitude and longitude in radians, becomes the
        /// search point and is saved.
        /// </summary>
        private void Suchpunkt_Click(object sender, EventArgs e)
        {
            // Converted to datum 0 and geodetic coordinates before saving, whatever the source
            // datum or projection.
            koordinate wgs = QuelleWgs84();
            Settings.SuchB = wgs.N_B_H_X;
            Settings.SuchL = wgs.E_L_R_Y;
            Settings.Update();
        }

        /// <summary>
        /// Direction in the chosen angle unit and distance from the source position to the search
        /// point; no figures where they cannot be computed.
        /// </summary>
        private void ZeigeRichtung()
        {
            koordinate wgs = QuelleWgs84();
            double riwi, entf;
            // Reset first, so when RiwiEntf fails only the caption remains and no figures from an
            // earlier position.
            richtung.Text = "Suchpunkt:";
            // Ergebniss gives the direction in radians, scaled by the factor of the chosen angle
            // unit; from 50°, 9° to a search point at 52.5°, 13.4° it prints 46.1433 grad and
            // 414271 m.
            if (new RiwiEntf(0, wgs.N_B_H_X, wgs.E_L_R_Y, Settings.SuchB, Settings.SuchL).Ergebniss(out riwi, out entf))
                richtung.Text += " Richtung " + (riwi * par.von_rad[Settings.Winkel]).ToString("f4", Parser.nFEn) + " " + (Winkel)Settings.Winkel
                    + ", Entfernung " + entf.ToString("f0", Parser.nFEn) + " m";
        }

        /// <summary>
        /// Adds the source position as one reading and shows the mean in the target datum,
        /// projection and unit with its spread in metres.
        /// </summary>
        private void Mitteln_Click(object sender, EventArgs e)
        {
            koordinate wgs = QuelleWgs84();
            // A position that failed to parse is not counted as a reading.
            if (double.IsNaN(wgs.E_L_R_Y) || double.IsNaN(wgs.N_B_H_X))
                return;
            // Longitude goes in before latitude, and the time of day marks the reading.
            erg = new Mitteln(wgs.E_L_R_Y, wgs.N_B_H_X, wgs.Hoehe_Z, DateTime.Now.TimeOfDay, erg).Ergebniss();
            // The mean is wrapped as a geodetic coordinate in datum 0 with no zone so that
            // ZielTexte converts it like any other source.
            koordinate mitte = new koordinate(0, Proj.Geodaetisch, "", erg.L, erg.B, erg.h);
            string[] texte = ZielTexte(mitte);
            // Readings 50°, 9°, 100 m; 50°, 9.00001°, 100 m and 50.00001°, 9°, 102 m show a mean
            // of 50.00000333, 9.00000333, 100.67 in degrees.
            mittel.Text = erg.Messwerte.Count + " Messwerte: " + texte[0] + "  " + texte[1] + "  " + texte[2] + "\n"
                + "s2d " + erg.s2d.ToString("f3", Parser.nFEn) + " m, s3d " + erg.s3d.ToString("f3", Parser.nFEn) + " m\n"
                + "f50 " + erg.f50.ToString("f3", Parser.nFEn) + " m, f95 " + erg.f95.ToString("f3", Parser.nFEn) + " m";
        }

        /// <summary>
        /// A coordinate converted to the target datum and projection and printed in its unit.
        /// </summary>
        private string[] ZielTexte(koordinate quelle)
        {
            // The target datum, projection and override are read at call time, so a change to the
            // lists takes effect on the next click.
            koordinate ergebnis = new Rechnen().Umrech(quelle, DatumVon(zielDatum), (Proj)(zielProj.SelectedIndex + 1), zielOverride.Checked);
            return new Parser().ToKooString(ergebnis, (Einheit)zielEinheit.SelectedIndex, 2);
        }

        private koordinate QuelleWgs84()
        {
            return new Rechnen().Umrech(QuellKoordinate(), 0, Proj.Geodaetisch, false);
        }

        /// <summary>
        /// The three target texts go on one line, separated by tabs.
        /// </summary>
        private void Kopieren_Click(object sender, EventArgs e)
        {
            // Tabs match the separator Einfuegen splits on, so a copied result can be pasted back
            // as a source.
            Zwischenablage.SetData(ziel1.Text + "\t" + ziel2.Text + "\t" + ziel3.Text);
        }

        /// <summary>
        /// The tab-separated parts fill the source boxes in order; an empty clipboard leaves them.
        /// </summary>
        private void Einfuegen_Click(object sender, EventArgs e)
        {
            string text = Zwischenablage.GetData();
            if (text == "")
                return;
            string[] teile = text.Split('\t');
            TextBox[] felder = { quelle1, quelle2, quelle3 };
            // Fills only as many boxes as there are parts: two parts set the first two boxes and
            // leave the third, and parts past the third are ignored.
            for (int i = 0; i < felder.Length && i < teile.Length; i++)
                felder[i].Text = teile[i];
        }

        private koordinate QuellKoordinate()
        {
            return new Parser().KooParse(DatumVon(quelleDatum), (Proj)(quelleProj.SelectedIndex + 1), (Einheit)quelleEinheit.SelectedIndex, quelle1.Text, quelle2.Text, quelle3.Text);
        }

        private GroupBox Gruppe(string titel, int links)
        {
            GroupBox gruppe = new GroupBox();
            gruppe.Text = titel;
            gruppe.Location = new Point(links, 5);
            gruppe.Size = new Size(245, 225);
            Controls.Add(gruppe);
            return gruppe;
        }

        private ComboBox Liste(Control behaelter, string name, int links, int oben, int breite, string[] eintraege)
        {
            ComboBox liste = new ComboBox();
            liste.Name = name;
            // DropDownList allows only listed entries, so SelectedIndex stays on one of the values
            // the index mappings expect.
            liste.DropDownStyle = ComboBoxStyle.DropDownList;
            liste.Items.AddRange(eintraege);
            liste.Location = new Point(links, oben);
            liste.Width = breite;
            behaelter.Controls.Add(liste);
            return liste;
        }

        private TextBox Feld(GroupBox gruppe, string name, int oben, bool nurLesen)
        {
            TextBox feld = new TextBox();
            feld.Name = name;
            feld.ReadOnly = nurLesen;
            feld.Location = new Point(10, oben);
            feld.Width = 225;
            gruppe.Controls.Add(feld);
            return feld;
        }

        private void Knopf(string text, int links, int oben, EventHandler klick)
        {
            Button knopf = new Button();
            knopf.Name = text;
            knopf.Text = text;
            knopf.Location = new Point(links, oben);
            knopf.Width = 90;
            knopf.Click += klick;
            Controls.Add(knopf);
        }
    }
}
