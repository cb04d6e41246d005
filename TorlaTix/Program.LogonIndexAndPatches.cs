/*
 * Program part that checks and creates an index on the logon/logoff audit table in SQL Server,
 * rebuilds a patch list file in a home folder, and validates a comma-separated list of allowed IP
 * addresses. TestLogonLogoffIndex and UpdatePatchExceptions catch their own exceptions and log
 * them as fatal, so callers get only a bool or nothing. VerifyIPAddress instead throws
 * MyUserException on bad input. UpdatePatchExceptions reads GlobalVariables.g_Patches, so that
 * list has to be set first.
 */
using PelvatraCommon;
using PelvatraOmegaCommon;
using PelvatraOmegaDataLink;
using PelvatraSIEM_DAL;
using PelvatraWin32APIHelper;
using CsvHelper;
using Newtonsoft.Json;
using System;
using System.Collections.Generic;
using System.Data.SqlClient;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Management.Automation;
using System.Net.Http;
using System.Reflection;
using System.Text.RegularExpressions;
using System.Web;
using System.Xml.Serialization;

namespace TorlaTix
{
    partial class Program
    {
        /// <summary>
        /// One log4net logger named after the declaring type, which all parts of Program share.
        /// </summary>
        private static readonly log4net.ILog log = log4net.LogManager.GetLogger(System.Reflection.MethodBase.GetCurrentMethod().DeclaringType);
        static bool bLogConfigured = false;

        public struct structTIME_OF_DAY_INFO
        {
            public int itod_elapsedt;
            public int itod_msecs;
            public int itod_hours;
            public int itod_mins;
            public int itod_secs;
            public int itod_hunds;
            public int itod_timezone;
            public int itod_tinterval;
            public int itod_day;
            public int itod_month;
            public int itod_year;
            public int itod_weekday;
        }

        /// <summary>
        /// Returns true when the backend is not SQL Server, when the index already exists, or after
        /// a creation attempt, even a failed one, which is only logged. It returns false only when
        /// the backend check, connection or existence query throws.
        /// </summary>
        static bool TestLogonLogoffIndex(int timeout = 0)
        {
            try
            {
                if (PelvatraSIEM_COPIA.GetDBType().Int2Enum(PelvatraSIEM_DBType.SqlServer) != PelvatraSIEM_DBType.SqlServer)
                {
                    log.Info($"SKIPPED. Product is not using SQL Server as backend");
                    return true;
                }

                string connectionString = PelvatraSIEM_COPIA.GetConnectionString();
                string indexName = "EVENT_ID";
                string tableName = "VALNEVO_COMPLIANCE_AUDIT_LOGON_LOGOFF";

                // Check if the index exists
                using (SqlConnection conn = new SqlConnection(connectionString))
                {
                    conn.Open();

                    // Counts indexes with the given name whose table has the given name, matched
                    // through sys.tables. Any count above zero means the index exists.
                    using (SqlCommand checkCommand = new SqlCommand(@"
				SELECT COUNT(*) 
				FROM sys.indexes i
				INNER JOIN sys.tables t ON i.object_id = t.object_id
				WHERE i.name = @IndexName AND t.name = @TableName", conn))
                    {
                        checkCommand.Parameters.AddWithValue("@IndexName", indexName);
                        checkCommand.Parameters.AddWithValue("@TableName", tableName);

                        int exists = (int)checkCommand.ExecuteScalar();
                        if (exists > 0)
                        {
                            log.InfoFormat($"Found Index '{indexName}' on SQL Table '{tableName}'");
                            return true; // Index already exists
                        }
                    }
                }

                // Create the index
                log.WarnFormat($"*** About to create missing index '{indexName}' on SQL Table '{tableName}'.\r\n\r\nIt could take some time to complete depending on the size of SQL table.\r\n\r\nPlease wait...\r\n\r\n");

                // Create the index
                using (SqlConnection conn = new SqlConnection(connectionString))
                {
                    conn.Open();
                    // The index and table names are built into the SQL text rather than passed as
                    // parameters, because CREATE INDEX does not accept parameters for object
                    // names. Both names are fixed constants above.
                    string createIndexQuery = $"CREATE INDEX [{indexName}] ON [dbo].[{tableName}]([MACHINE_VC256], [EVENT_ID_INT], [LOGON_ID_VC256])";

                    using (SqlCommand createCommand = new SqlCommand(createIndexQuery, conn))
                    {
                        // The default timeout of 0 means no command time limit in SqlClient, so a
                        // large table can take as long as the build needs.
                        createCommand.CommandTimeout = timeout;
                        try
                        {
                            createCommand.ExecuteNonQuery();
                            log.InfoFormat($"*** Successfully CREATED index '{indexName}' on SQL table: {tableName}");
                        }
                        catch (Exception ex)
                        {
                            // Creation failures are logged together with the exact query so it can
                            // be run by hand. Execution then continues to return true.
                            log.ErrorFormat($"*** POTENTIAL SERIOUS PERFORMANCE ISSUE *** Failed to create Index '{indexName}' on SQL Table '{tableName}' ({ex.ExceptionSimpleToString()})\r\n\r\n*******************************************************************************************\r\nPLEASE RUN QUERY MANUALLY:\r\n\r\n{createIndexQuery}\r\n\r\n*******************************************************************************************\r\n\r\n");
                        }
                    }
                }
                return true;
            }
            catch (Exception ex)
            {
                log.FatalFormat("Unhandled Exception in {0}: {1}", System.Reflection.MethodBase.GetCurrentMethod().Name, ex.ExceptionToString());
                log.FatalFormat("Exception Trace: {0}", ex.StackTrace);
            }
            return false;
        }

        /// <summary>
        /// Merges the existing package.patch lines with g_Patches, drops unusable entries, sorts
        /// the rest and writes them back. If nothing remains, it deletes the file.
        /// </summary>
        static void UpdatePatchExceptions(string homePath)
        {
            try
            {
                string patchFile = System.IO.Path.Combine(homePath, "package.patch");
                List<string> lines = null;
                try
                {
                    lines = System.IO.File.ReadAllLines(patchFile).ToList();
                    lines.AddRange(GlobalVariables.g_Patches);
                }
                catch
                {
                    // If the patch file cannot be read, for example because it does not exist yet,
                    // the list starts from g_Patches alone.
                    lines = GlobalVariables.g_Patches.ToList();
                }

                // Removes blank lines, lines starting with '#', and entries with no matching file
                // under homePath. Duplicates are kept, so a patch listed in both sources is
                // written twice.
                lines.RemoveAll(m => m.Trim().Length == 0 || m.StartsWith("#") || !System.IO.File.Exists(System.IO.Path.Combine(homePath, m)));
                lines.Sort();
                if (lines.Count > 0)
                {
                    // write it out
                    System.IO.File.WriteAllLines(patchFile, lines);
                }
                else
                {
                    if (System.IO.File.Exists(patchFile))
                    {
                        // remove it
                        System.IO.File.Delete(patchFile);
                    }
                }
            }
            catch (Exception ex)
            {
                log.FatalFormat("Unhandled Exception in {0}: {1}", System.Reflection.MethodBase.GetCurrentMethod().Name, ex.ExceptionToString());
                log.FatalFormat("Exception Trace: {0}", ex.StackTrace);
            }
        }

        static string[] VerifyIPAddress(string ip)
        {
            if (string.IsNullOrEmpty(ip)) throw new MyUserException("Missing argument: /allowed_ip");
            // Tokens are trimmed and empty ones dropped, so stray or doubled commas are accepted.
            // If only empty tokens remain, the argument is rejected.
            List<string> tokens = System.Array.ConvertAll(ip.Split(new char[] { ',' }), m => m.Trim()).ToList();
            tokens.RemoveAll(m => string.IsNullOrEmpty(m));
            if (tokens.Count <= 0) throw new MyUserException("Empty value in argument: /allowed_ip");

            List<string> list = new List<string>();
            foreach (var x in tokens)
            {
                // A wildcard replaces everything collected so far and stops the scan, so later
                // tokens are neither checked nor added.
                if (x == "*")
                {
                    list.Clear();
                    list.Add(x);
                    break;
                }

                // "localhost" in any letter case is stored as the IPv4 loopback address, not as
                // the name.
                if (x.ToLower() == "localhost")
                {
                    list.Add(System.Net.IPAddress.Loopback.ToString());
                    continue;
                }

                if (System.Text.RegularExpressions.Regex.IsMatch(x, @"\b((25[0-5]|2[0-4][0-9]|1?[0-9][0-9]?)\.){3}(25[0-5]|2[0-4][0-9]|1?[0-9][0-9]?)\b"))
                {
                    list.Add(x);
                    continue;
                }

                // Accepts the IPv6 loopback text exactly, or any token matching the IPv6 pattern.
                // Tokens are kept as typed.
                if (x == System.Net.IPAddress.IPv6Loopback.ToString() || System.Text.RegularExpressions.Regex.IsMatch(x, @"\b(([0-9a-fA-F]{1,4}:){7}([0-9a-fA-F]{1,4}|:)|(::([0-9a-fA-F]{1,4}:){0,5}[0-9a-fA-F]{1,4})|([0-9a-fA-F]{1,4}:(:[0-9a-fA-F]{1,4}){1,6}))\b"))
                {
                    list.Add(x);
                    continue;
                }

                // The first token that fits none of the forms aborts the whole list, and nothing
                // is returned.
                throw new MyUserException("Invalid IP address: {0}", x);
            }

            return list.ToArray();
        }
    }
}
