using System;
using System.Net;
using System.Windows.Forms;
using log4net;

namespace ValbeRix
{
    /// <summary>
    /// Proxy used for every HTTP call of the program (Google, licence, update check). Persisted as
    /// part of the settings.
    /// </summary>
    public class ProxyGoogleSettings
    {
        private static readonly ILog _log = LogManager.GetLogger(typeof(ProxyGoogleSettings));

        public enum ProxyTypes
        {
            /// <summary>Direct connection.</summary>
            None,
            /// <summary>The proxy configured in the operating system.</summary>
            SystemDefault,
            /// <summary>ProxyServer:ProxyPort.</summary>
            Manual
        }

        public ProxyTypes ProxyType { get; set; } = ProxyTypes.SystemDefault;

        public string ProxyServer { get; set; } = "";

        public int ProxyPort { get; set; } = 8080;

        public string ProxyUser { get; set; } = "";

        public string ProxyPassword { get; set; } = "";

        public bool ProxyUseAuth { get; set; }

        /// <summary>Time of the last successful connection (DateTime.MinValue: none yet).</summary>
        public static DateTime LastConnected { get; private set; } = DateTime.MinValue;

        /// <summary>Applies these settings to WebRequest.DefaultWebProxy.</summary>
        public void SetDefaultProxy()
        {
            IWebProxy proxy;
            switch (ProxyType)
            {
                case ProxyTypes.SystemDefault:
                    proxy = WebRequest.GetSystemWebProxy();
                    break;
                case ProxyTypes.Manual:
                    if (string.IsNullOrWhiteSpace(ProxyServer))
                    {
                        _log.Warn("Manual proxy without a server, connecting directly.");
                        proxy = new WebProxy();
                    }
                    else
                    {
                        proxy = new WebProxy(ProxyServer.Trim(), ProxyPort);
                    }
                    break;
                default:
                    proxy = new WebProxy();
                    break;
            }

            if (ProxyType != ProxyTypes.None && ProxyUseAuth)
                proxy.Credentials = new NetworkCredential(ProxyUser ?? "", ProxyPassword ?? "");

            WebRequest.DefaultWebProxy = proxy;
        }

        /// <summary>Notes a successful connection.</summary>
        public static void WasConnected()
        {
            LastConnected = DateTime.Now;
        }

        /// <summary>True when a just changed VPN connection explains a network error.</summary>
        public static bool IsCiscoVpnChanged(IWin32Window parent, bool showMessage)
        {
            // No VPN client exists on this installation, so nothing can have changed.
            return false;
        }
    }
}
