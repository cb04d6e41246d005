namespace PelvatraSetupCommon
{
    public delegate void DisplayMessage(string format, params object[] args);
    public delegate string ShowProgress(int percent, string format = null, params object[] args);
    public delegate void ShowErrorMessage(string format, params object[] args);

    public enum SetupOper
    {
        INSTALL = 0,
        UPGRADE = 1,
        UNINSTALL = 2
    }

    /// <summary>
    /// The database of an installation. The values of SQLITE and MsSQLServer are those of
    /// PelvatraCommon.SQLType.Native and SQLSERVER.
    /// </summary>
    public enum MySQLType
    {
        SQLITE = 0,
        MsSQLServer = 1,
        SqlServerCompact = 2,
        SQLAZURE = 3
    }

    /// <summary>
    /// The operation chosen on the command line.
    /// </summary>
    public static class OperIndex
    {
        public const int INSTALL = 0;
        public const int UPGRADE = 1;
        public const int UNINSTALL = 2;
    }

    /// <summary>
    /// Index of a product in GlobalVariables.g_InstallComponents, the names /product: accepts.
    /// </summary>
    public static class ComponentIndex
    {
        public const int OMEGA = 0;
        public const int OMEGA_GENERATOR = 1;
        public const int OMEGA_AGENT = 2;
        public const int AAM = 3;
        public const int AAM_SECONDARY = 4;
        public const int AAM_AGENT = 5;
        public const int AOF = 6;
    }

    /// <summary>
    /// Outcome of the prerequisite test of one licensed product.
    /// </summary>
    public class LicensedProductStatus
    {
        public string name { get; set; }
        public bool passed { get; set; }
        public string detail { get; set; }
        public string short_detail { get; set; }
    }
}
