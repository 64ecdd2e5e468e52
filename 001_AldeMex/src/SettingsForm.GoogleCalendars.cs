/*
 * Refreshes the Google calendar choices in the settings form. UpdateGoogleCalendarsExt wraps
 * UpdateGoogleCalendarsInt, which builds settings with PrepareSettings, fetches the account's
 * calendars and hands them to SetGoogleCalendars. SetGoogleCalendars records the current checks,
 * combo selections and finish times by calendar id. It then clears the calendar list and both
 * combo boxes and rebuilds them from the fetched calendars, so earlier choices survive the
 * refresh. Failures are shown in a warning box, and the session password is cleared.
 */
using System;
using System.Windows.Forms;
using ValbeRix;
using Google.Apis.Http;
using System.Diagnostics.CodeAnalysis;
using System.Collections.Generic;
using ValbeRix.Utils;
using System.Threading.Tasks;
using System.Linq;
using System.Threading;
using log4net;
using System.Security.Cryptography.X509Certificates;

namespace AldeMex
{
    public partial class SettingsForm : Form, IThreadHelper
    {
        private readonly List<Panel> _panels = new List<Panel>();
        private string _currLanguage = string.Empty;
        private bool isCbUpdating = false;
        /// <summary>
        /// Holds a task together with the token source that can cancel it, or null when none is
        /// stored.
        /// </summary>
        private KeyValuePair<Task, CancellationTokenSource>? _cancelTokenSourceCheckUserCred = null;
        private DateTime _btnChecUsrCredClickTime = DateTime.MinValue;
        private CancellationTokenSource _cancelTokenSourceGetTsk = null;
        private bool _isChangingLang = false;
        private Dictionary<string, string> _tmpLangs = null;
        private System.ComponentModel.IContainer components = null;

        public SettingsForm(string panelToOpen, Settings settings)
        {
            // Assigned before LoadPanels so _settings is already set when the panels load.
            _settings = settings;
            LoadPanels(panelToOpen, true);
        }

        private void SetGoogleCalendars(GoogleCalendars googleCalendars, Settings newSettings)
        {
            // Ids of calendars whose names are currently checked; matching is by display name, so
            // every calendar sharing a checked name is included.
            var existingCals = new List<string>();
            // Keeps each known calendar's Lotus and Google finish times by id so they can be
            // copied onto the rebuilt OneCalendar objects.
            var calendarsFilter = new Dictionary<string, KeyValuePair<DateTime, DateTime>>();
            foreach (var kvp in _allGoogleCals)
            {
                if (!calendarsFilter.ContainsKey(kvp.Key))
                {
                    calendarsFilter.Add(kvp.Key, new KeyValuePair<DateTime, DateTime>(kvp.Value.LotusTimeFinish, kvp.Value.GoogleTimeFinish));
                    foreach (string strCheckedItem in lstCalendars.CheckedItems)
                    {
                        if (kvp.Value.CalName == strCheckedItem)
                            existingCals.Add(kvp.Value.CalId);
                    }
                }
            }
            var existCalNames = new List<string>();
            foreach (var kvp in _allGoogleCals)
                existCalNames.Add(kvp.Value.CalName);
            _log.DebugFormat(Lang.Log_settGettingPrevCals, String.Join(", ", existCalNames.ToArray()));

            // Rebuilt from scratch: only fetched calendars the account cannot edit (IsEditor
            // false) are added.
            _settings.GoogleCalendarsReadOnly = new List<string>();

            var finalCalNames = new List<string>();
            foreach (var eachGoogleCal in googleCalendars.CustCalendars)
            {
                finalCalNames.Add(eachGoogleCal.CalName);

                if (eachGoogleCal.IsEditor == false)
                {
                    _settings.GoogleCalendarsReadOnly.Add(eachGoogleCal.CalId);
                }
            }

            _log.DebugFormat(Lang.Log_settGettingNewCals, String.Join(", ", finalCalNames.ToArray()));

            string defSelectedCalText = "",
                defSelectedCalId = "",
                actionToCalText = "",
                actionToCalId = "";
            // The combo boxes hold names, so the selected name is mapped back to an id through
            // GoogleCalendarsAll; if several entries share that name, the last one wins.
            if (combDefCal.SelectedItem != null)
            {
                defSelectedCalText = combDefCal.SelectedItem.ToString();
                
                foreach (AldeMexKeyValuePair<string, AldeMexKeyValuePair<string, DateTime>> kvp in _settings.GoogleCalendarsAll)
                {
                    if (defSelectedCalText == kvp.Value.Key)
                        defSelectedCalId = kvp.Key;
                }
            }
            if (cbActionToCalendar.SelectedItem != null)
            {
                actionToCalText = cbActionToCalendar.SelectedItem.ToString();
                
                foreach (AldeMexKeyValuePair<string, AldeMexKeyValuePair<string, DateTime>> kvp in _settings.GoogleCalendarsAll)
                {
                    if (actionToCalText == kvp.Value.Key)
                        actionToCalId = kvp.Key;
                }
            }

            // Selections and checks were captured above because clearing these controls discards
            // them.
            lstCalendars.Items.Clear();
            _allGoogleCals.Clear();
            combDefCal.Items.Clear();
            cbActionToCalendar.Items.Clear();

            foreach (var eachGoogleCalOne in googleCalendars.CustCalendars)
            {
                if (!_allGoogleCals.ContainsKey(eachGoogleCalOne.CalId))
                {
                    // Checked when its id was checked before, or when the account has at most one
                    // calendar, so a single calendar is always checked.
                    bool b = existingCals.Contains(eachGoogleCalOne.CalId) ||
                        googleCalendars.CustCalendars.Count <= 1;

                    var oneCal = new OneCalendar(eachGoogleCalOne.CalId, eachGoogleCalOne.CalName);
                    KeyValuePair<DateTime, DateTime> finishTimes;
                    if (calendarsFilter.TryGetValue(eachGoogleCalOne.CalId, out finishTimes))
                    {
                        oneCal.LotusTimeFinish = finishTimes.Key;
                        oneCal.GoogleTimeFinish = finishTimes.Value;
                    }
                    _allGoogleCals.Add(eachGoogleCalOne.CalId, oneCal);
                    lstCalendars.Items.Add(eachGoogleCalOne.CalName, b);

                    // Only checked, editable calendars can become the default or action target; a
                    // previous selection is restored when its id reappears, otherwise the combo
                    // stays unselected.
                    if (b)
                    {
                        if (eachGoogleCalOne.IsEditor)
                        {
                            combDefCal.Items.Add(eachGoogleCalOne.CalName);
                            cbActionToCalendar.Items.Add(eachGoogleCalOne.CalName);

                            if (!String.IsNullOrEmpty(defSelectedCalId) && defSelectedCalId == eachGoogleCalOne.CalId)
                                combDefCal.SelectedItem = eachGoogleCalOne.CalName;
                            if (!String.IsNullOrEmpty(actionToCalId) && actionToCalId == eachGoogleCalOne.CalId)
                                cbActionToCalendar.SelectedItem = eachGoogleCalOne.CalName;
                        }
                    }
                }
            }

            // The account from the newly prepared settings becomes the stored calendar email.
            _settings.GoogleCalendarEmail = newSettings.GoogleAccount;
        }

        private void UpdateGoogleCalendarsExt()
        {
            try
            {
                Cursor.Current = Cursors.WaitCursor;
                UpdateGoogleCalendarsInt();
            }
            catch (global::System.Exception ex)
            {
                FocusCurrentWindow();
                // Unwraps nested AggregateExceptions down to the first non-aggregate inner
                // exception, so the message shows the underlying cause.
                while (ex is AggregateException && ex.InnerException != null)
                    ex = ex.InnerException;
                string exMessage = StringUtils.GetExceptionMessage(ex);
                // The proxy hint is appended only when the message doesn't mention a proxy, the
                // user name has no '@', and the error is neither NoNetworkException nor
                // NeedActivateCalendarException.
                if (!ex.Message.ToLower().Contains("proxy") &&
                    !(txtGoogleUser.Text.Contains("@")) &&
                    !(ex is NoNetworkException) &&
                    !(ex is NeedActivateCalendarException))
                {
                    exMessage += "\n" + Lang.F4_Sett_2Cal2Goo_settWrongProxyMsg;
                }
                // Cleared on any failure, so a later attempt cannot reuse this session password.
                _settings.SessionGooglePassword = null;
                MessageBox.Show(exMessage, Lang.Title, MessageBoxButtons.OK, MessageBoxIcon.Warning);
            }
            finally
            {
                // Runs on success and failure, so the wait cursor is always reset.
                Cursor.Current = Cursors.Default;
            }
        }

        private void UpdateGoogleCalendarsInt()
        {
            Settings newSettings = PrepareSettings();
            // A null result ends the refresh with no message, leaving the lists unchanged.
            if (newSettings == null)
                return;

            GoogleCalendars googleCalendars = GetGoogleCalendars(newSettings, this);

            // The window is focused again after the fetch and before the lists are rebuilt.
            FocusCurrentWindow();
            SetGoogleCalendars(googleCalendars, newSettings);
        }
    }
}
