/*
 * Builds the log phrases for a run: one naming the synchronisation direction and which side wins a
 * conflict, and one for the calendar's date window.
 */
namespace ValbeRix
{
    /// <summary>
    /// Texts of the synchronisation mode and of the calendar's date window, for the log.
    /// </summary>
    public static class SyncModeDescr
    {
        public static string GetModeDescr(SyncMode mode, bool oneWayRestore)
        {
            string descr;
            switch (mode)
            {
                case SyncMode.OneWayGoogleToLotus:
                    descr = "one way, Google to Notes";
                    break;
                case SyncMode.OneWayGoogleToLotusIfOlder:
                    descr = "one way, Google to Notes when the Notes entry is older";
                    break;
                case SyncMode.OneWayLotusToGoogle:
                    descr = "one way, Notes to Google";
                    break;
                case SyncMode.OneWayLotusToGoogleIfOlder:
                    descr = "one way, Notes to Google when the Google entry is older";
                    break;
                case SyncMode.TwoWayGoogleToLotus:
                    descr = "two ways, Google wins a conflict";
                    break;
                case SyncMode.TwoWayLotusToGoogle:
                    descr = "two ways, Notes wins a conflict";
                    break;
                // Covers TwoWaySelectNewer and also any value outside the enum's named members, so
                // an unknown mode is described as newer-wins.
                default:
                    descr = "two ways, the newer entry wins a conflict";
                    break;
            }
            // The restore note is added only for the four one-way modes; the three two-way modes
            // never get it, even when oneWayRestore is true.
            if (oneWayRestore && mode != SyncMode.TwoWayGoogleToLotus && mode != SyncMode.TwoWayLotusToGoogle && mode != SyncMode.TwoWaySelectNewer)
                descr += ", deleted entries are restored";
            return descr;
        }

        public static string GetTimeFrame(bool fromYes, int from, bool toYes, int to)
        {
            // A disabled side ignores its number, e.g. (true, 30, false, 0) gives "from 30 days
            // back to any time".
            return string.Format("from {0} to {1}",
                fromYes ? from + " days back" : "any time",
                toYes ? to + " days ahead" : "any time");
        }
    }
}
