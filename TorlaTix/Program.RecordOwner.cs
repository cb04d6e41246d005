/*
 * Reassigns or reports who created rows in the SQL Server database behind the connection string,
 * by reading or writing the CREATE_USER and CREATE_DOMAIN columns. The file also holds the
 * interactive console menu, user-event logging, and helpers that build service names. The three
 * record-owner methods work the same way. Each refuses to run unless the engine is Primary, lists
 * every table from the connection's schema metadata, and skips tables that lack the required audit
 * columns. It then selects or updates rows, optionally narrowed by the /value name list. The
 * listing and transfer methods collect matched rows and, in a finally block, write them to the CSV
 * path when one is set. All inputs are read from GlobalVariables, which Interactive fills for its
 * own menu options before calling an operation.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Security.Principal;
using System.Linq;
using System.Configuration;
using System.Data;
using System.Data.SqlClient;

using log4net;
using CsvHelper;
using Microsoft.Win32;

using PelvatraCommon;
using PelvatraEngineCache;
using PelvatraGSOHelper;

namespace TorlaTix
{
    partial class Program
    {
        /// <summary>
        /// Sets the creator of matching rows in every qualifying table to the /new owner, or to the
        /// current Windows account when /new is blank. With no /value filter it updates every row
        /// of each qualifying table. Failures are logged per table and the loop moves on, so one
        /// failing table does not stop the rest.
        /// </summary>
        static void FixRecordOwner()
        {
            // The engine-type check comes before any parsing or database access, so a non-Primary
            // machine touches nothing.
            if (GlobalVariables.g_eEngineType != PelvatraOmegaCommon.EngineType.Primary)
                throw new MyUserException("Machine '{0}' is NOT a Primary Generator", GlobalVariables.EngineName);

            string sDomain, sUser;

            // A blank /new falls back to the account running this process, including its domain.
            if (string.IsNullOrEmpty(GlobalVariables.g_new_value))
            {
                sDomain = Environment.UserDomainName;
                sUser = Environment.UserName;
            }
            else if ((GlobalVariables.g_new_value.IndexOf('@') >= 0) || (GlobalVariables.g_new_value.IndexOf('\\') < 0))
            {
                // IF "/new" is email address or simple username
                sDomain = string.Empty;
                // Email addresses and bare names keep an empty domain, so CREATE_DOMAIN is written
                // as an empty string, not left unchanged.
                sUser = GlobalVariables.g_new_value;
            }
            else
            {
                // Splits at the first backslash: "DOM\svc" gives domain "DOM" and user "svc", and
                // any further backslashes stay in the user part.
                int i = GlobalVariables.g_new_value.IndexOf('\\');
                sUser = GlobalVariables.g_new_value.Substring(i + 1);
                sDomain = GlobalVariables.g_new_value.Substring(0, i);
            }

            // One open connection serves both the metadata queries and every per-table command,
            // and is disposed when the method ends.
            using (SqlConnection conn = new SqlConnection(PelvatraOmega_DAL.PelvatraOmega_COPIA.GetConnectionString()))
            {
                conn.Open();

                // Each entry is stored as "schema,table" and split back into its two parts in the
                // next loop.
                List<string> tables = new List<string>();

                // The "Tables" metadata collection returns one row per table, with table_schema
                // and table_name columns read by those exact names.
                foreach (DataRow dr in conn.GetSchema("Tables").Rows)
                {
                    string sTableSchema = (string)dr["table_schema"];
                    string sTableName = (string)dr["table_name"];

                    tables.Add(sTableSchema + "," + sTableName);
                }

                foreach (string table in tables)
                {
                    // A schema or table name containing a comma splits into more than two parts,
                    // and the length check then passes that table over.
                    string[] ss = table.Split(new char[] {','});

                    if (ss.Length == 2)
                    {
                        string sSchema = ss[0];
                        string sName = ss[1];

                        // An empty schema is treated as dbo so the bracketed two-part name used
                        // below is always complete.
                        if (string.IsNullOrEmpty(sSchema))
                            sSchema = "dbo";

                        // The restriction array is catalog, schema, table; null leaves the catalog
                        // open, so only this table's columns come back.
                        DataTable dt = conn.GetSchema("Columns", new[] { null, sSchema, sName });

                        // schema 'sSchema', table 'sName'
                        List<string> columns = new List<string>();

                        foreach (DataRow dr in dt.Rows)
                        {
                            columns.Add(dr["COLUMN_NAME"] as string); // schema 'sSchema', table 'sName', column 'sColumn'
                        }

                        // テーブルはCMDBの形式ではないので、除外する
                        if (new string[] { "CREATE_TIME_UTC", "CREATE_USER", "CREATE_MACHINE", "CREATE_DOMAIN", "MODIFY_TIME_UTC", "MODIFY_USER", "MODIFY_MACHINE", "MODIFY_DOMAIN" }
                                .Any(m => columns.IndexOf(m) < 0))
                        {
                            // 除外
                            log.DebugFormat("IGNORED. {0}", sName);
                            // The required-column test above uses List.IndexOf, an ordinal,
                            // case-sensitive match, so each of the eight names must appear exactly
                            // as written. Unlike the listing and transfer methods, NAME is not in
                            // this required set.
                            continue;
                        }

                        // Everything for one table runs inside this try, so a SQL error on one
                        // table is logged and the next table is still processed.
                        try
                        {
                            // The new owner goes in as parameters; only the schema and table names
                            // are formatted into the text, wrapped in brackets.
                            string sql = string.Format("UPDATE [{0}].[{1}] SET CREATE_USER=@CREATE_USER, CREATE_DOMAIN=@CREATE_DOMAIN", sSchema, sName);

                            // Without /value the statement keeps no WHERE clause and rewrites the
                            // creator of every row in the table.
                            if (!string.IsNullOrEmpty(GlobalVariables.g_value))
                            {
                                // /value is split on commas and semicolons and each token is
                                // trimmed, so "srv*; Web01" yields the tokens "srv*" and "Web01".
                                // Names that match are collected here.
                                List<string> keys = new List<string>();

                                // '/value'
                                string[] vs = Array.ConvertAll(GlobalVariables.g_value.Split(new char[] { ',', ';' }), p => p.Trim());

                                // Every NAME in the table is read and filtered on the client side.
                                // The using closes the reader before the UPDATE runs, because
                                // SqlClient throws when a second command runs on a connection that
                                // still has an open reader and multiple active result sets are
                                // off.
                                using (SqlCommand cmd = new SqlCommand(string.Format("SELECT NAME FROM  [{0}].[{1}]", sSchema, sName), conn))
                                {
                                    using (SqlDataReader reader = cmd.ExecuteReader())

                                    while (reader.Read())
                                    {
                                        string sValue = reader["NAME"] as string;
                                        bool found = false;

                                        // Tokens are tried in order and the loop stops at the
                                        // first match; found starts as false for each row.
                                        foreach (string v in vs)
                                        {
                                            // A token containing * or ? is a wildcard pattern
                                            // tested with the regex IsLikeRegEx builds from it.
                                            // Any other token must equal the name ignoring case,
                                            // so "web01" matches "WEB01".
                                            if ((v.IndexOf('*') >= 0) || (v.IndexOf('?') >= 0))
                                            {
                                                found = PelvatraCommon.Utilities.IsLikeRegEx(v, false, false, false).IsMatch(sValue);
                                            }
                                            else
                                            {
                                                found = (string.Compare(v, sValue, true) == 0);
                                            }

                                            if (found)
                                                break;
                                        }

                                        if (found)
                                        {
                                            keys.Add(sValue);
                                        }
                                    }
                                }

                                // When no row matched, this table gets no UPDATE at all and is
                                // skipped after an info line, so a filter with no hits never falls
                                // through to an unfiltered update.
                                if (keys.Count <= 0)
                                {
                                    log.InfoFormat("*** No matching record is found in SQL table [{0}].[{1}] ({2})", sSchema, sName, GlobalVariables.g_value);
                                    continue;
                                }

                                // Matched names are inlined as a quoted IN list with each single
                                // quote doubled. Keys "A" and "b'c" give WHERE NAME IN
                                // ('A','b''c').
                                sql += " WHERE NAME IN ('" + string.Join("','", keys.Select(k => k?.Replace("'", "''"))) + "')";
                            }

                            using (SqlCommand cmd = new SqlCommand(sql, conn))
                            {
                                // Both parameters always get string values. sDomain is the empty
                                // string for email or bare-name owners.
                                cmd.Parameters.Add(new SqlParameter("@CREATE_USER", sUser));
                                cmd.Parameters.Add(new SqlParameter("@CREATE_DOMAIN", sDomain));
                                cmd.ExecuteNonQuery();

                                // Logged once ExecuteNonQuery returns; the affected-row count it
                                // returns is not used.
                                log.InfoFormat("UPDATED. {0}", sName);
                            }
                        }
                        catch (Exception ex)
                        {
                            // The exception is logged and swallowed here, so the outer foreach
                            // continues with the next table.
                            log.ErrorFormat("Failed to reset record owner for SQL table '{0}'. Exception: {1}", sName, ex.ExceptionSimpleToString());
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Lists the NAME of each row whose creator matches /owner, optionally narrowed by /value.
        /// Each match is logged as "table - name", and all matches are exported to /csv when that
        /// is set. Only tables that have NAME plus the eight audit columns are searched.
        /// </summary>
        static void ListRecordOwner()
        {
            // Same Primary-only rule as the other record-owner methods, checked before the /owner
            // argument.
            if (GlobalVariables.g_eEngineType != PelvatraOmegaCommon.EngineType.Primary)
                throw new MyUserException("Machine '{0}' is NOT a Primary Generator", GlobalVariables.EngineName);

            // /owner is required here; without it there is nothing to match CREATE_USER against.
            if (string.IsNullOrEmpty(GlobalVariables.g_old_value))
                throw new MyUserException("Missing argument /owner");

            // Declared outside the try so the finally block can export whatever was collected,
            // even when an exception ends the scan early.
            List<FoundRecord> found = new List<FoundRecord>();

            try
            {
                using (SqlConnection conn = new SqlConnection(PelvatraOmega_DAL.PelvatraOmega_COPIA.GetConnectionString()))
                {
                    conn.Open();

                    List<string> tables = new List<string>();

                    // Same two-step table enumeration as in FixRecordOwner: names are gathered
                    // first, then columns are checked per table.
                    foreach (DataRow dr in conn.GetSchema("Tables").Rows)
                    {
                        string sTableSchema = (string)dr["table_schema"];
                        string sTableName = (string)dr["table_name"];

                        tables.Add(sTableSchema + "," + sTableName);
                    }

                    foreach (string table in tables)
                    {
                        string[] ss = table.Split(new char[] { ',' });

                        if (ss.Length == 2)
                        {
                            string sSchema = ss[0];
                            string sName = ss[1];

                            if (string.IsNullOrEmpty(sSchema))
                                sSchema = "dbo";

                            // Catalog is left null; schema and table restrict the column list to
                            // this one table.
                            DataTable dt = conn.GetSchema("Columns", new[] { null, sSchema, sName });

                            // schema 'sSchema', table 'sName'
                            List<string> columns = new List<string>();

                            foreach (DataRow dr in dt.Rows)
                            {
                                columns.Add(dr["COLUMN_NAME"] as string); // schema 'sSchema', table 'sName', column 'sColumn'
                            }

                            // テーブルはCMDBの形式ではないので、除外する
                            if (new string[] { "NAME", "CREATE_TIME_UTC", "CREATE_USER", "CREATE_MACHINE", "CREATE_DOMAIN", "MODIFY_TIME_UTC", "MODIFY_USER", "MODIFY_MACHINE", "MODIFY_DOMAIN" }
                                    .Any(m => columns.IndexOf(m) < 0))
                            {
                                // 除外
                                log.DebugFormat("IGNORED. {0}", sName);
                                // NAME is required here as well, because rows are identified and
                                // reported by it.
                                continue;
                            }

                            try
                            {
                                // The WHERE clause is completed by one of the two owner branches
                                // below.
                                string sql = string.Format("SELECT NAME FROM [{0}].[{1}] WHERE ", sSchema, sName);

                                string sOwnerUser;
                                string sOwnerDomain = null;

                                // An owner containing '@' or lacking a backslash is matched on
                                // CREATE_USER alone, so rows with that user name under any domain
                                // are listed.
                                if ((GlobalVariables.g_old_value.IndexOf('@') >= 0) || (GlobalVariables.g_old_value.IndexOf('\\') < 0))
                                {
                                    // IF "/owner" is email address or simple username
                                    sql += " CREATE_USER = @OWNER_USER";
                                    sOwnerUser = GlobalVariables.g_old_value;
                                }
                                else
                                {
                                    // "DOM\svc" must match both CREATE_USER = "svc" and
                                    // CREATE_DOMAIN = "DOM"; whether case matters depends on the
                                    // database collation.
                                    int i = GlobalVariables.g_old_value.IndexOf('\\');
                                    sql += " CREATE_USER = @OWNER_USER AND CREATE_DOMAIN = @OWNER_DOMAIN";
                                    sOwnerUser = GlobalVariables.g_old_value.Substring(i + 1);
                                    sOwnerDomain = GlobalVariables.g_old_value.Substring(0, i);
                                }

                                string[] vs;

                                // vs is rebuilt for each table from the same /value text; null
                                // means no name filter.
                                if (!string.IsNullOrEmpty(GlobalVariables.g_value))
                                {
                                    // '/value'
                                    vs = Array.ConvertAll(GlobalVariables.g_value.Split(new char[] { ',', ';' }), p => p.Trim());
                                }
                                else
                                {
                                    vs = null;
                                }

                                using (SqlCommand cmd = new SqlCommand(sql, conn))
                                {
                                    cmd.Parameters.Add(new SqlParameter("@OWNER_USER", sOwnerUser));

                                    // The domain parameter is added only in the branch whose SQL
                                    // text references @OWNER_DOMAIN.
                                    if (sOwnerDomain != null)
                                        cmd.Parameters.Add(new SqlParameter("@OWNER_DOMAIN", sOwnerDomain));

                                    // Tracks whether this table produced any row, and is used only
                                    // to pick the debug line below.
                                    bool bFound = false;

                                    using (SqlDataReader reader = cmd.ExecuteReader())
                                    {
                                        while (reader.Read())
                                        {
                                            string sKey = reader["NAME"] as string;

                                            // With a filter, a row is kept only if some token
                                            // matches its NAME, by the same wildcard or
                                            // case-insensitive rule as in FixRecordOwner. Without
                                            // a filter, every row owned by /owner is kept.
                                            if (vs != null && vs.Length > 0)
                                            {
                                                bool match = false;

                                                foreach (string v in vs)
                                                {
                                                    if ((v.IndexOf('*') >= 0) || (v.IndexOf('?') >= 0))
                                                    {
                                                        match = PelvatraCommon.Utilities.IsLikeRegEx(v, false, false, false).IsMatch(sKey);
                                                    }
                                                    else
                                                    {
                                                        match = (string.Compare(v, sKey, true) == 0);
                                                    }

                                                    if (match)
                                                        break;
                                                }

                                                if (match)
                                                {
                                                    log.InfoFormat("{0} - {1}", sName, sKey);

                                                    // Only the table name is recorded, not its schema,
                                                    // so same-named tables in two schemas look alike in
                                                    // the export.
                                                    found.Add(new FoundRecord { table = sName, name = sKey });

                                                    bFound = true;
                                                }
                                            }
                                            else
                                            {
                                                log.InfoFormat("{0} - {1}", sName, sKey);

                                                found.Add(new FoundRecord { table = sName, name = sKey });

                                                bFound = true;
                                            }
                                        }
                                    }

                                    if (!bFound)
                                    {
                                        log.DebugFormat("NO MATCHING FOUND. {0}", sName);
                                    }
                                }
                            }
                            catch (Exception ex)
                            {
                                // Logged and swallowed, so later tables are still searched and
                                // their matches still reach the CSV.
                                log.ErrorFormat("Failed to list record owner for SQL table '{0}'. Exception: {1}", sName, ex.ExceptionSimpleToString());
                            }
                        }
                    }
                }
            }
            finally
            {
                // Running in finally means the CSV is written even after a failure. The
                // StreamWriter path constructor replaces any existing file there.
                if (!string.IsNullOrEmpty(GlobalVariables.g_csv))
                {
                    using (var writer = new StreamWriter(GlobalVariables.g_csv))
                    {
                        using (var csv = new CsvWriter(writer))
                        {
                            // CsvHelper writes one line per FoundRecord collected across all
                            // tables, in the order they were found.
                            csv.WriteRecords(found);
                        }
                    }

                    log.InfoFormat("\r\nSuccessfully exported matching records to file: {0}", GlobalVariables.g_csv);
                }
            }
        }

        /// <summary>
        /// Moves creator ownership from /owner to /new on rows found the same way as in
        /// ListRecordOwner. The UPDATE runs only when g_CMDBX_Redundant_Merge is not false;
        /// otherwise each table just logs a "(Simulation)" line. Matched rows are exported to /csv
        /// in both cases.
        /// </summary>
        static void XferRecordOwner()
        {
            if (GlobalVariables.g_eEngineType != PelvatraOmegaCommon.EngineType.Primary)
                throw new MyUserException("Machine '{0}' is NOT a Primary Generator", GlobalVariables.EngineName);

            // Both the current owner and the new owner must be supplied, in that order of checks.
            if (string.IsNullOrEmpty(GlobalVariables.g_old_value))
                throw new MyUserException("Missing argument /owner");

            if (string.IsNullOrEmpty(GlobalVariables.g_new_value))
                throw new MyUserException("Missing argument /new");

            string sDomain, sUser;

            // Parsed the same way as in FixRecordOwner, except that /new cannot be blank here, so
            // there is no fallback to the current account.
            if ((GlobalVariables.g_new_value.IndexOf('@') >= 0) || (GlobalVariables.g_new_value.IndexOf('\\') < 0))
            {
                // IF "/new" is email address or simple username
                sDomain = string.Empty;
                sUser = GlobalVariables.g_new_value;
            }
            else
            {
                int i = GlobalVariables.g_new_value.IndexOf('\\');
                sUser = GlobalVariables.g_new_value.Substring(i + 1);
                sDomain = GlobalVariables.g_new_value.Substring(0, i);
            }

            // Collected across all tables and kept outside the try so the finally block can export
            // it after a failure.
            List<FoundRecord> exported = new List<FoundRecord>();

            try
            {
                using (SqlConnection conn = new SqlConnection(PelvatraOmega_DAL.PelvatraOmega_COPIA.GetConnectionString()))
                {
                    conn.Open();

                    List<string> tables = new List<string>();

                    foreach (DataRow dr in conn.GetSchema("Tables").Rows)
                    {
                        string sTableSchema = (string)dr["table_schema"];
                        string sTableName = (string)dr["table_name"];

                        tables.Add(sTableSchema + "," + sTableName);
                    }

                    foreach (string table in tables)
                    {
                        string[] ss = table.Split(new char[] { ',' });

                        if (ss.Length == 2)
                        {
                            string sSchema = ss[0];
                            string sName = ss[1];

                            if (string.IsNullOrEmpty(sSchema))
                                sSchema = "dbo";

                            DataTable dt = conn.GetSchema("Columns", new[] { null, sSchema, sName });

                            // schema 'sSchema', table 'sName'
                            List<string> columns = new List<string>();

                            foreach (DataRow dr in dt.Rows)
                            {
                                columns.Add(dr["COLUMN_NAME"] as string); // schema 'sSchema', table 'sName', column 'sColumn'
                            }

                            // テーブルはCMDBの形式ではないので、除外する
                            if (new string[] { "NAME", "CREATE_TIME_UTC", "CREATE_USER", "CREATE_MACHINE", "CREATE_DOMAIN", "MODIFY_TIME_UTC", "MODIFY_USER", "MODIFY_MACHINE", "MODIFY_DOMAIN" }
                                    .Any(m => columns.IndexOf(m) < 0))
                            {
                                // 除外
                                log.DebugFormat("IGNORED. {0}", sName);
                                continue;
                            }

                            try
                            {
                                string sql = string.Format("SELECT NAME FROM [{0}].[{1}] WHERE ", sSchema, sName);

                                string sOwnerUser;
                                string sOwnerDomain = null;

                                if ((GlobalVariables.g_old_value.IndexOf('@') >= 0) || (GlobalVariables.g_old_value.IndexOf('\\') < 0))
                                {
                                    // IF "/owner" is email address or simple username
                                    sql += " CREATE_USER = @OWNER_USER";
                                    sOwnerUser = GlobalVariables.g_old_value;
                                }
                                else
                                {
                                    int i = GlobalVariables.g_old_value.IndexOf('\\');
                                    sql += " CREATE_USER = @OWNER_USER AND CREATE_DOMAIN = @OWNER_DOMAIN";
                                    sOwnerUser = GlobalVariables.g_old_value.Substring(i + 1);
                                    sOwnerDomain = GlobalVariables.g_old_value.Substring(0, i);
                                }

                                // keys holds only this table's matched names, for its UPDATE,
                                // while exported accumulates over all tables.
                                List<string> keys = new List<string>();

                                string[] vs;

                                if (!string.IsNullOrEmpty(GlobalVariables.g_value))
                                {
                                    // '/value'
                                    vs = Array.ConvertAll(GlobalVariables.g_value.Split(new char[] { ',', ';' }), p => p.Trim());
                                }
                                else
                                {
                                    vs = null;
                                }

                                using (SqlCommand cmd = new SqlCommand(sql, conn))
                                {
                                    cmd.Parameters.Add(new SqlParameter("@OWNER_USER", sOwnerUser));

                                    if (sOwnerDomain != null)
                                        cmd.Parameters.Add(new SqlParameter("@OWNER_DOMAIN", sOwnerDomain));

                                    // The reader is disposed at the end of this block, before cmd2
                                    // reuses the same connection for the UPDATE.
                                    using (SqlDataReader reader = cmd.ExecuteReader())
                                    {
                                        while (reader.Read())
                                        {
                                            string sKey = reader["NAME"] as string;

                                            if (vs != null && vs.Length > 0)
                                            {
                                                bool match = false;

                                                foreach (string v in vs)
                                                {
                                                    if ((v.IndexOf('*') >= 0) || (v.IndexOf('?') >= 0))
                                                    {
                                                        match = PelvatraCommon.Utilities.IsLikeRegEx(v, false, false, false).IsMatch(sKey);
                                                    }
                                                    else
                                                    {
                                                        match = (string.Compare(v, sKey, true) == 0);
                                                    }

                                                    if (match)
                                                        break;
                                                }

                                                if (match)
                                                {
                                                    log.InfoFormat("{0} - {1}", sName, sKey);

                                                    keys.Add(sKey);

                                                    exported.Add(new FoundRecord {table = sName, name = sKey});
                                                }
                                            }
                                            else
                                            {
                                                log.InfoFormat("{0} - {1}", sName, sKey);

                                                keys.Add(sKey);

                                                exported.Add(new FoundRecord {table = sName, name = sKey});
                                            }
                                        }
                                    }

                                    // Tables with no matching row get neither an UPDATE nor a
                                    // simulation line, only a debug message.
                                    if (keys.Count > 0)
                                    {
                                        // "!= false" lets anything other than false allow the
                                        // write; when false, the same matches are counted and
                                        // logged as "(Simulation)" and the database is not
                                        // changed.
                                        if (GlobalVariables.g_CMDBX_Redundant_Merge != false)
                                        {
                                            // transfer ownership
                                            sql = string.Format("UPDATE [{0}].[{1}] SET CREATE_USER=@CREATE_USER, CREATE_DOMAIN=@CREATE_DOMAIN", sSchema, sName);
                                            // Same quoting as in FixRecordOwner: each single quote
                                            // inside a name is doubled before the name is placed
                                            // in the IN list.
                                            sql += " WHERE NAME IN ('" + string.Join("','", keys.Select(k => k?.Replace("'", "''"))) + "')";

                                            using (SqlCommand cmd2 = new SqlCommand(sql, conn))
                                            {
                                                cmd2.Parameters.Add(new SqlParameter("@CREATE_USER", sUser));
                                                cmd2.Parameters.Add(new SqlParameter("@CREATE_DOMAIN", sDomain));
                                                cmd2.ExecuteNonQuery();
                                            }

                                            // {1:n0} prints the count with group separators and no
                                            // decimals, for example 12345 as "12,345" under an
                                            // English culture.
                                            log.InfoFormat("{0} - Ownership Transferred (Total: {1:n0})", sName, keys.Count);
                                        }
                                        else
                                        {
                                            log.InfoFormat("(Simulation) {0} - Ownership Transferred (Total: {1:n0})", sName, keys.Count);
                                        }
                                    }
                                    else
                                    {
                                        log.DebugFormat("NO CHANGE. {0}", sName);
                                    }
                                }
                            }
                            catch (Exception ex)
                            {
                                // Logged and swallowed, so the remaining tables are still
                                // processed and the export still runs.
                                log.ErrorFormat("Failed to transfer record owner for SQL table '{0}'. Exception: {1}", sName, ex.ExceptionSimpleToString());
                            }
                        }
                    }
                }
            }
            finally
            {
                // In simulation mode this file lists the rows that would have been transferred,
                // because exported is filled before the write decision.
                if (!string.IsNullOrEmpty(GlobalVariables.g_csv))
                {
                    using (var writer = new StreamWriter(GlobalVariables.g_csv))
                    {
                        using (var csv = new CsvWriter(writer))
                        {
                            csv.WriteRecords(exported);
                        }
                    }

                    log.InfoFormat("\r\nSuccessfully exported matching records to file: {0}", GlobalVariables.g_csv);
                }
            }
        }

        /// <summary>
        /// Runs a console menu. Each pass redraws the screen, reads an option from 1 to 8, and
        /// prompts for the values the chosen operation reads from GlobalVariables. It then runs the
        /// operation and waits for a key. Only option 8 leaves the loop.
        /// </summary>
        static void Interactive()
        {
            while (true)
            {
                Console.Clear();
                Console.WriteLine("TorlaTix {0} (Build: {1})", GlobalVariables.ProductDisplayVersion, GlobalVariables.ProductVersion);
                Console.WriteLine();

                Console.WriteLine("\r\nPlease Select One Of Following Options:\r\n\r\n1. Reset Or Change Product Administrator\r\n\r\n2. Update Pelvatra Omega Service Account Or Password\r\n\r\n3. Change Pelvatra Advanced Clustering Cluster Name\r\n\r\n4. Replace Old Generator Name\r\n\r\n5. Move Installation To New Path\r\n\r\n6. Move SQL Server Database\r\n\r\n7. System Integrity Check\r\n\r\n8. Exit\r\n\r\n");

                Console.Write("Option (1-8): ");
                string option = Console.ReadLine();
                Console.WriteLine();

                try
                {
                    // int.Parse throws on non-numeric or null input. With the range check below,
                    // every bad option reaches the outer catch, which prints "*** Invalid Input
                    // ***" before the screen is redrawn.
                    int i = int.Parse(option);

                    if (i < 1 || i > 8)
                        throw new Exception();

                    // This inner try separates failures of the chosen operation, whose text is
                    // printed, from bad menu input handled by the outer catch.
                    try
                    {
                        switch (i)
                        {
                            case 1:
                                Console.Write("Product Administrator (Blank for Service Account): ");
                                // A blank answer is passed on as an empty string, which the prompt
                                // describes as choosing the service account.
                                GlobalVariables.g_account = Console.ReadLine();

                                ResetAdmin();
                                break;

                            case 2:
                                Console.Write("Service Account (Blank for Current): ");
                                GlobalVariables.g_account = Console.ReadLine();

                                // A name ending in "$" gets no password prompt. An empty answer
                                // does not end in "$", so it is still asked for a password. A null
                                // from ReadLine makes the null-conditional yield null, which does
                                // not equal false, so no password is asked then either.
                                if (GlobalVariables.g_account?.EndsWith("$") == false)
                                {
                                    Console.Write("Service Account Password: ");
                                    GlobalVariables.g_password = Console.ReadLine();
                                }

                                SetServiceAccount();
                                break;

                            case 3:
                                // Repeats the prompt until a non-empty cluster name is typed.
                                do
                                {
                                    Console.Write("New Cluster Name: ");
                                    GlobalVariables.g_value = Console.ReadLine();
                                }
                                while (string.IsNullOrEmpty(GlobalVariables.g_value));

                                SetClusterName();
                                break;

                            case 4:
                                // Loops until both names are non-empty; a blank new name restarts
                                // from the old-name prompt.
                                while (true)
                                {
                                    Console.Write("Old Generator Name: ");
                                    GlobalVariables.g_old_value = Console.ReadLine();

                                    if (!string.IsNullOrEmpty(GlobalVariables.g_old_value))
                                    {
                                        Console.Write("New Generator Name: ");
                                        GlobalVariables.g_new_value = Console.ReadLine();

                                        if (!string.IsNullOrEmpty(GlobalVariables.g_new_value))
                                            break;
                                    }
                                }

                                FixGenerator();
                                break;

                            case 5:
                                do
                                {
                                    Console.Write("New Installation Path: ");
                                    GlobalVariables.g_value = Console.ReadLine();
                                }
                                while (string.IsNullOrEmpty(GlobalVariables.g_value));

                                MoveInstallPath();
                                break;

                            case 6:
                                // Server and database must be non-empty. A blank logon ends the
                                // loop as a trusted connection. A non-blank logon also needs a
                                // non-blank password, or the whole sequence restarts from the
                                // server prompt.
                                while (true)
                                {
                                    Console.Write("New SQL Server: ");
                                    GlobalVariables.g_new_sql_server = Console.ReadLine();

                                    if (!string.IsNullOrEmpty(GlobalVariables.g_new_sql_server))
                                    {
                                        Console.Write("New SQL Database: ");
                                        GlobalVariables.g_new_sql_database = Console.ReadLine();

                                        if (!string.IsNullOrEmpty(GlobalVariables.g_new_sql_database))
                                        {
                                            Console.Write("New SQL Logon (Blank for Trusted Connection): ");
                                            GlobalVariables.g_account = Console.ReadLine();

                                            if (string.IsNullOrEmpty(GlobalVariables.g_account))
                                                break;

                                            Console.Write("New SQL Logon Password: ");
                                            GlobalVariables.g_password = Console.ReadLine();

                                            if (!string.IsNullOrEmpty(GlobalVariables.g_password))
                                                break;
                                        }
                                    }
                                }

                                MoveSQLDatabase();
                                break;

                            case 7:
                                // The Primary check runs before the prompt, so no email address is
                                // requested on other engine types.
                                if (GlobalVariables.g_eEngineType != PelvatraOmegaCommon.EngineType.Primary)
                                    throw new MyUserException("Machine '{0}' is NOT a Primary Generator", GlobalVariables.EngineName);

                                Console.Write("Send Result To Email Address (Blank for None): ");
                                GlobalVariables.g_additional_email = Console.ReadLine();
                                // Email settings are configured from g_additional_email first, and
                                // only then is the integrity check run.
                                ConfigureEmail();
                                CheckIntegrity();
                                break;

                            case 8:
                                return;
                        }
                    }
                    catch (Exception ex)
                    {
                        Console.WriteLine();
                        Console.WriteLine(ex.ExceptionSimpleToString());
                        Console.WriteLine();
                    }
                }
                catch
                {
                    Console.WriteLine();
                    Console.WriteLine("*** Invalid Input ***");
                }

                Console.WriteLine();
                Console.Write("Press Any Key to Continue...");
                // The key wait keeps the output visible, because Console.Clear at the top of the
                // loop wipes it.
                Console.ReadKey();
            }
        }

        /// <summary>
        /// Records a user event. On a Primary engine it is passed straight to the local logger. On
        /// any other engine it is written locally as an info line and then sent to the mother host,
        /// over HTTP(S) or over the SSL socket client. Any remote failure surfaces as
        /// MyUserException.
        /// </summary>
        public static void LogUserEvent(string product, string user, string workstation, int severity, string source, string entity, string format, params object[] args)
        {
            if (GlobalVariables.g_eEngineType == PelvatraOmegaCommon.EngineType.Primary)
            {
                // Logging within Mother
                log.LogUserEvent(product, user, workstation, severity, source, entity, format, args);
                return;
            }

            // Otherwise, Logging to Mother via TCP/IP
            string message = (args == null || args.Length == 0) ? format : string.Format(format, args);

            log.Info(message);

            // The same request object feeds both transports below.
            PelvatraOmegaCommon.LogUserEventReq req = new PelvatraOmegaCommon.LogUserEventReq
            {
                product = product,
                user = user,
                workstation = workstation,
                severity = severity,
                source = source,
                entity = entity,
                message = message
            };

            bool isWebAPI = false;

            bool isHTTP = false;
            bool isHTTPS = false;
            int port = 0;

            string baseURL = string.Empty;

            // host comes from g_configuration's "mother" setting, while the port and base URL
            // below are read from ConfigurationManager.AppSettings.
            string host = GlobalVariables.g_configuration.AppSettings.Settings["mother"]?.Value;
            string sslSetting = GlobalVariables.g_configuration.AppSettings.Settings["remote"]?.Value;

            // "remote" selects the transport: "http" or "https", in any case, choose HTTP, with
            // HTTPS for the latter. Any other value only sets isWebAPI through bool.TryParse and
            // leaves isHTTP false, so the SSL socket path is taken.
            if (string.IsNullOrEmpty(sslSetting))
            {
                isWebAPI = false;
            }
            else if (sslSetting.ToLower() == "http")
            {
                isWebAPI = true;
                isHTTP = true;
                isHTTPS = false;
            }
            else if (sslSetting.ToLower() == "https")
            {
                isWebAPI = true;
                isHTTP = true;
                isHTTPS = true;
            }
            else if (!bool.TryParse(sslSetting, out isWebAPI))
            {
                isWebAPI = false;
            }

            // Only the socket path needs a port: 6101 when mother_ssl_port is absent or empty. A
            // non-numeric value throws before anything is sent.
            if (!isHTTP)
            {
                sslSetting = ConfigurationManager.AppSettings["mother_ssl_port"];

                if (string.IsNullOrEmpty(sslSetting))
                {
                    port = 6101;
                }
                else if (!int.TryParse(sslSetting, out port))
                {
                    throw new MyUserException("Invalid port format in app.config: {0}", sslSetting);
                }
            }
            else
            {
                // mother_base_url, when set, is used as the whole base address instead of one
                // built from host.
                baseURL = ConfigurationManager.AppSettings["mother_base_url"];
            }

            if (isHTTP)
            {
                string url = baseURL;

                if (string.IsNullOrEmpty(url))
                    url = string.Format("{2}://{0}:{1}", host, 6100, isHTTPS ? "https" : "http");

                try
                {
                    // The 30-second timeout bounds the POST below; a timeout surfaces as an
                    // exception caught by the catch.
                    using (System.Net.Http.HttpClient http = new System.Net.Http.HttpClient { Timeout = TimeSpan.FromSeconds(30) })
                    {
                        http.BaseAddress = new Uri(url);

                        //  Accept JSON response
                        http.DefaultRequestHeaders.Accept.Clear();
                        http.DefaultRequestHeaders.Accept.Add(new System.Net.Http.Headers.MediaTypeWithQualityHeaderValue("application/json"));
                        http.DefaultRequestHeaders.Add("OmegaUser", PelvatraOmegaCore.AWSHttpHeader.GetOmegaUser());

                        System.Net.Http.StringContent content = new System.Net.Http.StringContent(req.ToString(), System.Text.Encoding.UTF8, "application/json");
                        // The relative path is resolved against BaseAddress, and Wait blocks this
                        // thread until the POST completes or fails.
                        var postTask = http.PostAsync("api/OmegaSystemInfo/LogUserEvent", content);
                        postTask.Wait();

                        // This throw is inside the try, so it is caught below along with timeouts,
                        // bad URLs and connection errors. All of them end as the same "Could not
                        // access" message naming the URL.
                        if (!postTask.Result.IsSuccessStatusCode)
                            throw new MyUserException("Could not access Mother Generator ({0})", url);
                    }
                }
                catch
                {
                    throw new MyUserException("Could not access Mother Generator ({0})", url);
                }
            }
            else
            {
                // The socket path serializes with Json.NET and omits null members, whereas the
                // HTTP path sends the text of req.ToString().
                string data = Newtonsoft.Json.JsonConvert.SerializeObject(req, Newtonsoft.Json.Formatting.None, new Newtonsoft.Json.JsonSerializerSettings { NullValueHandling = Newtonsoft.Json.NullValueHandling.Ignore });

                using (MyIpport ipport = new MyIpport())
                {
                    try
                    {
                        ipport.ConnectSSL(host, port);

                        ipport.SendReqData(SSLServerRequest.LogUserEvent, data);
                        // WaitOne has no timeout here, so the call blocks until the client sets
                        // eventDone.
                        ipport.eventDone.WaitOne();
                    }
                    catch (Exception ex)
                    {
                        // Connect and send failures are rewrapped as MyUserException carrying the
                        // simplified exception text.
                        throw new MyUserException(ex.ExceptionSimpleToString());
                    }

                    // Any status other than Error counts as success. On Error, the client's data
                    // text becomes the message, or "Unknown" when it is empty.
                    if (ipport.status != SSLClientStatus.Error)
                        return;

                    throw new MyUserException(string.IsNullOrEmpty(ipport.data) ? "Unknown" : ipport.data);
                }
            }
        }

        /// <summary>
        /// Maps an engine type to the service's internal and display names, each built by a utility
        /// helper from a base name and the instance name. Offload and Secondary have their own base
        /// names; every other type, Primary included, gets the default pair.
        /// </summary>
        static void GetServiceNameString(PelvatraOmegaCommon.EngineType eEngineType, string instanceName, out string serviceString, out string displayString)
        {
            if (eEngineType == PelvatraOmegaCommon.EngineType.Offload)
            {
                serviceString = PelvatraCommon.Utilities.GetServiceInternalString("PelvatraOffloadGeneratorService", instanceName);
                displayString = PelvatraCommon.Utilities.GetServiceDisplayString("Pelvatra Omega Offload Generator", instanceName);
            }
            else if (eEngineType == PelvatraOmegaCommon.EngineType.Secondary)
            {
                serviceString = PelvatraCommon.Utilities.GetServiceInternalString("PelvatraSecondaryGeneratorService", instanceName);
                displayString = PelvatraCommon.Utilities.GetServiceDisplayString("Pelvatra Omega Secondary Generator", instanceName);
            }
            else
            {
                serviceString = PelvatraCommon.Utilities.GetServiceInternalString("PelvatraOmegaService", instanceName);
                displayString = PelvatraCommon.Utilities.GetServiceDisplayString("Pelvatra Omega", instanceName);
            }
        }

        static void GetServiceNameString(string instanceName, out string serviceString, out string displayString)
        {
            // Uses the engine type of the running configuration, from GlobalVariables.
            GetServiceNameString(GlobalVariables.g_eEngineType, instanceName, out serviceString, out displayString);
        }

        /// <summary>
        /// When the engine name equals this machine's name, ignoring case, the instance name is
        /// empty; any other engine name becomes the instance name. For example, "HOST1" on machine
        /// "host1" gives an empty instance name.
        /// </summary>
        static void GetLocalServiceNameString(out string serviceString, out string displayString)
        {
            string instanceName;

            if (string.Compare(Environment.MachineName, GlobalVariables.EngineName, true) == 0)
                instanceName = string.Empty;
            else
                instanceName = GlobalVariables.EngineName;

            GetServiceNameString(instanceName, out serviceString, out displayString);
        }
    }
}
