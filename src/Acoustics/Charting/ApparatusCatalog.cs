/*
 * Reads an XML index file under a root folder and groups the apparatus it lists by category. Each
 * child of the XML root is a category whose attribute value becomes the dictionary key, and each
 * of that category's children becomes an ApparatusDefinition built with the root path.
 * FindApparatus scans every list and returns the first definition whose Name equals the key, or
 * null.
 */
using App.Controls;
using App.Text;
using Controls;
using System.Collections.Generic;
using System.IO;
using System.Xml.Linq;

namespace Acoustics.Charting {
    class ApparatusCatalog {
        private string root;
        private Dictionary<string, List<ApparatusDefinition>> pluginList;
        public Dictionary<string, List<ApparatusDefinition>> ApparatusByCategory => pluginList;

        public ApparatusCatalog(string pluginPathRoot, string itemXmlName) {
            root = pluginPathRoot;
            pluginList = new Dictionary<string, List<ApparatusDefinition>>();
            XDocument xml = XDocument.Parse(FileContentReader.ReadText(
                Path.Combine(pluginPathRoot, itemXmlName), StringTable.GetString0(), null));
            XElement plugList = xml.Root;

            foreach (XElement category in plugList.Elements()) {
                string categoryType = category.Attribute(StringTable.GetString148()).Value.ToString();
                List<ApparatusDefinition> list = new List<ApparatusDefinition>();
                foreach (XElement measure in category.Elements()) {
                    list.Add(new ApparatusDefinition(pluginPathRoot, measure, categoryType));
                }
                // Plain assignment rather than Add, so a repeated category value replaces the
                // earlier list instead of throwing.
                pluginList[categoryType] = list;
            }
        }

        public ApparatusDefinition FindApparatus(string key) {
            foreach (List<ApparatusDefinition> ms in pluginList.Values) {
                foreach (ApparatusDefinition m in ms) {
                    if (m.Name.Equals(key)) {
                        return m;
                    }
                }
            }
            return null;
        }
    }
}
