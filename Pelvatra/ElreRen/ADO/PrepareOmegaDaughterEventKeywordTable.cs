/*
 * Declares the schema for VALNEVO_OMEGA_DAUGHTER_EVENT_KEYWORD. GetCreationScript supplies its
 * creation statements, and GetSchemaCheckObjectName supplies its model type name. The table name
 * appears both in the constructor call and in the SQL text, so a rename has to change both.
 */
using System.Collections.Generic;
using PelvatraOmega_DATA.Models;
using ElreRen.Common;


namespace ElreRen.ADO
{
    public class PrepareOmegaDaughterEventKeywordTable : 
                        PrepareSqlTables
    {
                
        public PrepareOmegaDaughterEventKeywordTable(string connectionString)
            : base( connectionString, null, "VALNEVO_OMEGA_DAUGHTER_EVENT_KEYWORD" )
        {
        }

        public override string GetSchemaCheckObjectName()
        {
            return typeof( OmegaDaughterEventKeywordTable ).Name;
        }
        
        /// <summary>
        /// The MOTHER_UUID index is not unique, so one event can carry any number of keyword rows.
        /// KEYWORD is nullable and has no uniqueness check.
        /// </summary>
        protected override string[] GetCreationScript()
        {
            // The foreign key needs VALNEVO_OMEGA_DAUGHTER_EVENT to exist first. Keywords are
            // removed with their event through the cascade.
            return new List<string> {

@"
CREATE TABLE [VALNEVO_OMEGA_DAUGHTER_EVENT_KEYWORD](
    [UUID] [uniqueidentifier] PRIMARY KEY NOT NULL,
	[MOTHER_UUID] [uniqueidentifier] NOT NULL,
	[KEYWORD] [nvarchar](256) NULL,

	CONSTRAINT [FK_ARGENTOMEGA_OMEGADAUGHTEREVENTKEYWORD_OMEGADAUGHTEREVENT_MOTHER_UUID] FOREIGN KEY([MOTHER_UUID])
	REFERENCES [VALNEVO_OMEGA_DAUGHTER_EVENT] ([UUID])
	ON DELETE CASCADE
)
",
@"
CREATE INDEX [MOTHER_UUID_51A12E86-EC80-427B-8D02-11B269054547] ON [VALNEVO_OMEGA_DAUGHTER_EVENT_KEYWORD] ([MOTHER_UUID] ASC)
",


            }.ToArray();
        }

    }
}
