namespace ValbeRix
{
    /// <summary>
    /// Corporate policy that can restrict what a user may sync. No policy source exists on this
    /// installation, so every area and every direction is allowed and the user is not a corporate
    /// user (the licence is bound to the Notes user, not to the organisation).
    /// </summary>
    public class SettingsPolicy
    {
        /// <summary>Calendar entry parts covered by the privacy switches.</summary>
        public enum PrivType
        {
            Subj,
            Body,
            Users,
            Where,
            Attach
        }

        /// <summary>True when the licence is bound to the Notes organisation instead of the user.</summary>
        public bool IsCorporateUser
        {
            get { return false; }
        }

        public bool CalEnabled
        {
            get { return true; }
        }

        public bool ContEnabled
        {
            get { return true; }
        }

        public bool TskEnabled
        {
            get { return true; }
        }

        public bool NbEnabled
        {
            get { return true; }
        }

        /// <summary>True when the policy allows every area named in <paramref name="types"/>.</summary>
        public bool IsEnabled(SyncType.Types types)
        {
            if ((types & SyncType.Types.Events) != 0 && !CalEnabled)
                return false;
            if ((types & SyncType.Types.Contacts) != 0 && !ContEnabled)
                return false;
            if ((types & SyncType.Types.Tasks) != 0 && !TskEnabled)
                return false;
            if ((types & SyncType.Types.Notebook) != 0 && !NbEnabled)
                return false;
            return true;
        }

        /// <summary>Direction Lotus -> Google allowed for this entry part.</summary>
        public bool EnabledToGoogle(PrivType part)
        {
            return true;
        }

        /// <summary>Direction Lotus -> Google allowed for these areas.</summary>
        public bool EnabledToGoogle(SyncType.Types types)
        {
            return IsEnabled(types);
        }

        /// <summary>Direction Google -> Lotus allowed for this entry part.</summary>
        public bool EnabledToLotus(PrivType part)
        {
            return true;
        }

        /// <summary>Direction Google -> Lotus allowed for these areas.</summary>
        public bool EnabledToLotus(SyncType.Types types)
        {
            return IsEnabled(types);
        }

        /// <summary>
        /// Effective privacy switch: the user's setting, and the policy allows that part in that
        /// direction (<paramref name="toGoogle"/> true = Lotus -> Google).
        /// </summary>
        public bool PrivEnabled(bool userSetting, PrivType part, bool toGoogle)
        {
            return userSetting && (toGoogle ? EnabledToGoogle(part) : EnabledToLotus(part));
        }

        /// <summary>Drops the cached policy so it is read again; nothing is cached here.</summary>
        public void ClearCache()
        {
        }

        /// <summary>Marks the current policy as saved with the settings; nothing to record here.</summary>
        public void UpdateSaved()
        {
        }
    }
}
