/*
 * Holds a text note placed at x, y with a color and font, an owner and an optional last write
 * time; mother_uuid is a plain column, since AAM_DataContext declares no relation for it.
 */
using System;

namespace AAM_DATA.Models
{
    /// <summary>
    /// A row of VALNEVO_AAM_MAP_STICKER.
    /// </summary>
    public class MapStickerTable
    {
        public Guid uuid { get; set; }
        public Guid mother_uuid { get; set; }
        public string text { get; set; }
        public string owner { get; set; }
        public DateTime? last_write_time { get; set; }
        public double x { get; set; }
        public double y { get; set; }
        public string color { get; set; }
        public string font { get; set; }
    }
}
