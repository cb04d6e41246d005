using System;
using System.Collections.Generic;
using System.IO;
using System.Reflection;
using System.Runtime.InteropServices;
using System.Text;
using log4net;
using log4net.Appender;
using log4net.Core;
using log4net.Filter;
using log4net.Layout;
using log4net.Repository.Hierarchy;

namespace PelvatraCommon
{
    /// <summary>
    /// Sets up the product's logging: a rolling log file, optionally a file of warnings and errors
    /// only, and optionally the console. Programs derive from it to name their product and log
    /// file.
    /// </summary>
    public class Log4NetWrapperBase
    {
        /// <summary>
        /// A warning or error repeated with the same text within this many seconds is written
        /// once. 0 writes every line.
        /// </summary>
        public int IgnoreDuplicateSeconds { get; set; }

        public virtual string GetProductName()
        {
            Assembly entry = Assembly.GetEntryAssembly();
            AssemblyProductAttribute product = entry?.GetCustomAttribute<AssemblyProductAttribute>();
            return product?.Product ?? entry?.GetName().Name;
        }

        public virtual string GetProductVersion()
        {
            return Assembly.GetEntryAssembly()?.GetName().Version?.ToString();
        }

        protected virtual string GetLogFilePath()
        {
            return Path.Combine(Utilities.GetCurrentAssemblyDirectory(), "LOGS", Path.GetFileNameWithoutExtension(Assembly.GetEntryAssembly()?.Location ?? "Pelvatra") + "_Log.txt");
        }

        /// <summary>
        /// True leaves out the header block written at the top of the log file.
        /// </summary>
        public virtual bool SkipHeader(string fileName)
        {
            return false;
        }

        protected virtual void SetSuppressLogLineSeconds()
        {
            IgnoreDuplicateSeconds = 60;
        }

        /// <summary>
        /// Replaces the current log4net configuration. False when it could not be set up.
        /// </summary>
        public bool ConfigureLog4Net(bool bDebug, string importantLogPath, bool bOverwrite, bool bConsole, bool bUtcTime)
        {
            try
            {
                SetSuppressLogLineSeconds();

                Hierarchy hierarchy = (Hierarchy)LogManager.GetRepository(typeof(Log4NetWrapperBase).Assembly);
                hierarchy.ResetConfiguration();

                string datePattern = bUtcTime ? "%utcdate{yyyy-MM-dd HH:mm:ss}" : "%date{yyyy-MM-dd HH:mm:ss}";

                string logFilePath = GetLogFilePath();
                Directory.CreateDirectory(Path.GetDirectoryName(Path.GetFullPath(logFilePath)));

                PatternLayout fileLayout = new PatternLayout(datePattern + " %-5level %message%newline");
                if (!SkipHeader(logFilePath))
                    fileLayout.Header = string.Join(Environment.NewLine, MyRollingFileAppenderBase.GetDefaultLogHeaders(GetProductName(), GetProductVersion(), true)) + Environment.NewLine;
                fileLayout.ActivateOptions();

                MyRollingFileAppenderBase fileAppender = new MyRollingFileAppenderBase
                {
                    File = logFilePath,
                    AppendToFile = !bOverwrite,
                    Layout = fileLayout
                };
                fileAppender.AddFilter(new DuplicateLineFilter(this));
                fileAppender.ActivateOptions();
                hierarchy.Root.AddAppender(fileAppender);

                if (!string.IsNullOrEmpty(importantLogPath))
                {
                    Directory.CreateDirectory(Path.GetDirectoryName(Path.GetFullPath(importantLogPath)));

                    PatternLayout importantLayout = new PatternLayout(datePattern + " %-5level %message%newline");
                    importantLayout.ActivateOptions();

                    FileAppender importantAppender = new FileAppender
                    {
                        File = importantLogPath,
                        AppendToFile = true,
                        LockingModel = new FileAppender.MinimalLock(),
                        Encoding = Encoding.UTF8,
                        Layout = importantLayout,
                        Threshold = Level.Warn
                    };
                    importantAppender.AddFilter(new DuplicateLineFilter(this));
                    importantAppender.ActivateOptions();
                    hierarchy.Root.AddAppender(importantAppender);
                }

                if (bConsole)
                {
                    PatternLayout consoleLayout = new PatternLayout("%message%newline");
                    consoleLayout.ActivateOptions();

                    ConsoleAppender consoleAppender = new ConsoleAppender { Layout = consoleLayout };
                    consoleAppender.AddFilter(new DuplicateLineFilter(this));
                    consoleAppender.ActivateOptions();
                    hierarchy.Root.AddAppender(consoleAppender);
                }

                hierarchy.Root.Level = bDebug ? Level.Debug : Level.Info;
                hierarchy.Configured = true;
                return true;
            }
            catch (Exception ex)
            {
                Console.Error.WriteLine("Failed to configure log: {0}", ex.ExceptionSimpleToString());
                return false;
            }
        }

        /// <summary>
        /// Drops a warning or error whose text was already written within IgnoreDuplicateSeconds.
        /// One instance per appender.
        /// </summary>
        private class DuplicateLineFilter : FilterSkeleton
        {
            private readonly Log4NetWrapperBase owner;
            private readonly Dictionary<string, DateTime> lastWritten = new Dictionary<string, DateTime>();

            public DuplicateLineFilter(Log4NetWrapperBase owner)
            {
                this.owner = owner;
            }

            public override FilterDecision Decide(LoggingEvent loggingEvent)
            {
                if (owner.IgnoreDuplicateSeconds <= 0 || loggingEvent.Level < Level.Warn)
                    return FilterDecision.Neutral;

                string text = loggingEvent.RenderedMessage ?? string.Empty;
                DateTime now = DateTime.UtcNow;
                lock (lastWritten)
                {
                    DateTime last;
                    if (lastWritten.TryGetValue(text, out last) && (now - last).TotalSeconds < owner.IgnoreDuplicateSeconds)
                        return FilterDecision.Deny;

                    lastWritten[text] = now;
                }

                return FilterDecision.Neutral;
            }
        }
    }

    /// <summary>
    /// The product's log file: rolls at 10 MB keeping 10 files, and is opened only while a line
    /// is written, so other programs can read, replace or delete it meanwhile.
    /// </summary>
    public class MyRollingFileAppenderBase : RollingFileAppender
    {
        public MyRollingFileAppenderBase()
        {
            RollingStyle = RollingMode.Size;
            MaximumFileSize = "10MB";
            MaxSizeRollBackups = 10;
            StaticLogFileName = true;
            LockingModel = new MinimalLock();
            Encoding = Encoding.UTF8;
        }

        /// <summary>
        /// The block at the top of a log file: title and version, machine, OS, user and start time,
        /// and with bProcessInfo the program path and process ID.
        /// </summary>
        public static IEnumerable<string> GetDefaultLogHeaders(string title, string version, bool bProcessInfo)
        {
            yield return new string('=', 100);
            yield return string.Format("{0} {1}", title, version);
            yield return string.Format("Machine: {0}", Environment.MachineName);
            yield return string.Format("OS: {0}", RuntimeInformation.OSDescription);
            yield return string.Format("User: {0}\\{1}", Environment.UserDomainName, Environment.UserName);
            yield return string.Format("Start Time: {0:ddd, dd MMM yyyy HH:mm:ss}", DateTime.Now);
            if (bProcessInfo)
                yield return string.Format("Process: {0} (PID: {1})", Environment.ProcessPath, Environment.ProcessId);
            yield return new string('=', 100);
        }
    }
}
