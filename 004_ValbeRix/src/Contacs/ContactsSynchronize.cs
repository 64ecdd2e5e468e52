/*
 * Runs one contacts sync pass. It checks the per-computer switch and logs the chosen mode. It then
 * builds a ContactsEngine from the injected settings, progress info and API initializer. Finally
 * it turns the engine's result, or any failure, into an AldeMexMain.Status.
 */
using Google.Apis.Services;
using log4net;

namespace ValbeRix.Contacs
{
    internal class ContactsSynchronize
    {
        private static readonly ILog _log = LogManager.GetLogger(typeof(ContactsSynchronize));
        private readonly Settings _settings;
        private readonly AldeMexMain _aldeMexMain;
        private readonly ProgressInfo _infoContacts;
        private readonly BaseClientService.Initializer _initiator;
        private readonly UpdateStatusFunc _updateFunc;

        internal ContactsSynchronize(AldeMexMain aldeMexMain, Settings settings, ProgressInfo infoContacts, BaseClientService.Initializer initiator, UpdateStatusFunc updateFunc)
        {
            _settings = settings;
            _aldeMexMain = aldeMexMain;
            _infoContacts = infoContacts;
            _initiator = initiator;
            _updateFunc = updateFunc;
        }

        /// <summary>
        /// Only a LicenseException escapes; every other exception becomes ErrorWhileSync.
        /// </summary>
        internal AldeMexMain.Status SyncContacts(bool isStartedManually, bool resetLockedIndex, bool isWholeSyncContacts)
        {
            AldeMexMain.Status status = AldeMexMain.Status.Ok;

            // if disabled for computer
            if (!_settings.ContEnabledComp)
                return status;

            _log.InfoFormat(Lang.Log_AslContSyncMode, SyncModeDescr.GetModeDescr(_settings.ContSyncMode, _settings.ContOneWayRestore));

            if (isWholeSyncContacts)
                _log.Debug(Lang.Log_AslContWholeSync);

            // A whole sync is forced until ContPhotoSynced is true: with the flag false, a call
            // passing isWholeSyncContacts false still runs a whole sync.
            isWholeSyncContacts |= !_settings.ContPhotoSynced;
            try
            {
                ContactsEngine contactsEngine = new ContactsEngine(_aldeMexMain, _initiator, _settings, _updateFunc, _infoContacts, isWholeSyncContacts);
                status = contactsEngine.Syncronize();

                // Set only when Syncronize returns without throwing, whatever status it returned,
                // so a run that throws forces a whole sync again next time.
                _settings.ContPhotoSynced = true;
            }
            catch (System.Exception e)
            {
                if (e is LicenseException)
                    throw;

                // Appends the inner exception's message after a space when there is one.
                _log.ErrorFormat(Lang.Log_AslCantSyncConts, e.Message + (null == e.InnerException ? "" : " " + e.InnerException.Message));
                _log.Debug(e.ToString());
                status = AldeMexMain.Status.ErrorWhileSync;
            }
            return status;
        }
    }
}
