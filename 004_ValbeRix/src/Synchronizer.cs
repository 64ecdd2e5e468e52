/*
 * Coordinates one calendar sync run between a Lotus database and Google calendars. Init must run
 * first: by SyncMode it picks an add/remove manager for each side, an EmptyAddRemoveManager on the
 * side a one-way mode leaves alone, and a sync manager that resolves matched pairs. The handler
 * methods then route each document: new ones go to the Add of the side being written, removed ones
 * are either recreated on the other side or passed to a manager's Remove, depending on mode,
 * restore flag and calendar rights, and matched pairs go to the sync manager, which also updates
 * the shared DocumentsIndex.
 */
using log4net;
using System;
using ValbeRix.Domino;

namespace ValbeRix
{
    class Synchronizer
    {
        private readonly ProgressInfo _info;
        private readonly DocumentsIndex _index;
        private readonly UnprocessedCalDocsIndex _unprIndex;
        private readonly NotesDatabase _db;
        /// <summary>
        /// The three managers stay null until Init runs; every handler and property below depends
        /// on them.
        /// </summary>
        private BaseAddRemoveManager _googleManager;
        private BaseAddRemoveManager _lotusManager;
        private BaseSyncManager _syncManager;
        private readonly GoogleCalendars _googleCalendars;
        /// <summary>
        /// Ends up true only when a one-way mode was chosen and Init's oneWayRestore argument is
        /// true.
        /// </summary>
        private bool _oneWayRestore;
        private readonly bool _useSms;
        private readonly Settings _settings;
        private readonly AldeMexMain _aldeMexMain;
        private readonly ValbeRix.Calendar.CalendarSynchronize _calendarSynchronize;

        private static readonly ILog _log = LogManager.GetLogger(typeof(Synchronizer));

        public Synchronizer(DocumentsIndex index, UnprocessedCalDocsIndex unprIndex, NotesDatabase db, ProgressInfo info, GoogleCalendars googleCalendars, bool useSms,
            Settings settings, AldeMexMain aldeMexMain, ValbeRix.Calendar.CalendarSynchronize calendarSynchronize)
        {
            _index = index;
            _unprIndex = unprIndex;
            _db = db;
            _info = info;
            _googleCalendars = googleCalendars;
            _useSms = useSms;
            _settings = settings;
            _aldeMexMain = aldeMexMain;
            _calendarSynchronize = calendarSynchronize;
        }

        /// <summary>
        /// Must be called before any handler; an unmatched mode leaves all managers unset.
        /// </summary>
        public void Init(SyncMode mode, bool oneWayRestore)
        {
            _log.Info(Lang.Log_SynchrCreateSync);
            switch (mode)
            {
                // The three two-way modes build full managers for both sides and differ only in
                // the sync manager that picks the winning document.
                case SyncMode.TwoWaySelectNewer:
                    _googleManager = new GoogleAddRemoveManager(_index, _unprIndex, _info, _googleCalendars, _settings, _aldeMexMain, _calendarSynchronize);
                    _lotusManager = new LotusAddRemoveManager(_index, _unprIndex, _info, _db, _googleCalendars, _settings, _aldeMexMain, _calendarSynchronize);
                    _syncManager = new UpdateNewerSyncManager(_index, _info, _googleCalendars, _googleManager);
                    break;
                case SyncMode.TwoWayGoogleToLotus:
                    _googleManager = new GoogleAddRemoveManager(_index, _unprIndex, _info, _googleCalendars, _settings, _aldeMexMain, _calendarSynchronize);
                    _lotusManager = new LotusAddRemoveManager(_index, _unprIndex, _info, _db, _googleCalendars, _settings, _aldeMexMain, _calendarSynchronize);
                    _syncManager = new Google2LotusSyncManagerTwoWay(_index, _info, _googleCalendars, _googleManager);
                    break;
                case SyncMode.TwoWayLotusToGoogle:
                    _googleManager = new GoogleAddRemoveManager(_index, _unprIndex, _info, _googleCalendars, _settings, _aldeMexMain, _calendarSynchronize);
                    _lotusManager = new LotusAddRemoveManager(_index, _unprIndex, _info, _db, _googleCalendars, _settings, _aldeMexMain, _calendarSynchronize);
                    _syncManager = new Lotus2GoogleSyncManagerTwoWay(_index, _info, _googleCalendars, _googleManager);
                    break;
                // One-way modes set the restore flag and give the side that is only read an
                // EmptyAddRemoveManager: Google here, Lotus in the Lotus-to-Google modes.
                case SyncMode.OneWayGoogleToLotus:
                    _oneWayRestore = true;
                    _googleManager = new EmptyAddRemoveManager(_index, _unprIndex, _info, _googleCalendars);
                    _lotusManager = new LotusAddRemoveManager(_index, _unprIndex, _info, _db, _googleCalendars, _settings, _aldeMexMain, _calendarSynchronize);
                    _syncManager = new Google2LotusSyncManager(_index, _info, _googleManager);
                    break;
                case SyncMode.OneWayLotusToGoogle:
                    _oneWayRestore = true;
                    _googleManager = new GoogleAddRemoveManager(_index, _unprIndex, _info, _googleCalendars, _settings, _aldeMexMain, _calendarSynchronize);
                    _lotusManager = new EmptyAddRemoveManager(_index, _unprIndex, _info, _googleCalendars);
                    _syncManager = new Lotus2GoogleSyncManager(_index, _info, _googleCalendars, _googleManager);
                    break;
                case SyncMode.OneWayGoogleToLotusIfOlder:
                    _oneWayRestore = true;
                    _googleManager = new EmptyAddRemoveManager(_index, _unprIndex, _info, _googleCalendars);
                    _lotusManager = new LotusAddRemoveManager(_index, _unprIndex, _info, _db, _googleCalendars, _settings, _aldeMexMain, _calendarSynchronize);
                    _syncManager = new Google2LotusIfOlderSyncManager(_index, _info, _googleManager);
                    break;
                case SyncMode.OneWayLotusToGoogleIfOlder:
                    _oneWayRestore = true;
                    _googleManager = new GoogleAddRemoveManager(_index, _unprIndex, _info, _googleCalendars, _settings, _aldeMexMain, _calendarSynchronize);
                    _lotusManager = new EmptyAddRemoveManager(_index, _unprIndex, _info, _googleCalendars);
                    _syncManager = new Lotus2GoogleIfOlderSyncManager(_index, _info, _googleCalendars, _googleManager);
                    break;
            }
            // Restore stays on only if both the mode and the caller ask for it.
            _oneWayRestore &= oneWayRestore;
        }

        #region handle sync

        /// <summary>
        /// Adds the Lotus document to Google, then writes the target calendar's Notes name back
        /// into it; lotusDestCalId must be known to GoogleCalendars.
        /// </summary>
        internal void CreateNewGoogleDoc(LotusDocument lotusDoc, string lotusDestCalId)
        {
            _googleManager.Add(lotusDoc, lotusDestCalId);
            lotusDoc.UpdateCalendarInLotusDoc(_googleCalendars.GetCalById(lotusDestCalId).NameNotes);
        }

        internal void CreateNewLotusDoc(GoogleDocument gooleDoc, string googleCalId)
        {
            try
            {
                // The full Google event is fetched first; an event flagged IsEventFree is skipped,
                // so no Lotus document is made for it.
                gooleDoc = gooleDoc.GetFullDocument();
                // Если прошли повторы, то не создаем еще раз дочерний
                if (gooleDoc.IsEventFree)
                    return;
                _lotusManager.Add(gooleDoc, googleCalId);
            }
            catch (Exception)
            {
                // The failure is logged with the event and calendar ids and rethrown unchanged.
                _log.DebugFormat("Can't process google doc. EventID: {0}. CalID: {1}", gooleDoc.EventId, googleCalId);
                throw;
            }
        }

        /// <summary>
        /// Recreates the Lotus counterpart when one-way restore leaves Google unchanged or when the
        /// user is not an editor of the event's calendar; otherwise, if removed events are synced,
        /// the document goes to the Google manager's Remove.
        /// </summary>
        internal void RemoveGoogleDoc(GoogleDocument googleDoc)
        {
            BaseCalendarOne googleCal = null;
            // The lookup needs the calendar collection and a main calendar id; otherwise googleCal
            // stays null and only the restore test decides.
            if(googleDoc.GoogleCalendars != null && !String.IsNullOrEmpty(googleDoc.Calendars.MainCalendarId))
                googleCal = googleDoc.GoogleCalendars.GetCalById(googleDoc.Calendars.MainCalendarId);
            // если создан встречный лотус и мы в промежутке между созданием
            // и синхронизацией документа зашли в "режиме одностороняя только lotus to google"
            // то нужно создать документ в гугле
            if(_oneWayRestore && _googleManager is EmptyAddRemoveManager ||
                (googleCal != null && !googleCal.IsEditor))
            {
                // The event's index entry is dropped before the document is created again.
                if (_index.ContainsKey(googleDoc.EventId))
                    _index.Remove(googleDoc.EventId);
                CreateNewLotusDoc(googleDoc, googleDoc.Calendars.MainCalendarId);
            }
                // иначе удалим документ из лотуса, если это требуется и
                // пользователь не запретил обработку удаленных документов
            else if (_settings.CalendarSyncRemovedEvents)
                _googleManager.Remove(googleDoc);
        }

        /// <summary>
        /// Counterpart of RemoveGoogleDoc: with restore on and an empty Lotus manager the document
        /// is pushed back to Google; otherwise, if removed events are synced, it goes to the Lotus
        /// manager's Remove. No editor-rights check is made on this side.
        /// </summary>
        internal void RemoveLotusDoc(LotusDocument lotusDoc)
        {
            // Если включенн режим украденности и мы удалили документ в лотусе
            // то документ нужно вернуть, если мы находимся в режиме 
            // "односторонеяя google to lotus"
            if (_oneWayRestore && _lotusManager is EmptyAddRemoveManager)
            {
                if (_index.ContainsKey(lotusDoc.EventId))
                    _index.Remove(lotusDoc.EventId);

                // Re-adding to its own main calendar also rewrites the calendar name in the Lotus
                // document.
                CreateNewGoogleDoc(lotusDoc, lotusDoc.Calendars.MainCalendarId);
            }// иначе удалим документ из Google, если это требуется и
                // пользователь не запретил обработку удаленных документов
            else if (_settings.CalendarSyncRemovedEvents)
                _lotusManager.Remove(lotusDoc);
        }

        #endregion

        /// <summary>
        /// Pairs whose Google event is IsEventFree are handled as a removed Lotus document; other
        /// pairs are resolved by the sync manager, and the index then records the Google document's
        /// main calendar for the event.
        /// </summary>
        internal void SyncLotusAndGoogle(LotusDocument lotusDoc, GoogleDocument googleDoc)
        {
            if (googleDoc.IsEventFree) // это повтор
            {
                RemoveLotusDoc(lotusDoc); // то удаляем его
            }
            else
            {
                // Lotus is passed as the first (dest) argument and Google as the second (src).
                _syncManager.Sync(lotusDoc, googleDoc);
                _index.UpdateCalendar(googleDoc.EventId, googleDoc.Calendars.MainCalendarId);
            }
        }

        /// <summary>
        /// False before Init and in the two one-way Google-to-Lotus modes, where Google has an
        /// empty manager.
        /// </summary>
        internal bool CanRemoveFromGoogle
        {
            get { return _googleManager is GoogleAddRemoveManager; }
        }
        /// <summary>
        /// Same test as the first branch of RemoveGoogleDoc without the editor-rights part.
        /// </summary>
        internal bool CanRestoreToLotusForOneWay
        {
            get { return _oneWayRestore && _googleManager is EmptyAddRemoveManager; }
        }

        internal BaseAddRemoveManager GoogleManager
        {
            get { return _googleManager; }
        }

        internal BaseAddRemoveManager LotusManager
        {
            get { return _lotusManager; }
        }

    }
}
