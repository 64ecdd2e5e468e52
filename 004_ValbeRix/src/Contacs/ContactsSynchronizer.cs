/*
 * Routes per-contact sync events (create, remove, update) to handlers chosen once for the
 * configured contact sync mode. Init picks one add/remove manager per side and one sync manager,
 * all built from the same index, settings, batch processor and statistics objects passed to the
 * constructor. In one-way modes the side that is not written gets an EmptyContAddRemMgr, and a
 * restore flag may redirect remove events into re-creation on the other side. Every Lotus-facing
 * entry point first checks that the Notes document is still usable, skipping disposed, invalid or
 * deleted documents with throttled warnings.
 */
using System;
using System.Collections.Generic;
using Google.Contacts;
using log4net;

namespace ValbeRix.Contacs
{
	/// <summary>
	/// Contains methods for operations with contacts
	/// </summary>
	internal class ContactsSynchronizer
	{
		/// <summary>
		/// Syncronization mode manager 
		/// </summary>
		private BaseContAddRemMgr _lotusManager;

		/// <summary>
		/// Syncronization mode manager 
		/// </summary>
		private BaseContAddRemMgr _googleManager;

		/// <summary>
		/// Syncronization mode manager 
		/// </summary>
		private BaseContSyncManager _syncManager;

		private readonly ContactsIndex _index;
		private readonly Domino.NotesDatabase _localPab;
		private readonly LotusGroupsEngine _lotusGroupsEngine;
		private readonly GoogleGroupsEngine _googleGroupsEngine;
		private readonly Settings _settings;
		private readonly BatchProcessor _batch;
		private readonly Dictionary<string, string> _allLotusLocalContacts;
		private readonly List<string> _processedIds;
		private readonly GoogleGroupsEngine _groups;
		private readonly ProgressInfo _contInfo;
		private readonly ContactsEngine _contactsEngine;
		private readonly ContactsRequest _contReq;

		private static readonly ILog _log = LogManager.GetLogger(typeof(ContactsSynchronizer));


		/// <summary>
		/// Constructor
		/// </summary>
		/// <param name="index"> Index file </param>
		public ContactsSynchronizer(ContactsIndex index, Settings settings, Domino.NotesDatabase localPab, LotusGroupsEngine lotusGroupsEngine, GoogleGroupsEngine googleGroupsEngine, BatchProcessor batch,
			Dictionary<string, string> allLotusLocalContacts, List<string> processedIds, GoogleGroupsEngine groups, ProgressInfo contInfo, ContactsEngine contactsEngine, ContactsRequest contReq)
		{
			_index = index;
			_localPab = localPab;
			_lotusGroupsEngine = lotusGroupsEngine;
			_googleGroupsEngine = googleGroupsEngine;
			_settings = settings;
			_batch = batch;
			// The batch processor gets a back-reference to this synchronizer.
			_batch.Sync = this;
			_allLotusLocalContacts = allLotusLocalContacts;
			_processedIds = processedIds;
			_groups = groups;
			_contInfo = contInfo;
			_contactsEngine = contactsEngine;
			_contReq = contReq;
			// Runs last because the managers it builds take the fields assigned above.
			Init();
		}

		/// <summary>
		/// Init this instance.
		/// </summary>
		private void Init()
		{
			// Each case fixes both add/remove managers and the sync manager for this instance's
			// lifetime.
			switch (_settings.ContSyncMode)
			{

				// The two-way modes all use real managers on both sides and differ only in the
				// sync manager that resolves updates.
				case SyncMode.TwoWaySelectNewer:
					_lotusManager = new LotusContAddRemMgr(_index, _settings, _localPab, _allLotusLocalContacts, _processedIds, _contInfo, _contactsEngine);
					_googleManager = new GoogleContAddRemMgr(_index, _settings, _batch, _groups, _contInfo, _localPab, _lotusGroupsEngine);
					_syncManager = new UpdateNewerSyncManager(_index,_settings, _contInfo, _lotusGroupsEngine, _googleGroupsEngine, _contReq, _batch);
					break;
				case SyncMode.TwoWayGoogleToLotus:
					_lotusManager = new LotusContAddRemMgr(_index, _settings, _localPab, _allLotusLocalContacts, _processedIds, _contInfo, _contactsEngine);
					_googleManager = new GoogleContAddRemMgr(_index, _settings, _batch, _groups, _contInfo, _localPab, _lotusGroupsEngine);
					_syncManager = new Google2LotusSyncManagerTwoWay(_index, _settings, _contInfo, _lotusGroupsEngine, _googleGroupsEngine, _contReq, _batch);
					break;
				case SyncMode.TwoWayLotusToGoogle:
					_lotusManager = new LotusContAddRemMgr(_index, _settings, _localPab, _allLotusLocalContacts, _processedIds, _contInfo, _contactsEngine);
					_googleManager = new GoogleContAddRemMgr(_index, _settings, _batch, _groups, _contInfo, _localPab, _lotusGroupsEngine);
					_syncManager = new Lotus2GoogleSyncManagerTwoWay(_index, _settings, _contInfo, _lotusGroupsEngine, _googleGroupsEngine, _contReq, _batch);
					break;
                // In one-way modes only the receiving side gets a real add/remove manager, and
                // restore is marked as possible for this mode.
                case SyncMode.OneWayGoogleToLotus:
					_oneWayRestore = true;
					_lotusManager = new LotusContAddRemMgr(_index, _settings, _localPab, _allLotusLocalContacts, _processedIds, _contInfo, _contactsEngine);
					_googleManager = new EmptyContAddRemMgr(_index, _settings);
					_syncManager = new Google2LotusSyncManager(_index, _settings, _contInfo, _lotusGroupsEngine, _googleGroupsEngine, _contReq, _batch);
                    break;
                case SyncMode.OneWayLotusToGoogle:
					_oneWayRestore = true;
					_lotusManager = new EmptyContAddRemMgr(_index, _settings);
					_googleManager = new GoogleContAddRemMgr(_index, _settings, _batch, _groups, _contInfo, _localPab, _lotusGroupsEngine);
					_syncManager = new Lotus2GoogleSyncManager(_index, _settings, _contInfo, _lotusGroupsEngine, _googleGroupsEngine, _contReq, _batch);
                    break;
				case SyncMode.OneWayGoogleToLotusIfOlder:
					_oneWayRestore = true;
					_lotusManager = new LotusContAddRemMgr(_index, _settings, _localPab, _allLotusLocalContacts, _processedIds, _contInfo, _contactsEngine);
					_googleManager = new EmptyContAddRemMgr(_index, _settings);
					_syncManager = new Google2LotusIfOlderSyncManager(_index, _settings, _contInfo, _lotusGroupsEngine, _googleGroupsEngine, _contReq, _batch);
                    break;
				case SyncMode.OneWayLotusToGoogleIfOlder:
					_oneWayRestore = true;
					_lotusManager = new EmptyContAddRemMgr(_index, _settings);
					_googleManager = new GoogleContAddRemMgr(_index, _settings, _batch, _groups, _contInfo, _localPab, _lotusGroupsEngine);
					_syncManager = new Lotus2GoogleIfOlderSyncManager(_index, _settings, _contInfo, _lotusGroupsEngine, _googleGroupsEngine, _contReq, _batch);
                    break;
                default:
					// Any mode value not handled above throws, so the managers are never left
					// unassigned.
					throw new AldemexException(
						  string.Format(Lang.Log_ContSyncrUnexpSyncType, _settings.ContSyncMode),
						  @"http://www.vendor.example/error/bad_syncmode");
			}

			// Restore stays on only if the user setting also allows it; two-way modes never set
			// the flag, so it is always false for them.
			_oneWayRestore = _oneWayRestore && _settings.ContOneWayRestore;
		}

		internal void CreateNewGoogleDoc(LotusContact lotusCont)
		{
			// Disposed or invalid Lotus documents are dropped here without reaching the Google
			// manager.
			if (!IsLotusDocValid("ContactsSynchronizer.CreateNewGoogleDoc", lotusCont.LotusDoc, lotusCont.Unid))
				return;

			_googleManager.Add(lotusCont);
		}

		internal void CreateNewLotusDoc(GoogleContact googleCont)
		{
			var debugger = new AldemexDebugger(SyncType.Types.Contacts, "ContactsSynchronizer.CreateNewLotusDoc");

			debugger += "#1";

			_lotusManager.Add(googleCont);

			debugger += "#2";
		}

		internal void RemoveGoogleDoc(GoogleContact googleCont)
		{
			var debugger = new AldemexDebugger(SyncType.Types.Contacts, "ContactsSynchronizer.RemoveGoogleDoc");

			debugger += "#1";

			// With restore active and the Google side holding an EmptyContAddRemMgr, the removal
			// is turned into a re-creation: the stale index entry is dropped first so the contact
			// is added to Lotus as new. Otherwise a removal is passed on only when syncing removed
			// events is enabled.
			if (_oneWayRestore && _googleManager is EmptyContAddRemMgr)
			{
				if (_index.ContainsKey(googleCont.Id))
					_index.Remove(googleCont.Id);
				CreateNewLotusDoc(googleCont);
			}
			else if (_settings.ContSyncRemovedEvents)
				_googleManager.Remove(googleCont);

			debugger += "#2";
		}

		internal void RemoveLotusDoc(LotusContact lotusCont)
		{
			var debugger = new AldemexDebugger(SyncType.Types.Contacts, "ContactsSynchronizer.RemoveLotusDoc");

			debugger += "#1";

			if (!IsLotusDocValid("ContactsSynchronizer.RemoveLotusDoc", lotusCont.LotusDoc, lotusCont.Unid))
				return;

			// Mirror of RemoveGoogleDoc: under restore the Lotus contact is re-created on Google
			// after its index entry is cleared.
			if (_oneWayRestore && _lotusManager is EmptyContAddRemMgr)
			{
				if (_index.ContainsKey(lotusCont.Id))
					_index.Remove(lotusCont.Id);
				CreateNewGoogleDoc(lotusCont);
			}
			else if (_settings.ContSyncRemovedEvents)
				_lotusManager.Remove(lotusCont);

			debugger += "#2";
		}

		internal void SyncLotusAndGoogle(LotusContact lotusCont, GoogleContact googleCont)
		{
			if (!IsLotusDocValid("ContactsSynchronizer.SyncLotusAndGoogle", lotusCont.LotusDoc, lotusCont.Unid))
				return;

			var debugger = new AldemexDebugger(SyncType.Types.Contacts, "ContactsSynchronizer.SyncLotusAndGoogle");

			debugger += "#1";

			// After the sync manager runs, both the Lotus Unid and the Google Id go into the
			// shared processed-ids list handed in by the constructor.
			_syncManager.Sync(lotusCont, googleCont);
			_processedIds.Add(lotusCont.Unid);
			_processedIds.Add(googleCont.Id);

			debugger += "#2";
		}

		/// <summary>
		/// Caps how many disposal warnings are logged per dispose track.
		/// </summary>
		private const int MaxInvalidDocsLog = 5;
		/// <summary>
		/// Per DisposeTrack count of how often a disposed document was seen.
		/// </summary>
		private readonly Dictionary<string, int> _invalidDocCnt = new Dictionary<string, int>();
		private bool _oneWayRestore;

		/// <summary>
		/// Check IsValid for dispos NotesDocuments.
		/// log4net allow throw exceptions and disabled all logger entries.
		/// </summary>
		private bool IsLotusDocValid(string context, ValbeRix.Domino.NotesDocument doc, string unid)
		{
			// A DisposeTime other than MinValue means the document was already disposed.
			if (doc.DisposeTime != DateTime.MinValue)
			{
				int cnt = 0;
				// The count is read, removed and re-added one higher. The first sighting of a
				// track stores 1, the fifth stores 5 and is still logged, and the sixth stores 6
				// and is suppressed, yet each of them returns false.
				if (_invalidDocCnt.ContainsKey(doc.DisposeTrack))
				{
					cnt = _invalidDocCnt[doc.DisposeTrack];
					_invalidDocCnt.Remove(doc.DisposeTrack);
				}
				_invalidDocCnt.Add(doc.DisposeTrack, ++cnt);

				if (cnt <= MaxInvalidDocsLog)
				{
					_log.WarnFormat("{0}. NotesDocument was disposed: {1}, at {2}, track: {3} stack: {4}", context, unid,
						doc.DisposeTime.ToString("G") + "." + doc.DisposeTime.ToString("ffffff"), doc.DisposeTrack, doc.DisposeStack);
				}
				return false;
			}
			// Documents that were not disposed but are invalid or deleted are also rejected, and
			// these warnings are not throttled.
			if (!doc.IsValid || doc.IsDeleted)
			{
				_log.WarnFormat("{0}. NotesDocument is invalid, unid: {1}", context, unid);
				return false;
			}

			return true;
		}
	}
}
