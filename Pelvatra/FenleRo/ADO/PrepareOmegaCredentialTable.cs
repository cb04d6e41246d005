/*
 * Supplies the creation script and schema-check name for a standalone credential table. Its rows
 * hold the common audit, lock and checksum fields, a name and description, a user logon, and
 * separate groups of settings for VM, Xen, Azure, Hyper-V and SNMP connections. Unlike the EAP and
 * URL tables, it has no foreign key. The second script entry enforces unique names.
 */
using FenleRo.Common;
using PelvatraAtlas_DATA;
using PelvatraAtlas_DATA.Models;


namespace FenleRo.ADO
{
    /// <summary>
    /// Prepares the SQL table associated with Omega credential.
    /// </summary>
    public class PrepareOmegaCredentialTable : PrepareSqlTables
    {
        /// <summary>
        /// Constructor
        /// </summary>
        /// <param name="connectionString">The connection string.</param>
        public PrepareOmegaCredentialTable(string connectionString) : base(connectionString, null, OmegaCredentialTable.TableName)
        {
        }

        /// <summary>
        /// Gets the object to check to test the integrity of an SQL table.
        /// </summary>
        /// <returns>Name of object</returns>
        public override string GetSchemaCheckObjectName()
        {
            // Returns the class name "OmegaCredentialTable", not the TableName value.
            return typeof(OmegaCredentialTable).Name;
        }

        /// <summary>
        /// Creation script for the table.
        /// </summary>
        /// <returns></returns>
        protected override string[] GetCreationScript()
        {
            // Each statement stays a separate list entry rather than part of one joined string, so
            // every entry is a single complete statement.
            System.Collections.Generic.List<string> tableScript = new System.Collections.Generic.List<string>();

            // Only the UUID, create and modify times, MD5 checksum, discriminator and name are NOT
            // NULL, so every insert must supply those six, and every other column may be empty. A
            // row can therefore fill in just the settings group it needs. Four columns,
            // HYPERV_PS_HTTPS, HYPERV_PS_PORT, SNMP_AUTHENTICATIONPROTOCOL and
            // SNMP_ENCRYPTIONALGORITHM, are written as literals instead of entity constants. A
            // renamed constant will not reach them, and any code that reads them must use these
            // exact names. The SNMP port line has no comma because it is the last column, so
            // appending a column means adding one there.
            tableScript.Add(
                string.Concat(
                "\r\n",
                    $"CREATE TABLE [{OmegaCredentialTable.TableName}](\r\n",
                    $"    [{BaseEntity.FIELD_UUID}] [uniqueidentifier] PRIMARY KEY NOT NULL,\r\n",
                    $"\t[{BaseEntity.FIELD_CREATE_TIME_UTC}] [datetime] NOT NULL,\r\n",
                    $"\t[{BaseEntity.FIELD_CREATE_USER}] [nvarchar](256) NULL,\r\n",
                    $"\t[{BaseEntity.FIELD_CREATE_MACHINE}] [nvarchar](256) NULL,\r\n",
                    $"\t[{BaseEntity.FIELD_CREATE_DOMAIN}] [nvarchar](256) NULL,\r\n",
                    $"\t[{BaseEntity.FIELD_MODIFY_TIME_UTC}] [datetime] NOT NULL,\r\n",
                    $"\t[{BaseEntity.FIELD_MODIFY_USER}] [nvarchar](256) NULL,\r\n",
                    $"\t[{BaseEntity.FIELD_MODIFY_MACHINE}] [nvarchar](256) NULL,\r\n",
                    $"\t[{BaseEntity.FIELD_MODIFY_DOMAIN}] [nvarchar](256) NULL,\r\n",
                    $"\t[{BaseEntity.FIELD_LOCK_STATUS}] [int] NULL,\r\n",
                    $"\t[{BaseEntity.FIELD_LOCK_COMPONENT}] [int] NULL,\r\n",
                    $"\t[{BaseEntity.FIELD_LOCK_USER_TYPE}] [int] NULL,\r\n",
                    $"\t[{BaseEntity.FIELD_LOCK_USER}] [nvarchar](256) NULL,\r\n",
                    $"\t[{BaseEntity.FIELD_LOCK_DOMAIN}] [nvarchar](256) NULL,\r\n",
                    $"\t[{BaseEntity.FIELD_LOCK_MACHINE}] [nvarchar](256) NULL,\r\n",
                    $"\t[{BaseEntity.FIELD_LOCK_MODULE}] [nvarchar](256) NULL,\r\n",
                    $"\t[{BaseEntity.FIELD_LOCK_PROCESS_ID}] [int] NULL,\r\n",
                    $"\t[{BaseEntity.FIELD_LOCK_THREAD_ID}] [int] NULL,\r\n",
                    $"\t[{BaseEntity.FIELD_LOCK_TIME_UTC}] [datetime] NULL,\r\n",
                    $"\t[{BaseEntity.FIELD_MD5_CHECKSUM}] [nvarchar](32) NOT NULL,\r\n",
                    $"\t[{BaseEntity.FIELD_ROWVERSION}] [timestamp] NULL,\r\n",
                    $"\t[{BaseEntity.FIELD_DISCRIMINATOR}] [nvarchar](128) NOT NULL,\r\n",
                    $"\t[{EntityBaseEntity.FIELD_NAME}] [nvarchar](256) NOT NULL,\r\n",
                    $"\t[{EntityBaseEntity.FIELD_DESCRIPTION}] [ntext] NULL,\r\n",
                    $"\t[{CredentialEntity.FIELD_USER_LOGON}] [nvarchar](256) NULL,\r\n",
                    $"\t[{CredentialEntity.FIELD_USER_PASSWORD}] [nvarchar](256) NULL,\r\n",
                    $"\t[{OmegaCredentialEntity.FIELD_VM_LOGON}] [nvarchar](256) NULL,\r\n",
                    $"\t[{OmegaCredentialEntity.FIELD_VM_PASSWORD}] [nvarchar](256) NULL,\r\n",
                    $"\t[{OmegaCredentialEntity.FIELD_VM_PORT}] [int] NULL,\r\n",
                    $"\t[{OmegaCredentialEntity.FIELD_VM_NO_HTTPS}] [bit] NULL,\r\n",
                    $"\t[{OmegaCredentialEntity.FIELD_VM_VCENTER}] [nvarchar](256) NULL,\r\n",
                    $"\t[{OmegaCredentialEntity.FIELD_XEN_XENSERVER}] [nvarchar](256) NULL,\r\n",
                    $"\t[{OmegaCredentialEntity.FIELD_XEN_PORT}] [int] NULL,\r\n",
                    $"\t[{OmegaCredentialEntity.FIELD_XEN_LOGON}] [nvarchar](256) NULL,\r\n",
                    $"\t[{OmegaCredentialEntity.FIELD_XEN_PASSWORD}] [nvarchar](256) NULL,\r\n",
                    $"\t[{OmegaCredentialEntity.FIELD_AZ_DISPLAYNAME}] [nvarchar](256) NULL,\r\n",
                    $"\t[{OmegaCredentialEntity.FIELD_AZ_APPLICATIONID}] [nvarchar](256) NULL,\r\n",
                    $"\t[{OmegaCredentialEntity.FIELD_AZ_DIRECTORYID}] [nvarchar](256) NULL,\r\n",
                    $"\t[{OmegaCredentialEntity.FIELD_AZ_CERTIFICATETHUMBPRINT}] [nvarchar](256) NULL,\r\n",
                    $"\t[{OmegaCredentialEntity.FIELD_HYPERV_HYPERVHOST}] [nvarchar](256) NULL,\r\n",
                    "\t[HYPERV_PS_HTTPS] [bit] NULL,\r\n",
                    "\t[HYPERV_PS_PORT] [int] NULL,\r\n",
                    $"\t[{OmegaCredentialEntity.FIELD_HYPERV_LOGON}] [nvarchar](256) NULL,\r\n",
                    $"\t[{OmegaCredentialEntity.FIELD_HYPERV_PASSWORD}] [nvarchar](256) NULL,\r\n",
                    $"\t[{OmegaCredentialEntity.FIELD_SNMP_SNMP_VERSION}] [int] NULL,\r\n",
                    $"\t[{OmegaCredentialEntity.FIELD_SNMP_COMMUNITY}] [nvarchar](256) NULL,\r\n",
                    $"\t[{OmegaCredentialEntity.FIELD_SNMP_SNMPUSER}] [nvarchar](256) NULL,\r\n",
                    $"\t[{OmegaCredentialEntity.FIELD_SNMP_SNMPAUTHPASSWORD}] [nvarchar](256) NULL,\r\n",
                    $"\t[{OmegaCredentialEntity.FIELD_SNMP_SNMPENCRYPTPASSWORD}] [nvarchar](256) NULL,\r\n",
                    "\t[SNMP_AUTHENTICATIONPROTOCOL] [int] NULL,\r\n",
                    "\t[SNMP_ENCRYPTIONALGORITHM] [int] NULL,\r\n",
                    $"\t[{OmegaCredentialEntity.FIELD_SNMP_PORT}] [int] NULL\r\n",
                ")\r\n"
                ));

            // The unique index makes the database reject a second credential whose name is already
            // in the table, on insert or when an update renames a row. It runs after the CREATE
            // TABLE entry because it names that table.
            tableScript.Add(
                string.Concat(
                "\r\n",
                    $"CREATE UNIQUE INDEX [IX_NAME_B2E378C3-8685-45E0-A9C1-D9BE8223890C] ON [{OmegaCredentialTable.TableName}] ([{EntityBaseEntity.FIELD_NAME}] ASC)\r\n"
                ));

            // The array holds two entries: the table statement, then the unique index.
            return tableScript.ToArray();
        }
    }
}
