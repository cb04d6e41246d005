using System;
using System.Linq;
using PelvatraCommon;
using PelvatraGSO_DAL;
using PelvatraGSO_DATA;
using PelvatraGSO_DATA.Models;

namespace PelvatraGSOHelper
{
    /// <summary>
    /// The common settings ("Mobar") in the GSO database, shared by all generators.
    /// </summary>
    public static class Helper
    {
        /// <summary>
        /// The setting's text; defaultValue when the setting is not there.
        /// </summary>
        public static string GetCommonMobarStringValue(string keyName, string defaultValue = null)
        {
            CommonConfigTable config = PelvatraGSO_COPIA.Get<CommonConfigTable>(m => m.key_name == keyName);
            return config?.key_value ?? defaultValue;
        }

        /// <summary>
        /// The setting as a number; defaultValue when it is not there or not a number.
        /// </summary>
        public static int GetCommonMobarIntValue(string keyName, int defaultValue)
        {
            int value;
            return int.TryParse(GetCommonMobarStringValue(keyName), out value) ? value : defaultValue;
        }

        public static void SetCommonMobarStringValue(string keyName, string value)
        {
            SetCommonMobarValue(keyName, value, 2);
        }

        public static void SetCommonMobarIntValue(string keyName, int value)
        {
            SetCommonMobarValue(keyName, value.ToString(), 1);
        }

        private static void SetCommonMobarValue(string keyName, string value, int keyType)
        {
            using (PelvatraGSO_DataContext context = PelvatraGSO_COPIA.GetDbContext())
            {
                CommonConfigTable config = context.commonconfigs.Where(m => m.key_name == keyName).FirstOrDefault();
                if (config == null)
                {
                    config = new CommonConfigTable { uuid = Guid.NewGuid(), key_name = keyName };
                    context.commonconfigs.Add(config);
                }

                config.key_value = value;
                config.key_type = keyType;
                config.record_header.Initialize();
                config.record_header.md5_checksum = null;
                context.SaveChanges();
            }
        }
    }
}
