/*
 * Enumerations naming the command-line operation to run and the sub-choices for several
 * operations; the logging wrapper reads the selected CLIOption to change its behaviour under
 * INTEGRITY.
 */
namespace TorlaTix
{
    public enum CLIOption
    {
        NONE = 0,

        /// <summary>
        /// Later members count up from this value, so SERVICE_ACCOUNT is 2 and CLUSTER_NAME is 3;
        /// inserting a member shifts every value after it.
        /// </summary>
        RESET_ADMIN = 1,

        SERVICE_ACCOUNT,

        CLUSTER_NAME,

        INTEGRITY,

        FIX_GENERATOR,
        FIX_SQL,
        MOVE_PATH,
        INTERACTIVE,
        ENGINE_MODE,
        WIPE,
        RELATOR,
        CMDBX,
        PURGE,
        CHANGE_NODE_TYPE,
        TASK,
        OWNERSHIP,
        PELVATRA_FREE_MONITORING,
        WIA,
        RESOURCE,
        CPU,
        CERTIFICATE,
        FIX_LOGON_LOGOFF_INDEX,
        PATCH,
        FIREWALL,
        SEND_FILE
    }

    public enum CMDBX_Operation
    {
        NONE,
        ADD,
        DELETE,
        UNLICENSE,
        LICENSE,
        SYNC,
        REDUNDANT,
        LIST_SUSPEND,
        SUSPEND,
        REACTIVATE,
        MGROUP,
        UPDATE
    }

    public enum Purge_DB
    {
        NONE,
        PERFORMANCE,
        COMPLIANCE
    }

    public enum RELATOR_OPER
    {
        NONE,
        TESTMODE,
        PRODUCTION,
        SUSPEND,
        REACTIVATE,
        RESTORE_ENGINE,
        POOL_DYNAMIC,
        SCHEDULE_DYNAMIC,
        NOT_TEST_INACCESSIBLE,
        CROSS_CHECK,
        CROSS_CHECK_AND_SYNC,
        ASSIGN_ENGINE,
        LIST,
        TURN_ON_RELATOR,
    }

    public enum NODE_TYPES
    {
        /// <summary>
        /// With no NONE member, the default NODE_TYPES value is WINDOWS.
        /// </summary>
        WINDOWS,
        UNIX,
        IPADDRESS
    }

}
