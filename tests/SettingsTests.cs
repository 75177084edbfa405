/*
 * Checks Settings.xml next to the test assembly: a missing or cut-off file gives default values
 * and is written again in full, and a saved datum is read back after a restart.
 */
using System;
using System.IO;
using System.Xml;
using Xunit;

namespace KooFind.Tests
{
    /// <summary>
    /// Each start is a new AppDomain, so Settings loads Settings.xml anew as at a program start.
    /// </summary>
    public class SettingsTests
    {
        private static readonly string Ordner = Path.GetDirectoryName(typeof(Settings).Assembly.Location);
        private static readonly string Datei = Path.Combine(Ordner, "Settings.xml");

        private static object Neustart(CrossAppDomainDelegate tun)
        {
            AppDomain neu = AppDomain.CreateDomain("Neustart", null, new AppDomainSetup { ApplicationBase = Ordner });
            try
            {
                neu.DoCallBack(tun);
                // The callback runs inside the new domain, so LeseDatum leaves its value in that
                // domain's data, read here before unloading.
                return neu.GetData("Datum");
            }
            finally
            {
                AppDomain.Unload(neu);
            }
        }

        private static void LeseDatum()
        {
            AppDomain.CurrentDomain.SetData("Datum", Settings.Datum);
        }

        private static void SpeichereDatum()
        {
            Settings.Datum = 7;
            Settings.Update();
        }

        [Theory]
        [InlineData(null)]
        [InlineData("<configuration><appSettings><add key=\"ComPort\"")]
        public void FehlendeOderDefekteDateiGibtVorgabenUndWirdNeuGeschrieben(string inhalt)
        {
            // File.Delete does not throw when the file is missing, so each case starts from no
            // file or from the given text.
            File.Delete(Datei);
            if (inhalt != null)
                File.WriteAllText(Datei, inhalt);
            Assert.Equal(0, Neustart(LeseDatum));
            XmlDocument doc = new XmlDocument();
            doc.Load(Datei);
            // All ten entries are written back, not only the one that was read.
            Assert.Equal(10, doc.GetElementsByTagName("add").Count);
        }

        [Fact]
        public void GespeicherterWertGiltNachNeustart()
        {
            File.Delete(Datei);
            Neustart(SpeichereDatum);
            Assert.Equal(7, Neustart(LeseDatum));
        }
    }
}
