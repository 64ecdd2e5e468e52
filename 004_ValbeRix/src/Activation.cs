using System;
using System.Text.RegularExpressions;

namespace ValbeRix
{
    /// <summary>
    /// Address of the licence server's activation request.
    /// </summary>
    public static class Activation
    {
        /// <summary>
        /// The server's address comes from the settings (ActivationUrl); with useSsl a plain http
        /// address is asked for over https.
        /// </summary>
        public static string GetActivationUrl(Settings settings, bool useSsl)
        {
            var address = settings.ActivationUrl ?? "";
            if (useSsl)
                address = Regex.Replace(address, "^http:", "https:", RegexOptions.IgnoreCase);
            return address + (address.Contains("?") ? "&" : "?")
                + "user=" + Uri.EscapeDataString(settings.NotesUser ?? "")
                + "&serial=" + Uri.EscapeDataString(settings.SerialKey ?? "")
                + "&code=" + Uri.EscapeDataString(settings.ActivationCode ?? "");
        }
    }
}
