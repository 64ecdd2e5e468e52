/*
 * Reads the remaining Google contact data: group membership, websites, the first organization,
 * notes and custom fields. When settings enable it, it also reads the photo, which is fetched
 * through the batch processor.
 */
using System;
using System.Collections.Generic;
using Google;
using Google.GData.Client;
using Google.GData.Extensions;
using ValbeRix.Contacs.Google;

namespace ValbeRix.Contacs
{
    /// <summary>
    /// Google contact others.
    /// </summary>
    class GoogleContactOthers : BaseContactOthers
    {
        private readonly global::Google.Contacts.Contact _googleDoc;
        private readonly BatchProcessor _batch;

        /// <summary>
        /// constructor
        /// </summary>
        /// <param name="googleDoc"></param>
        /// <param name="batch"></param>
        /// <param name="groups"></param>
        /// <param name="modifiedTime"></param>
        /// <param name="parent"></param>
        /// <param name="settings"></param>
        public GoogleContactOthers(global::Google.Contacts.Contact googleDoc, BatchProcessor batch, GoogleGroupsEngine groups, ref DateTime modifiedTime, GoogleContact parent, Settings settings)
            : base(parent)
        {
            _googleDoc = googleDoc;

            _batch = batch;

            DateTime groupsModified;
            // Resolves the membership entries to groups and reports the latest change among those
            // groups.
            _groups = groups.GetGroups(googleDoc.GroupMembership, out groupsModified);

            // Raises the caller's modified time in place, because it is passed by ref.
            if (groupsModified > modifiedTime)
                modifiedTime = groupsModified;

            foreach (global::Google.GData.Contacts.Website website in googleDoc.ContactEntry.Websites)
            {
                // The ?? only catches a null rel, so an empty rel stays an empty key; a null rel
                // gives LABEL: plus the label.
                string key = website.Rel ?? "LABEL:" + website.Label;

                _sites.Add(new KeyValuePair<string, string>(key, website.Href));
            }

            // Only the first organization is read; any others are ignored.
            if (_googleDoc.Organizations != null && _googleDoc.Organizations.Count > 0)
            {
                _jobTitle = _googleDoc.Organizations[0].Title;
                _companyName = _googleDoc.Organizations[0].Name;
                _department = _googleDoc.Organizations[0].Department;
                _location = _googleDoc.Organizations[0].Location;
            }
            _comment = _googleDoc.Content;
            // The comment text is cleaned in place through ref before it is kept.
            GoogleHelper.CleanTrialText(ref _comment);

            // When this section is built by GoogleContact, the keys were already made unique and
            // non-empty before this constructor runs.
            foreach (global::Google.GData.Contacts.UserDefinedField userDefinedField in _googleDoc.ContactEntry.UserDefinedFields)
                _customs.Add(new KeyValuePair<string, string>(userDefinedField.Key, userDefinedField.Value));

            // The photo and its etag are fetched only when photo sync is enabled; otherwise both
            // keep their base values.
            if (settings.ContNeedSyncPhotos)
                _photo = _batch.GetPhoto(googleDoc, out _photoEtag);
        }
    }
}
