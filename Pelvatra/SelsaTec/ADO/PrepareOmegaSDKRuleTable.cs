/*
 * Supplies the script for the root rule table that the counter, service and parameter tables point
 * at through their MOTHER_UUID foreign keys, so this script has to run before theirs. The table
 * holds audit columns, a checksum, a row version and a discriminator, followed by groups of
 * nullable settings whose names share a prefix such as PERF_, LDAP_, DNS_, PS_ or
 * ACTIVE_DIRECTORY_. The script is two statements: the table, then a unique index on NAME.
 */
using System.Collections.Generic;
using RalriTor;
using SelsaTec.Common;

namespace SelsaTec.ADO
{
    /// <summary>
    /// Unlike the child tables, this table declares no foreign key, so its creation depends on no
    /// other table.
    /// </summary>
    public class PrepareOmegaSDKRuleTable : PrepareSqlTables
    {
        /// <summary>
        /// Passes a null schema and the rule table name to the base, as the three child classes do
        /// for their own tables.
        /// </summary>
        public PrepareOmegaSDKRuleTable(string connectionString) : base(connectionString, null, "VALNEVO_OMEGA_ACTIVEDIRECTORY_RULE")
        {
        }

        /// <summary>
        /// Returns the simple type name of OmegaSDKRuleTable; each child class returns the name of
        /// its own table type the same way.
        /// </summary>
        public override string GetSchemaCheckObjectName()
        {
            return typeof(OmegaSDKRuleTable).Name;
        }

        /// <summary>
        /// The second statement puts a unique index on NAME, so inserting a rule, or renaming one,
        /// to a name already in use fails. The first statement has to create the table before that
        /// index can be built.
        /// </summary>
        protected override string[] GetCreationScript()
        {
            // Only UUID, CREATE_TIME_UTC, MODIFY_TIME_UTC, MD5_CHECKSUM, DISCRIMINATOR, NAME,
            // RULE_TYPE, BUNDLED, NO_RAISE_EVENT, SAVE_TO_APU, LOGEACH and CHECK_OCCURRENCE are
            // NOT NULL, so an insert must set these and may leave every other column null.
            // MD5_CHECKSUM is sized at 32 characters, the length of an MD5 digest written in hex.
            // ROWVERSION has the timestamp type, which SQL Server fills and changes on every
            // write, so an insert cannot set it.
            return new List<string>
            {
                @"
CREATE TABLE [VALNEVO_OMEGA_ACTIVEDIRECTORY_RULE](
    [UUID] [uniqueidentifier] PRIMARY KEY NOT NULL,
	[CREATE_TIME_UTC] [datetime] NOT NULL,
	[CREATE_USER] [nvarchar](256) NULL,
	[CREATE_MACHINE] [nvarchar](256) NULL,
	[CREATE_DOMAIN] [nvarchar](256) NULL,
	[MODIFY_TIME_UTC] [datetime] NOT NULL,
	[MODIFY_USER] [nvarchar](256) NULL,
	[MODIFY_MACHINE] [nvarchar](256) NULL,
	[MODIFY_DOMAIN] [nvarchar](256) NULL,
	[MD5_CHECKSUM] [nvarchar](32) NOT NULL,
	[ROWVERSION] [timestamp] NULL,
	[DISCRIMINATOR] [nvarchar](128) NOT NULL,
	[NAME] [nvarchar](256) NOT NULL,
	[RULE_TYPE] [uniqueidentifier] NOT NULL,
	[GROUP_ACCESS] [int] NULL,
	[OTHER_ACCESS] [int] NULL,
	[BUNDLED] [bit] NOT NULL,
	[NO_RAISE_EVENT] [bit] NOT NULL,
	[DESCRIPTION] [ntext] NULL,
	[RULE_CATEGORY] [nvarchar](256) NULL,
	[SUBCATEGORY] [nvarchar](256) NULL,
	[FOLDER_PATH] [nvarchar](512) NULL,
	[CONSOLE_COMMENT] [nvarchar](256) NULL,
	[SAVE_TO_APU] [bit] NOT NULL,
	[DATA_STORE] [nvarchar](256) NULL,
	[LOGEACH] [bit] NOT NULL,
	[LOGEACH_AFTER] [int] NULL,
	[CHECK_OCCURRENCE] [bit] NOT NULL,
	[OCCURRENCE] [int] NULL,
	[RESET_AFTER] [int] NULL,
	[IGNORE_SAME_EVENT_LOOKBACK] [int] NULL,
	[URL] [nvarchar](256) NULL,
	[RUNBOOK] [ntext] NULL,
	[APPLICATION] [nvarchar](256) NULL,
	[STALLED] [bit] NULL,
	[INSTALLED] [bit] NULL,
	[NOT_INSTALLED] [bit] NULL,
	[RUNNING] [bit] NULL,
	[STOPPED] [bit] NULL,
	[PAUSED] [bit] NULL,
	[START_PENDING] [bit] NULL,
	[STOP_PENDING] [bit] NULL,
	[CONTINUE_PENDING] [bit] NULL,
	[PAUSE_PENDING] [bit] NULL,
	[SERVICE_METHOD] [int] NULL,
	[ACTION] [int] NULL,
	[FIRE_EVEN_CORRECTED] [bit] NULL,
	[SERVICE_FIRE_INDIVIDUAL] [bit] NULL,
	[SERVICE_FINA] [bit] NULL,
	[IGNORE_DISABLED] [bit] NULL,
	[RULE_OPTION] [int] NULL,
	[PERF_DATA_METHOD] [int] NULL,
	[PERF_OBJECT] [nvarchar](256) NULL,
	[PERF_COUNTER] [nvarchar](256) NULL,
	[PERF_INSTANCE_INCLUDE] [bit] NULL,
	[PERF_INSTANCE] [nvarchar](256) NULL,
	[INSTANCE_USE_REGEXP] [bit] NULL,
	[ALGORITHM] [int] NULL,
	[CALCULATION] [int] NULL,
	[DELTA_INTERVAL] [int] NULL,
	[SCALE] [int] NULL,
	[COMPARE] [int] NULL,
	[VALUE_1] [int] NULL,
	[VALUE_2] [int] NULL,
	[ACCEPTABLE_OPERATION] [int] NULL,
	[APPROACHING_LIMIT] [int] NULL,
	[AT_LIMIT] [int] NULL,
	[EXCEED_LIMIT] [int] NULL,
	[MAJOR_OVERLOAD] [int] NULL,
	[CONTINUE_CHECK] [int] NULL,
	[SUBRULE_LOGIC] [int] NULL,
	[PERF_DATA_FIRE_INDIVIDUAL] [bit] NULL,
	[PERF_DATA_FINA] [bit] NULL,
	[MATCH_INSTANCE] [bit] NULL,
	[SAVE_PRD_ONLY] [bit] NULL,
	[VOLUME_LABEL_CONDITION] [int] NULL,
	[VOLUME_LABEL_VALUE] [nvarchar](256) NULL,
	[VOLUME_LABEL_MATCH_CASE] [bit] NULL,
	[VOLUME_LABEL_MATCH_WHOLE_WORD] [bit] NULL,
	[PS_TIMEOUT] [int] NULL,
	[BROKEN_IF_PS_TIMEOUT] [bit] NULL,
	[PS_TITILE] [nvarchar](256) NULL,
	[HIDE_PS_SCRIPT] [bit] NULL,
	[PS_SCRIPT] [ntext] NULL,
	[PS_PRE_SCRIPT] [nvarchar](256) NULL,
	[LDAP_CONTAINER] [nvarchar](256) NULL,
	[LDAP_GROUP_NAME] [nvarchar](256) NULL,
	[LDAP_INCLUDE_NESTED] [bit] NULL,
	[LDAP_IGNORE_PAST] [int] NULL,
	[LDAP_PAST_UNIT] [int] NULL,
	[LDAP_QUERY_TYPE] [int] NULL,
	[LDAP_PARAM_VALUE_1] [int] NULL,
	[LDAP_PARAM_VALUE_2] [int] NULL,
	[LDAP_COMPARE] [int] NULL,
	[LDAP_ACCEPTABLE_OPERATION] [int] NULL,
	[LDAP_APPROACHING_LIMIT] [int] NULL,
	[LDAP_AT_LIMIT] [int] NULL,
	[LDAP_EXCEED_LIMIT] [int] NULL,
	[LDAP_MAJOR_OVERLOAD] [int] NULL,
	[LDAP_AD_TYPE] [int] NULL,
	[LDAP_AD_PATH] [nvarchar](256) NULL,
	[LDAP_APPEND_TO_AD_PATH] [bit] NULL,
	[LDAP_CLASS_NAME_VALUE] [nvarchar](256) NULL,
	[LDAP_CUSTOM_FILTER] [nvarchar](256) NULL,
	[LDAP_MATCH_ALL_NODES] [bit] NULL,
	[LDAP_ATTR_NAME_1] [nvarchar](256) NULL,
	[LDAP_COMPARE_1] [int] NULL,
	[LDAP_ATTR_1_VALUE_1] [int] NULL,
	[LDAP_ATTR_1_VALUE_2] [int] NULL,
	[LDAP_ATTR_1_VALUE] [nvarchar](256) NULL,
	[LDAP_ATTR_1_MATCH_CASE] [bit] NULL,
	[LDAP_ATTR_1_MATCH_WHOLE_WORD] [bit] NULL,
	[LDAP_ADDITIONAL_LOGIC] [int] NULL,
	[LDAP_ATTR_NAME_2] [nvarchar](256) NULL,
	[LDAP_COMPARE_2] [int] NULL,
	[LDAP_ATTR_2_VALUE_1] [int] NULL,
	[LDAP_ATTR_2_VALUE_2] [int] NULL,
	[LDAP_ATTR_2_VALUE] [nvarchar](256) NULL,
	[LDAP_ATTR_2_MATCH_CASE] [bit] NULL,
	[LDAP_ATTR_2_MATCH_WHOLE_WORD] [bit] NULL,
	[LDAP_ATTR_MULVAL] [int] NULL,
	[LDAP_SAVE_PRD_ONLY] [bit] NULL,
	[LDAP_FINA] [bit] NULL,
	[DNS_OBJECT_NAME] [nvarchar](256) NULL,
	[DNS_OBJECT_TYPE] [int] NULL,
	[DNS_TEST_RESPONSE_TIME] [bit] NULL,
	[DNS_SAVE_PRD_ONLY] [bit] NULL,
	[DNS_ACCEPTABLE_OPERATION] [int] NULL,
	[DNS_APPROACHING_LIMIT] [int] NULL,
	[DNS_AT_LIMIT] [int] NULL,
	[DNS_EXCEED_LIMIT] [int] NULL,
	[DNS_MAJOR_OVERLOAD] [int] NULL,
	[ACTIVE_DIRECTORY_LOGON_USER] [nvarchar](256) NULL,
	[ACTIVE_DIRECTORY_PASSWORD] [nvarchar](256) NULL,
	[ACTIVE_DIRECTORY_TEST_RESPONSE_TIME] [bit] NULL,
	[ACTIVE_DIRECTORY_SAVE_PRD_ONLY] [bit] NULL,
	[ACTIVE_DIRECTORY_ACCEPTABLE_OPERATION] [int] NULL,
	[ACTIVE_DIRECTORY_APPROACHING_LIMIT] [int] NULL,
	[ACTIVE_DIRECTORY_AT_LIMIT] [int] NULL,
	[ACTIVE_DIRECTORY_EXCEED_LIMIT] [int] NULL,
	[ACTIVE_DIRECTORY_MAJOR_OVERLOAD] [int] NULL
)
",
                @"
CREATE UNIQUE INDEX [IX_NAME_BBD23370-94A2-4A95-8E27-27FB6527E7C7] ON [VALNEVO_OMEGA_ACTIVEDIRECTORY_RULE] ([NAME] ASC)
"
            }.ToArray();
        }
    }
}
