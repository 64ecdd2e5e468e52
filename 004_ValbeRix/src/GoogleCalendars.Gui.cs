using System.Threading;
using System.Windows.Forms;
using Google.Apis.Calendar.v3;
using ValbeRix.Google.Service;

namespace ValbeRix
{
    public partial class GoogleCalendars
    {
        /// <summary>
        /// The calendar list of the settings' Google account, for the settings form and the wizard:
        /// signs the account in (a form that is an IThreadHelper is told about the waiting thread)
        /// and reads the list.
        /// </summary>
        public static GoogleCalendars CreateGoogleCalendars(Settings settings, AldeMexMain aldeMexMain, Form parent)
        {
            var initializer = GoogleAuthHelper.CreateServiceInitiator(settings, false, false, CancellationToken.None,
                parent as IThreadHelper, null, parent);
            return new GoogleCalendars(initializer, new CalendarService(initializer), settings, aldeMexMain);
        }
    }
}
