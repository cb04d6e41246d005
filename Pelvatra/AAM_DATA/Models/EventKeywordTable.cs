/*
 * Holds one keyword of a console event row; AAM_DataContext makes mother_uuid the required foreign
 * key that fills parent and the parent's eventkeywords.
 */
using System;

namespace AAM_DATA.Models
{
    /// <summary>
    /// A row of VALNEVO_AAM_CONSOLE_KEYWORD.
    /// </summary>
    public class EventKeywordTable
    {
        public Guid uuid { get; set; }
        public Guid mother_uuid { get; set; }
        public string keyword { get; set; }
        public bool resolved { get; set; }

        public virtual EventConsoleTable parent { get; set; }
    }
}
