using Google.Apis.Drive.v2;
using Google.Apis.Services;

namespace ValbeRix.Google.Service
{
    public static partial class GoogleAuthHelper
    {
        /// <summary>
        /// The Drive service (API v2) of the signed-in account, built from the initializer of
        /// CreateServiceInitiator.
        /// </summary>
        public static DriveService GetDriveService(Settings settings, BaseClientService.Initializer initializer)
        {
            _log.DebugFormat("Drive service for {0}", settings.GoogleAccount);
            return new DriveService(initializer);
        }
    }
}
