using log4net;

namespace ValbeRix
{
    class UpdateNewerSyncManager : BaseSyncManager
    {
        private GoogleCalendars _calendars;
        private static readonly ILog _log = LogManager.GetLogger(typeof(UpdateNewerSyncManager));

        public UpdateNewerSyncManager(DocumentsIndex index, ProgressInfo info, GoogleCalendars calendars, BaseAddRemoveManager googleAddRemMgr)
            : base(index, info, googleAddRemMgr)
        {
            _calendars = calendars;
        }

        /// <summary>
        /// isGoogle means the Google document is written from Lotus; otherwise Lotus is written
        /// from Google.
        /// </summary>
        public override void Sync(BaseDocument destLotus, BaseDocument srcGoogle)
        {
            bool isGoogle = false;

            // Если гугл документ синхронизировался с лотусом, то считаем, что
            // внесенные изменения нужно дергать из лотуса
            // Таким образом, если оба документа изменились с момента последней синхронизации
            // синхронная дата изменения документа гугла будет совпадать с датой его последней
            // синхронизации и синхронная дата изменения документа лотуса будет отличаться от его
            // даты последней синхронизации на величину времени последней синхронизации
            if (destLotus.ModifiedTime > srcGoogle.ModifiedTime && 
                !DatesEqual(destLotus.ModifiedTime, destLotus.LastSyncTime))
                isGoogle = true;
            else if (destLotus.ModifiedTime < srcGoogle.ModifiedTime &&
                DatesEqual(srcGoogle.ModifiedTime, srcGoogle.LastSyncTime) &&
                !DatesEqual(destLotus.ModifiedTime, destLotus.LastSyncTime))
                isGoogle = true;
            
            if (isGoogle)
            {
                // A calendar change may end the sync before any field is copied.
                if (ChangeGoogleCalendar(destLotus, srcGoogle))
                    return;
                _policy = new BaseUpdatePolicy(srcGoogle);
                base.Sync(srcGoogle, destLotus);
            }
            else
            {
                _policy = new BaseUpdatePolicy(destLotus);
                base.Sync(destLotus, srcGoogle);
            }
        }

    }
}
