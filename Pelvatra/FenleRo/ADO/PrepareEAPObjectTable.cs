/*
 * Supplies the creation script and schema-check name for the EAP object table, one level above the
 * rule table: each EAP object row belongs to a row of the entity table. Deleting an entity
 * cascades to its rows here, and because rule rows cascade from this table in turn, the delete
 * reaches those rules as well.
 */
using FenleRo.Common;
using PelvatraAtlas_DATA;
using PelvatraAtlas_DATA.Models;


namespace FenleRo.ADO
{
    /// <summary>
    /// Prepares EAP object table.
    /// </summary>
    public class PrepareEAPObjectTable : PrepareSqlTables
    {
        /// <summary>
        /// Constructor
        /// </summary>
        /// <param name="connectionString">The connection string.</param>
        public PrepareEAPObjectTable(string connectionString) : base(connectionString, null, EAPObjectTable.TableName)
        {
        }

        /// <summary>
        /// Gets the object to check to test the integrity of an SQL table.
        /// </summary>
        /// <returns>Name of object</returns>
        public override string GetSchemaCheckObjectName()
        {
            // Yields "EAPObjectTable", the class name, which does not depend on
            // EAPObjectTable.TableName.
            return typeof(EAPObjectTable).Name;
        }

        /// <summary>
        /// Creation script for the table.
        /// </summary>
        /// <returns></returns>
        protected override string[] GetCreationScript()
        {
            System.Collections.Generic.List<string> tableScript = new System.Collections.Generic.List<string>();

            // The mother UUID column takes its name from EAPObjectEntity, and the remaining
            // columns take theirs from EapObjectBaseEntity, so renaming any of those constants
            // changes the generated column. Device and option are NOT NULL and every insert must
            // supply them. Weight, threshold and the one-up-all-up flag may be left empty.
            tableScript.Add(
                string.Concat(
                "\r\n",
                    $"CREATE TABLE [{EAPObjectTable.TableName}](\r\n",
                    $"    [{BaseEntity.FIELD_UUID}] [uniqueidentifier] PRIMARY KEY NOT NULL,\r\n",
                    $"\t[{EAPObjectEntity.FIELD_MOTHER_UUID}] [uniqueidentifier] NOT NULL,\r\n",
                    $"\t[{EapObjectBaseEntity.FIELD_DEVICE}] [nvarchar](256) NOT NULL,\r\n",
                    $"\t[{EapObjectBaseEntity.FIELD_WEIGHT}] [float] NULL,\r\n",
                    $"\t[{EapObjectBaseEntity.FIELD_OPTION}] [int] NOT NULL,\r\n",
                    $"\t[{EapObjectBaseEntity.FIELD_THRESHOLD}] [float] NULL,\r\n",
                    $"\t[{EapObjectBaseEntity.FIELD_ONE_UP_ALL_UP}] [bit] NULL,\r\n",
                    "\r\n",
                    $"\tCONSTRAINT [FK_ARGENTATLAS_EAPOBJECT_ENTITY_MOTHER_UUID] FOREIGN KEY([{EAPObjectEntity.FIELD_MOTHER_UUID}])\r\n",
                    $"\tREFERENCES [{EntityTable.TableName}] ([{BaseEntity.FIELD_UUID}])\r\n",
                    $"\tON DELETE CASCADE\r\n",
                ")\r\n"
                ));

            // Created second, once the table exists, to index rows by their parent entity.
            tableScript.Add(
                string.Concat(
                "\r\n",
                 $"CREATE INDEX [{EAPObjectEntity.FIELD_MOTHER_UUID}_84C75FFF-3A6D-49A1-8FB5-20D8322C0FD2] ON [{EAPObjectTable.TableName}] ([{EAPObjectEntity.FIELD_MOTHER_UUID}] ASC)\r\n"
               ));

            return tableScript.ToArray();
        }
    }
}
