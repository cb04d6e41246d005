/*
 * Stores one url string for an entity with an int rank that defaults to 0; TableName holds the
 * table name as a const, which is compiled into its callers.
 */
using System;

namespace PelvatraAtlas_DATA.Models
{
    /// <summary>
    /// A row of VALNEVO_CMDBX_INTERNET_OBJECT_URLS.
    /// </summary>
    public class InternetObjectUrlsTable
    {
        public const string TableName = "VALNEVO_CMDBX_INTERNET_OBJECT_URLS";

        public Guid uuid { get; set; }
        public Guid mother_uuid { get; set; }
        public string url { get; set; }
        public int rank { get; set; }

        public virtual EntityTable parent { get; set; }
    }
}
