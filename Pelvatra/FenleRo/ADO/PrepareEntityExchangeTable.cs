/*
 * Builds the one-to-one Exchange settings table, keyed by the owning VALNEVO_CMDBX_ENTITY row's
 * UUID.
 */
using PelvatraAtlas_DATA.Models;
using FenleRo.Common;
using System.Collections.Generic;
using System.Linq;

namespace FenleRo.ADO
{
    public class PrepareEntityExchangeTable : PrepareSqlTables
    {
        public PrepareEntityExchangeTable(string connectionString) : base(connectionString, null, "VALNEVO_CMDBX_ENTITY_EXCHANGE_PARAMS") { }

        public override string GetSchemaCheckObjectName()
        {
            return (typeof(EntityExchangeTable).Name);
        }

        protected override string[] GetCreationScript()
        {
            // VERSION is the only required value besides UUID. EXCHANGE_CLUSTER_NODES is ntext, so
            // it has no 256-character limit; CONNECTION_URI does, and SQL Server rejects longer
            // values by default. No index is created because UUID is already the primary key.
            return new List<string>() { @"
CREATE TABLE [VALNEVO_CMDBX_ENTITY_EXCHANGE_PARAMS](
    [UUID] [uniqueidentifier] PRIMARY KEY NOT NULL,
	[VERSION] [int] NOT NULL,
	[CONNECTION_URI] [nvarchar](256) NULL,
	[EXCHANGE_AUTH] [int] NULL,
	[EXCHANGE_SSL] [bit] NULL,
	[EXCHANGE_CLUSTER_NODES] [ntext] NULL,

	CONSTRAINT [FK_WELVOTO_ENTITYEXCHANGE_ENTITY_MOTHER_UUID] FOREIGN KEY([UUID])
	REFERENCES [VALNEVO_CMDBX_ENTITY] ([UUID])
	ON DELETE CASCADE
)
"}.ToArray();
        }
    }
}
