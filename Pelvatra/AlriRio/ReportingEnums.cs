/*
 * Declares the enumerations for report settings: export format, query type, node type,
 * cross-reference type, logo position and database type.
 */
namespace AlriRio
{
    public enum ReportExportFormat
    {
        PDF = 0,
        WORD = 1,
        EXCEL = 2,
        IMAGE = 3,
    }

    public enum ReportQueryType
    {
        TEXT = 0,
        STORED_PROCEDURE = 1,
    }

    public enum ReportNodeType
    {
        NODE = 0,
        MONITORING_GROUP = 1,
        WILDCARD = 2,
    }

    /// <summary>
    /// Unlike the other enums here, these members have no explicit values, so they number from 0
    /// upward in declaration order; reordering them changes their numbers.
    /// </summary>
    public enum ReportXrefType
    {
        XREF_MGROUP_NODE,
        XREF_RELATOR_ALERT,
        XREF_RELATOR_NODE,
        XREF_RELATOR_RULE,
        XREF_RELATOR_SCHEDULE,
        XREF_RELATOR_SCHEDULE_EXCLUDE,
        XREF_NODE_RULE,
        XREF_RELATOR_FULL,
    }

    public enum LogoPosition
    {
        TOP_RIGHT = 0,
        TOP_LEFT = 1,
        BOTTOM_RIGHT = 2,
        BOTTOM_LEFT = 3,
    }

    public enum ReportDBType
    {
        SPECIFIED = 0,
        OMEGA = 1,
        AAM = 2,
        AOF = 3,
    }
}
