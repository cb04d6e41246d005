/*
 * Supplies the creation script and schema-check name for the table of URLs attached to entities.
 * Each URL row carries a parent entity UUID, which a cascading foreign key to the entity table
 * enforces, and a rank. An index on the parent column is created after the table.
 */
using FenleRo.Common;
using PelvatraAtlas_DATA;
using PelvatraAtlas_DATA.Models;


namespace FenleRo.ADO
{
    /// <summary>
    /// Prepares Internet Objects URLs table.
    /// </summary>
    public class PrepareInternetObjectUrlsTable : PrepareSqlTables
    {
        /// <summary>
        /// Constructor
        /// </summary>
        /// <param name="connectionString">Connection string</param>
        public PrepareInternetObjectUrlsTable(string connectionString) : base(connectionString, null, InternetObjectUrlsTable.TableName)
        {
        }

        /// <summary>
        /// Gets the object to check to test the integrity of an SQL table.
        /// </summary>
        /// <returns>Name of object</returns>
        public override string GetSchemaCheckObjectName()
        {
            // Returns the class name "InternetObjectUrlsTable" rather than the table name
            // constant.
            return typeof(InternetObjectUrlsTable).Name;
        }

        /// <summary>
        /// Creation script for the table.
        /// </summary>
        /// <returns></returns>
        protected override string[] GetCreationScript()
        {
            System.Collections.Generic.List<string> tableScript = new System.Collections.Generic.List<string>();

            // The parent column takes its name from InternetObjectEntity, although the other row
            // fields take theirs from InternetObjectUrlEntity. Rank is NOT NULL while the URL may
            // be NULL, so a row can have a rank but no address. Nothing here makes parent and rank
            // unique together, so several rows may share both.
            tableScript.Add(
                string.Concat(
                "\r\n",
                    $"CREATE TABLE [{InternetObjectUrlsTable.TableName}](\r\n",
                    $"    [{BaseEntity.FIELD_UUID}] [uniqueidentifier] PRIMARY KEY NOT NULL,\r\n",
                    $"\t[{InternetObjectEntity.FIELD_MOTHER_UUID}] [uniqueidentifier] NOT NULL,\r\n",
                    $"\t[{InternetObjectUrlEntity.FIELD_URL}] [nvarchar](256) NULL,\r\n",
                    $"\t[{InternetObjectUrlEntity.FIELD_RANK}] [int] NOT NULL,\r\n",
                    "\r\n",
                    $"\tCONSTRAINT [FK_ARGENTATLAS_INTERNETOBJECTURLS_ENTITY_MOTHER_UUID] FOREIGN KEY([{InternetObjectEntity.FIELD_MOTHER_UUID}])\r\n",
                    $"\tREFERENCES [{EntityTable.TableName}] ([{BaseEntity.FIELD_UUID}])\r\n",
                    $"\tON DELETE CASCADE\r\n",
                ")\r\n"
                ));

            // Follows the table statement it depends on and indexes URL rows by their owning
            // entity.
            tableScript.Add(
                string.Concat(
                "\r\n",
                 $"CREATE INDEX [{InternetObjectEntity.FIELD_MOTHER_UUID}_3C971A86-3605-4800-B0E3-24D718E65CC1] ON [{InternetObjectUrlsTable.TableName}] ([{InternetObjectEntity.FIELD_MOTHER_UUID}] ASC)\r\n"
               ));

            return tableScript.ToArray();
        }
    }
}
