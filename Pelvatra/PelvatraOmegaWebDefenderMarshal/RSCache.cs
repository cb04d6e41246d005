using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using System.Xml.Linq;
using PelvatraOmegaWebDefender_DATA;
using PelvatraOmegaWebDefender_DATA.Models;

namespace PelvatraOmegaWebDefenderMarshal
{
    /// <summary>
    /// One rule of a Pelvatra Sentry rule export: its columns by name.
    /// </summary>
    public class RSCache
    {
        public Guid uuid;
        public Dictionary<string, string> dictCol2Val = new Dictionary<string, string>(StringComparer.OrdinalIgnoreCase);

        /// <summary>
        /// Reads the export: every element under the root is one rule and each of its child
        /// elements one column (NAME, RULE_TYPE, UUID, DESCRIPTION, FOLDER_PATH, ...).
        /// </summary>
        public static IEnumerable<RSCache> ReadXml(string xmlPath)
        {
            List<RSCache> rules = new List<RSCache>();
            foreach (XElement row in XDocument.Load(xmlPath).Root.Elements().Where(m => m.Name.Namespace == XNamespace.None && m.HasElements))
            {
                RSCache cache = new RSCache();
                foreach (XElement col in row.Elements())
                    cache.dictCol2Val[col.Name.LocalName] = col.Value;
                Guid.TryParse(DictEx.GetStringValue(cache.dictCol2Val, "UUID"), out cache.uuid);
                rules.Add(cache);
            }
            return rules;
        }

        /// <summary>
        /// Fills what every rule kind has: the description, the folder of the rule in the export,
        /// and the Omega folder it goes to.
        /// </summary>
        public void FillRuleBaseInfo(OmegaSDKRuleTable rule, Guid folderUuid)
        {
            rule.description = DictEx.GetStringValue(dictCol2Val, "DESCRIPTION");
            rule.folderPath = DictEx.GetStringValue(dictCol2Val, "FOLDER_PATH");
            rule.folder_uuid = folderUuid;
        }

        /// <summary>
        /// Fills a performance counter rule under the category label. False when the export names
        /// no counter.
        /// </summary>
        public bool ImportPerf(OmegaSDKRuleTable rule, PelvatraOmegaWebDefender_DataContext context, string label)
        {
            rule.category = label;
            rule.perf_object = DictEx.GetStringValue(dictCol2Val, "PERF_OBJECT");
            rule.perf_counter = DictEx.GetStringValue(dictCol2Val, "PERF_COUNTER");
            rule.perf_instance = DictEx.GetStringValue(dictCol2Val, "PERF_INSTANCE");
            rule.compare = DictEx.GetIntValue(dictCol2Val, "COMPARE");
            double value;
            rule.value_1 = double.TryParse(DictEx.GetStringValue(dictCol2Val, "VALUE_1"), NumberStyles.Float, CultureInfo.InvariantCulture, out value) ? value : (double?)null;
            rule.value_2 = double.TryParse(DictEx.GetStringValue(dictCol2Val, "VALUE_2"), NumberStyles.Float, CultureInfo.InvariantCulture, out value) ? value : (double?)null;
            return !string.IsNullOrEmpty(rule.perf_object) && !string.IsNullOrEmpty(rule.perf_counter);
        }
    }

    public static class DictEx
    {
        /// <summary>
        /// The value of key, or null when the dictionary has none.
        /// </summary>
        public static string GetStringValue(Dictionary<string, string> dict, string key)
        {
            string value;
            return dict.TryGetValue(key, out value) ? value : null;
        }

        /// <summary>
        /// The value of key as a number, or null when it is missing or not a number.
        /// </summary>
        public static int? GetIntValue(Dictionary<string, string> dict, string key)
        {
            int value;
            return int.TryParse(GetStringValue(dict, key), NumberStyles.Integer, CultureInfo.InvariantCulture, out value) ? value : (int?)null;
        }
    }

    public static class WebDefenderRuleExtension
    {
        /// <summary>
        /// The rule of that name, of any kind, or null.
        /// </summary>
        public static OmegaSDKRuleTable GetRuleByName(this PelvatraOmegaWebDefender_DataContext context, string name)
        {
            return context.omegasdkrules.FirstOrDefault(m => m.name == name);
        }
    }
}
