/*
 * Tracks a 30-day trial. The stored start date is pulled back to the earliest of the per-database
 * start dates. CheckViolation compares these dates with the local clock and with any recorded
 * Domino or Google server dates, and throws when they disagree. GetDays returns the days left, or
 * 0 on a violation. Check and IsExpired turn that into an exception or a flag, for trial users
 * only.
 */
using System;

namespace ValbeRix
{
    internal class Trial
    {
        private const int TrialDays = 30;

        internal static bool IsExpired(Settings settings)
        {
            if (!settings.IsTrial) return false;
            return GetDays(settings) <= 0;
        }

        /// <summary>
        /// Example: a start 10 days ago gives 20, and 30 or more days ago gives 0 or less. A start
        /// at least a day in the future gives a value above 30, which is returned as 0.
        /// TrialStartedAt is lowered in settings as a side effect.
        /// </summary>
        internal static int GetDays(Settings settings)
        {
            try
            {
                CheckViolation(settings);
            }
            catch 
            {
                return 0;
            }

            if (settings.TrialStartedAtLN.HasValue && settings.TrialStartedAt > settings.TrialStartedAtLN.Value)
                settings.TrialStartedAt = settings.TrialStartedAtLN.Value;

            if (settings.TrialStartedAtLNContacts.HasValue && settings.TrialStartedAt > settings.TrialStartedAtLNContacts.Value)
                settings.TrialStartedAt = settings.TrialStartedAtLNContacts.Value;

            if (settings.TrialStartedAtLNTasks.HasValue && settings.TrialStartedAt > settings.TrialStartedAtLNTasks.Value)
                settings.TrialStartedAt = settings.TrialStartedAtLNTasks.Value;

            if (settings.TrialStartedAtLNNotebook.HasValue && settings.TrialStartedAt > settings.TrialStartedAtLNNotebook.Value)
                settings.TrialStartedAt = settings.TrialStartedAtLNNotebook.Value;

            var val = TrialDays - (DateTime.Now.ToUniversalTime() - settings.TrialStartedAt).Days;
            if (val > TrialDays)
                return 0;
            return val;
        }

        internal static void CheckViolation(Settings settings)
        {
            if (!settings.IsTrial) 
                return;

            // MaxValue stands for no known database date; otherwise the earliest known one is
            // used.
            var lotusServerDate = DateTime.MaxValue;
            if (settings.TrialStartedAtLN.HasValue)
                lotusServerDate = settings.TrialStartedAtLN.Value;

            if (settings.TrialStartedAtLNContacts.HasValue && settings.TrialStartedAtLNContacts.Value < lotusServerDate)
                lotusServerDate = settings.TrialStartedAtLNContacts.Value;

            if (settings.TrialStartedAtLNTasks.HasValue && settings.TrialStartedAtLNTasks.Value < lotusServerDate)
                lotusServerDate = settings.TrialStartedAtLNTasks.Value;

            if (settings.TrialStartedAtLNNotebook.HasValue && settings.TrialStartedAtLNNotebook.Value < lotusServerDate)
                lotusServerDate = settings.TrialStartedAtLNNotebook.Value;

            // Without both a stored start and a database date, there is nothing to compare.
            if (settings.TrialStartedAt == DateTime.MinValue || lotusServerDate == DateTime.MaxValue)
                return;

            // TimeSpan.Days truncates, so only a gap of two or more whole days replaces the stored
            // start with the database date.
            if ((settings.TrialStartedAt - lotusServerDate).Days > 1 || (lotusServerDate - settings.TrialStartedAt).Days > 1)
                settings.TrialStartedAt = lotusServerDate;

            // A start date two or more whole days ahead of the local clock counts as a violation.
            if ((settings.TrialStartedAt - DateTime.Now).Days > 1 || (lotusServerDate - DateTime.Now).Days > 1)
            {
                throw new TrialVoilationException();
            }

            // Only start dates ahead of the server date are tested here; the Google comparison
            // converts both start dates to UTC first.
            if (settings.DominoServerDate.HasValue && ((settings.TrialStartedAt - settings.DominoServerDate.Value).Days > 1 || (lotusServerDate - settings.DominoServerDate.Value).Days > 1))
            {
                throw new TrialVoilationException();
            }

            if (settings.GoogleServerDate.HasValue && ((settings.TrialStartedAt.ToUniversalTime() - settings.GoogleServerDate.Value).Days > 1 || (lotusServerDate.ToUniversalTime() - settings.GoogleServerDate.Value).Days > 1))
            {
                throw new TrialVoilationException();
            }
        }

        /// <summary>
        /// Calls CheckViolation directly, so a violation surfaces as TrialVoilationException rather
        /// than as zero days left; expiry raises TrialException.
        /// </summary>
        internal static void Check(Settings settings)
        {
            if (!settings.IsTrial)
                return;

            CheckViolation(settings);

            if (GetDays(settings) <= 0)
                throw new TrialException();
        }
    }
}
