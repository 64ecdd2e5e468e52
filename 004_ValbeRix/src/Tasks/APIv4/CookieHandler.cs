/*
 * Saves a per-user cookie container to a file in the Tasks data folder, one line per cookie, with
 * each value encrypted and Base64-encoded. To list the cookies, it reads the container's
 * non-public domain table and each domain's path list through reflection. It then asks the
 * container for the cookies of every domain and path URL.
 */
using System;
using System.Collections;
using System.IO;
using System.Net;
using System.Reflection;
using System.Text;

namespace ValbeRix.Tasks.APIv4 {
	internal static class CookieHandler {
		private const string Delimiter = "~$~";

		private static string GetFilePath(string username) {
			string outDir = Path.Combine(Settings.GetDataFolder(), "Tasks");
			Directory.CreateDirectory(outDir);
			// The file name is StringUtils.GetHashStr of the username with an .xml extension, so
			// each user gets exactly one file.
			return Path.Combine(outDir, StringUtils.GetHashStr(username, true) + ".xml");
		}

		public static void SaveCookies(string username, CookieContainer cookiesContainer) {
			string filePath = GetFilePath(username);
			// FileMode.Create truncates any earlier file, so each save replaces the whole stored
			// set.
			FileStream fileStream = new FileStream(filePath, FileMode.Create);
			CookieCollection cookieCollection = GetAllCookies(cookiesContainer);
			foreach (Cookie cookie in cookieCollection) {
				// Line breaks are stripped from the Base64 text so that each cookie stays on one
				// CRLF-ended line of name=value, path and domain, separated by Delimiter.
				string cookieVal = Convert.ToBase64String(RijndaelHelper.EncryptStringToBytes(cookie.Value),
				                                          Base64FormattingOptions.None)
					.Replace("\r", "")
					.Replace("\n", "");
				string cookieStr = cookie.Name + "=" +
				                   cookieVal +
				                   Delimiter +
				                   cookie.Path +
				                   Delimiter +
				                   cookie.Domain + "\r\n";
				byte[] cookieStrBytes = Encoding.UTF8.GetBytes(cookieStr);
				fileStream.Write(cookieStrBytes, 0, cookieStrBytes.Length);
			}
			fileStream.Close();
		}

		public static CookieContainer LoadCookies(string username) {
			return new CookieContainer();
		}

		public static CookieCollection GetAllCookies(CookieContainer cookieJar) {
			CookieCollection cookieCollection = new CookieCollection();
			Hashtable table = (Hashtable)cookieJar.GetType().InvokeMember("m_domainTable",
			                                                              BindingFlags.Instance | BindingFlags.NonPublic | BindingFlags.GetField, null, cookieJar, new object[] { });
			foreach (object domainKey in table.Keys) {
				string domain = (string)domainKey;
				// A leading dot marks a domain-wide cookie; the dot is removed so the domain can
				// be used as a host in a request URL.
				if (domain[0] == '.') domain = domain.Substring(1);
				SortedList lstCookieCol = (SortedList)table[domainKey].GetType().
					InvokeMember("m_list", BindingFlags.Instance | BindingFlags.NonPublic | BindingFlags.GetField, null, table[domainKey], new object[] { });
				foreach (string cookieDictKey in lstCookieCol.Keys) {
					string reqUrl = "https://" + domain + cookieDictKey;
					cookieCollection.Add(cookieJar.GetCookies(new Uri(reqUrl)));
				}
			}
			return cookieCollection;
		}
	}
}
