using System;
using System.Collections.Generic;
using Google.Contacts;
using Google.GData.Client;
using log4net;

namespace ValbeRix.Contacs
{
	/// <summary>
	/// Base syncronization manager 
	/// It`s parent class for all other sync managers
	/// </summary>
	internal class BaseContSyncManager
	{
		/// <summary>
		/// Contacs index
		/// </summary>
		protected readonly ContactsIndex _index;

		/// <summary>
		/// Settings
		/// </summary>
		protected readonly Settings _settings;

		/// <summary>
		/// Statistic: info about updates
		/// </summary>
		private readonly ProgressInfo _contInfo;

		/// <summary>
		/// Group engine lotus
		/// </summary>
		protected LotusGroupsEngine _lotusGroupsEngine;

		/// <summary>
		/// Group engine google
		/// </summary>
		protected GoogleGroupsEngine _googleGroupsEngine;

		/// <summary>
		/// Query for google
		/// </summary>
		protected readonly ContactsRequest _contReq;

		protected readonly BatchProcessor _batch;

		private static readonly ILog _log = LogManager.GetLogger(typeof(BaseContSyncManager));
		private static readonly ILog _logStat = LogManager.GetLogger("ContactsStat");

		/// <summary>
		/// Constructor
		/// </summary>
		/// <param name="index"> Contacts index </param>
		/// <param name="settings"> Settings </param>
		/// <param name="contInfo"> Statistic values </param>
		/// <param name="lotusGroupsEngine"> Group engine lotus </param>
		/// <param name="googleGroupsEngine">  Group engine google </param>
		/// <param name="contReq"> Query for google </param>
		public BaseContSyncManager(ContactsIndex index, Settings settings, ProgressInfo contInfo,
			LotusGroupsEngine lotusGroupsEngine, GoogleGroupsEngine googleGroupsEngine, ContactsRequest contReq, BatchProcessor batch)
		{
			_index = index;
			_settings = settings;
			_contInfo = contInfo;
			_lotusGroupsEngine = lotusGroupsEngine;
			_googleGroupsEngine = googleGroupsEngine;
			_contReq = contReq;
			_batch = batch;
		}

		/// <summary>
		/// Sync entry point
		/// </summary>
		/// <param name="src"> Source contact </param>
		/// <param name="dest"> Destignation contact </param>
		public virtual void Sync(BaseContact src, BaseContact dest)
		{
			// This base class is never used directly; subclasses must override Sync and normally
			// call SyncMain.
			throw new Exception("Not available");
		}

		/// <summary>
		/// Sync base
		/// </summary>
		/// <param name="src"> Source contact </param>
		/// <param name="dest"> Destignation contact </param>
		public void SyncMain(BaseContact src, BaseContact dest, bool isTwoWayMode)
		{
			// A contact with an empty name is skipped before anything is written on either side.
			if (src.SkipContactByEmptyName == true)
			{
				_log.DebugFormat(
					Lang.Log_BaseContSyncManEmptySkip,
					src.Emails.Emails.Count > 0 ? src.Emails.Emails[0].Value : "-no email-",
					src.Unid,
					src.Id);
				return;
			}

			// The pair is synced if either side matches the category filter. It is skipped only
			// when both fail.
			if (!IsCategValidForSync(src, _settings) && !IsCategValidForSync(dest, _settings))
			{
				_log.DebugFormat(Lang.Log_BaseContSyncManSkipByCat, src, src.Unid ?? src.Id);
				return;
			}

			// The photo is merged into src before copying, so a photo that exists only on the
			// destination survives the overwrite below.
			MergePhotoToSrc(src, dest, isTwoWayMode);

			RemoveTrialInfo(src);

			// Update, type convertaing happening here
			var contUpdater = new ContactsUpdater(dest);
			// The visitor copies every field group from src onto dest before dest.Update writes
			// it.
			src.Accept(contUpdater);
			dest.Update();

			_logStat.InfoFormat(Lang.Log_BaseContSyncManUpdated, dest.DocType, BaseContAddRemMgr.GetContactInfo(dest));

			// Statistic: counters
			if (dest.DocType == DocType.Google)
				_contInfo.UpdatedToGoogle++;
			else if (dest.DocType == DocType.Lotus)
				_contInfo.UpdatedToLotus++;
			else
				_log.WarnFormat(Lang.Log_BaseContSyncManUndefDocType, src.Unid);
		}

		private void RemoveTrialInfo(BaseContact contact)
		{
			// This runs only for licensed (non-trial) installs. It removes trial text left in a
			// Google note and saves the contact straight away.
			if (_settings.IsTrial)
				return;

			var googleCont = contact as GoogleContact;
			if (googleCont == null)
				return;

			try
			{
				string note = googleCont.GoogleDoc.Content;
				if (!GoogleHelper.CleanTrialText(ref note))
					return;

				googleCont.GoogleDoc.Content = note;

				var newEvent = _contReq.Update(googleCont.GoogleDoc);
				// The refreshed AtomEntry is taken so that later updates use the server's current
				// version of the entry.
				googleCont.GoogleDoc.AtomEntry = newEvent.AtomEntry;
			}
			catch (Exception ex)
			{
				_log.WarnFormat("Error in BaseContSyncManager.RemoveTrialInfo: {0}", ex);
			}
		}

		private void MergePhotoToSrc(BaseContact src, BaseContact dest, bool isTwoWayMode)
		{
			// The photo is copied back only in two-way mode, when src is writable, has no photo of
			// its own, dest has one, and ContPhotoSynced is off.
			if (!_settings.ContPhotoSynced
				&& !src.IsReadOnly
				&& src.Others.Photo == null
				&& dest.Others.Photo != null
				&& isTwoWayMode
				)
			{
				// Debug
				var debugger = new AldemexDebugger(SyncType.Types.Contacts, "BaseContSyncManager/MergePhotoToSrc");

				try
				{
					if (src is LotusContact)
					{
						debugger += "#1";
						var lotusCont = src as LotusContact;
						Lotus.LotusHelper.SavePhoto(lotusCont.LotusDoc, dest.Others.Photo, "Photo_Tmp", "ContactPhoto", null,
							_index, _settings);
						lotusCont.LotusDoc.Save(true, false, true);

						// Update photo to index
						List<string> names = LotusHelper.GetItemValue<string>(lotusCont.LotusDoc, "FullName", true);
						string name = (names != null && names.Count > 0 ? names[0] : "");
						_index.ReplaceLotusSyncTime(lotusCont.LotusDoc.UniversalID, lotusCont.LotusDoc.LastModified, true, true,
							_lotusGroupsEngine.GetLotusGroups(name, true));

						// Mark google for skip for photo
						var googleCont = dest as GoogleContact;
						var googleDoc = googleCont.GoogleDoc;
						// The Google contact is stamped with a UTC time marker so that the next
						// pull can skip treating this photo as a change.
						Google.GoogleHelper.SetExtendedProperty(googleDoc, "IsPhotoSyncer",
							DateTime.UtcNow.ToString("yyyyMMdd'T'HHmmss'Z'"));
					}
					else if (src is GoogleContact)
					{
						debugger += "#2";
						var googleCont = src as GoogleContact;
						Google.GoogleHelper.SavePhotoToContact(googleCont.GoogleDoc, _contReq, dest.Others.Photo, _settings);

						// Retreive contact for Updated value, it is needed for skipping synchronization google side on next pull
						var document = _batch.GetContact(googleCont.GoogleDoc.Self);
						if (document != null)
						{
							googleCont.GoogleDoc.Updated = document.Updated;
							googleCont.GoogleDoc.ETag = document.ETag;
							googleCont.GoogleDoc.PhotoEtag = document.PhotoEtag;
							_index.ReplaceGooglePhotoEtag(googleCont.Id, googleCont.GoogleDoc.PhotoEtag);
							// Update photo to index
							_index.ReplaceGoogleSyncTime(googleCont.Id, document.Updated, false, null);
						}
					}
					else
						throw new AldemexException("Unexpected type of src: " + src.GetType().FullName, "");

				}
				catch (Exception ex)
				{
					_log.WarnFormat("Error in BaseContSyncManager.MergePhotoToSrc: {0}, Debug: {1}, Stack: {2}", ex.Message, debugger,
						ex.Message);
				}
			}
		}

		#region Statics
		/// <summary>
		/// Compare dates with delta
		/// </summary>
		/// <param name="dt1"> First datetime </param>
		/// <param name="dt2"> Second datetime </param>
		/// <returns> True - if equal, else - false </returns>
		protected internal static bool DatesEqual(DateTime dt1, DateTime dt2)
		{
			// The difference is taken as an absolute value, so this is true whenever dt1 and dt2
			// are no more than 5 seconds apart, in either order.
			return (dt1 - dt2).Duration() <= new TimeSpan(0, 0, 5);
		}

		/// <summary>
		/// Check whether contact matches to category filter.
		/// </summary>
		/// <param name="contact">checkd object</param>
		/// <param name="settings">user settings</param>
		/// <returns>true / false</returns>
		protected internal static bool IsCategValidForSync(BaseContact contact, Settings settings)
		{
			if (settings.ContCategsAll)
				return true;

			bool result = false;

			// A contact with no categories matches only when ContCategsSyncEmpty is set.
			if (contact.Others.Groups.Count <= 0) // Google, empty      Lotus, empty
				result = settings.ContCategsSyncEmpty;
			else
			{
				// lower case users categs
				List<string> categsLower = new List<string>();
				foreach (string cat in settings.ContCategs)
					categsLower.Add(cat.ToLower());

				List<string> categsSelLower = new List<string>();
				foreach (var cat in settings.ContCategsSelected)
					categsSelLower.Add(cat.ToLower());

				// check categs
				foreach (var categ in contact.Others.Groups)
				{
					// A Value that maps to a Google system group is matched by group id; every
					// other entry is matched by category name, ignoring case.
					if (!string.IsNullOrEmpty(categ.Value) &&
						!string.IsNullOrEmpty(SettingsHelper.GetGoogleSystGroupNameById(categ.Value, settings)))
					{
						// Lotus, "My contacts"      Google, "System Group"
						if (SettingsHelper.ContansSelGoogleGroup(categ.Value, settings))
							result = true;
					}
					else
					{
						// add new category
						if (!categsLower.Contains(categ.Key.ToLower()))
						{
							// Side effect: categories seen for the first time are added to the
							// settings list, kept sorted, and also selected when ContCategsSyncNew
							// is set.
							settings.ContCategs.Add(categ.Key);
							settings.ContCategs.Sort();
							categsLower.Add(categ.Key.ToLower());

							if (settings.ContCategsSyncNew)
							{
								// category was added and needs add to sync too
								settings.ContCategsSelected.Add(categ.Key);
								categsSelLower.Add(categ.Key.ToLower());
							}
						}

						// Lotus, User group    Google, User group
						if (categsSelLower.Contains(categ.Key.ToLower()))
							result = true;
					}
				}
			}

			// Just for Lotus docs: process "My Contacts"
			if (!result && contact.DocType == DocType.Lotus && settings.ContMoveToMyCont)
			{
				foreach (string syst in settings.ContCategsSystSelected)
				{
					// For Lotus contacts with ContMoveToMyCont set, any selected system group
					// ending in "/base/6" lets the contact through even when no category matched.
					if (syst.EndsWith(@"/base/6"))
						result = true;
				}
			}

			return result;
		}
		#endregion
	}
}
