// Stands in for nsoftware IPWorks SSH's Sftp component (IPWorks SSH is not served): SSHLogon()
// connects, checks the host key and authenticates through SSH.NET's SftpClient.
using System;
using System.Collections.Generic;
using Renci.SshNet;
using Renci.SshNet.Common;

namespace nsoftware.IPWorksSSH
{
    public enum SftpSSHAuthModes { amPassword, amKeyboardInteractive }

    public class SftpSSHKeyboardInteractiveEventArgs : EventArgs
    {
        public string Response { get; set; }
    }

    public class Sftp
    {
        readonly Dictionary<string, string> settings = new Dictionary<string, string>(StringComparer.OrdinalIgnoreCase);
        SftpClient client;

        public string RuntimeLicense { get; set; }
        public string SSHUser { get; set; }
        public string SSHPassword { get; set; }
        public SftpSSHAuthModes SSHAuthMode { get; set; } = SftpSSHAuthModes.amPassword;

        /// <summary>
        /// Fired once for each prompt the server sends in keyboard-interactive authentication;
        /// the handler sets Response.
        /// </summary>
        public event EventHandler<SftpSSHKeyboardInteractiveEventArgs> OnSSHKeyboardInteractive;

        /// <summary>
        /// Sets "name=value" or reads "name". SSHAcceptAnyServerHostKey=true accepts any host key;
        /// without it every host key is refused.
        /// </summary>
        public string Config(string configurationString)
        {
            string[] pair = configurationString.Split('=', 2);
            if (pair.Length == 2)
                settings[pair[0].Trim()] = pair[1].Trim();
            settings.TryGetValue(pair[0].Trim(), out string value);
            return value;
        }

        public void SSHLogon(string sshHost, int sshPort)
        {
            SftpClient sftp = null;
            try
            {
                AuthenticationMethod method;
                if (SSHAuthMode == SftpSSHAuthModes.amKeyboardInteractive)
                {
                    KeyboardInteractiveAuthenticationMethod keyboard = new KeyboardInteractiveAuthenticationMethod(SSHUser);
                    keyboard.AuthenticationPrompt += (sender, e) =>
                    {
                        foreach (AuthenticationPrompt prompt in e.Prompts)
                        {
                            SftpSSHKeyboardInteractiveEventArgs args = new SftpSSHKeyboardInteractiveEventArgs();
                            OnSSHKeyboardInteractive?.Invoke(this, args);
                            prompt.Response = args.Response ?? string.Empty;
                        }
                    };
                    method = keyboard;
                }
                else
                    method = new PasswordAuthenticationMethod(SSHUser, SSHPassword ?? string.Empty);

                bool acceptAny = string.Equals(Config("SSHAcceptAnyServerHostKey"), "true", StringComparison.OrdinalIgnoreCase);
                sftp = new SftpClient(new ConnectionInfo(sshHost, sshPort, SSHUser, method));
                sftp.HostKeyReceived += (sender, e) => e.CanTrust = acceptAny;
                sftp.Connect();
            }
            catch (Exception e)
            {
                sftp?.Dispose();
                throw IPWorksSSHException.From(e);
            }
            client = sftp;
        }
    }
}
