/*
 * Supplies the creation script and schema-check name for the EAP object rule table, and passes the
 * table name and a null schema to the shared preparation base. Rule rows depend on EAP object rows
 * through a cascading foreign key. The script returns the table statement and then an index on
 * that parent column as two separate entries.
 */
using FenleRo.Common;
using PelvatraAtlas_DATA;
using PelvatraAtlas_DATA.Models;


namespace FenleRo.ADO
{
    /// <summary>
    /// Prepares the SQL table associated with EAP object rules.
    /// </summary>
    public class PrepareEAPObjectRuleTable : PrepareSqlTables
    {
        /// <summary>
        /// Constructor
        /// </summary>
        /// <param name="connectionString">The connection string.</param>
        public PrepareEAPObjectRuleTable(string connectionString) : base(connectionString, null, EAPObjectRuleTable.TableName)
        {
        }

        /// <summary>
        /// Gets the object to check to test the integrity of an SQL table.
        /// </summary>
        /// <returns>Name of object</returns>
        public override string GetSchemaCheckObjectName()
        {
            // typeof(...).Name gives the class name "EAPObjectRuleTable", which is a different
            // string from the TableName constant handed to the base constructor.
            return typeof(EAPObjectRuleTable).Name;
        }

        /// <summary>
        /// Creation script for the table.
        /// </summary>
        /// <returns></returns>
        protected override string[] GetCreationScript()
        {
            System.Collections.Generic.List<string> tableScript = new System.Collections.Generic.List<string>();

            // The mother UUID is NOT NULL and tied to the EAP object key, so a rule cannot exist
            // without its EAP object, and deleting that object removes its rules. The CONSTRAINT
            // clause closes the column list, so a new column belongs above it and must end in a
            // comma.
            tableScript.Add(
                string.Concat(
                "\r\n",
                    $"CREATE TABLE [{EAPObjectRuleTable.TableName}](\r\n",
                    $"    [{BaseEntity.FIELD_UUID}] [uniqueidentifier] PRIMARY KEY NOT NULL,\r\n",
                    $"\t[{EAPObjectRuleEntity.FIELD_MOTHER_UUID}] [uniqueidentifier] NOT NULL,\r\n",
                    $"\t[{EAPObjectRuleEntity.FIELD_TOOLSET}] [nvarchar](256) NULL,\r\n",
                    $"\t[{EAPObjectRuleEntity.FIELD_RULE}] [nvarchar](256) NULL,\r\n",
                    $"\t[{EAPObjectRuleEntity.FIELD_USE_OUTSTANDING_EVENT}] [bit] NOT NULL,\r\n",
                    $"\t[{EAPObjectRuleEntity.FIELD_WEIGHT}] [float] NULL,\r\n",
                    "\r\n",
                    $"\tCONSTRAINT [FK_ARGENTATLAS_EAPOBJECTRULE_EAPOBJECT_MOTHER_UUID] FOREIGN KEY([{EAPObjectRuleEntity.FIELD_MOTHER_UUID}])\r\n",
                    $"\tREFERENCES [{EAPObjectTable.TableName}] ([{BaseEntity.FIELD_UUID}])\r\n",
                    $"\tON DELETE CASCADE\r\n",
                ")\r\n"
                ));

            // This index must follow the table statement because it names that table. It speeds
            // finding the rules that belong to one EAP object.
            tableScript.Add(
                string.Concat(
                "\r\n",
                 $"CREATE INDEX [{EAPObjectRuleEntity.FIELD_MOTHER_UUID}_0517B5DE-C43E-4BD5-BDAE-EA8DC2459364] ON [{EAPObjectRuleTable.TableName}] ([{EAPObjectRuleEntity.FIELD_MOTHER_UUID}] ASC)\r\n"
               ));

            return tableScript.ToArray();
        }
    }
}
