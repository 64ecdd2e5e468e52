/*
 * Prepares a People API Person by clearing the Metadata of each entry in its list fields, the
 * person-level Metadata, both photo lists and its ResourceName. The work is done in place on the
 * object passed in, which is then returned, so the caller's instance changes too. Each list is
 * checked for null first, because any of them may be unset. Any Person property not named in the
 * method passes through unchanged.
 */
using Google.Apis.PeopleService.v1.Data;

namespace ContactsRestorer.Restoring
{
    /// <summary>
    /// Holds only the static MapPerson, so it is called without creating an instance.
    /// </summary>
    class ContactMapper
    {
        /// <summary>
        /// Remove metadata fields from person contact
        /// </summary>
        /// <param name="person"></param>
        /// <returns></returns>
        public static Person MapPerson ( Person person )
        {
            // A null list is skipped, and an empty list simply runs no iterations. Only Metadata
            // is cleared, so each address keeps its values.
            if(person.Addresses != null)
                foreach (Address personAddress in person.Addresses)
                {
                    personAddress.Metadata = null;
                }
            if (person.Biographies != null)
                foreach (Biography personBiographie in person.Biographies)
                {
                    personBiographie.Metadata = null;
                }
            if (person.Birthdays != null)
                foreach (Birthday birthday in person.Birthdays)
                {
                    birthday.Metadata = null;
                }
            if (person.BraggingRights != null)
                foreach (BraggingRights braggingRight in person.BraggingRights)
                {
                    braggingRight.Metadata = null;
                }
            if (person.CalendarUrls != null)
                foreach (CalendarUrl calendarUrl in person.CalendarUrls)
                {
                    calendarUrl.Metadata = null;
                }
            // Client data entries stay on the person, and only their Metadata is removed.
            if (person.ClientData != null)
                foreach (ClientData clientData in person.ClientData)
                {
                    clientData.Metadata = null;
                }
            // Cover photos are dropped as a whole list, not just their Metadata.
            person.CoverPhotos = null;
            if (person.EmailAddresses != null)
                foreach (EmailAddress emailAddress in person.EmailAddresses)
                {
                    emailAddress.Metadata = null;
                }
            if (person.Events != null)
                foreach (Event personEvent in person.Events)
                {
                    personEvent.Metadata = null;
                }
            // External IDs keep their values, with only their Metadata removed.
            if (person.ExternalIds != null)
                foreach (ExternalId externalId in person.ExternalIds)
                {
                    externalId.Metadata = null;
                }
            if (person.FileAses != null)
                foreach (FileAs fileAs in person.FileAses)
                {
                    fileAs.Metadata = null;
                }
            if (person.Genders != null)
                foreach (Gender gender in person.Genders)
                {
                    gender.Metadata = null;
                }
            if (person.ImClients != null)
                foreach (ImClient imClient in person.ImClients)
                {
                    imClient.Metadata = null;
                }
            if (person.Interests != null)
                foreach (Interest interest in person.Interests)
                {
                    interest.Metadata = null;
                }
            if (person.Locales != null)
                foreach (Locale locale in person.Locales)
                {
                    locale.Metadata = null;
                }
            if (person.Locations != null)
                foreach (Location location in person.Locations)
                {
                    location.Metadata = null;
                }
            // Memberships are kept with their Metadata cleared, so any group references they hold
            // pass through.
            if (person.Memberships != null)
                foreach (Membership membership in person.Memberships)
                {
                    membership.Metadata = null;
                }
            // The person's own Metadata is cleared as well as the Metadata of each field entry.
            person.Metadata = null;
            if (person.MiscKeywords != null)
                foreach (MiscKeyword miscKeyword in person.MiscKeywords)
                {
                    miscKeyword.Metadata = null;
                }
            // Names keep their values. A person with three Name entries still has three
            // afterwards, each without Metadata.
            if (person.Names != null)
                foreach (Name name in person.Names)
                {
                    name.Metadata = null;
                }
            if (person.Nicknames != null)
                foreach (Nickname nickname in person.Nicknames)
                {
                    nickname.Metadata = null;
                }
            if (person.Occupations != null)
                foreach (Occupation occupation in person.Occupations)
                {
                    occupation.Metadata = null;
                }
            if (person.Organizations != null)
                foreach (Organization organization in person.Organizations)
                {
                    organization.Metadata = null;
                }
            // Phone numbers are kept like the other lists, and only their Metadata is set to null.
            if (person.PhoneNumbers != null)
                foreach (PhoneNumber phoneNumber in person.PhoneNumbers)
                {
                    phoneNumber.Metadata = null;
                }
            // Photos are removed entirely, like cover photos, so the returned person carries no
            // photo entries.
            person.Photos = null;
            if (person.Relations != null)
                foreach (Relation relation in person.Relations)
                {
                    relation.Metadata = null;
                }
            if (person.RelationshipInterests != null)
                foreach (RelationshipInterest relationshipInterest in person.RelationshipInterests)
                {
                    relationshipInterest.Metadata = null;
                }
            if (person.RelationshipStatuses != null)
                foreach (RelationshipStatus relationshipStatuse in person.RelationshipStatuses)
                {
                    relationshipStatuse.Metadata = null;
                }
            if (person.Residences != null)
                foreach (Residence residence in person.Residences)
                {
                    residence.Metadata = null;
                }
            // SIP addresses follow the same pattern: a null list is skipped and Metadata is
            // cleared on each entry.
            if (person.SipAddresses != null)
                foreach (SipAddress sipAddress in person.SipAddresses)
                {
                    sipAddress.Metadata = null;
                }
            if (person.Skills != null)
                foreach (Skill skill in person.Skills)
                {
                    skill.Metadata = null;
                }
            if (person.Taglines != null)
                foreach (Tagline tagline in person.Taglines)
                {
                    tagline.Metadata = null;
                }
            if (person.Urls != null)
                foreach (Url url in person.Urls)
                {
                    url.Metadata = null;
                }
            // User-defined fields are the last list handled, and the remaining steps act on the
            // person itself.
            if (person.UserDefined != null)
                foreach (UserDefined userDefined in person.UserDefined)
                {
                    userDefined.Metadata = null;
                }
            // ResourceName becomes the empty string rather than null.
            person.ResourceName = "";
            // The same object that came in is returned, now changed, and no copy is made.
            return person;
        }
    }
}
