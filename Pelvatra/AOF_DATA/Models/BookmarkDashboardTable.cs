using System.Collections.Generic;

namespace AOF_DATA.Models
{
    /// <summary>
    /// The BookmarkDashboard kind of BookmarkTable, told apart by its DISCRIMINATOR.
    /// </summary>
    public class BookmarkDashboardTable : BookmarkTable
    {
        public int? design_width { get; set; }

        public virtual ICollection<BookmarkWidgetTable> bookmarkwidgets { get; set; } = new List<BookmarkWidgetTable>();
    }
}
