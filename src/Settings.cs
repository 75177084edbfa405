/*
 * Keeps ten program settings as strings in a static NameValueCollection, loaded once by the static
 * constructor from Settings.xml next to the program file. Values are read by position from the
 * children of the root's first child, so their order must be ComPort, Baudrate, Geoid, Winkel,
 * KursText, Datum, Projektion, Intervall, SuchB, SuchL. If loading fails, defaults fill whatever
 * was not read and the file is rewritten at once. The typed properties parse or format on each
 * access but change only memory; Update must be called to write changes back.
 */
using System;
using System.Collections.Specialized;
using System.IO;
using System.Reflection;
using System.Xml;
using System.Text;

namespace KooFind
{
    public class Settings
    {
        private static NameValueCollection m_settings;
        private static string m_settingsPath;
        static Settings()
        {
            // The folder of the program file is the settings folder; Location is a plain path,
            // and Path.Combine puts the separator of the running system between.
            m_settingsPath = Path.GetDirectoryName(Assembly.GetExecutingAssembly().Location);
            m_settingsPath = Path.Combine(m_settingsPath, "Settings.xml");
            try
            {
                XmlDocument doc = new XmlDocument();
                // With no resolver, the loader does not fetch external resources such as DTDs that
                // the file refers to.
                doc.XmlResolver = null;
                doc.Load(m_settingsPath);
                XmlElement root = doc.DocumentElement;
                // Only the value attribute is read and the key attribute is ignored, so an entry
                // in the wrong place lands under the wrong name. A file with fewer than ten
                // entries makes Item return null, and the following access throws, which sends
                // control to the catch.
                XmlNodeList keyValuePairs = root.ChildNodes.Item(0).ChildNodes;
                m_settings = new NameValueCollection();
                m_settings.Add("ComPort",
                keyValuePairs.Item(0).Attributes["value"].Value);
                m_settings.Add("Baudrate",
                keyValuePairs.Item(1).Attributes["value"].Value);
                m_settings.Add("Geoid",
                keyValuePairs.Item(2).Attributes["value"].Value);
                m_settings.Add("Winkel",
                keyValuePairs.Item(3).Attributes["value"].Value);
                m_settings.Add("KursText",
                keyValuePairs.Item(4).Attributes["value"].Value);
                m_settings.Add("Datum",
                keyValuePairs.Item(5).Attributes["value"].Value);
                m_settings.Add("Projektion",
                keyValuePairs.Item(6).Attributes["value"].Value);
                m_settings.Add("Intervall",
                keyValuePairs.Item(7).Attributes["value"].Value);
                m_settings.Add("SuchB",
                keyValuePairs.Item(8).Attributes["value"].Value);
                m_settings.Add("SuchL",
                keyValuePairs.Item(9).Attributes["value"].Value);
            }
            catch
            {
                NameValueCollection defaults = new NameValueCollection();
                defaults.Add("ComPort", "6");
                defaults.Add("Baudrate", "38400");
                defaults.Add("Geoid", "0");
                defaults.Add("Winkel", "0");
                defaults.Add("KursText", "0");
                defaults.Add("Datum", "0");
                defaults.Add("Projektion", "0");
                defaults.Add("Intervall", "1");
                defaults.Add("SuchB", "0");
                defaults.Add("SuchL", "0");
                // m_settings is still null if loading failed before the collection was created.
                // Entries added before the failure are kept: Set replaces the default of each key
                // already read, and because every such key already exists in defaults, the order
                // above does not change.
                if (m_settings != null && m_settings.Count > 0)
                {
                    for (int i = 0; i < m_settings.Count; i++)
                    {
                        defaults.Set(m_settings.GetKey(i), m_settings.Get(i));
                    }
                }
                m_settings = defaults;
                // An exception from Update here, for example from a folder that cannot be written,
                // leaves the static constructor, so every later use of Settings fails with
                // TypeInitializationException.
                Settings.Update();
            }
        }

        public static void Update() {
            // Replaces the whole file with configuration/appSettings and one add element per
            // entry, holding key and value attributes. Entries are written in collection order,
            // which is the positional order the static constructor reads back.
            XmlTextWriter writer = new XmlTextWriter(m_settingsPath, Encoding.UTF8);
            writer.WriteStartDocument();
            writer.WriteStartElement("configuration");
            writer.WriteStartElement("appSettings");
            for (int i = 0; i < m_settings.Count; i++)
            {
                writer.WriteStartElement("add");
                    writer.WriteStartAttribute("key", string.Empty);
                        writer.WriteRaw(m_settings.GetKey(i));
                    writer.WriteEndAttribute();
                    writer.WriteStartAttribute("value", string.Empty);
                        writer.WriteRaw(m_settings.Get(i));
                    writer.WriteEndAttribute();
                writer.WriteEndElement();
            }
            writer.WriteEndElement();
            writer.WriteEndElement();
            writer.Close();
        }

        public static int ComPort
        {
            get
            {
                // Parses on every read; a stored value that is not an integer makes the getter
                // throw FormatException.
                return Int32.Parse(m_settings.Get("ComPort"));
            }
            set
            {
                // Only the in-memory value changes; nothing reaches the file until Update runs.
                m_settings.Set("ComPort", value.ToString());
            }
        }

        public static int Baudrate
        {
            get
            {
                return Int32.Parse(m_settings.Get("Baudrate"));
            }
            set
            {
                m_settings.Set("Baudrate", value.ToString());
            }
        }

        public static int Geoid
        {
            get
            {
                return Int32.Parse(m_settings.Get("Geoid"));
            }
            set
            {
                m_settings.Set("Geoid", value.ToString());
            }
        }

        public static int Winkel
        {
            get
            {
                return Int32.Parse(m_settings.Get("Winkel"));
            }
            set
            {
                m_settings.Set("Winkel", value.ToString());
            }
        }

        public static int KursText
        {
            get
            {
                return Int32.Parse(m_settings.Get("KursText"));
            }
            set
            {
                m_settings.Set("KursText", value.ToString());
            }
        }

        public static int Datum
        {
            get
            {
                return Int32.Parse(m_settings.Get("Datum"));
            }
            set
            {
                m_settings.Set("Datum", value.ToString());
            }
        }

        public static int Projektion
        {
            get
            {
                return Int32.Parse(m_settings.Get("Projektion"));
            }
            set
            {
                m_settings.Set("Projektion", value.ToString());
            }
        }

        public static int Intervall
        {
            get
            {
                return Int32.Parse(m_settings.Get("Intervall"));
            }
            set
            {
                m_settings.Set("Intervall", value.ToString());
            }
        }

        public static double SuchB
        {
            get
            {
                // The same format provider, Parser.nFEn, is used here for parsing and in the
                // setter for formatting, so the stored text follows that provider rather than the
                // machine's culture.
                return Double.Parse(m_settings.Get("SuchB"), Parser.nFEn);
            }
            set
            {
                m_settings.Set("SuchB", value.ToString(Parser.nFEn));
            }
        }

        public static double SuchL
        {
            get
            {
                return Double.Parse(m_settings.Get("SuchL"), Parser.nFEn);
            }
            set
            {
                m_settings.Set("SuchL", value.ToString(Parser.nFEn));
            }
        }
    }
}
