/*
 * One item of a macro program, holding a name, a parameter and a rank; AAM_DataContext makes
 * mother_uuid the required key of parent and of macroprogramitems.
 */
using System;

namespace AAM_DATA.Models
{
    /// <summary>
    /// A row of VALNEVO_AAM_MACRO_PROGRAM_ITEM.
    /// </summary>
    public class MacroProgramItemTable
    {
        public Guid uuid { get; set; }
        public Guid mother_uuid { get; set; }
        public string name { get; set; }
        public string parameter { get; set; }
        public int rank { get; set; }

        public virtual MacroProgramTable parent { get; set; }
    }
}
