// Stand-in for Windows' device list (WMI, System.Management), which Mono does not implement.
// It answers a Win32_PnPEntity query from pnp-entities.txt in the current directory:
// one device a line, its PNPDeviceID, a tab, its Caption; no file means no devices.
using System.Collections;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Text.RegularExpressions;

namespace System.Management
{
    public class ManagementBaseObject
    {
        private readonly Dictionary<string, object> properties;

        internal ManagementBaseObject(Dictionary<string, object> properties)
        {
            this.properties = properties;
        }

        public object GetPropertyValue(string propertyName)
        {
            // Unknown names throw KeyNotFoundException here; System.Management throws
            // ManagementException.
            return properties[propertyName];
        }
    }

    public class ManagementObjectCollection : IEnumerable, IDisposable
    {
        private readonly List<ManagementBaseObject> objects;

        internal ManagementObjectCollection(List<ManagementBaseObject> objects)
        {
            this.objects = objects;
        }

        public IEnumerator GetEnumerator()
        {
            return objects.GetEnumerator();
        }

        public void Dispose()
        {
        }
    }

    public class ManagementObjectSearcher : IDisposable
    {
        private readonly string query;

        public ManagementObjectSearcher(string queryString)
        {
            query = queryString;
        }

        // The devices whose PNPDeviceID matches one of the query's "PNPDeviceID Like '...'" conditions
        public ManagementObjectCollection Get()
        {
            List<Regex> patterns = new List<Regex>();
            foreach (Match like in Regex.Matches(query, @"PNPDeviceID\s+Like\s+'([^']*)'", RegexOptions.IgnoreCase))
            {
                // WQL: % any run, _ any one character, \\ a backslash
                string pattern = Regex.Replace(like.Groups[1].Value, @"\\\\|.", token =>
                    token.Value == "%" ? ".*" : token.Value == "_" ? "." : Regex.Escape(token.Value.Substring(0, 1)));
                patterns.Add(new Regex("^" + pattern + "$", RegexOptions.IgnoreCase));
            }

            List<ManagementBaseObject> objects = new List<ManagementBaseObject>();
            if (File.Exists("pnp-entities.txt"))
            {
                foreach (string line in File.ReadAllLines("pnp-entities.txt"))
                {
                    string[] row = line.Split('\t');
                    // A query without a Like condition finds nothing here; WMI would list every
                    // device.
                    if (row.Length == 2 && patterns.Any(p => p.IsMatch(row[0])))
                    {
                        objects.Add(new ManagementBaseObject(new Dictionary<string, object> { { "PNPDeviceID", row[0] }, { "Caption", row[1] } }));
                    }
                }
            }
            return new ManagementObjectCollection(objects);
        }

        public void Dispose()
        {
        }
    }
}
