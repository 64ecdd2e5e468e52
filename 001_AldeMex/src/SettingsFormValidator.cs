/*
 * Checks edited settings before they are accepted. The constructor clears the policy's rule cache
 * and treats the current Google account as already validated. Validate then requires that the
 * account still matches that address.
 */
using System;
using System.Windows.Forms;
using ValbeRix;
using System.Security.Principal;

namespace AldeMex
{
    class SettingsFormValidator
    {
        Settings _settings;
        /// <summary>
        /// This is compared case-insensitively with Settings.GoogleAccount. If the account changes
        /// and this field is not updated, validation fails.
        /// </summary>
        public String ValidatedGoogleEmail;

        internal SettingsFormValidator(Settings settings)
        {
            _settings = settings;
            
            // Clear rules filter cache
            _settings.Policy.ClearCache();

            // The current Google account counts as validated.
            ValidatedGoogleEmail = _settings.GoogleAccount;
        }

        internal bool Validate()
        {
            // Short-circuits, so the calendar check runs only after the account check passes.
            return ValidateGoogleAccount()
                && ValidateCalendar();
        }


        internal bool ValidateGoogleAccount()
        {
            // Check if validated emails are current
            if( String.Compare( ValidatedGoogleEmail, _settings.GoogleAccount, true ) != 0 )
            {
                // The warning names the current account that still needs validating.
                MessageBox.Show( String.Format( Lang.F4_Sett_1Gen4Goo_EmailNeedValidate, _settings.GoogleAccount ), 
                    Lang.Title, MessageBoxButtons.OK, MessageBoxIcon.Warning );
                return false;
            }

            return true;
        }

        internal bool ValidateCalendar()
        {
            return true;
        }

    }
}
