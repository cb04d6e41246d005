using PelvatraOmega_DAL;
using PelvatraOmega_DATA.Models;

namespace PelvatraOmegaDataLink
{
    /// <summary>
    /// The settings ("Mobar") in the Pelvatra Omega database.
    /// </summary>
    public static class Link
    {
        /// <summary>
        /// The setting's text; defaultValue when the setting is not there.
        /// </summary>
        public static string GetMobarStringValue(string keyName, string defaultValue)
        {
            OmegaConfigTable config = PelvatraOmega_COPIA.Get<OmegaConfigTable>(m => m.key_name == keyName);
            return config?.key_value ?? defaultValue;
        }
    }
}
