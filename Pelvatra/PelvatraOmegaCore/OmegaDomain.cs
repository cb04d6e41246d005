using System;
using System.Linq;
using System.Reflection;
using PelvatraCommon;
using RalriTor.SQLITE;

namespace PelvatraOmegaCore
{
    /// <summary>
    /// A licensed SDK package: its name and the prefix of its assemblies.
    /// </summary>
    public class OmegaProduct
    {
        public string name { get; set; }
        public string assemblyPrefix { get; set; }
    }

    /// <summary>
    /// Carries the messages of an SDK package's setup back to the program that runs it.
    /// </summary>
    public class DomainHost
    {
        private readonly Func<OmegaErrLevel, string, bool> fnLog;

        public DomainHost(Func<OmegaErrLevel, string, bool> fnLog)
        {
            this.fnLog = fnLog;
        }

        public bool Log(OmegaErrLevel level, string message)
        {
            return fnLog(level, message);
        }
    }

    /// <summary>
    /// The setup of one Pelvatra Omega SDK package (e.g. PelvatraOmegaforActiveDirectory). .NET
    /// has no second application domain, so the package's database layer
    /// (prefix_DAL.prefix_COPIA) runs in the calling one.
    /// </summary>
    public class OmegaDomain
    {
        public OmegaDomainApi api { get; private set; }

        public static OmegaDomain Get(string assemblyPrefix, SQLDbCfgInfo sqlInfo, string logPath, string installPath, string engine,
            bool bDebug, bool bConsole, bool bSetup)
        {
            return new OmegaDomain { api = new OmegaDomainApi(assemblyPrefix, sqlInfo) };
        }
    }

    public class OmegaDomainApi
    {
        private readonly string assemblyPrefix;
        private readonly SQLDbCfgInfo sqlInfo;
        private Type copia;
        private DomainHost host;

        public OmegaDomainApi(string assemblyPrefix, SQLDbCfgInfo sqlInfo)
        {
            this.assemblyPrefix = assemblyPrefix;
            this.sqlInfo = sqlInfo;
        }

        /// <summary>
        /// Connects the package's database layer to the Omega database. A package without one
        /// has no tables of its own.
        /// </summary>
        public bool Initialize(DomainHost host)
        {
            this.host = host;
            string copiaName = string.Format("{0}_DAL.{0}_COPIA", assemblyPrefix);
            copia = AppDomain.CurrentDomain.GetAssemblies().Select(m => m.GetType(copiaName)).FirstOrDefault(m => m != null);
            if (copia == null)
            {
                host.Log(OmegaErrLevel.Warn, string.Format("{0} keeps no database tables of its own", assemblyPrefix));
                return true;
            }

            MethodInfo initialize = copia.GetMethod("Initialize");
            Type dbType = initialize.GetParameters()[0].ParameterType;
            object[] args = { Enum.Parse(dbType, sqlInfo.SqlType == SQLType.SQLSERVER ? "SqlServer" : "Sqlite"), SqliteJson.GetJson(sqlInfo.SqlDatabase, null), null, null };
            if (!(bool)initialize.Invoke(null, args))
            {
                host.Log(OmegaErrLevel.Error, string.Format("Failed to connect to SQL database of {0}", assemblyPrefix));
                return false;
            }
            return true;
        }

        public bool CheckDatabase()
        {
            if (copia == null)
                return true;

            if (!(bool)copia.GetMethod("CheckDatabase").Invoke(null, null))
            {
                host.Log(OmegaErrLevel.Error, string.Format("Failed to prepare SQL database of {0}", assemblyPrefix));
                return false;
            }
            host.Log(OmegaErrLevel.level_info, string.Format("Prepared SQL database of {0}", assemblyPrefix));
            return true;
        }

        /// <summary>
        /// The packages of this release bundle no sample rules, so there is nothing to insert.
        /// </summary>
        public bool SeedDatabase(bool bResetData)
        {
            host.Log(OmegaErrLevel.level_info, string.Format("{0} bundles no sample rules", assemblyPrefix));
            return true;
        }
    }
}
