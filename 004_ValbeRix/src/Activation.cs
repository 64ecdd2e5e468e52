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

        /// <summary>
        /// Manual activation with a licence key the user pasted: the key is verified for
        /// <paramref name="notesUser"/> the way a key from the licence server is (License);
        /// <paramref name="licKey"/> is emptied when it does not verify.
        /// </summary>
        public static void CheckActivation(Settings settings, string notesUser, string serial, ref string licKey)
        {
            var probe = new Settings(settings) { NotesUser = notesUser, SerialKey = serial };
            bool valid;
            try
            {
                valid = License.VerifyLicKey(probe, licKey);
            }
            catch (Exception)
            {
                // A key that can't even be read (not base64, ...) is not valid.
                valid = false;
            }
            if (!valid)
                licKey = "";
        }
    }
}
