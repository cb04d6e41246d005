/*
 * Runs integrity checks and gathers log archives, recording each finding as an IntegrityEntity in
 * the shared GlobalVariables.g_integrity_entities list and writing it to the log. Each test method
 * first calls LogTestCase with the shared TestCount, and entities added afterwards store the value
 * it leaves. The email test gathers the alert names used by relators and checks each one against
 * the mail configuration. The edition, collation, free-space and index tests run only when the
 * configured database type is SQL Server. The zip methods walk the agent rows, build a UNC home
 * path for each, and pass it to ZipOneWarningAndErros, which uses GetRelativePath to name the
 * entries inside the archive.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.Data.SqlClient;
using System.IO;
using System.Linq;
using log4net;
using System.Reflection;
using System.Management.Automation;
using Newtonsoft.Json;

using PelvatraCommon;
using PelvatraAtlasCommon;

using PelvatraOmega_DAL;
using PelvatraOmega_DATA.Models;
using PelvatraOmega_DATA;

using PelvatraSIEM_DAL;
using PelvatraSIEM_DATA.Models;
using PelvatraSIEM_DATA;

using AOF_DAL;
using AOF_DATA.Models;
using AOF_DATA;

using PelvatraGSO_DAL;
using PelvatraGSO_DATA.Models;
using PelvatraGSO_DATA;

using PelvatraAtlas_DAL;
using PelvatraAtlas_DATA.Models;
using PelvatraAtlas_DATA;

using AAM_DAL;
using AAM_DATA.Models;
using AAM_DATA;

using CAL_DAL;
using CAL_DATA.Models;
using CAL_DATA;

using nsoftware.IPWorksZip;
using PelvatraUrgentMessage;

namespace TorlaTix
{
	partial class Program
	{
		/// <summary>
		/// Collects every EMAIL_ alert name referenced by each relator's alerts, escalations and
		/// notifications. It then looks those names up among the email alert rows and checks that
		/// the delivery method each one uses is configured. An unconfigured method adds one Warning
		/// entity for that alert, while a configured one is only logged. Any exception is logged as
		/// fatal and ends the test without adding an entity.
		/// </summary>
		private static void TestUsedEmailAlerts(ref int TestCount)
		{
			LogTestCase(ref TestCount, "Used Email Alert Test");
			try
			{
				List<string> usedEmailAlerts = new List<string>();
				using (PelvatraOmega_DataContext ARG_OMEGA = PelvatraOmega_COPIA.GetDbContext())
				{
					// The OR admits test-mode relators only when the global flag is set.
					var allOmegaRelators = ARG_OMEGA.omegarelators.Where(m => m.testmode == false || GlobalVariables.g_include_test_relator).ToList();
					foreach (var omegaRelator in allOmegaRelators)
					{
						List<string> aList = new List<string>();

						aList = omegaRelator.omegarelatoralerts.Where(m => m.alert.StartsWith("EMAIL_")).Select(m => m.alert).ToList();
						usedEmailAlerts.AddRange(aList);

						aList = omegaRelator.omegarelatorescalations.Where(m => m.alert.StartsWith("EMAIL_")).Select(m => m.alert).ToList();
						usedEmailAlerts.AddRange(aList);

						aList = omegaRelator.omegarelatornotifications.Where(m => m.alert.StartsWith("EMAIL_")).Select(m => m.alert).ToList();
						usedEmailAlerts.AddRange(aList);
					}
				}

				// Removes names repeated across relators, or across one relator's alerts,
				// escalations and notifications, before the list is used as a filter.
				usedEmailAlerts = usedEmailAlerts.Distinct().ToList();

				using (AAM_DataContext AAM = AAM_COPIA.GetDbContext())
				{
					// The names come from a different context, so the match is made by name alone.
					// Ordering by name fixes the order of the warnings in the log and in the
					// entity list.
					var emailAlerts = AAM.alerts.OfType<AlertEmailTable>().Where(m => usedEmailAlerts.Contains(m.name)).OrderBy(m => m.name).ToList();

					foreach (var alert in emailAlerts)
					{
						// Converts the stored numeric email type to MailType, passing AUTO as the
						// second argument. A type that matches none of the four cases below adds
						// nothing and logs nothing.
						PelvatraCommon.MailType mailType = ((int)alert.EmailType).Int2Enum(PelvatraCommon.MailType.AUTO);
						switch (mailType)
						{
							case PelvatraCommon.MailType.AUTO:
								// The null-conditional chain treats a missing mail configuration
								// as not configured, because a null result is not equal to true.
								// The SMTP, EWS and MAPI cases below use the same pattern on their
								// sub-configurations.
								if (PelvatraUrgentMessage.GlobalVariables.MailConfig?.IsConfigured != true)
								{
									GlobalVariables.g_integrity_entities.Add(new IntegrityEntity
									{
										TestCase = TestCount,
										TestGroup = GlobalVariables.g_integrity_testgroup,
										Severity = "Warning",
										Location = "Email Alert",
										ObjectName = alert.name,
										Keywords = "Alert,Email",
										Description = "EMAIL IS NOT CONFIGURED"
									});

									log.WarnFormat("(Warning) Email Alert '{0}' use AUTO email type but email is not configured in Pelvatra Alert Mechanism Generator", alert.name);
								}
								else
								{
									// The configured case is also logged at warning level, so
									// every used email alert appears in the warning log with its
									// delivery method, but no entity is added.
									log.WarnFormat("Email Alert '{0}' use AUTO email type", alert.name);
								}
								break;
							case PelvatraCommon.MailType.SMTP:
								if (PelvatraUrgentMessage.GlobalVariables.MailConfig?.internet_send_configuration?.IsConfigured != true)
								{
									GlobalVariables.g_integrity_entities.Add(new IntegrityEntity
									{
										TestCase = TestCount,
										TestGroup = GlobalVariables.g_integrity_testgroup,
										Severity = "Warning",
										Location = "Email Alert",
										ObjectName = alert.name,
										Keywords = "Alert,Email",
										Description = "SMTP EMAIL IS NOT CONFIGURED"
									});

									log.WarnFormat("(Warning) Email Alert '{0}' use SMTP to send message but SMTP is not configured in Pelvatra Alert Mechanism Generator", alert.name);
								}
								else
								{
									log.WarnFormat("Email Alert '{0}' use SMTP TO send message", alert.name);
								}
								break;
							case PelvatraCommon.MailType.EWS:
								if (PelvatraUrgentMessage.GlobalVariables.MailConfig?.ews_configuration?.IsConfigured != true)
								{
									GlobalVariables.g_integrity_entities.Add(new IntegrityEntity
									{
										TestCase = TestCount,
										TestGroup = GlobalVariables.g_integrity_testgroup,
										Severity = "Warning",
										Location = "Email Alert",
										ObjectName = alert.name,
										Keywords = "Alert,Email",
										Description = "EWS EMAIL IS NOT CONFIGURED"
									});

									log.WarnFormat("(Warning) Email Alert '{0}' use EWS to send message but EWS is not configured in Pelvatra Alert Mechanism Generator", alert.name);
								}
								else
								{
									log.WarnFormat("Email Alert '{0}' use EWS TO send message", alert.name);
								}
								break;
							case PelvatraCommon.MailType.MAPI:
								if (PelvatraUrgentMessage.GlobalVariables.MailConfig?.mapi_configuration?.IsConfigured != true)
								{
									GlobalVariables.g_integrity_entities.Add(new IntegrityEntity
									{
										TestCase = TestCount,
										TestGroup = GlobalVariables.g_integrity_testgroup,
										Severity = "Warning",
										Location = "Email Alert",
										ObjectName = alert.name,
										Keywords = "Alert,Email",
										Description = "MAPI EMAIL IS NOT CONFIGURED"
									});

									log.WarnFormat("(Warning) Email Alert '{0}' use MAPI to send message but MAPI is not configured in Pelvatra Alert Mechanism Generator", alert.name);
								}
								else
								{
									log.WarnFormat("Email Alert '{0}' use MAPI TO send message", alert.name);
								}
								break;
						}
					}
				}
			}
			catch (Exception ex)
			{
				// A failure here, such as a database connection error, is only logged and is not
				// recorded as an entity.
				log.FatalFormat("Unhandled Exception in {0}: {1}", MethodBase.GetCurrentMethod().Name, ex.ExceptionToString());
				log.FatalFormat("Exception Trace: {0}", ex.StackTrace);
			}
		}

		/// <summary>
		/// Asks the server for its version string and records an Error entity if the string
		/// contains "express" in any letter case. The Express case is raised as a MyUserException
		/// so that it takes the same catch path as a failure to read the version. That path logs a
		/// warning and adds the entity, using the exception's short text as the description.
		/// </summary>
		private static void TestSQLExpress(ref int TestCount)
		{
			LogTestCase(ref TestCount, "SQL Server Edition");

			// The test case is logged before this check, so a product that is not on SQL Server
			// still shows the case as skipped.
			if (GlobalVariables.g_SQLDbCfgInfo.SqlType != PelvatraCommon.SQLType.SQLSERVER)
			{
				log.InfoFormat("*** SKIPPED checking SQL Server Edition. Product is not using SQL Server");
				return;
			}

			try
			{
				string sqlVersion;

				PelvatraCommon.Utilities.GetSQLVersion(PelvatraOmega_COPIA.GetConnectionString(), out sqlVersion);

				log.InfoFormat("SQL Server Version: {0}", sqlVersion);

				// For example, a version string containing "Express Edition" matches because the
				// text is lowered before the search.
				if (sqlVersion.ToLower().IndexOf("express") >= 0)
				{
					throw new PelvatraCommon.MyUserException($"SQL Server Express is used. Its 10 GB limit can be easily exceeded by Compliance and performance data");
				}
			}
			catch (Exception ex)
			{
				log.WarnFormat("(Warning) {0}", ex.ExceptionSimpleToString());

				GlobalVariables.g_integrity_entities.Add(new IntegrityEntity
				{
					TestCase = TestCount,
					TestGroup = GlobalVariables.g_integrity_testgroup,
					Severity = "Error",
					Location = "Pelvatra Omega",
					ObjectName = "SQL Server Edition",
					Keywords = "SQL Server,Edition,Version",
					Description = ex.ExceptionSimpleToString()
				});
			}
		}

		/// <summary>
		/// Reads the database collation through TestSQLCollation and only logs the returned value.
		/// The test therefore fails only when that call throws, in which case an Error entity
		/// carrying the exception text is added.
		/// </summary>
		private static void TestSQLCollation(ref int TestCount)
		{
			LogTestCase(ref TestCount, "SQL Collation");

			if (GlobalVariables.g_SQLDbCfgInfo.SqlType != PelvatraCommon.SQLType.SQLSERVER)
			{
				log.InfoFormat("*** SKIPPED checking SQL Collation. Product is not using SQL Server");
				return;
			}

			try
			{
				string collation;

				PelvatraCommon.Utilities.TestSQLCollation(PelvatraOmega_COPIA.GetConnectionString(), out collation);

				log.InfoFormat("SQL Collation: {0}", collation);
			}
			catch (Exception ex)
			{
				log.ErrorFormat("(Error) {0}", ex.ExceptionSimpleToString());

				GlobalVariables.g_integrity_entities.Add(new IntegrityEntity
				{
					TestCase = TestCount,
					TestGroup = GlobalVariables.g_integrity_testgroup,
					Severity = "Error",
					Location = "Pelvatra Omega",
					ObjectName = "SQL Database",
					Keywords = "SQL Server,Collation",
					Description = ex.ExceptionSimpleToString()
				});
			}
		}

		/// <summary>
		/// Checks database free space in one of two ways, after confirming that the server version
		/// can be read and is supported. If the files use unlimited growth, it sums free space over
		/// the drives that hold them. Otherwise it uses the data size and free space reported for
		/// the database. In both branches, a value under 10 GB or under 10 percent adds an Error
		/// entity. An unreadable version adds a Warning and stops the test, while unreadable file,
		/// drive or usage information is only logged.
		/// </summary>
		private static void TestSQLDatabase(ref int TestCount)
		{
			LogTestCase(ref TestCount, "SQL Database Free Space");

			if (GlobalVariables.g_SQLDbCfgInfo.SqlType != PelvatraCommon.SQLType.SQLSERVER)
			{
				log.InfoFormat("*** SKIPPED checking SQL Database Free Space. Product is not using SQL Server");
				return;
			}

			try
			{
				string connection = PelvatraOmega_COPIA.GetConnectionString();
				string sqlVersion;
				bool sqlVersionValid;

				// A false return means the version could not be queried, which adds a Warning and
				// ends the test. A version that is readable but too old is signalled by
				// sqlVersionValid and adds an Error below.
				if (!PelvatraCommon.SQLServerDBUsage.GetSqlVersion(connection, out sqlVersion, out sqlVersionValid))
				{
					log.ErrorFormat("(Warning) Could not determine SQL Server Version ({0})", PelvatraCommon.Utilities.MaskConnectionString(connection));

					GlobalVariables.g_integrity_entities.Add(new IntegrityEntity
					{
						TestCase = TestCount,
						TestGroup = GlobalVariables.g_integrity_testgroup,
						Severity = "Warning",
						Location = "Pelvatra Omega",
						ObjectName = "SQL Database",
						Keywords = "SQL Server,Version",
						Description = "Could not determine SQL Server Version"
					});

					return;
				}

				if (!sqlVersionValid)
				{
					log.ErrorFormat("(Error) SQL Server {0} earlier than SQL Server 2008 R2 ({1})", sqlVersion, PelvatraCommon.Utilities.MaskConnectionString(connection));

					GlobalVariables.g_integrity_entities.Add(new IntegrityEntity
					{
						TestCase = TestCount,
						TestGroup = GlobalVariables.g_integrity_testgroup,
						Severity = "Error",
						Location = "Pelvatra Omega",
						ObjectName = "SQL Database",
						Keywords = "SQL Server,Version",
						Description = string.Format("SQL Server {0} is earlier than SQL Server 2008 R2", sqlVersion)
					});

					return;
				}

				bool unlimitedGrowth;
				List<char> diskNames;

				// diskNames receives the drive letters that hold the database files; these are
				// matched against driveUsage by DriveName below.
				if (!PelvatraCommon.SQLServerDBUsage.UseUnlimitedGrowth(connection, out unlimitedGrowth, out diskNames))
				{
					log.WarnFormat("(Warning) Could not read database file info ({0})", PelvatraCommon.Utilities.MaskConnectionString(connection));
				}
				else if (unlimitedGrowth)
				{
					List<PelvatraCommon.DriveUsageInfo> driveUsage;

					if (!PelvatraCommon.SQLServerDBUsage.GetDiskFreeSpace(connection, out driveUsage))
					{
						log.WarnFormat("(Warning) Could not read system drive info ({0})", PelvatraCommon.Utilities.MaskConnectionString(connection));
					}
					else
					{
						long totalFreeSpaceMB = 0;
						double maxPercentFreeSpace = 0;
						long totalFreeSpaceGB;

						foreach (var driveName in diskNames)
						{
							// A drive with no matching usage row is skipped and adds nothing to
							// either total.
							PelvatraCommon.DriveUsageInfo drv = driveUsage.Where(n => n.DriveName == driveName).FirstOrDefault();
							if (drv != null)
							{
								totalFreeSpaceMB += drv.FreeSpaceMB;

								// Gives the percentage of the drive that is free. For example,
								// 20480 MB free on a 102400 MB drive gives 20480 / 102400 * 100 =
								// 20.0.
								double currDiskFreeSpacePercent = Convert.ToDouble(drv.FreeSpaceMB) / Convert.ToDouble(drv.DriveSpaceMB) * 100;

								// Keeps the highest free percentage among the matched drives, so
								// the percent check below compares against that single value.
								if (currDiskFreeSpacePercent > maxPercentFreeSpace)
								{
									maxPercentFreeSpace = currDiskFreeSpacePercent;
								}
							}
						}

						// Long division truncates: 10239 MB gives 9, which is under the threshold,
						// while 10240 MB gives exactly 10 and passes.
						totalFreeSpaceGB = totalFreeSpaceMB / 1024;

						// With no matched drives, both totals stay 0, so both checks below add
						// Error entities.
						if (totalFreeSpaceGB < 10)
						{
							log.WarnFormat("Database can grow unlimitedly and Free Disk Space is low ({0:n2} GB < 10)", totalFreeSpaceGB);

							GlobalVariables.g_integrity_entities.Add(new IntegrityEntity
							{
								TestCase = TestCount,
								TestGroup = GlobalVariables.g_integrity_testgroup,
								Severity = "Error",
								Location = "Pelvatra Omega",
								ObjectName = "SQL Database",
								Keywords = "SQL Server,DBSpace,Free Disk Space",
								Description = string.Format("Database can grow unlimitedly and Free Disk Space is low ({0:n2} GB < 10)", totalFreeSpaceGB)
							});
						}
						else
						{
							log.InfoFormat("Free Disk Space for database is above threshold ({0:n2} GB > 10)", totalFreeSpaceGB);
						}

						if (maxPercentFreeSpace < 10)
						{
							log.WarnFormat("Database can grow unlimitedly and Free Disk Space is low ({0:n2}% < 10)", maxPercentFreeSpace);

							GlobalVariables.g_integrity_entities.Add(new IntegrityEntity
							{
								TestCase = TestCount,
								TestGroup = GlobalVariables.g_integrity_testgroup,
								Severity = "Error",
								Location = "Pelvatra Omega",
								ObjectName = "SQL Database",
								Keywords = "SQL Server,DBSpace,Free Disk Space",
								Description = string.Format("Database can grow unlimitedly and Free Disk Space is low ({0:n2}% < 10)", maxPercentFreeSpace)
							});
						}
						else
						{
							log.InfoFormat("Free Disk Space for database is above threshold ({0:n2}% > 10)", maxPercentFreeSpace);
						}
					}
				}
				else
				{
					double dataFileSize;
					double dataFreeSpace;
					double logFileSize;
					double logFreeSpace;
					double largeDatasetSize;
					double largeDatasetFreeSpace;

					if (!PelvatraCommon.SQLServerDBUsage.GetDBUsage(connection, out dataFileSize, out dataFreeSpace, out logFileSize, out logFreeSpace, out largeDatasetSize, out largeDatasetFreeSpace))
					{
						log.WarnFormat("(Warning) Could not read database usage info ({0})", PelvatraCommon.Utilities.MaskConnectionString(connection));
					}
					else
					{
						// Gives the free share of the data files. For example, a free value of 2
						// beside a size of 18 gives 2 / (18 + 2) * 100 = 10, which is not below 10
						// and passes.
						double freeSpaceRatio = dataFreeSpace / (dataFileSize + dataFreeSpace) * 100;
						// Three divisions by 1024 give the value in GB; for example, 5368709120
						// becomes 5.0, which is below 10 and adds an Error.
						double freeSpaceGB = dataFreeSpace / 1024 / 1024 / 1024;

						if (freeSpaceGB < 10)
						{
							log.WarnFormat("Database Free Disk Space is low ({0:n2} GB < 10)", freeSpaceGB);

							GlobalVariables.g_integrity_entities.Add(new IntegrityEntity
							{
								TestCase = TestCount,
								TestGroup = GlobalVariables.g_integrity_testgroup,
								Severity = "Error",
								Location = "Pelvatra Omega",
								ObjectName = "SQL Database",
								Keywords = "SQL Server,DBSpace,Free Disk Space",
								Description = string.Format("Database Free Disk Space is low ({0:n2} GB < 10)", freeSpaceGB)
							});
						}
						else
						{
							log.InfoFormat("Free Disk Space for database is above threshold ({0:n2} GB > 10)", freeSpaceGB);
						}

						if (freeSpaceRatio < 10)
						{
							log.WarnFormat("Database Free Disk Space is low ({0:n2}% < 10)", freeSpaceRatio);

							GlobalVariables.g_integrity_entities.Add(new IntegrityEntity
							{
								TestCase = TestCount,
								TestGroup = GlobalVariables.g_integrity_testgroup,
								Severity = "Error",
								Location = "Pelvatra Omega",
								ObjectName = "SQL Database",
								Keywords = "SQL Server,DBSpace,Free Disk Space",
								Description = string.Format("Database Free Disk Space is low ({0:n2}% < 10)", freeSpaceRatio)
							});
						}
						else
						{
							log.InfoFormat("Free Disk Space for database is above threshold ({0:n2}% > 10)", freeSpaceRatio);
						}
					}
				}
			}
			catch (Exception ex)
			{
				log.FatalFormat("Unhandled Exception in {0}: {1}", MethodBase.GetCurrentMethod().Name, ex.ExceptionToString());
				log.FatalFormat("Exception Trace: {0}", ex.StackTrace);
			}
		}

		/// <summary>
		/// Checks that an index named EVENT_ID exists on the table named in criticalTable, using
		/// the connection string from PelvatraSIEM_COPIA, and adds a Warning entity if it is
		/// missing. In this test, LogTestCase and the SQL Server check sit inside the try, and
		/// connection or query failures are only logged as fatal.
		/// </summary>
		private static void TestSQLIndexes(ref int TestCount)
		{
			try
			{
				LogTestCase(ref TestCount, "Critical SQL Indexes");

				if (GlobalVariables.g_SQLDbCfgInfo.SqlType != PelvatraCommon.SQLType.SQLSERVER)
				{
					log.InfoFormat("*** SKIPPED checking SQL indexes. Product is not using SQL Server");
					return;
				}

				string connection = PelvatraSIEM_COPIA.GetConnectionString();
				string criticalIndex = "EVENT_ID";
				string criticalTable = "VALNEVO_COMPLIANCE_AUDIT_LOGON_LOGOFF";

				using (var sqlConnection = new System.Data.SqlClient.SqlConnection(connection))
				{
					sqlConnection.Open();

					// The index and table names are bound as parameters. The count over
					// sys.indexes joined to sys.tables is 0 when no index of that name exists on a
					// table of that name in any schema.
					using (var command = new System.Data.SqlClient.SqlCommand(@"
					SELECT COUNT(*) 
					FROM sys.indexes i
					INNER JOIN sys.tables t ON i.object_id = t.object_id
					WHERE i.name = @IndexName AND t.name = @TableName", sqlConnection))
					{
						command.Parameters.AddWithValue("@IndexName", criticalIndex);
						command.Parameters.AddWithValue("@TableName", criticalTable);

						// COUNT(*) returns an int, so the cast matches the type of the scalar.
						int indexCount = (int)command.ExecuteScalar();
						if (indexCount <= 0)
						{
							string s = string.Format("*** POTENTIAL SERIOUS PERFORMANCE ISSUE *** Not Found Index '{0}' on SQL Table '{1}'", criticalIndex, criticalTable);

							log.ErrorFormat("(Warning) {0}", s);

							GlobalVariables.g_integrity_entities.Add(new IntegrityEntity
							{
								TestCase = TestCount,
								TestGroup = GlobalVariables.g_integrity_testgroup,
								Severity = "Warning",
								Location = "Pelvatra Compliance Automator",
								ObjectName = "SQL Database",
								Keywords = "SQL Server,SQL Index",
								Description = s
							});
						}
					}
				}
			}
			catch (Exception ex)
			{
				log.FatalFormat("Unhandled Exception in {0}: {1}", MethodBase.GetCurrentMethod().Name, ex.ExceptionToString());
				log.FatalFormat("Exception Trace: {0}", ex.StackTrace);
			}
		}

		/// <summary>
		/// Turns an absolute path into an archive entry name by removing its root. For
		/// \\host\share\LOGS\a.txt, the split gives '', '', 'host', 'share', 'LOGS', 'a.txt', and
		/// skipping three parts keeps share\LOGS\a.txt. For c:\dir\a.txt, the drive part is
		/// dropped, giving dir\a.txt.
		/// </summary>
		private static string GetRelativePath(string path)
		{
			List<string> paths = path.Split('\\').ToList<string>();
			# region
			if (path.StartsWith(@"\\"))
			{
				// More than three parts means something follows the host name; \\host alone splits
				// into exactly three parts and falls back to the file name.
				if (paths.Count > 3)
				{
					//drop the leading empty parts and the host name from the list and re-join the strings with a backslash
					paths = paths.Skip(3).ToList();
					return string.Join(@"\", paths);
				}
				else
				{
					return Path.GetFileName(path);
				}
			}
			else
			{
				//c:\PelvatraOmega
				if (paths[0].EndsWith(":"))
				{
					paths = paths.Skip(1).ToList();
					return string.Join(@"\", paths);
				}
				else
				{
					// A path with no drive part, such as LOGS\a.txt, is reduced to a.txt.
					return Path.GetFileName(path);
				}
			}
			# endregion
		}

		/// <summary>
		/// Builds the zip at zipPath from the .txt files under homePath's LOGS\Warning_And_Errors
		/// folder. It returns true unless an exception escapes, in which case it logs the exception
		/// and returns false. Without relative paths, it adds the folder by wildcard. With them, it
		/// adds each file one by one, along with a statistics file and the same folder under two
		/// paths made by replacing text in homePath, and names each entry with GetRelativePath. If
		/// nothing was queued, the archive file is deleted, so a true result does not mean the file
		/// exists.
		/// </summary>
		private static bool ZipOneWarningAndErros(string zipPath, string homePath, bool bUseRelativePath)
		{
			try
			{
				// Stays true until some file is queued; it decides whether the archive file is
				// removed after Compress.
				bool deleteEmptyFile = true;

				using (Zip zip = new Zip())
				{
					zip.RuntimeLicense = "YOUR_IPWORKSZIP_RUNTIME_LICENSE";
					zip.ArchiveFile = zipPath;

					string pathWarningAndErrors = Path.Combine(homePath, "LOGS", "Warning_And_Errors");

					if (!bUseRelativePath)
					{
						// Directory.GetFiles throws if the folder is missing, which reaches the
						// outer catch and makes the method return false.
						if (Directory.GetFiles(pathWarningAndErrors, "*.txt").Length > 0)
						{
							zip.IncludeFiles(pathWarningAndErrors + @"\" + "*.txt");
							deleteEmptyFile = false;
						}
					}
					else
					{
						#region
						{
							//include service performance statistics file

							string statFile = Path.Combine(homePath, "LOGS", "OMEGA_SVC_PERF_STAT.TXT");
							if (File.Exists(statFile))
							{
								ZIPFile zf = new ZIPFile();
								zf.DecompressedName = statFile;
								// The entry name drops the root; for example,
								// \\host\dir\LOGS\OMEGA_SVC_PERF_STAT.TXT is stored as
								// dir\LOGS\OMEGA_SVC_PERF_STAT.TXT.
								zf.CompressedName = GetRelativePath(statFile);

								zip.Files.Add(zf);
								deleteEmptyFile = false;
							}
						}

						{
							//include files in Warning_And_Errors

							{
								string[] fileList = Directory.GetFiles(pathWarningAndErrors, "*.txt");

								if (fileList.Length > 0)
								{
									foreach (var file in fileList)
									{
										ZIPFile zf = new ZIPFile();
										zf.DecompressedName = file;
										zf.CompressedName = GetRelativePath(file);

										zip.Files.Add(zf);
									}

									deleteEmptyFile = false;
								}


							}
						}

						//include other files
						{
							//include warning and error files from AAM

							{
								// Replace swaps every occurrence of that text in homePath, and the
								// resulting folder is read only if it exists.
								string pathAAM = homePath.Replace("PelvatraOmega", "PelvatraAlertMechanism");

								if (Directory.Exists(pathAAM))
								{
									pathWarningAndErrors = Path.Combine(pathAAM, "LOGS", "Warning_And_Errors");
									string[] fileList = Directory.GetFiles(pathWarningAndErrors, "*.txt");

									if (fileList.Length > 0)
									{
										foreach (var file in fileList)
										{
											ZIPFile zf = new ZIPFile();
											zf.DecompressedName = file;
											zf.CompressedName = GetRelativePath(file);

											zip.Files.Add(zf);
										}

										deleteEmptyFile = false;
									}
								}
							}

							{
								string pathARF = homePath.Replace("PelvatraOmega", "PelvatraForecaster");

								if (Directory.Exists(pathARF))
								{
									pathWarningAndErrors = Path.Combine(pathARF, "LOGS", "Warning_And_Errors");
									string[] fileList = Directory.GetFiles(pathWarningAndErrors, "*.txt");

									if (fileList.Length > 0)
									{
										foreach (var file in fileList)
										{
											ZIPFile zf = new ZIPFile();
											zf.DecompressedName = file;
											zf.CompressedName = GetRelativePath(file);

											zip.Files.Add(zf);
										}

										deleteEmptyFile = false;
									}
								}
							}
						}
						#endregion
					}

					// Writes the archive from the files queued above. It runs even when nothing
					// was queued, and that case is handled by the delete below.
					zip.Compress();
				}

				if (deleteEmptyFile)
				{
					// A failed delete is ignored, so the method still returns true.
					try
					{
						File.Delete(zipPath);
					}
					catch
					{

					}
				}

				return true;
			}
			catch (Exception ex)
			{
				log.FatalFormat("Unhandled Exception in {0}: {1}", MethodBase.GetCurrentMethod().Name, ex.ExceptionToString());
				log.FatalFormat("Exception Trace: {0}", ex.StackTrace);
			}

			return false;
		}

		/// <summary>
		/// For each primary agent row, builds the UNC home path and zips that agent's warning and
		/// error logs into the work folder as &lt;name&gt;.Primary.Warning_And_Errors.zip, logging
		/// success or failure per agent. An exception raised outside ZipOneWarningAndErros, for
		/// example by GetUNCPath, ends the loop for all remaining agents.
		/// </summary>
		private static void ZipPrimaryWarningAndErros(ref int TestCount)
		{
			LogTestCase(ref TestCount, $"Retrieve Latest Warning And Errors of Primary Generators");

			try
			{
				using (PelvatraGSO_DataContext GSO = PelvatraGSO_COPIA.GetDbContext())
				{
					var allPrimaries = GSO.omegamotors.ToList();

					foreach (var agent in allPrimaries)
					{
						// An empty NETBIOS falls back to the agent name, which also decides the
						// default share below.
						string NETBIOS = string.IsNullOrEmpty(agent.NETBIOS) ? agent.name : agent.NETBIOS;
						string remoteAgentHome;

						if (!string.IsNullOrEmpty(agent.home_path))
						{
							remoteAgentHome = PelvatraCommon.Utilities.GetUNCPath(NETBIOS, agent.home_path, true);
						}
						else
						{
							// Without a stored home path, the default share is used. The plain
							// share name applies when the host is the agent name itself; otherwise
							// @ and the agent name are appended, so NETBIOS srv with name a1 gives
							// a share ending in @a1.
							if (NETBIOS == agent.name)
							{
								remoteAgentHome = $@"\\{NETBIOS}\PelvatraOmega";
							}
							else
							{
								remoteAgentHome = $@"\\{NETBIOS}\PelvatraOmega@{agent.name}";
							}
						}

						bool success = ZipOneWarningAndErros(Path.Combine(GlobalVariables.g_interity_work_folder, $"{agent.name}.Primary.Warning_And_Errors.zip"), remoteAgentHome, true);

						log.InfoFormat("{0} - {1}", agent.name, success ? "Successful" : "Failed");
					}
				}
			}
			catch (Exception ex)
			{
				log.FatalFormat("Unhandled Exception in {0}: {1}", MethodBase.GetCurrentMethod().Name, ex.ExceptionToString());
				log.FatalFormat("Exception Trace: {0}", ex.StackTrace);
			}
		}

		/// <summary>
		/// Works like the primary pass, but over the secondary agent rows, and writes
		/// &lt;name&gt;.Secondary.Warning_And_Errors.zip. Here each agent's zip call has its own
		/// try, so an exception escaping it is logged as access denied and the loop moves on to the
		/// next agent.
		/// </summary>
		private static void ZipSecondaryWarningAndErros(ref int TestCount)
		{
			LogTestCase(ref TestCount, $"Retrieve Latest Warning And Errors of Secondary Generators");

			try
			{
				using (PelvatraOmega_DataContext ARG_OMEGA = PelvatraOmega_COPIA.GetDbContext())
				{
					var allSecondaries = ARG_OMEGA.omegadaughters.ToList();

					foreach (var agent in allSecondaries)
					{
						string NETBIOS = string.IsNullOrEmpty(agent.NETBIOS) ? agent.name : agent.NETBIOS;
						string remoteAgentHome;
						if (!string.IsNullOrEmpty(agent.home_path))
						{
							remoteAgentHome = PelvatraCommon.Utilities.GetUNCPath(NETBIOS, agent.home_path, true);
						}
						else
						{
							if (NETBIOS == agent.name)
							{
								remoteAgentHome = $@"\\{NETBIOS}\PelvatraOmega";
							}
							else
							{
								remoteAgentHome = $@"\\{NETBIOS}\PelvatraOmega@{agent.name}";
							}
						}

						try
						{
							bool success = ZipOneWarningAndErros(Path.Combine(GlobalVariables.g_interity_work_folder, $"{agent.name}.Secondary.Warning_And_Errors.zip"), remoteAgentHome, true);
							log.InfoFormat("{0} - {1}", agent.name, success ? "Successful" : "Failed");
						}
						catch
						{
							log.WarnFormat("(Warning) {0} - Access Denied ({1})", agent.name, remoteAgentHome);
						}
					}
				}
			}
			catch (Exception ex)
			{
				log.FatalFormat("Unhandled Exception in {0}: {1}", MethodBase.GetCurrentMethod().Name, ex.ExceptionToString());
				log.FatalFormat("Exception Trace: {0}", ex.StackTrace);
			}
		}
	}
}
