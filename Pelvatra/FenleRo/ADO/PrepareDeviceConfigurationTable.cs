using FenleRo.Common;
using PelvatraAtlas_DATA;
using PelvatraAtlas_DATA.Models;


namespace FenleRo.ADO
{
    /// <summary>
    /// Prepares the SQL table associated with device configuration backup.
    /// </summary>
    public class PrepareDeviceConfigurationTable : PrepareSqlTables
    {
        /// <summary>
        /// Constructor
        /// </summary>
        /// <param name="connectionString">The connection string.</param>
        public PrepareDeviceConfigurationTable(string connectionString) : base(connectionString, null, DeviceConfigurationTable.TableName)
        {
        }


        /// <summary>
        /// Gets the object to check to test the integrity of an SQL table.
        /// </summary>
        /// <returns>Name of object</returns>
        public override string GetSchemaCheckObjectName()
        {
            // Returns the class name of the table type, which the structure check uses instead of
            // the SQL name.
            return typeof(DeviceConfigurationTable).Name;
        }


        /// <summary>
        /// Creation script for the table.
        /// </summary>
        /// <returns></returns>
        protected override string[] GetCreationScript()
        {
            // This table has no foreign key, so its rows are not removed when other records are
            // deleted.
            System.Collections.Generic.List<string> tableScript = new System.Collections.Generic.List<string>();

            // The backup time column is written as a literal name rather than an entity constant,
            // so renaming it in the model will not change it here.
            tableScript.Add(
                string.Concat(
                "\r\n",
                    $"CREATE TABLE [{DeviceConfigurationTable.TableName}](\r\n",
                    $"    [{BaseEntity.FIELD_UUID}] [uniqueidentifier] PRIMARY KEY NOT NULL,\r\n",
                    $"\t[{DeviceConfigurationEntity.FIELD_MACHINE}] [nvarchar](256) NOT NULL,\r\n",
                    $"\t[{DeviceConfigurationEntity.FIELD_INDEX}] [int] NOT NULL,\r\n",
                    $"\t[{DeviceConfigurationEntity.FIELD_COMMAND}] [nvarchar](256) NULL,\r\n",
                    "\t[BACKUPUTC] [datetime] NOT NULL,\r\n",
                    $"\t[{DeviceConfigurationEntity.FIELD_BACKUP}] [ntext] NULL,\r\n",
                    $"\t[{DeviceConfigurationEntity.FIELD_CHANGES}] [ntext] NULL\r\n",
                ")\r\n"
                ));

            // The index on the machine column is not unique, so one machine may have several
            // backup rows.
            tableScript.Add(
                string.Concat(
                "\r\n",
                    $"CREATE INDEX [IX_NAME_A1BD4110-C0A6-493A-A11E-5ED1D5F005D6] ON [{DeviceConfigurationTable.TableName}] ([{DeviceConfigurationEntity.FIELD_MACHINE}] ASC)\r\n"
                ));;

            // Returns the table script followed by its index script.
            return tableScript.ToArray();
        }
    }
}
