/*
 * Collects the names of contact categories and groups from the Notes contact database and from the
 * Google account, and matches Google group feed ids against the system groups held in settings.
 * GetLotusContactCategs reads categories from the ($People) view and groups from the
 * ($Mail_Groups) view, or both, as ContGroupType selects. It leaves out any name that is already
 * tied to a Google group. GetGoogleSystGroupNameById, ContCategsSystSelected and
 * ContansSelGoogleGroup work by suffix matching against the keys of settings.ContCategsSyst.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading;
using System.Windows.Forms;
using ValbeRix.Domino;
using ValbeRix.Google.Service;
using ValbeRix.Utils;
using Google.Apis.Services;
using Google.Contacts;
using Google.GData.Client;

namespace ValbeRix.Contacs
{
	public class SettingsHelper
	{
		/// <summary>People API person fields of a contact that a create or update sends and reads back.</summary>
		public static readonly IEnumerable<string> PeopleFieldsToUpdate = new[]
		{
			"addresses", "biographies", "birthdays", "calendarUrls", "clientData", "emailAddresses", "events",
			"externalIds", "fileAses", "genders", "imClients", "interests", "locales", "locations", "memberships",
			"miscKeywords", "names", "nicknames", "occupations", "organizations", "phoneNumbers", "relations",
			"sipAddresses", "urls", "userDefined",
		};

		/// <summary>People API person fields read from the account's contacts: the above, their photos and metadata.</summary>
		public static readonly IEnumerable<string> PeopleFieldsToGet = PeopleFieldsToUpdate.Concat(new[] { "photos", "metadata" }).ToArray();

		/// <summary>
		/// Returns distinct trimmed names in the order they are first met, with categories before
		/// groups when ContGroupType is Both; the list is empty for any other ContGroupType value.
		/// </summary>
		public static List<string> GetLotusContactCategs(Settings settings)
		{
			List<string> lotugContCategs = new List<string>();
			using (NotesDatabase db = Lotus.LotusHelper.GetContactDatabase(settings))
			{
				if (settings.ContGroupType == ContactsGroupType.Categories || settings.ContGroupType == ContactsGroupType.Both)
				{
					using (NotesView view = db.GetView("($People)", true))
					{
						NotesDocument doc = view.GetFirstDocument();
						while (doc != null)
						{
							List<string> categories = ValbeRix.LotusHelper.GetContactCategoryList<string>(doc, "Category", false);
							List<string> mgids = ValbeRix.LotusHelper.GetContactCategoryList<string>(doc, "$Mail_GroupIDs", false);

							if (categories != null)
								foreach (string s in categories)
								{
									string name = string.IsNullOrEmpty(s) ? string.Empty : s.Trim();
									// Skips empty names, names already collected (case-sensitive)
									// and categories that have a $Mail_GroupIDs value starting
									// with the name plus "%$%"; for example, "Family" is skipped
									// when a value is "Family%$%abc".
									if (!string.IsNullOrEmpty(name) && !lotugContCategs.Contains(name) && !ContansGoogleGroup(name, mgids))
										lotugContCategs.Add(name);
								}

							// The next document is fetched from the current one before the current
							// one is disposed, because GetNextDocument takes it as its position.
							var prev = doc;
							doc = view.GetNextDocument(doc);
							prev.Dispose();
						}
					}
				}

				if (settings.ContGroupType == ContactsGroupType.Groups || settings.ContGroupType == ContactsGroupType.Both)
				{
					using (NotesView view = db.GetView("($Mail_Groups)", true))
					{
						view.Refresh();
						// The view is refreshed once, then auto-update is turned off so it stays
						// fixed while it is walked; it is turned back on at the end.
						view.AutoUpdate = false;
						NotesDocument doc = view.GetFirstDocument();
						while (doc != null)
						{
							// Takes the first value of each item, so every group document must
							// yield at least one value for both items.
							string name = ValbeRix.LotusHelper.GetContactCategoryList<string>(doc, "$Mail_Profile", true)[0].Trim();
							string id = ValbeRix.LotusHelper.GetContactCategoryList<string>(doc, "$Mail_GroupID", true)[0].Trim();
							// A group is kept when it has no id or its id maps to no Google system
							// group.
							if (!string.IsNullOrEmpty(name) && !lotugContCategs.Contains(name) && (string.IsNullOrEmpty(id) || string.IsNullOrEmpty(GetGoogleSystGroupNameById(id, settings))))
								lotugContCategs.Add(name);

							var prev = doc;
							doc = view.GetNextDocument(doc);
							prev.Dispose();
						}
						view.AutoUpdate = true;
					}
				}
			}

			return lotugContCategs;
		}

		/// <summary>
		/// Returns the value of the first ContCategsSyst pair whose key ends feedStr, compared
		/// case-insensitively, or an empty string when no key matches.
		/// </summary>
		public static string GetGoogleSystGroupNameById(string feedStr, Settings settings)
		{
			foreach (KeyValuePair<string, string> pair in settings.ContCategsSyst)
				if (feedStr.EndsWith(pair.Key, StringComparison.CurrentCultureIgnoreCase))
					return pair.Value;
			return string.Empty;
		}

		/// <summary>
		/// Maps each selected feed to the first ContCategsSyst key it ends with, compared
		/// case-sensitively; feeds that match no key are dropped, and a key appears twice if two
		/// feeds match it.
		/// </summary>
		public static List<string> ContCategsSystSelected(Settings setting)
		{
			List<string> ret = new List<string>();
			foreach (string feed in setting.ContCategsSystSelected)
				foreach (KeyValuePair<string, string> pair in setting.ContCategsSyst)
				{
					if (feed.EndsWith(pair.Key))
					{
						ret.Add(pair.Key);
						break;
					}
				}

			return ret;
		}

		/// <summary>
		/// Rebuilds the selected key list on every call and reports whether groupFeed ends with any
		/// of those keys.
		/// </summary>
		public static bool ContansSelGoogleGroup(string groupFeed, Settings settings)
		{
			foreach (string key in ContCategsSystSelected(settings))
				if (groupFeed.EndsWith(key))
					return true;
			return false;
		}

		/// <summary>
		/// A null id list means no Google group is linked.
		/// </summary>
		private static bool ContansGoogleGroup(string name, IEnumerable<string> gids)
		{
			if (gids == null)
				return false;

			foreach (string gid in gids)
				if (gid.StartsWith(name + "%$%"))
					return true;
			return false;

		}

		/// <summary>
		/// Reads one group feed from Google through a request built from settings and an auth
		/// initializer. It keeps only groups with no SystemGroup value, with each title listed
		/// once.
		/// </summary>
		public static List<string> GetGoogleContactCategories(Settings settings, IThreadHelper threadHelper, Form parentForm)
		{
			List<string> googleContCategs = new List<string>();
			BaseClientService.Initializer initializer = GoogleAuthHelper.CreateServiceInitiator(settings, false, false, CancellationToken.None, threadHelper, null, parentForm);
			ContactsRequest contactsRequest = ContactsEngine.CreateContactRequest(settings, initializer);

			Feed<Group> feed = contactsRequest.GetGroups();
			foreach (Group groupEntry in feed.Entries)
				if (string.IsNullOrEmpty(groupEntry.SystemGroup) && !googleContCategs.Contains(groupEntry.Title))
					googleContCategs.Add(groupEntry.Title);

			return googleContCategs;
		}
	}

	/// <summary>
	/// Chooses which Notes views GetLotusContactCategs reads.
	/// </summary>
	public enum ContactsGroupType
	{
		Categories,
		Groups,
		Both,
	}
}
