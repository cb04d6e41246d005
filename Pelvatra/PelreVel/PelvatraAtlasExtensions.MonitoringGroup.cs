using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using log4net;
using PelvatraAtlas_DAL;
using PelvatraAtlas_DATA;
using PelvatraAtlas_DATA.Models;
using PelvatraCommon;

namespace PelreVel
{
    public static partial class PelvatraAtlasExtensions
    {
        private static readonly ILog log = LogManager.GetLogger(MethodBase.GetCurrentMethod().DeclaringType);

        public static List<string> GetNodesOfMonitoringGroup(this string mgroupName)
        {
            bool bHasBadSQL;
            string sParameter;
            return mgroupName.GetNodesOfMonitoringGroup(out bHasBadSQL, out sParameter);
        }

        /// <summary>
        /// The CMDB-X nodes of a monitoring group: for a dynamic group with a SQL query, the names
        /// the query returns from CMDB-X now; otherwise its NODES list. Its EXCLUDE_NODES are
        /// taken out (without case). An unknown group has no nodes. A query that fails sets
        /// bHasBadSQL, with the query and the error in sParameter, and gives no nodes.
        /// </summary>
        public static List<string> GetNodesOfMonitoringGroup(this string mgroupName, out bool bHasBadSQL, out string sParameter)
        {
            bHasBadSQL = false;
            sParameter = null;

            List<string> nodes = new List<string>();
            using (PelvatraAtlas_DataContext entities = PelvatraAtlas_COPIA.GetDbContext())
            {
                MonitoringGroupTable mgroup = entities.monitoringgroups.Where(m => m.name == mgroupName).FirstOrDefault();
                if (mgroup == null)
                    return nodes;

                if (mgroup.dynamic && !string.IsNullOrEmpty(mgroup.sql_query))
                {
                    try
                    {
                        nodes = entities.Database.SqlQuery<string>(mgroup.sql_query).ToList();
                    }
                    catch (Exception ex)
                    {
                        bHasBadSQL = true;
                        sParameter = string.Format("SQL Query: {0}\r\nError: {1}", mgroup.sql_query, ex.ExceptionSimpleToString());
                        log.DebugFormat("Bad SQL query in monitoring group '{0}': {1}", mgroupName, ex.ExceptionSimpleToString());
                        return new List<string>();
                    }
                }
                else
                {
                    nodes = SplitNodes(mgroup.include_nodes_string);
                }

                List<string> excluded = SplitNodes(mgroup.exclude_nodes_string);
                return nodes.Where(m => !string.IsNullOrWhiteSpace(m) && !excluded.Any(x => string.Compare(x, m.Trim(), true) == 0)).Select(m => m.Trim()).ToList();
            }
        }

        private static List<string> SplitNodes(string nodes)
        {
            return (nodes ?? string.Empty).Split(',').Select(m => m.Trim()).Where(m => m.Length > 0).ToList();
        }
    }
}
