using System.IO;
using System.Reflection;
using System.Xml.Linq;
using log4net;

namespace PelvatraCommon
{
    public class SQLDbCfgInfo
    {
        public SQLType SqlType { get; set; }
        public string SqlServer { get; set; }
        public string SqlDatabase { get; set; }
        public SQLMILogonOption? LogonOption { get; set; }
        public string SqlLogon { get; set; }
        public string SqlPassword { get; set; }
        public bool TrustServerCertificate { get; set; }
        public bool Encrypt { get; set; }

        /// <summary>
        /// Copies every setting of other into this instance.
        /// </summary>
        public void Clone(SQLDbCfgInfo other)
        {
            SqlType = other.SqlType;
            SqlServer = other.SqlServer;
            SqlDatabase = other.SqlDatabase;
            LogonOption = other.LogonOption;
            SqlLogon = other.SqlLogon;
            SqlPassword = other.SqlPassword;
            TrustServerCertificate = other.TrustServerCertificate;
            Encrypt = other.Encrypt;
        }
    }

    /// <summary>
    /// The SQL settings kept in an installation's Config.xml. The element names are those of the
    /// registry values (SQL_SERVER, SQL_DATABASE, SQL_LOGON, SQL_PASSWORD, ...).
    /// </summary>
    public static class SQLConfigInfo
    {
        private static readonly ILog log = LogManager.GetLogger(MethodBase.GetCurrentMethod().DeclaringType);

        /// <summary>
        /// Path of Config.xml in the given installation folder.
        /// </summary>
        public static string GetConfigXml(string homePath)
        {
            return Path.Combine(homePath, "Config.xml");
        }

        /// <summary>
        /// Writes the SQL settings into the config file, keeping its other elements. The password
        /// is stored as given (encrypted); an empty logon removes logon and password.
        /// </summary>
        public static void SaveConfigXml(string configXml, SQLType sqlType, string sqlServer, string sqlDatabase, SQLMILogonOption? logonOption, string sqlLogon, string encryptedPassword, bool trustServerCertificate, bool encrypt)
        {
            XDocument doc = File.Exists(configXml) ? XDocument.Load(configXml) : new XDocument(new XElement("Configuration"));

            XElement root = doc.Root;
            root.SetElementValue("SQL_TYPE", sqlType.ToString());
            root.SetElementValue("SQL_SERVER", sqlServer);
            root.SetElementValue("SQL_DATABASE", sqlDatabase);
            root.SetElementValue("SQL_LOGON_OPTION", logonOption?.ToString());
            root.SetElementValue("SQL_LOGON", string.IsNullOrEmpty(sqlLogon) ? null : sqlLogon);
            root.SetElementValue("SQL_PASSWORD", string.IsNullOrEmpty(sqlLogon) ? null : encryptedPassword);
            root.SetElementValue("TRUST_SERVER_CERTIFICATE", trustServerCertificate.ToString());
            root.SetElementValue("ENCRYPT", encrypt.ToString());

            doc.Save(configXml);

            log.InfoFormat("UPDATED SQL settings in {0}", configXml);
        }
    }
}
