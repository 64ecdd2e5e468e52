namespace ValbeRix
{
    /// <summary>
    /// Names of the contacts index kept in Notes (a profile document per Google account, see
    /// Contacs/ContactsIndex.cs) and of its copy in the data folder.
    /// </summary>
    public static class Names
    {
        /// <summary>Form and profile name of the index document; also the item holding the form.</summary>
        public const string IndexForm = "AldeMexContactsIndex";
        /// <summary>Value written to IndexForm.</summary>
        public const string FormName = "AldeMexContactsIndex";
        /// <summary>Item marking the document as AldeMex's, and its value.</summary>
        public const string IndexConstID = "AldeMexIndexID";
        public const string ConstId = "AldeMex";
        /// <summary>Rich text item with the serialized index (XML).</summary>
        public const string IndexText = "IndexText";
        /// <summary>Local time of the last save of the index.</summary>
        public const string IndexDate = "IndexDate";
        public const string IndexLotusSyncStart = "IndexLotusSyncStart";
        public const string IndexLotusSyncEnd = "IndexLotusSyncEnd";
        public const string IndexGoogleSyncStart = "IndexGoogleSyncStart";
        public const string IndexGoogleSyncEnd = "IndexGoogleSyncEnd";
        /// <summary>Format the sync times are written in (UTC).</summary>
        public const string ConstSaveDateFormat = "yyyy'-'MM'-'dd'T'HH':'mm':'ss'.'fff'Z'";
        /// <summary>Format the sync times are read with; it reads what ConstSaveDateFormat writes.</summary>
        public const string ConstSaveDateFormatOld = ConstSaveDateFormat;
        /// <summary>Item with the start of the trial as seen by the contacts sync.</summary>
        public const string TrialStartedAtLNContacts = "TrialStartedAtLNContacts";
        /// <summary>The disk copy: ContactsIndexFile + hash of account and replica + ContactsIndexFileExt.</summary>
        public const string ContactsIndexFile = "ContactsIndex_";
        public const string ContactsIndexFileExt = ".xml";
    }
}
