using System.Linq;
using PelvatraOmega_DATA;
using PelvatraOmega_DATA.Models;

namespace PelvatraOmegaWebApiData
{
    /// <summary>
    /// Moves rule definitions between the web API and the Omega database.
    /// </summary>
    public static class SDKRuleMarshalExtension
    {
        /// <summary>
        /// The rule of that name, of any kind, or null.
        /// </summary>
        public static OmegaBaselineRuleTable GetRuleByName(this PelvatraOmega_DataContext context, string name)
        {
            return context.omegabaselinerules.FirstOrDefault(m => m.name == name);
        }

        /// <summary>
        /// Copies the fields every rule kind shares.
        /// </summary>
        public static void AssignOmegaRuleBaseTable(this OmegaBaselineRuleTable table, OmegaBaselineRule rule)
        {
            table.name = rule.name;
            table.description = rule.description;
            table.folder_path = rule.folder_path;
            table.console_comment = rule.console_comment;
            table.check_occurrence = rule.check_occurrence;
            table.occurrence = rule.occurrence;
        }
    }
}
