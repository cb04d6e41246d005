/*
 * Runs the connectivity tests for one Atlas node and builds a text report of them. The node row,
 * with its exchange part, and its Auth and Hosting credentials are read in one short-lived
 * context; after that the node's kind picks a chain of tests. Every test shares the ref test
 * counter, the ref report string and the status callback, which TestVMwareObject uses to stop on
 * cancellation. FindCredential resolves a named credential, and TestVMwareObject wraps the VMware
 * check with numbered report lines.
 */
using System;
using System.Linq;
using PelreVel;
using PelvatraAtlas_DAL;
using PelvatraAtlas_DATA;
using PelvatraAtlas_DATA.Models;
using PelvatraAtlasCommon;
using PelvatraAtlasWebApiData;
using PelvatraCommon;

namespace AldeZo
{
    public static partial class TestConnect
    {
        /// <summary>
        /// Tests one node of the Atlas database the way its kind needs, with the credentials the
        /// node names, and returns the report in reason. Nodes of other kinds are pinged only. The
        /// report of the first node starts with who tests from where.
        /// </summary>
        static bool DoProcessOneTestConnectReqHelper(string machine, bool bFirst, UpdateTestConnectStatus fnUpdateTestConnectStatus, out string reason)
        {
            // The header ends in two CRLFs, so the first test line follows a blank line; every
            // later node starts from an empty report.
            reason = bFirst ? string.Format("Tested from {0} as {1}\\{2}\r\n\r\n", Environment.MachineName, Environment.UserDomainName, Environment.UserName) : string.Empty;
            // Numbers the test lines of this node; each test helper takes it by ref, as
            // TestVMwareObject does when it increments it before writing its header.
            int iTestCount = 0;
            try
            {
                EntityTable node;
                OmegaCredential auth, hosting;
                // The context is disposed before any test runs. entityexchange is included in the
                // query so that node.entityexchange is loaded with the node and can still be read
                // after that.
                using (PelvatraAtlas_DataContext ctx = PelvatraAtlas_COPIA.GetDbContext())
                {
                    // With duplicate names, the first row returned is taken.
                    node = ctx.entitys.Include("entityexchange").Where(m => m.name == machine).FirstOrDefault();
                    if (node == null)
                    {
                        reason += string.Format("{0} - *** Node '{1}' is not defined ***\r\n", DateTime.UtcNow.ToString("HH:mm:ss"), machine);
                        return false;
                    }
                    // Both lookups run while the context is still open; an empty Auth or Hosting
                    // name gives null without a query.
                    auth = FindCredential(ctx, node.Auth);
                    hosting = FindCredential(ctx, node.Hosting);
                }

                string logon = node.logon;
                // A null or empty node password is kept as it is; any other value goes through
                // EncryptOrDecryptPassword, keyed by the node's logon.
                string password = string.IsNullOrEmpty(node.password) ? node.password : Utilities.EncryptOrDecryptPassword(node.logon, node.password, false);
                // A userpass part on the Auth credential replaces both the logon and the password,
                // even if its own fields are empty.
                if (auth?.userpass != null)
                {
                    logon = auth.userpass.logon;
                    password = auth.userpass.password;
                }
                // Internet-object tests and the final ping use this address (the alternative IP
                // when one is set); the Windows, Office 365, EAP and generic tests use the node
                // name.
                string address = string.IsNullOrEmpty(node.alternative_ipaddress) ? machine : node.alternative_ipaddress;

                string OS = null, TZ = null;
                bool? b64Bit = null, bDST = null, bKB = null;
                // &= does not short-circuit, so every Windows check runs and adds to the report
                // even after one fails. E.g. a failed ping and a passing registry test still leave
                // bPass false.
                if (node is WindowServerTable)
                {
                    bool bPass = TestPing(machine, node.ping_blocked, node.timeout, node.retry, ref iTestCount, ref reason, fnUpdateTestConnectStatus);
                    bPass &= TestRegistry(machine, "HKEY_LOCAL_MACHINE", ref iTestCount, ref reason, fnUpdateTestConnectStatus);
                    // The flag passed is true unless eventlogapi is 1; at 1 the legacy
                    // security-log test runs as well.
                    bPass &= TestEventLog(machine, logon, password, "Application", node.eventlogapi != 1, ref iTestCount, ref reason, fnUpdateTestConnectStatus);
                    if (node.eventlogapi == 1)
                        bPass &= TestLegacySecurityLog(machine, ref iTestCount, ref reason, fnUpdateTestConnectStatus);
                    bPass &= TestPerfCounter(machine, ref iTestCount, ref reason, fnUpdateTestConnectStatus);
                    bPass &= TestSCM(machine, ref iTestCount, ref reason, fnUpdateTestConnectStatus);
                    bPass &= TestAdminShare(machine, ref iTestCount, ref reason, fnUpdateTestConnectStatus);
                    // WMI is used when usewmi is null or true; only an explicit false switches to
                    // PowerShell remoting, with HTTPS only when ps_https is true and port 0 when
                    // ps_port is unset.
                    if (node.usewmi != false)
                        bPass &= TestWMI(machine, logon, password, true, ref iTestCount, ref reason, ref OS, ref b64Bit, ref TZ, ref bDST, ref bKB, fnUpdateTestConnectStatus);
                    else
                        bPass &= TestPSRemoting(machine, logon, password, node.ps_https == true, node.ps_port ?? 0, true, ref iTestCount, ref reason, ref OS, ref b64Bit, ref TZ, ref bDST, ref bKB, fnUpdateTestConnectStatus, false);
                    if (node.entityexchange != null)
                    {
                        int? iVersion;
                        bPass &= TestExchangeServer(machine, logon, password, node.entityexchange.connection_uri, node.entityexchange.exchange_auth ?? 0, node.entityexchange.exchange_ssl == true, ref iTestCount, ref reason, out iVersion, fnUpdateTestConnectStatus);
                    }
                    return bPass;
                }
                if (node is Office365Table)
                {
                    string SKU;
                    int SKUEnabled;
                    // The ids come from the Azure part of the Hosting credential; with no hosting
                    // credential or no Azure part, all three are passed as null.
                    return TestOffice365(machine, hosting?.azure?.ApplicationId, hosting?.azure?.DirectoryId, hosting?.azure?.CertificateThumbPrint, node.office365_organization, node.office365_sp_url, ref iTestCount, ref reason, out SKU, out SKUEnabled, fnUpdateTestConnectStatus);
                }
                if (node is VMwareObjectTable)
                {
                    // Without the VMware.PowerCLI module the object test is not run and the node
                    // fails.
                    if (!TestPSModuleInstalled("VMware.PowerCLI", ref iTestCount, ref reason, fnUpdateTestConnectStatus))
                        return false;
                    return TestVMwareObject((VMwareObjectTable)node, hosting?.vmware, ref iTestCount, ref reason, fnUpdateTestConnectStatus);
                }
                // Internet objects of type 1 are mail servers, of type 2 FTP servers (SFTP when
                // INTERNET_OBJECT_SERVICE says so).
                if (node is InternetObjectTable && ((InternetObjectTable)node).type == 1)
                    return TestIMAP(address, node.internet_object_port, logon, password, node.internet_object_auth, node.internet_object_ssl, ref iTestCount, ref reason, fnUpdateTestConnectStatus);
                // SFTP is picked by a case-insensitive match of internet_object_service; any other
                // value, null included, falls to FTP with the SSL flag.
                if (node is InternetObjectTable && ((InternetObjectTable)node).type == 2)
                {
                    if (string.Compare(node.internet_object_service, "SFTP", true) == 0)
                        return TestSFTP(address, node.internet_object_port, logon, password, node.internet_object_auth, ref iTestCount, ref reason, fnUpdateTestConnectStatus);
                    return TestFTP(address, node.internet_object_port, logon, password, node.internet_object_ssl, ref iTestCount, ref reason, fnUpdateTestConnectStatus);
                }
                if (node is EAPTable)
                    return TestEAP(machine, ref iTestCount, ref reason, fnUpdateTestConnectStatus);
                // A missing object_type_uuid is passed as Guid.Empty.
                if (node is GenericObjectTable)
                    return TestGeneric(machine, node.object_type_uuid ?? Guid.Empty, logon, password, ref iTestCount, ref reason, fnUpdateTestConnectStatus);
                // Every other node kind, and internet objects whose type is neither 1 nor 2, get
                // only a ping of the address.
                return TestPing(address, node.ping_blocked, node.timeout, node.retry, ref iTestCount, ref reason, fnUpdateTestConnectStatus);
            }
            catch (Exception e)
            {
                // Exceptions from any test end here as one stamped line and false, including the
                // cancellation that TestVMwareObject throws before its try block.
                reason += string.Format("{0} - *** Exception *** {1}\r\n", DateTime.UtcNow.ToString("HH:mm:ss"), e.ExceptionSimpleToString());
                return false;
            }
        }

        /// <summary>
        /// The credential of that name, passwords decrypted, or null.
        /// </summary>
        static OmegaCredential FindCredential(PelvatraAtlas_DataContext ctx, string name)
        {
            if (string.IsNullOrEmpty(name))
                return null;
            // The ?. makes an unknown name give null instead of throwing; GetCredential turns the
            // row into the credential object returned.
            return ctx.omegacredentials.Where(m => m.name == name).FirstOrDefault()?.GetCredential();
        }

        /// <summary>
        /// Checks a VMware node (its INTERNAL_NAME, else its name) through the vCenter of its
        /// hosting credential.
        /// </summary>
        static bool TestVMwareObject(VMwareObjectTable node, OmegaCredentialVMware cred, ref int iTestCount, ref string reason, UpdateTestConnectStatus fnUpdateTestConnectStatus)
        {
            // The counter is raised before it is formatted, so with iTestCount at 0 this line
            // reads "Test 1".
            string updateString = string.Format("{0} - Test {1}: VMware object status\r\n", DateTime.UtcNow.ToString("HH:mm:ss"), ++iTestCount);
            // A true answer from the callback means cancelled. The throw comes before the try, so
            // neither the report line nor the closing newlines of the finally are added, and the
            // caller's catch records it.
            if (fnUpdateTestConnectStatus?.Invoke(WEBAPI_WO_Status.REQ_WO_IN_PROGRESS, updateString, false) == true)
                throw new MyUserException("User Cancelled");

            reason += updateString;
            try
            {
                // Thrown inside the try, so a missing credential becomes a stamped exception line
                // and false rather than an error for the caller.
                if (cred == null)
                    throw new MyUserException("No VMware credential");

                // A null, zero or negative type is passed as null; a positive value is cast
                // straight to VMwareObjectType.
                VMwareObjectType? type = node.type > 0 ? (VMwareObjectType)node.type.Value : (VMwareObjectType?)null;
                bool bConnected, bFound;
                string overallStatus;
                // internal_name is used when set, else the name; bNoHttps counts only when true.
                // bFound picks the wording of the failure line.
                bool bPass = TestVMware(string.IsNullOrEmpty(node.internal_name) ? node.name : node.internal_name, type, cred.VCenter, cred.VMPort, cred.bNoHttps == true, cred.vm_logon, cred.vm_password, out bConnected, out bFound, out overallStatus);
                // E.g. a found object with a bad status gives "*** BAD STATUS *** status", and a
                // missing one gives "*** NOT FOUND ***".
                if (bPass)
                    reason += string.Format("{0} - [VALID] Status: {1}\r\n", DateTime.UtcNow.ToString("HH:mm:ss"), overallStatus);
                else
                    reason += string.Format("{0} - *** {1} *** {2}\r\n", DateTime.UtcNow.ToString("HH:mm:ss"), bFound ? "BAD STATUS" : "NOT FOUND", overallStatus);
                return bPass;
            }
            catch (Exception e)
            {
                reason += string.Format("{0} - *** Exception *** {1}\r\n", DateTime.UtcNow.ToString("HH:mm:ss"), e.ExceptionSimpleToString());
            }
            finally { reason += Environment.NewLine + Environment.NewLine + Environment.NewLine; }
            // Reached only after an exception; by then the finally has added the same three
            // newlines that close the section on the success path.
            return false;
        }
    }
}
