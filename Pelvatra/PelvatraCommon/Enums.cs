using System.ComponentModel;

namespace PelvatraCommon
{
    /// <summary>
    /// Stored as an integer in the common setting SYSTEM_WORKING_MODE.
    /// </summary>
    public enum SystemWorkingMode
    {
        NormalMode = 0,
        SuspendedMode = 1,
        TrialMode = 2
    }

    /// <summary>
    /// How an email alert is sent; AUTO uses whatever the Alert Mechanism has configured.
    /// </summary>
    public enum MailType
    {
        AUTO = 0,
        SMTP = 1,
        EWS = 2,
        MAPI = 3
    }

    /// <summary>
    /// Native is the Lite edition's own database files.
    /// </summary>
    public enum SQLType
    {
        Native = 0,
        SQLSERVER = 1
    }

    /// <summary>
    /// Azure AD sign-in for SQL Managed Instance. The description is the connection string's
    /// Authentication value.
    /// </summary>
    public enum SQLMILogonOption
    {
        [Description("Active Directory Password")]
        ActiveDirectoryPassword,
        [Description("Active Directory Integrated")]
        ActiveDirectoryIntegrated
    }

    /// <summary>
    /// Level of a message that a product's setup reports.
    /// </summary>
    public enum OmegaErrLevel
    {
        level_info,
        Warn,
        Error,
        Fatal
    }

    /// <summary>
    /// Whether a Pelvatra Omega logon account is a Windows user or group (USER_TYPE).
    /// </summary>
    public enum UserOrGroup
    {
        User = 0,
        Group = 1
    }
}
