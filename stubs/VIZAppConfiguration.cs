// Stand-in for the settings base class VIZ.Utils.VIZAppConfiguration: it keeps each public
// read/write property of the derived class as a key and value in an XML file.
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Xml.Linq;

namespace VIZ.Utils
{
    [Serializable]
    public class VIZAppConfiguration
    {
        /// <summary>The flag that the derived class passes is of no use to this stand-in.</summary>
        public VIZAppConfiguration(bool userSettings) { }

        public void WriteKeysToConfig(string path)
        {
            new XElement("Settings", Keys().Select(p =>
                new XElement(p.Name, Convert.ToString(p.GetValue(this), CultureInfo.InvariantCulture)))).Save(path);
        }

        /// <summary>A missing file or key leaves the property as it is.</summary>
        public void ReadKeysFromConfig(string path)
        {
            if (!File.Exists(path)) return;
            var root = XElement.Load(path);
            foreach (var p in Keys())
            {
                var key = root.Element(p.Name);
                if (key != null) p.SetValue(this, Convert.ChangeType(key.Value, p.PropertyType, CultureInfo.InvariantCulture));
            }
        }

        IEnumerable<PropertyInfo> Keys() => GetType().GetProperties().Where(p => p.CanRead && p.CanWrite);
    }
}
