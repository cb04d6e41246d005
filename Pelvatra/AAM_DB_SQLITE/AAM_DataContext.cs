/*
 * Configures the Entity Framework model of the alert mechanism for SQLite. The DbConfigurationType
 * attribute selects the RalriTor SQLite configuration, and the constructor hands the connection
 * string and log flag to the shared base context. OnModelCreating runs the base mappings first. It
 * then binds each entity to its table with uuid as key and declares the DISCRIMINATOR values that
 * split the map and alert tables into subclasses. It also renames one column and ties child rows
 * to their parents through mother_uuid.
 */
using System.Data.Entity;
using RalriTor;
using AAM_DATA.Models;

namespace AAM_DB_SQLITE
{
    /// <summary>
    /// The Pelvatra Alert Mechanism tables of a SQLite database.
    /// </summary>
    [DbConfigurationType(@"RalriTor.SqliteDbConfiguration, RalriTor")]
    public class AAM_DataContext : global::AAM_DATA.AAM_DataContext
    {
        /// <summary>
        /// Both arguments go to the base context unchanged; SetInitializer is registered per
        /// context type, so turning it off here applies to every instance of this class.
        /// </summary>
        public AAM_DataContext(string connectionString, bool bLog)
            : base(connectionString, bLog)
        {
            // Only the Prepare*Table classes create the schema; Entity Framework never does.
            Database.SetInitializer<AAM_DataContext>(null);
        }

        /// <summary>
        /// Maps every entity onto its SQLite table. A property takes the column of its own name
        /// (SQLite compares names without case), so only other names are given.
        /// </summary>
        protected override void OnModelCreating(DbModelBuilder modelBuilder)
        {
            // The base mappings are applied to the same builder before any of the table bindings
            // below.
            base.OnModelCreating(modelBuilder);

            modelBuilder.MapRecordColumns(true);

            // Every table name here must match the name a Prepare class creates (VALNEVO_AAM_MAP
            // in PrepareMapTable, for example), since Entity Framework never creates or alters
            // these tables.
            modelBuilder.Entity<ConfigTable>().ToTable("VALNEVO_AAM_CONFIGURATION").HasKey(c => c.uuid);
            modelBuilder.Entity<EventArchiveTable>().ToTable("VALNEVO_AAM_CONSOLE_ARCHIVE").HasKey(c => c.uuid);
            modelBuilder.Entity<EventFiredTable>().ToTable("VALNEVO_AAM_EVENT_FIRED").HasKey(c => c.uuid);
            modelBuilder.Entity<EventOccurTable>().ToTable("VALNEVO_AAM_OCCUR").HasKey(c => c.uuid);
            modelBuilder.Entity<KBTable>().ToTable("VALNEVO_AAM_KB").HasKey(c => c.uuid);
            modelBuilder.Entity<MacroAccountItemTable>().ToTable("VALNEVO_AAM_MACRO_ACCOUNT_ITEM").HasKey(c => c.uuid);
            modelBuilder.Entity<MacroAccountTable>().ToTable("VALNEVO_AAM_MACRO_ACCOUNT").HasKey(c => c.uuid);
            modelBuilder.Entity<MacroEventIDTable>().ToTable("VALNEVO_AAM_MACRO_EVENT_ID").HasKey(c => c.uuid);
            modelBuilder.Entity<MacroProgramItemTable>().ToTable("VALNEVO_AAM_MACRO_PROGRAM_ITEM").HasKey(c => c.uuid);
            modelBuilder.Entity<MacroProgramTable>().ToTable("VALNEVO_AAM_MACRO_PROGRAM").HasKey(c => c.uuid);
            modelBuilder.Entity<MacroUserTable>().ToTable("VALNEVO_AAM_MACRO_USER").HasKey(c => c.uuid);
            modelBuilder.Entity<MacroAlertTable>().ToTable("VALNEVO_AAM_MACRO_ALERT").HasKey(c => c.uuid);
            modelBuilder.Entity<MacroEmailTable>().ToTable("VALNEVO_AAM_MACRO_EMAIL").HasKey(c => c.uuid);
            modelBuilder.Entity<MacroSMSTable>().ToTable("VALNEVO_AAM_MACRO_SMS").HasKey(c => c.uuid);
            modelBuilder.Entity<MacroServiceTable>().ToTable("VALNEVO_AAM_MACRO_SERVICE").HasKey(c => c.uuid);
            // MapTable is abstract, so every map row needs one of these two DISCRIMINATOR values:
            // a row holding 'supermap' loads as SuperMapTable, and one holding 'topologymap' loads
            // as TopologyMapTable.
            modelBuilder.Entity<MapTable>().ToTable("VALNEVO_AAM_MAP").HasKey(c => c.uuid)
                .Map<SuperMapTable>(m => m.Requires("DISCRIMINATOR").HasValue("supermap"))
                .Map<TopologyMapTable>(m => m.Requires("DISCRIMINATOR").HasValue("topologymap"));
            // MapStickerTable gets no relation below, so its mother_uuid stays an ordinary column
            // that the model does not enforce.
            modelBuilder.Entity<MapStickerTable>().ToTable("VALNEVO_AAM_MAP_STICKER").HasKey(c => c.uuid);
            modelBuilder.Entity<AAMRuntimeStatTable>().ToTable("VALNEVO_AAM_RUNTIME_STAT").HasKey(c => c.uuid);
            // The key is set on AlertTable apart from its hierarchy; the base type itself is
            // stored with DISCRIMINATOR 'alert'.
            modelBuilder.Entity<AlertTable>().HasKey(c => c.uuid);
            // None of the subclass mappings names a table, so every alert kind shares
            // VALNEVO_AAM_ALERT and its properties become columns of that one table. An added
            // alert kind needs its own Map line with a DISCRIMINATOR value that no other kind
            // uses, or the kinds cannot be told apart.
            modelBuilder.Entity<AlertTable>()
                .Map(m => { m.ToTable("VALNEVO_AAM_ALERT"); m.Requires("DISCRIMINATOR").HasValue("alert"); })
                .Map<AlertEmailTable>(m => m.Requires("DISCRIMINATOR").HasValue("alertemail"))
                .Map<AlertBeepTable>(m => m.Requires("DISCRIMINATOR").HasValue("alertbeep"))
                .Map<AlertCommandTable>(m => m.Requires("DISCRIMINATOR").HasValue("alertcommand"))
                .Map<AlertEventLogTable>(m => m.Requires("DISCRIMINATOR").HasValue("alerteventlog"))
                .Map<AlertHelpDeskTable>(m => m.Requires("DISCRIMINATOR").HasValue("alerthelpdesk"))
                .Map<AlertMessageTable>(m => m.Requires("DISCRIMINATOR").HasValue("alertmessage"))
                .Map<AlertPSTable>(m => m.Requires("DISCRIMINATOR").HasValue("alertps"))
                .Map<AlertRebootTable>(m => m.Requires("DISCRIMINATOR").HasValue("alertreboot"))
                .Map<AlertServiceTable>(m => m.Requires("DISCRIMINATOR").HasValue("alertservice"))
                .Map<AlertSMSTable>(m => m.Requires("DISCRIMINATOR").HasValue("alertsms"))
                .Map<AlertSqlTable>(m => m.Requires("DISCRIMINATOR").HasValue("alertsql"))
                .Map<AlertSnmpTable>(m => m.Requires("DISCRIMINATOR").HasValue("alertsnmp"))
                .Map<AlertTeamsTable>(m => m.Requires("DISCRIMINATOR").HasValue("alertteams"))
                .Map<AlertServiceNowTable>(m => m.Requires("DISCRIMINATOR").HasValue("alertservicenow"))
                .Map<AlertServiceManagerTable>(m => m.Requires("DISCRIMINATOR").HasValue("alertservicemanager"))
                .Map<AlertOpsGenieTable>(m => m.Requires("DISCRIMINATOR").HasValue("alertopsgenie"))
                .Map<AlertTweetTable>(m => m.Requires("DISCRIMINATOR").HasValue("alerttweet"))
                .Map<AlertUnixActionTable>(m => m.Requires("DISCRIMINATOR").HasValue("alertunixaction"))
                .Map<AlertWMIActionTable>(m => m.Requires("DISCRIMINATOR").HasValue("alertwmiaction"));
            // EmailType is the only property given a column name, because a case-blind match of
            // EmailType would not reach EMAIL_TYPE.
            modelBuilder.Entity<AlertEmailTable>().Property(c => c.EmailType).HasColumnName("EMAIL_TYPE");
            // The console table and the seven child tables mapped after it are the ones linked to
            // their parents further below.
            modelBuilder.Entity<EventConsoleTable>().ToTable("VALNEVO_AAM_CONSOLE").HasKey(c => c.uuid);
            modelBuilder.Entity<EventKeywordTable>().ToTable("VALNEVO_AAM_CONSOLE_KEYWORD").HasKey(c => c.uuid);
            modelBuilder.Entity<EventInstanceTable>().ToTable("VALNEVO_AAM_CONSOLE_INSTANCE").HasKey(c => c.uuid);
            modelBuilder.Entity<EventEAPMemoTable>().ToTable("VALNEVO_AAM_CONSOLE_EAP_MEMO").HasKey(c => c.uuid);
            modelBuilder.Entity<EventAlertMemoTable>().ToTable("VALNEVO_AAM_CONSOLE_ALERT_MEMO").HasKey(c => c.uuid);
            modelBuilder.Entity<EscalationEnvironmentTable>().ToTable("VALNEVO_AAM_CONSOLE_ESCALATION_ENVIRONMENT").HasKey(c => c.uuid);
            modelBuilder.Entity<EscalationUserTable>().ToTable("VALNEVO_AAM_CONSOLE_ESCALATION_USER").HasKey(c => c.uuid);
            modelBuilder.Entity<EscalationAlertTable>().ToTable("VALNEVO_AAM_CONSOLE_ESCALATION_ALERT").HasKey(c => c.uuid);

            // Each child's mother_uuid is a required foreign key to its parent's uuid and fills
            // both parent and the parent's collection. For example, an item whose mother_uuid
            // equals an account's uuid appears in that account's macroaccountitems.
            modelBuilder.Entity<MacroAccountItemTable>().HasRequired(s => s.parent).WithMany(s => s.macroaccountitems).HasForeignKey(s => s.mother_uuid);
            modelBuilder.Entity<MacroProgramItemTable>().HasRequired(s => s.parent).WithMany(s => s.macroprogramitems).HasForeignKey(s => s.mother_uuid);
            modelBuilder.Entity<EventKeywordTable>().HasRequired(s => s.parent).WithMany(s => s.eventkeywords).HasForeignKey(s => s.mother_uuid);
            modelBuilder.Entity<EventInstanceTable>().HasRequired(s => s.parent).WithMany(s => s.eventinstances).HasForeignKey(s => s.mother_uuid);
            modelBuilder.Entity<EventEAPMemoTable>().HasRequired(s => s.parent).WithMany(s => s.eventeapmemos).HasForeignKey(s => s.mother_uuid);
            modelBuilder.Entity<EventAlertMemoTable>().HasRequired(s => s.parent).WithMany(s => s.eventalertmemos).HasForeignKey(s => s.mother_uuid);
            modelBuilder.Entity<EscalationEnvironmentTable>().HasRequired(s => s.parent).WithMany(s => s.escalationenvironments).HasForeignKey(s => s.mother_uuid);
            modelBuilder.Entity<EscalationUserTable>().HasRequired(s => s.parent).WithMany(s => s.escalationusers).HasForeignKey(s => s.mother_uuid);
            modelBuilder.Entity<EscalationAlertTable>().HasRequired(s => s.parent).WithMany(s => s.escalationalerts).HasForeignKey(s => s.mother_uuid);
        }
    }
}
