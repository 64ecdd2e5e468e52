/*
 * Checks Google credentials by creating a calendar service, rethrowing the library's credential
 * failure as a new InvalidCredentialsException.
 */
using ValbeRix;
using Goog = Google.GData;

using Google.GData.Calendar;
using Google.GData.Client;
using Google.GData.Contacts;
using Google.GData.Extensions;

namespace ValbeRix.Contacs
{
    public static class ContactsHelper
    {
        static public bool TryConnectToContacts(Settings settings)
        {
            try
            {
                CalendarService service = GoogleHelper.CreateGoogleService(settings, false);
            }
            catch (Goog.Client.InvalidCredentialsException)
            {
                throw new InvalidCredentialsException();
            }
            // Any other exception propagates, so this method never returns false.
            return true;
        }
    }
}
