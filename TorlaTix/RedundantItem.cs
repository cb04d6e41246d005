namespace TorlaTix
{
    /// <summary>
    /// One row of the /cmdbx /redundant CSV: the machine kept and the names of its redundant set.
    /// </summary>
    class RedundantItem
    {
        public string Name { get; set; }
        public string Redudant { get; set; }
    }

    /// <summary>
    /// Row of the Windows compliance rule query (Database.SqlQuery).
    /// </summary>
    class ComplianceRow
    {
        public string NAME { get; set; }
        public string WCP_ARCHIVE_EVENT_ID { get; set; }
    }

    /// <summary>
    /// Row of the rule name and discriminator query (Database.SqlQuery).
    /// </summary>
    class RuleNameWithDiscriminator
    {
        public string NAME { get; set; }
        public string DISCRIMINATOR { get; set; }
    }
}
