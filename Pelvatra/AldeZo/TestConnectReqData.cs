using System.Collections.Generic;
using nsoftware.IPWorksSSH;

namespace AldeZo
{
    /// <summary>
    /// State of an Atlas web-API work order.
    /// </summary>
    public enum WEBAPI_WO_Status
    {
        REQ_WO_IN_PROGRESS,
        REQ_WO_DONE
    }

    /// <summary>
    /// Reports the progress of a connectivity test; returns true when the user has cancelled the
    /// work order.
    /// </summary>
    public delegate bool UpdateTestConnectStatus(WEBAPI_WO_Status status, string text, bool bDone);

    /// <summary>
    /// A connectivity-test work order: the nodes to test, and the report so far.
    /// </summary>
    public class TestConnectReqData
    {
        public List<string> Machines = new List<string>();
        public WEBAPI_WO_Status Status;
        public string StatusText = string.Empty;
        /// <summary>
        /// Set by whoever cancels the work order; the running test stops at its next update.
        /// </summary>
        public volatile bool bCancelled;

        /// <summary>
        /// Progress text is added to the report; the final update replaces it with the whole
        /// report.
        /// </summary>
        public bool UpdateStatus(WEBAPI_WO_Status status, string text, bool bDone)
        {
            lock (this)
            {
                Status = status;
                StatusText = bDone ? text : StatusText + text;
            }
            return bCancelled;
        }
    }

    /// <summary>
    /// SFTP client that answers every keyboard-interactive prompt with its SSH password.
    /// </summary>
    public class MySftp : Sftp
    {
        public void Ssh_OnSSHKeyboardInteractive(object sender, SftpSSHKeyboardInteractiveEventArgs e)
        {
            e.Response = SSHPassword;
        }
    }
}
