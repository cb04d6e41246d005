/*
 * Builds the one-to-one Azure settings table for a VALNEVO_CMDBX_ENTITY row and gives the base
 * class its name, model type name and creation script.
 */
using PelvatraAtlas_DATA.Models;
using FenleRo.Common;
using System.Collections.Generic;
using System.Linq;

namespace FenleRo.ADO
{
    public class PrepareEntityAzureTable : PrepareSqlTables
    {
        public PrepareEntityAzureTable(string connectionString) : base(connectionString, null, "VALNEVO_CMDBX_ENTITY_AZURE_PARAMS") { }

        public override string GetSchemaCheckObjectName()
        {
            return (typeof(EntityAzureTable).Name);
        }

        protected override string[] GetCreationScript()
        {
            // UUID is both the primary key and the foreign key, so each entity has at most one row
            // here, and that row must reuse the entity's UUID. AZ_VPC is NOT NULL with no default,
            // so every insert must set it.
            return new List<string>() { @"
CREATE TABLE [VALNEVO_CMDBX_ENTITY_AZURE_PARAMS](
    [UUID] [uniqueidentifier] PRIMARY KEY NOT NULL,
	[AZ_VPC] [bit] NOT NULL,
	[AZ_SUBSCRIPTION] [nvarchar](256) NULL,
	[AZ_SUBSCRIPTION_NAME] [nvarchar](256) NULL,
	[AZ_RESOURCE_GROUP] [nvarchar](256) NULL,
	[AZ_AZ_LOCATION] [nvarchar](256) NULL,

	CONSTRAINT [FK_WELVOTO_ENTITYAZURE_ENTITY_MOTHER_UUID] FOREIGN KEY([UUID])
	REFERENCES [VALNEVO_CMDBX_ENTITY] ([UUID])
	ON DELETE CASCADE
)
"}.ToArray();
        }
    }
}
