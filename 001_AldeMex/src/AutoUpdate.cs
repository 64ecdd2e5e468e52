/*
 * Checks a remote XML feed for a newer application version and offers the user a download link.
 * The feed at settings.UpdateUrl is fetched through the configured default proxy with a
 * five-second timeout. Its root must be "aldemex", and its "version", "url" and "description" or
 * "description_<lang>" elements are read. When the feed version is higher than the running
 * assembly's, a description in the user's language is picked and shown in a dialog. Only on OK is
 * the url opened, and only when it is absolute http or https. CheckUpdateLast is updated only when
 * the comparison stage is reached.
 */
using System;
using System.Net;
using System.Reflection;
using System.Windows.Forms;
using System.Xml;
using log4net;
using AldeMex.Forms.Subforms;
using ValbeRix;

namespace AldeMex
{
  public class AutoUpdate
  {
    public static void CheckForUpdate(IWin32Window parent, bool manualCheck, Settings settings)
    {
      try
      {
        Version newVersion = null;
        string url = "";
        string updateInfo = null;
        System.Collections.Generic.Dictionary<string, string> updateInfos = new System.Collections.Generic.Dictionary<string, string>();

        HttpWebResponse response = null;
        XmlTextReader reader = null;

        string uri = settings.UpdateUrl;
        settings.Proxy.SetDefaultProxy();
        HttpWebRequest request = (HttpWebRequest)WebRequest.Create(uri);
        request.Timeout = 5000;

        try
        {
          response = (HttpWebResponse)request.GetResponse();
          reader = new XmlTextReader(response.GetResponseStream());
          reader.MoveToContent();
          ProxyGoogleSettings.WasConnected();

          // Parse the file.
          string curentTag = "";
          // Parsing tracks the name of the last element opened and assigns each following text
          // node to it, so nested or unknown elements are ignored.
          if (reader.NodeType == XmlNodeType.Element && reader.Name == "aldemex")
          {
            while (reader.Read())
            {
              if (reader.NodeType == XmlNodeType.Element)
                curentTag = reader.Name;
              else
              {
                if (reader.NodeType == XmlNodeType.Text && reader.HasValue)
                {
                  if (curentTag == "version")
                    newVersion = new Version(reader.Value);
                  else if (curentTag == "url")
                    url = reader.Value;
                  else if (curentTag.StartsWith("description"))
                  {
                    // The key is whatever follows the first underscore, so "description_de-DE"
                    // gives "de-DE", and a plain "description" (IndexOf returns -1) gives the
                    // empty key used as fallback below.
                    int pos = curentTag.IndexOf("_");
                    // Dictionary.Add throws on a repeated key, which the catch below handles like
                    // a failed connection.
                    updateInfos.Add((pos <= 0)? "" : curentTag.Substring(pos + 1), reader.Value);
                  }
                }
              }
            }
          }
        }
        catch (Exception ex)
        {
          // если был заметен только что настроенный VPN, то выходим
          if (ProxyGoogleSettings.IsCiscoVpnChanged(parent, true))
            return;

          // Automatic checks fail silently; only a manual check reports the connection error to
          // the user.
          if (manualCheck)
            MessageBox.Show(parent, string.Format(Lang.F4_Sett_1Gen5Upd_CantConnectAldemex) + Environment.NewLine + ex.Message, Lang.Title, MessageBoxButtons.OK, MessageBoxIcon.Error);
          return;
        }
        finally
        {
          if (reader != null)
            reader.Close();
          if (response != null)
            response.Close();
        }

        Version curVersion = Assembly.GetExecutingAssembly().GetName().Version;

        // Version.CompareTo(null) returns 1, so a feed without a version element never counts as
        // newer.
        if (curVersion.CompareTo(newVersion) < 0)
        {
          string message;
          if (updateInfos.ContainsKey(settings.Language))
            updateInfo = updateInfos[settings.Language];
          else
          {
            // The fallback matches on the part before "-": for Language "de-AT" with no exact key,
            // "de" matches a "de-DE" key case-insensitively.
            int pos = settings.Language.IndexOf("-");
            string lang2 = settings.Language.Substring(0, pos);
            foreach (System.Collections.Generic.KeyValuePair<string, string> kvp in updateInfos)
              if (kvp.Key.StartsWith(lang2, StringComparison.InvariantCultureIgnoreCase))
                {
                  updateInfo = kvp.Value;
                  break;
                }
          }
          // The unsuffixed description is the last resort; if the feed has none, the lookup throws
          // and the outer handler only logs it.
          if (string.IsNullOrEmpty(updateInfo))
            updateInfo = updateInfos[""];

          message = string.Format(Lang.F4_Sett_1Gen5Upd_DlgNewVersion, curVersion, newVersion, updateInfo);
          using (CheckForUpdateForm dlg = new CheckForUpdateForm(Lang.Title, message))
          {
            DialogResult dr = dlg.ShowDialog(parent);
            if (dr == DialogResult.OK)
            {
              Uri target;
              if (Uri.TryCreate(url, UriKind.Absolute, out target)
                  && (target.Scheme == Uri.UriSchemeHttp || target.Scheme == Uri.UriSchemeHttps))
                System.Diagnostics.Process.Start(target.AbsoluteUri);
              else
                _log.WarnFormat("Ignoring update url with unsupported format: {0}", url);
            }
          }
        }
        else if (manualCheck)
        {
          MessageBox.Show(null, Lang.F4_Sett_1Gen5Upd_NoNewVersion, Lang.Title, MessageBoxButtons.OK, MessageBoxIcon.Information);
        }

        // Reached after both the "newer" and "not newer" branches, but not after the early return
        // on a connection failure.
        settings.CheckUpdateLast = DateTime.Now;
      }
      catch (Exception e)
      {
        // Any other failure, including parsing errors in the version text, is only logged at debug
        // level.
        _log.DebugFormat(Lang.F4_Sett_1Gen5Upd_Error, e);
      }
    }

    private static readonly ILog _log = LogManager.GetLogger(typeof(AutoUpdate));
  }
}
