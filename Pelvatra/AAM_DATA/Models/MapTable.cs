using System;

namespace AAM_DATA.Models
{
    /// <summary>
    /// A row of VALNEVO_AAM_MAP: a map of the console, of a kind told apart by DISCRIMINATOR.
    /// </summary>
    public abstract class MapTable
    {
        public Guid uuid { get; set; }
        public string name { get; set; }
        public string background { get; set; }
        public int map_width { get; set; }
        public int map_height { get; set; }
        public bool default_map { get; set; }
    }

    /// <summary>
    /// A geographic map.
    /// </summary>
    public class SuperMapTable : MapTable
    {
    }

    /// <summary>
    /// A map of the network's topology.
    /// </summary>
    public class TopologyMapTable : MapTable
    {
    }
}
