/*
 * Decides, for a pair of matched contacts, which side is newer and which side should receive the
 * other's data. The decision depends on read-only flags, modification times and last-sync times.
 * It then passes the pair to SyncMain in the base class.
 */
using log4net;
using log4net.Core;
using log4net.Layout;
using log4net.Appender;

namespace ValbeRix.Contacs
{
    class UpdateNewerSyncManager : BaseContSyncManager
    {
        static readonly ILog _log = LogManager.GetLogger(typeof(UpdateNewerSyncManager));

        public UpdateNewerSyncManager(ContactsIndex index, Settings settings, ProgressInfo contInfo, LotusGroupsEngine lotusGroupsEngine, GoogleGroupsEngine googleGroupsEngine, 
            global::Google.Contacts.ContactsRequest contReq, BatchProcessor batch)
            : base(index, settings, contInfo, lotusGroupsEngine, googleGroupsEngine, contReq, batch) 
        {
            
        }

        #region BaseSyncManager Members
        /// <summary>
        /// If both sides are read-only, an exception is thrown. If only the Notes side is
        /// read-only, Google is updated; if only the Google side is, Notes is updated. The
        /// Google-update path first calls NeedChangeLotusGroups, then calls SyncMain with the Notes
        /// contact first. Every other path calls SyncMain with the arguments swapped.
        /// </summary>
        public override void Sync(BaseContact lotusCont, BaseContact googleCont)
        {
            bool updateInGoogle = false;
            
            if (lotusCont.IsReadOnly && googleCont.IsReadOnly)
                throw new AldemexException("Both lotus and google docs are readonly", "");
            
            if (lotusCont.IsReadOnly)
                updateInGoogle = true;
            else if (!googleCont.IsReadOnly)
            {
                // If neither side changed since the last sync, the newer side wins. Otherwise
                // Google is updated when Notes is newer and changed, or when Google is newer but
                // unchanged while Notes changed. For example, Notes modified at 10:05 with a 10:00
                // sync, and Google modified at 10:07 equal to its own sync time, updates Google.
                if (DatesEqual(lotusCont.ModifiedTime, lotusCont.LastSyncTime)
                    && DatesEqual(googleCont.ModifiedTime, googleCont.LastSyncTime))
                    updateInGoogle = lotusCont.ModifiedTime > googleCont.ModifiedTime;
                else if (lotusCont.ModifiedTime > googleCont.ModifiedTime 
                    && !DatesEqual(lotusCont.ModifiedTime, lotusCont.LastSyncTime))
                    updateInGoogle = true;
                else if (lotusCont.ModifiedTime < googleCont.ModifiedTime 
                    && DatesEqual(googleCont.ModifiedTime, googleCont.LastSyncTime)
                    && !DatesEqual(lotusCont.ModifiedTime, lotusCont.LastSyncTime))
                    updateInGoogle = true;                
            }

            if (updateInGoogle)
            {
                _googleGroupsEngine.NeedChangeLotusGroups((LotusContact)lotusCont, (GoogleContact)googleCont);
                SyncMain(lotusCont, googleCont, true);
            }
            else
                SyncMain(googleCont, lotusCont, true);
        }
        #endregion        
    }
}
