using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Xml.Linq;

namespace Privevex.Utility
{
    /// <summary>
    /// Named settings kept in one XML file shared by several processes, read when constructed and
    /// written by Save, both under the named mutex. Each value keeps its type (string, int, bool,
    /// ...), so callers can cast it back. The file has the layout of the other Noah settings files:
    /// &lt;Settings&gt;&lt;item&gt;&lt;key&gt;&lt;string&gt;NAME&lt;/string&gt;&lt;/key&gt;&lt;value&gt;&lt;DataItem&gt;&lt;Type&gt;System.Int32&lt;/Type&gt;&lt;Data&gt;4&lt;/Data&gt;...
    /// </summary>
    public class SettingsCollection
    {
        private const int LockTimeoutMs = 30000;
        private readonly string _filePath;
        private readonly string _mutexName;
        private readonly Dictionary<string, object> _items = new Dictionary<string, object>();

        public SettingsCollection(string filePath, string mutexName)
        {
            _filePath = filePath;
            _mutexName = mutexName;
            using (new GlobalLock(_mutexName, LockTimeoutMs))
            {
                // A missing file leaves the collection empty. Nothing is written until Save.
                if (!File.Exists(_filePath)) return;
                XDocument document;
                using (Stream stream = File.OpenRead(_filePath))
                {
                    document = XDocument.Load(stream);
                }
                // If a key is listed twice, the last value wins.
                foreach (XElement item in document.Root.Elements("item"))
                {
                    XElement dataItem = item.Element("value").Element("DataItem");
                    string type = (string)dataItem.Element("Type");
                    // Data is parsed with the invariant culture, as Save writes it, so values read
                    // back the same whatever the machine culture. Type.GetType throws if the
                    // stored type name cannot be resolved. An item without Type reads back as
                    // null.
                    _items[(string)item.Element("key").Element("string")] = type == null ? null :
                        Convert.ChangeType((string)dataItem.Element("Data"), Type.GetType(type, true), CultureInfo.InvariantCulture);
                }
            }
        }

        public object this[string key]
        {
            // Throws KeyNotFoundException for an unknown key; check KeyExists first.
            get { return _items[key]; }
            set { _items[key] = value; }
        }

        public bool KeyExists(string key)
        {
            return _items.ContainsKey(key);
        }

        public bool KeyValueExists<T>(string key, T value)
        {
            object stored;
            // False for a missing key. Equals compares the boxed values, so a stored Int32 never
            // matches a long argument.
            return _items.TryGetValue(key, out stored) && Equals(stored, value);
        }

        public void Remove(string key)
        {
            _items.Remove(key);
        }

        public void Save()
        {
            // The XML is built before the mutex is taken, so the lock covers only the file write.
            // A null value writes an empty DataItem.
            var root = new XElement("Settings", _items.Select(kv =>
                new XElement("item",
                    new XElement("key", new XElement("string", kv.Key)),
                    new XElement("value", new XElement("DataItem", kv.Value == null ? null : new object[]
                    {
                        new XElement("Type", kv.Value.GetType().FullName),
                        new XElement("Data", Convert.ToString(kv.Value, CultureInfo.InvariantCulture))
                    })))));
            // The file is replaced with this instance's entries only; entries another process
            // saved after this one loaded are not kept.
            using (new GlobalLock(_mutexName, LockTimeoutMs))
            {
                // XDocument.Save does not create missing folders.
                Directory.CreateDirectory(Path.GetDirectoryName(_filePath));
                new XDocument(root).Save(_filePath);
            }
        }
    }
}
