using PelvatraAtlas_DATA.Models;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Net;

namespace SharedCode
{
    /// <summary>
    /// One queued host name lookup of /cmdbx /redundant /include_ip. The static list is both the
    /// queue and the lock; runningTasks counts lookups started and not yet finished.
    /// </summary>
    class HostIPAddressParam
    {
        public static List<HostIPAddressParam> dataList = new List<HostIPAddressParam>();
        public static int runningTasks = 0;

        public string NETBIOS { get; set; }
        public string FQDN { get; set; }
        public Dictionary<string, List<string>> dictNB2IPList { get; set; }

        /// <summary>
        /// Resolves FQDN (or NETBIOS when FQDN is empty) and stores its addresses under NETBIOS.
        /// A name that does not resolve gets no entry.
        /// </summary>
        public static void ResolveIPProc(object state)
        {
            HostIPAddressParam param = (HostIPAddressParam)state;
            try
            {
                List<string> ip_list = Dns.GetHostAddresses(string.IsNullOrEmpty(param.FQDN) ? param.NETBIOS : param.FQDN).Select(m => m.ToString()).ToList();
                lock (dataList)
                {
                    param.dictNB2IPList[param.NETBIOS] = ip_list;
                }
            }
            catch (Exception)
            {
            }
            finally
            {
                lock (dataList)
                {
                    runningTasks--;
                }
            }
        }
    }

    /// <summary>
    /// Copies what a redundant record knows and the kept record lacks into the kept record.
    /// </summary>
    static class SqlExtension
    {
        public static void MergeWindows(WindowServerTable primary, EntityTable entity)
        {
            if (entity is WindowServerTable)
                MergeServer(primary, entity);
        }

        public static void MergeUnix(UnixServerTable primary, EntityTable entity)
        {
            if (entity is UnixServerTable)
                MergeServer(primary, entity);
        }

        static void MergeServer(EntityTable primary, EntityTable other)
        {
            if (string.IsNullOrEmpty(primary.domain)) primary.domain = other.domain;
            if (string.IsNullOrEmpty(primary.OS)) primary.OS = other.OS;
            if (string.IsNullOrEmpty(primary.version)) primary.version = other.version;
        }

        public static void MergeCommon(EntityTable primary, EntityTable entity)
        {
            if (string.IsNullOrEmpty(primary.alternative_ipaddress)) primary.alternative_ipaddress = entity.alternative_ipaddress;
            if (string.IsNullOrEmpty(primary.FQDN)) primary.FQDN = entity.FQDN;
        }
    }
}
