// Part of the stand-ins for Google's servers: where they keep the accounts' data.
using System;
using System.IO;
using System.Text;

namespace GoogleStandIns
{
    public static class GoogleData
    {
        /// <summary>Folder of all accounts: %GOOGLE_DATA%, read at each use; unset, ~/GoogleData.</summary>
        public static string Root()
        {
            string root = Environment.GetEnvironmentVariable("GOOGLE_DATA");
            if (string.IsNullOrWhiteSpace(root))
                root = Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.UserProfile), "GoogleData");
            return root;
        }

        /// <summary>The account folder name: the user id (e-mail), lower-cased, else "default".</summary>
        public static string AccountFolderName(string user)
        {
            if (string.IsNullOrWhiteSpace(user)) return "default";
            var name = new StringBuilder();
            foreach (char c in user.Trim().ToLowerInvariant())
                name.Append(Array.IndexOf(Path.GetInvalidFileNameChars(), c) >= 0 || c == '/' || c == '\\' ? '_' : c);
            string folder = name.ToString();
            return folder.Trim('.').Length == 0 ? "default" : folder;
        }
    }
}
