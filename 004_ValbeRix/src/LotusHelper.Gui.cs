using System;
using System.Collections.Generic;
using System.IO;

namespace ValbeRix
{
    public static partial class LotusHelper
    {
        /// <summary>
        /// Reads the Notes client's configuration from its notes.ini: the file given in
        /// <paramref name="iniFile"/>, or when that is empty the one of the local client
        /// (Settings.SetLotusOptions; the found file is returned in iniFile). Fills the client's
        /// language, the owner of its ID file, the ID file (full path), the mail server ("" when
        /// local) and mail database, and whether the client is a multi-user install (its users may
        /// pick another ID file). Throws FileNotFoundException when there is no notes.ini; values
        /// the file does not have are left as they are.
        /// </summary>
        public static void GetLotusData(ref string iniFile, ref string lang, ref string userName, ref string idFile,
            ref string mailServer, ref string mailPath, ref bool isMultiConfig)
        {
            if (string.IsNullOrEmpty(iniFile))
            {
                var probe = new Settings();
                probe.SetLotusOptions();
                iniFile = probe.LotusIniFile;
            }
            if (string.IsNullOrEmpty(iniFile) || !File.Exists(iniFile))
                throw new FileNotFoundException("The Lotus Notes configuration file (notes.ini) was not found.", iniFile ?? "notes.ini");

            var values = new Dictionary<string, string>(StringComparer.OrdinalIgnoreCase);
            foreach (string line in File.ReadAllLines(iniFile))
            {
                int eq = line.IndexOf('=');
                if (eq > 0 && !values.ContainsKey(line.Substring(0, eq).Trim()))
                    values.Add(line.Substring(0, eq).Trim(), line.Substring(eq + 1).Trim());
            }

            string value;
            if (values.TryGetValue("Language", out value))
                lang = value;
            if (values.TryGetValue("KeyFileName_Owner", out value))
                userName = value;
            if (values.TryGetValue("KeyFileName", out value) && value.Length > 0)
            {
                // A relative ID file lies in the client's data folder (Directory=, else the ini's folder).
                string dataDir;
                if (!values.TryGetValue("Directory", out dataDir) || dataDir.Length == 0)
                    dataDir = Path.GetDirectoryName(Path.GetFullPath(iniFile));
                idFile = Path.IsPathRooted(value) ? value : Path.Combine(dataDir, value);
            }
            if (values.TryGetValue("MailServer", out value))
                mailServer = value;
            if (values.TryGetValue("MailFile", out value))
                mailPath = value;
            isMultiConfig = values.ContainsKey("SharedDataDirectory");
        }
    }
}
