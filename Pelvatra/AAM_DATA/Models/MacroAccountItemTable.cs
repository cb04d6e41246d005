/*
 * One named item of a macro account, with a type and a rank; AAM_DataContext binds mother_uuid as
 * the required key of parent and of macroaccountitems.
 */
using System;

namespace AAM_DATA.Models
{
    /// <summary>
    /// A row of VALNEVO_AAM_MACRO_ACCOUNT_ITEM.
    /// </summary>
    public class MacroAccountItemTable
    {
        public Guid uuid { get; set; }
        public Guid mother_uuid { get; set; }
        public string name { get; set; }
        public int type { get; set; }
        public int rank { get; set; }

        public virtual MacroAccountTable parent { get; set; }
    }
}
