using System;

namespace ValbeRix
{
    /// <summary>
    /// The Google account's calendar is not active yet (the user has to open Google Calendar once);
    /// the settings form then leaves out its hint about the proxy.
    /// </summary>
    public class NeedActivateCalendarException : Exception
    {
        public NeedActivateCalendarException()
        {
        }
    }
}
