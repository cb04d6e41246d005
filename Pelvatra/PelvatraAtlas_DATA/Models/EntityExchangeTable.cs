/*
 * Row model of an entity's Exchange settings; like the Azure row, it has no mother_uuid.
 */
using System;

namespace PelvatraAtlas_DATA.Models
{
    /// <summary>
    /// A row of VALNEVO_CMDBX_ENTITY_EXCHANGE_PARAMS.
    /// </summary>
    public class EntityExchangeTable
    {
        public Guid uuid { get; set; }
        public int version { get; set; }
        public string connection_uri { get; set; }
        /// <summary>
        /// exchange_auth and exchange_ssl are nullable, so a row may leave them unset.
        /// </summary>
        public int? exchange_auth { get; set; }
        public bool? exchange_ssl { get; set; }
        public string exchange_cluster_nodes { get; set; }

        public virtual EntityTable parent { get; set; }
    }
}
