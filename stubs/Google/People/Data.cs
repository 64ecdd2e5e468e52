// Stand-in for the Google People API v1 client library (Google.Apis.PeopleService.v1) and servers:
// the data classes of the People API, named and shaped as in the generated library. Each JSON
// property carries the People API's camelCase name, so a backup written from the real API (a JSON
// list of Person) reads back through Google.Apis.Json.NewtonsoftJsonSerializer, and the same classes
// are (de)serialized by the Google.Apis core on the way to and from the in-process server.
using System;
using System.Collections.Generic;
using Newtonsoft.Json;

namespace Google.Apis.PeopleService.v1.Data
{
    /// <summary>A person or contact. resourceName and etag always come back; the other fields only when named in the request's personFields/readMask.</summary>
    public class Person : Google.Apis.Requests.IDirectResponseSchema
    {
        /// <summary>The person's street addresses.</summary>
        [JsonProperty("addresses")]
        public virtual IList<Address> Addresses { get; set; }

        /// <summary>Deprecated (use ageRanges). Output only.</summary>
        [JsonProperty("ageRange")]
        public virtual string AgeRange { get; set; }

        /// <summary>Output only. The person's age ranges.</summary>
        [JsonProperty("ageRanges")]
        public virtual IList<AgeRangeType> AgeRanges { get; set; }

        /// <summary>The person's biographies (at most one for a contact).</summary>
        [JsonProperty("biographies")]
        public virtual IList<Biography> Biographies { get; set; }

        /// <summary>The person's birthdays (at most one for a contact).</summary>
        [JsonProperty("birthdays")]
        public virtual IList<Birthday> Birthdays { get; set; }

        /// <summary>Deprecated. The person's bragging rights.</summary>
        [JsonProperty("braggingRights")]
        public virtual IList<BraggingRights> BraggingRights { get; set; }

        /// <summary>The person's calendar URLs.</summary>
        [JsonProperty("calendarUrls")]
        public virtual IList<CalendarUrl> CalendarUrls { get; set; }

        /// <summary>The person's client data.</summary>
        [JsonProperty("clientData")]
        public virtual IList<ClientData> ClientData { get; set; }

        /// <summary>Output only. The person's cover photos.</summary>
        [JsonProperty("coverPhotos")]
        public virtual IList<CoverPhoto> CoverPhotos { get; set; }

        /// <summary>The person's email addresses.</summary>
        [JsonProperty("emailAddresses")]
        public virtual IList<EmailAddress> EmailAddresses { get; set; }

        /// <summary>The HTTP entity tag of the resource.</summary>
        [JsonProperty("etag")]
        public virtual string ETag { get; set; }

        /// <summary>The person's events.</summary>
        [JsonProperty("events")]
        public virtual IList<Event> Events { get; set; }

        /// <summary>The person's external ids.</summary>
        [JsonProperty("externalIds")]
        public virtual IList<ExternalId> ExternalIds { get; set; }

        /// <summary>The person's file-ases.</summary>
        [JsonProperty("fileAses")]
        public virtual IList<FileAs> FileAses { get; set; }

        /// <summary>The person's genders (at most one for a contact).</summary>
        [JsonProperty("genders")]
        public virtual IList<Gender> Genders { get; set; }

        /// <summary>The person's instant messaging clients.</summary>
        [JsonProperty("imClients")]
        public virtual IList<ImClient> ImClients { get; set; }

        /// <summary>The person's interests.</summary>
        [JsonProperty("interests")]
        public virtual IList<Interest> Interests { get; set; }

        /// <summary>The person's locale preferences.</summary>
        [JsonProperty("locales")]
        public virtual IList<Locale> Locales { get; set; }

        /// <summary>The person's locations.</summary>
        [JsonProperty("locations")]
        public virtual IList<Location> Locations { get; set; }

        /// <summary>The person's group memberships.</summary>
        [JsonProperty("memberships")]
        public virtual IList<Membership> Memberships { get; set; }

        /// <summary>Output only. Metadata about the person.</summary>
        [JsonProperty("metadata")]
        public virtual PersonMetadata Metadata { get; set; }

        /// <summary>The person's miscellaneous keywords.</summary>
        [JsonProperty("miscKeywords")]
        public virtual IList<MiscKeyword> MiscKeywords { get; set; }

        /// <summary>The person's names (at most one for a contact).</summary>
        [JsonProperty("names")]
        public virtual IList<Name> Names { get; set; }

        /// <summary>The person's nicknames.</summary>
        [JsonProperty("nicknames")]
        public virtual IList<Nickname> Nicknames { get; set; }

        /// <summary>The person's occupations.</summary>
        [JsonProperty("occupations")]
        public virtual IList<Occupation> Occupations { get; set; }

        /// <summary>The person's past or current organizations.</summary>
        [JsonProperty("organizations")]
        public virtual IList<Organization> Organizations { get; set; }

        /// <summary>The person's phone numbers.</summary>
        [JsonProperty("phoneNumbers")]
        public virtual IList<PhoneNumber> PhoneNumbers { get; set; }

        /// <summary>Output only. The person's photos (set with people.updateContactPhoto).</summary>
        [JsonProperty("photos")]
        public virtual IList<Photo> Photos { get; set; }

        /// <summary>The person's relations.</summary>
        [JsonProperty("relations")]
        public virtual IList<Relation> Relations { get; set; }

        /// <summary>Deprecated. Output only.</summary>
        [JsonProperty("relationshipInterests")]
        public virtual IList<RelationshipInterest> RelationshipInterests { get; set; }

        /// <summary>Deprecated. Output only.</summary>
        [JsonProperty("relationshipStatuses")]
        public virtual IList<RelationshipStatus> RelationshipStatuses { get; set; }

        /// <summary>Deprecated (use addresses).</summary>
        [JsonProperty("residences")]
        public virtual IList<Residence> Residences { get; set; }

        /// <summary>The resource name of the person, people/c<digits> for a contact.</summary>
        [JsonProperty("resourceName")]
        public virtual string ResourceName { get; set; }

        /// <summary>The person's SIP addresses.</summary>
        [JsonProperty("sipAddresses")]
        public virtual IList<SipAddress> SipAddresses { get; set; }

        /// <summary>The person's skills.</summary>
        [JsonProperty("skills")]
        public virtual IList<Skill> Skills { get; set; }

        /// <summary>Deprecated. Output only.</summary>
        [JsonProperty("taglines")]
        public virtual IList<Tagline> Taglines { get; set; }

        /// <summary>The person's associated URLs.</summary>
        [JsonProperty("urls")]
        public virtual IList<Url> Urls { get; set; }

        /// <summary>The person's user defined data.</summary>
        [JsonProperty("userDefined")]
        public virtual IList<UserDefined> UserDefined { get; set; }
    }

    /// <summary>The metadata about a person.</summary>
    public class PersonMetadata : Google.Apis.Requests.IDirectResponseSchema
    {
        /// <summary>Output only. True if the person resource has been deleted.</summary>
        [JsonProperty("deleted")]
        public virtual bool? Deleted { get; set; }

        /// <summary>Output only. Resource names of people linked to this resource.</summary>
        [JsonProperty("linkedPeopleResourceNames")]
        public virtual IList<string> LinkedPeopleResourceNames { get; set; }

        /// <summary>Output only. Deprecated. The type of the person object (PERSON).</summary>
        [JsonProperty("objectType")]
        public virtual string ObjectType { get; set; }

        /// <summary>Output only. Any former resource names this person has had.</summary>
        [JsonProperty("previousResourceNames")]
        public virtual IList<string> PreviousResourceNames { get; set; }

        /// <summary>The sources of data for the person.</summary>
        [JsonProperty("sources")]
        public virtual IList<Source> Sources { get; set; }

        /// <summary>The ETag of the item.</summary>
        public virtual string ETag { get; set; }
    }

    /// <summary>The source of a field.</summary>
    public class Source : Google.Apis.Requests.IDirectResponseSchema
    {
        /// <summary>The HTTP entity tag of the source.</summary>
        [JsonProperty("etag")]
        public virtual string ETag { get; set; }

        /// <summary>The unique identifier within the source type (the contact id in hex for CONTACT).</summary>
        [JsonProperty("id")]
        public virtual string Id { get; set; }

        /// <summary>Output only. Only populated in person.metadata.sources for PROFILE sources.</summary>
        [JsonProperty("profileMetadata")]
        public virtual ProfileMetadata ProfileMetadata { get; set; }

        /// <summary>The source type (ACCOUNT, PROFILE, DOMAIN_PROFILE, CONTACT, OTHER_CONTACT, DOMAIN_CONTACT).</summary>
        [JsonProperty("type")]
        public virtual string Type { get; set; }

        /// <summary>Output only. Last update timestamp of this source. (RFC 3339 text, as sent.)</summary>
        [JsonProperty("updateTime")]
        public virtual string UpdateTimeRaw { get; set; }

        /// <summary>UpdateTimeRaw as a DateTimeOffset.</summary>
        [JsonIgnore]
        public virtual DateTimeOffset? UpdateTimeDateTimeOffset
        {
            get => Google.Apis.Util.Utilities.GetDateTimeOffsetFromString(UpdateTimeRaw);
            set => UpdateTimeRaw = Google.Apis.Util.Utilities.GetStringFromDateTimeOffset(value);
        }
    }

    /// <summary>The metadata about a profile.</summary>
    public class ProfileMetadata : Google.Apis.Requests.IDirectResponseSchema
    {
        /// <summary>Output only. The profile object type.</summary>
        [JsonProperty("objectType")]
        public virtual string ObjectType { get; set; }

        /// <summary>Output only. The user types.</summary>
        [JsonProperty("userTypes")]
        public virtual IList<string> UserTypes { get; set; }

        /// <summary>The ETag of the item.</summary>
        public virtual string ETag { get; set; }
    }

    /// <summary>Metadata about a field.</summary>
    public class FieldMetadata : Google.Apis.Requests.IDirectResponseSchema
    {
        /// <summary>Output only. True if the field is the primary field for all sources in the person.</summary>
        [JsonProperty("primary")]
        public virtual bool? Primary { get; set; }

        /// <summary>The source of the field.</summary>
        [JsonProperty("source")]
        public virtual Source Source { get; set; }

        /// <summary>True if the field is the primary field for the source.</summary>
        [JsonProperty("sourcePrimary")]
        public virtual bool? SourcePrimary { get; set; }

        /// <summary>Output only. True if the field is verified.</summary>
        [JsonProperty("verified")]
        public virtual bool? Verified { get; set; }

        /// <summary>The ETag of the item.</summary>
        public virtual string ETag { get; set; }
    }

    /// <summary>A whole or partial calendar date.</summary>
    public class Date : Google.Apis.Requests.IDirectResponseSchema
    {
        /// <summary>Day of the month (1-31), or 0 for a year/month only.</summary>
        [JsonProperty("day")]
        public virtual int? Day { get; set; }

        /// <summary>Month of the year (1-12), or 0 for a year only.</summary>
        [JsonProperty("month")]
        public virtual int? Month { get; set; }

        /// <summary>Year of the date (1-9999), or 0 for a date without a year.</summary>
        [JsonProperty("year")]
        public virtual int? Year { get; set; }

        /// <summary>The ETag of the item.</summary>
        public virtual string ETag { get; set; }
    }

    /// <summary>A person's physical address.</summary>
    public class Address : Google.Apis.Requests.IDirectResponseSchema
    {
        /// <summary>The city of the address.</summary>
        [JsonProperty("city")]
        public virtual string City { get; set; }

        /// <summary>The country of the address.</summary>
        [JsonProperty("country")]
        public virtual string Country { get; set; }

        /// <summary>The ISO 3166-1 alpha-2 country code of the address.</summary>
        [JsonProperty("countryCode")]
        public virtual string CountryCode { get; set; }

        /// <summary>The extended address; for example, the apartment number.</summary>
        [JsonProperty("extendedAddress")]
        public virtual string ExtendedAddress { get; set; }

        /// <summary>Output only. The type of the address translated and formatted.</summary>
        [JsonProperty("formattedType")]
        public virtual string FormattedType { get; set; }

        /// <summary>The unstructured value of the address.</summary>
        [JsonProperty("formattedValue")]
        public virtual string FormattedValue { get; set; }

        /// <summary>Metadata about the address.</summary>
        [JsonProperty("metadata")]
        public virtual FieldMetadata Metadata { get; set; }

        /// <summary>The P.O. box of the address.</summary>
        [JsonProperty("poBox")]
        public virtual string PoBox { get; set; }

        /// <summary>The postal code of the address.</summary>
        [JsonProperty("postalCode")]
        public virtual string PostalCode { get; set; }

        /// <summary>The region of the address; for example, the state or province.</summary>
        [JsonProperty("region")]
        public virtual string Region { get; set; }

        /// <summary>The street address.</summary>
        [JsonProperty("streetAddress")]
        public virtual string StreetAddress { get; set; }

        /// <summary>The type of the address: home, work, other or custom.</summary>
        [JsonProperty("type")]
        public virtual string Type { get; set; }

        /// <summary>The ETag of the item.</summary>
        public virtual string ETag { get; set; }
    }

    /// <summary>A person's age range.</summary>
    public class AgeRangeType : Google.Apis.Requests.IDirectResponseSchema
    {
        /// <summary>The age range.</summary>
        [JsonProperty("ageRange")]
        public virtual string AgeRange { get; set; }

        /// <summary>Metadata about the age range.</summary>
        [JsonProperty("metadata")]
        public virtual FieldMetadata Metadata { get; set; }

        /// <summary>The ETag of the item.</summary>
        public virtual string ETag { get; set; }
    }

    /// <summary>A person's short biography.</summary>
    public class Biography : Google.Apis.Requests.IDirectResponseSchema
    {
        /// <summary>The content type of the biography (TEXT_PLAIN, TEXT_HTML).</summary>
        [JsonProperty("contentType")]
        public virtual string ContentType { get; set; }

        /// <summary>Metadata about the biography.</summary>
        [JsonProperty("metadata")]
        public virtual FieldMetadata Metadata { get; set; }

        /// <summary>The short biography.</summary>
        [JsonProperty("value")]
        public virtual string Value { get; set; }

        /// <summary>The ETag of the item.</summary>
        public virtual string ETag { get; set; }
    }

    /// <summary>A person's birthday.</summary>
    public class Birthday : Google.Apis.Requests.IDirectResponseSchema
    {
        /// <summary>The structured date of the birthday.</summary>
        [JsonProperty("date")]
        public virtual Date Date { get; set; }

        /// <summary>Metadata about the birthday.</summary>
        [JsonProperty("metadata")]
        public virtual FieldMetadata Metadata { get; set; }

        /// <summary>Prefer to use the date field if set.</summary>
        [JsonProperty("text")]
        public virtual string Text { get; set; }

        /// <summary>The ETag of the item.</summary>
        public virtual string ETag { get; set; }
    }

    /// <summary>Deprecated: a person's bragging rights.</summary>
    public class BraggingRights : Google.Apis.Requests.IDirectResponseSchema
    {
        /// <summary>Metadata about the bragging rights.</summary>
        [JsonProperty("metadata")]
        public virtual FieldMetadata Metadata { get; set; }

        /// <summary>The bragging rights.</summary>
        [JsonProperty("value")]
        public virtual string Value { get; set; }

        /// <summary>The ETag of the item.</summary>
        public virtual string ETag { get; set; }
    }

    /// <summary>A person's calendar URL.</summary>
    public class CalendarUrl : Google.Apis.Requests.IDirectResponseSchema
    {
        /// <summary>Output only. The type of the calendar URL translated and formatted.</summary>
        [JsonProperty("formattedType")]
        public virtual string FormattedType { get; set; }

        /// <summary>Metadata about the calendar URL.</summary>
        [JsonProperty("metadata")]
        public virtual FieldMetadata Metadata { get; set; }

        /// <summary>The type of the calendar URL: home, availability, work or custom.</summary>
        [JsonProperty("type")]
        public virtual string Type { get; set; }

        /// <summary>The calendar URL.</summary>
        [JsonProperty("url")]
        public virtual string Url { get; set; }

        /// <summary>The ETag of the item.</summary>
        public virtual string ETag { get; set; }
    }

    /// <summary>Arbitrary client data populated by clients.</summary>
    public class ClientData : Google.Apis.Requests.IDirectResponseSchema
    {
        /// <summary>The client specified key of the client data.</summary>
        [JsonProperty("key")]
        public virtual string Key { get; set; }

        /// <summary>Metadata about the client data.</summary>
        [JsonProperty("metadata")]
        public virtual FieldMetadata Metadata { get; set; }

        /// <summary>The client specified value of the client data.</summary>
        [JsonProperty("value")]
        public virtual string Value { get; set; }

        /// <summary>The ETag of the item.</summary>
        public virtual string ETag { get; set; }
    }

    /// <summary>A person's cover photo.</summary>
    public class CoverPhoto : Google.Apis.Requests.IDirectResponseSchema
    {
        /// <summary>True if the cover photo is the default cover photo.</summary>
        [JsonProperty("default")]
        public virtual bool? Default__ { get; set; }

        /// <summary>Metadata about the cover photo.</summary>
        [JsonProperty("metadata")]
        public virtual FieldMetadata Metadata { get; set; }

        /// <summary>The URL of the cover photo.</summary>
        [JsonProperty("url")]
        public virtual string Url { get; set; }

        /// <summary>The ETag of the item.</summary>
        public virtual string ETag { get; set; }
    }

    /// <summary>A person's email address.</summary>
    public class EmailAddress : Google.Apis.Requests.IDirectResponseSchema
    {
        /// <summary>The display name of the email.</summary>
        [JsonProperty("displayName")]
        public virtual string DisplayName { get; set; }

        /// <summary>Output only. The type of the email address translated and formatted.</summary>
        [JsonProperty("formattedType")]
        public virtual string FormattedType { get; set; }

        /// <summary>Metadata about the email address.</summary>
        [JsonProperty("metadata")]
        public virtual FieldMetadata Metadata { get; set; }

        /// <summary>The type of the email address: home, work, other or custom.</summary>
        [JsonProperty("type")]
        public virtual string Type { get; set; }

        /// <summary>The email address.</summary>
        [JsonProperty("value")]
        public virtual string Value { get; set; }

        /// <summary>The ETag of the item.</summary>
        public virtual string ETag { get; set; }
    }

    /// <summary>An event related to the person.</summary>
    public class Event : Google.Apis.Requests.IDirectResponseSchema
    {
        /// <summary>The date of the event.</summary>
        [JsonProperty("date")]
        public virtual Date Date { get; set; }

        /// <summary>Output only. The type of the event translated and formatted.</summary>
        [JsonProperty("formattedType")]
        public virtual string FormattedType { get; set; }

        /// <summary>Metadata about the event.</summary>
        [JsonProperty("metadata")]
        public virtual FieldMetadata Metadata { get; set; }

        /// <summary>The type of the event: anniversary, other or custom.</summary>
        [JsonProperty("type")]
        public virtual string Type { get; set; }

        /// <summary>The ETag of the item.</summary>
        public virtual string ETag { get; set; }
    }

    /// <summary>An identifier from an external entity related to the person.</summary>
    public class ExternalId : Google.Apis.Requests.IDirectResponseSchema
    {
        /// <summary>Output only. The type of the event translated and formatted.</summary>
        [JsonProperty("formattedType")]
        public virtual string FormattedType { get; set; }

        /// <summary>Metadata about the external ID.</summary>
        [JsonProperty("metadata")]
        public virtual FieldMetadata Metadata { get; set; }

        /// <summary>The type of the external ID.</summary>
        [JsonProperty("type")]
        public virtual string Type { get; set; }

        /// <summary>The value of the external ID.</summary>
        [JsonProperty("value")]
        public virtual string Value { get; set; }

        /// <summary>The ETag of the item.</summary>
        public virtual string ETag { get; set; }
    }

    /// <summary>The name that should be used to sort the person in a list.</summary>
    public class FileAs : Google.Apis.Requests.IDirectResponseSchema
    {
        /// <summary>Metadata about the file-as.</summary>
        [JsonProperty("metadata")]
        public virtual FieldMetadata Metadata { get; set; }

        /// <summary>The file-as value.</summary>
        [JsonProperty("value")]
        public virtual string Value { get; set; }

        /// <summary>The ETag of the item.</summary>
        public virtual string ETag { get; set; }
    }

    /// <summary>A person's gender.</summary>
    public class Gender : Google.Apis.Requests.IDirectResponseSchema
    {
        /// <summary>Free form text field for pronouns.</summary>
        [JsonProperty("addressMeAs")]
        public virtual string AddressMeAs { get; set; }

        /// <summary>Output only. The value of the gender translated and formatted.</summary>
        [JsonProperty("formattedValue")]
        public virtual string FormattedValue { get; set; }

        /// <summary>Metadata about the gender.</summary>
        [JsonProperty("metadata")]
        public virtual FieldMetadata Metadata { get; set; }

        /// <summary>The gender: male, female, unspecified or custom.</summary>
        [JsonProperty("value")]
        public virtual string Value { get; set; }

        /// <summary>The ETag of the item.</summary>
        public virtual string ETag { get; set; }
    }

    /// <summary>A person's instant messaging client.</summary>
    public class ImClient : Google.Apis.Requests.IDirectResponseSchema
    {
        /// <summary>Output only. The protocol of the IM client formatted.</summary>
        [JsonProperty("formattedProtocol")]
        public virtual string FormattedProtocol { get; set; }

        /// <summary>Output only. The type of the IM client translated and formatted.</summary>
        [JsonProperty("formattedType")]
        public virtual string FormattedType { get; set; }

        /// <summary>Metadata about the IM client.</summary>
        [JsonProperty("metadata")]
        public virtual FieldMetadata Metadata { get; set; }

        /// <summary>The protocol of the IM client.</summary>
        [JsonProperty("protocol")]
        public virtual string Protocol { get; set; }

        /// <summary>The type of the IM client: home, work, other or custom.</summary>
        [JsonProperty("type")]
        public virtual string Type { get; set; }

        /// <summary>The user name used in the IM client.</summary>
        [JsonProperty("username")]
        public virtual string Username { get; set; }

        /// <summary>The ETag of the item.</summary>
        public virtual string ETag { get; set; }
    }

    /// <summary>One of the person's interests.</summary>
    public class Interest : Google.Apis.Requests.IDirectResponseSchema
    {
        /// <summary>Metadata about the interest.</summary>
        [JsonProperty("metadata")]
        public virtual FieldMetadata Metadata { get; set; }

        /// <summary>The interest.</summary>
        [JsonProperty("value")]
        public virtual string Value { get; set; }

        /// <summary>The ETag of the item.</summary>
        public virtual string ETag { get; set; }
    }

    /// <summary>A person's locale preference.</summary>
    public class Locale : Google.Apis.Requests.IDirectResponseSchema
    {
        /// <summary>Metadata about the locale.</summary>
        [JsonProperty("metadata")]
        public virtual FieldMetadata Metadata { get; set; }

        /// <summary>The well-formed IETF BCP 47 language tag.</summary>
        [JsonProperty("value")]
        public virtual string Value { get; set; }

        /// <summary>The ETag of the item.</summary>
        public virtual string ETag { get; set; }
    }

    /// <summary>A person's location.</summary>
    public class Location : Google.Apis.Requests.IDirectResponseSchema
    {
        /// <summary>The building identifier.</summary>
        [JsonProperty("buildingId")]
        public virtual string BuildingId { get; set; }

        /// <summary>Whether the location is the current location.</summary>
        [JsonProperty("current")]
        public virtual bool? Current { get; set; }

        /// <summary>The individual desk location.</summary>
        [JsonProperty("deskCode")]
        public virtual string DeskCode { get; set; }

        /// <summary>The floor name or number.</summary>
        [JsonProperty("floor")]
        public virtual string Floor { get; set; }

        /// <summary>The floor section in floor_name.</summary>
        [JsonProperty("floorSection")]
        public virtual string FloorSection { get; set; }

        /// <summary>Metadata about the location.</summary>
        [JsonProperty("metadata")]
        public virtual FieldMetadata Metadata { get; set; }

        /// <summary>The type of the location: desk, grewUp or custom.</summary>
        [JsonProperty("type")]
        public virtual string Type { get; set; }

        /// <summary>The free-form value of the location.</summary>
        [JsonProperty("value")]
        public virtual string Value { get; set; }

        /// <summary>The ETag of the item.</summary>
        public virtual string ETag { get; set; }
    }

    /// <summary>A person's membership in a group.</summary>
    public class Membership : Google.Apis.Requests.IDirectResponseSchema
    {
        /// <summary>The contact group membership.</summary>
        [JsonProperty("contactGroupMembership")]
        public virtual ContactGroupMembership ContactGroupMembership { get; set; }

        /// <summary>Output only. The domain membership.</summary>
        [JsonProperty("domainMembership")]
        public virtual DomainMembership DomainMembership { get; set; }

        /// <summary>Metadata about the membership.</summary>
        [JsonProperty("metadata")]
        public virtual FieldMetadata Metadata { get; set; }

        /// <summary>The ETag of the item.</summary>
        public virtual string ETag { get; set; }
    }

    /// <summary>A Google contact group membership.</summary>
    public class ContactGroupMembership : Google.Apis.Requests.IDirectResponseSchema
    {
        /// <summary>Output only. Deprecated: the contact group ID.</summary>
        [JsonProperty("contactGroupId")]
        public virtual string ContactGroupId { get; set; }

        /// <summary>The resource name for the contact group, contactGroups/<id>.</summary>
        [JsonProperty("contactGroupResourceName")]
        public virtual string ContactGroupResourceName { get; set; }

        /// <summary>The ETag of the item.</summary>
        public virtual string ETag { get; set; }
    }

    /// <summary>A G Suite Domain membership.</summary>
    public class DomainMembership : Google.Apis.Requests.IDirectResponseSchema
    {
        /// <summary>True if the person is in the viewer's G Suite domain.</summary>
        [JsonProperty("inViewerDomain")]
        public virtual bool? InViewerDomain { get; set; }

        /// <summary>The ETag of the item.</summary>
        public virtual string ETag { get; set; }
    }

    /// <summary>A person's miscellaneous keyword.</summary>
    public class MiscKeyword : Google.Apis.Requests.IDirectResponseSchema
    {
        /// <summary>Output only. The type of the miscellaneous keyword translated and formatted.</summary>
        [JsonProperty("formattedType")]
        public virtual string FormattedType { get; set; }

        /// <summary>Metadata about the miscellaneous keyword.</summary>
        [JsonProperty("metadata")]
        public virtual FieldMetadata Metadata { get; set; }

        /// <summary>The miscellaneous keyword type.</summary>
        [JsonProperty("type")]
        public virtual string Type { get; set; }

        /// <summary>The value of the miscellaneous keyword.</summary>
        [JsonProperty("value")]
        public virtual string Value { get; set; }

        /// <summary>The ETag of the item.</summary>
        public virtual string ETag { get; set; }
    }

    /// <summary>A person's name. displayName and displayNameLastFirst are worked out by the server from the other parts.</summary>
    public class Name : Google.Apis.Requests.IDirectResponseSchema
    {
        /// <summary>Output only. The display name formatted according to the locale.</summary>
        [JsonProperty("displayName")]
        public virtual string DisplayName { get; set; }

        /// <summary>Output only. The display name with the last name first.</summary>
        [JsonProperty("displayNameLastFirst")]
        public virtual string DisplayNameLastFirst { get; set; }

        /// <summary>The family name.</summary>
        [JsonProperty("familyName")]
        public virtual string FamilyName { get; set; }

        /// <summary>The given name.</summary>
        [JsonProperty("givenName")]
        public virtual string GivenName { get; set; }

        /// <summary>The honorific prefixes, such as Mrs. or Dr.</summary>
        [JsonProperty("honorificPrefix")]
        public virtual string HonorificPrefix { get; set; }

        /// <summary>The honorific suffixes, such as Jr.</summary>
        [JsonProperty("honorificSuffix")]
        public virtual string HonorificSuffix { get; set; }

        /// <summary>Metadata about the name.</summary>
        [JsonProperty("metadata")]
        public virtual FieldMetadata Metadata { get; set; }

        /// <summary>The middle name(s).</summary>
        [JsonProperty("middleName")]
        public virtual string MiddleName { get; set; }

        /// <summary>The family name spelled as it sounds.</summary>
        [JsonProperty("phoneticFamilyName")]
        public virtual string PhoneticFamilyName { get; set; }

        /// <summary>The full name spelled as it sounds.</summary>
        [JsonProperty("phoneticFullName")]
        public virtual string PhoneticFullName { get; set; }

        /// <summary>The given name spelled as it sounds.</summary>
        [JsonProperty("phoneticGivenName")]
        public virtual string PhoneticGivenName { get; set; }

        /// <summary>The honorific prefixes spelled as they sound.</summary>
        [JsonProperty("phoneticHonorificPrefix")]
        public virtual string PhoneticHonorificPrefix { get; set; }

        /// <summary>The honorific suffixes spelled as they sound.</summary>
        [JsonProperty("phoneticHonorificSuffix")]
        public virtual string PhoneticHonorificSuffix { get; set; }

        /// <summary>The middle name(s) spelled as they sound.</summary>
        [JsonProperty("phoneticMiddleName")]
        public virtual string PhoneticMiddleName { get; set; }

        /// <summary>The free form name value.</summary>
        [JsonProperty("unstructuredName")]
        public virtual string UnstructuredName { get; set; }

        /// <summary>The ETag of the item.</summary>
        public virtual string ETag { get; set; }
    }

    /// <summary>A person's nickname.</summary>
    public class Nickname : Google.Apis.Requests.IDirectResponseSchema
    {
        /// <summary>Metadata about the nickname.</summary>
        [JsonProperty("metadata")]
        public virtual FieldMetadata Metadata { get; set; }

        /// <summary>The type of the nickname.</summary>
        [JsonProperty("type")]
        public virtual string Type { get; set; }

        /// <summary>The nickname.</summary>
        [JsonProperty("value")]
        public virtual string Value { get; set; }

        /// <summary>The ETag of the item.</summary>
        public virtual string ETag { get; set; }
    }

    /// <summary>A person's occupation.</summary>
    public class Occupation : Google.Apis.Requests.IDirectResponseSchema
    {
        /// <summary>Metadata about the occupation.</summary>
        [JsonProperty("metadata")]
        public virtual FieldMetadata Metadata { get; set; }

        /// <summary>The occupation; for example, carpenter.</summary>
        [JsonProperty("value")]
        public virtual string Value { get; set; }

        /// <summary>The ETag of the item.</summary>
        public virtual string ETag { get; set; }
    }

    /// <summary>A person's past or current organization.</summary>
    public class Organization : Google.Apis.Requests.IDirectResponseSchema
    {
        /// <summary>The person's cost center at the organization.</summary>
        [JsonProperty("costCenter")]
        public virtual string CostCenter { get; set; }

        /// <summary>True if the organization is the person's current organization.</summary>
        [JsonProperty("current")]
        public virtual bool? Current { get; set; }

        /// <summary>The person's department at the organization.</summary>
        [JsonProperty("department")]
        public virtual string Department { get; set; }

        /// <summary>The domain name associated with the organization.</summary>
        [JsonProperty("domain")]
        public virtual string Domain { get; set; }

        /// <summary>The end date when the person left the organization.</summary>
        [JsonProperty("endDate")]
        public virtual Date EndDate { get; set; }

        /// <summary>Output only. The type of the organization translated and formatted.</summary>
        [JsonProperty("formattedType")]
        public virtual string FormattedType { get; set; }

        /// <summary>The person's full-time equivalent millipercent within the organization.</summary>
        [JsonProperty("fullTimeEquivalentMillipercent")]
        public virtual int? FullTimeEquivalentMillipercent { get; set; }

        /// <summary>The person's job description at the organization.</summary>
        [JsonProperty("jobDescription")]
        public virtual string JobDescription { get; set; }

        /// <summary>The location of the organization office the person works at.</summary>
        [JsonProperty("location")]
        public virtual string Location { get; set; }

        /// <summary>Metadata about the organization.</summary>
        [JsonProperty("metadata")]
        public virtual FieldMetadata Metadata { get; set; }

        /// <summary>The name of the organization.</summary>
        [JsonProperty("name")]
        public virtual string Name { get; set; }

        /// <summary>The phonetic name of the organization.</summary>
        [JsonProperty("phoneticName")]
        public virtual string PhoneticName { get; set; }

        /// <summary>The start date when the person joined the organization.</summary>
        [JsonProperty("startDate")]
        public virtual Date StartDate { get; set; }

        /// <summary>The symbol associated with the organization.</summary>
        [JsonProperty("symbol")]
        public virtual string Symbol { get; set; }

        /// <summary>The person's job title at the organization.</summary>
        [JsonProperty("title")]
        public virtual string Title { get; set; }

        /// <summary>The type of the organization: work, school or custom.</summary>
        [JsonProperty("type")]
        public virtual string Type { get; set; }

        /// <summary>The ETag of the item.</summary>
        public virtual string ETag { get; set; }
    }

    /// <summary>A person's phone number.</summary>
    public class PhoneNumber : Google.Apis.Requests.IDirectResponseSchema
    {
        /// <summary>Output only. The canonicalized ITU-T E.164 form of the phone number.</summary>
        [JsonProperty("canonicalForm")]
        public virtual string CanonicalForm { get; set; }

        /// <summary>Output only. The type of the phone number translated and formatted.</summary>
        [JsonProperty("formattedType")]
        public virtual string FormattedType { get; set; }

        /// <summary>Metadata about the phone number.</summary>
        [JsonProperty("metadata")]
        public virtual FieldMetadata Metadata { get; set; }

        /// <summary>The type of the phone number: home, work, mobile, homeFax, workFax, otherFax, pager, workMobile, workPager, main, googleVoice, other or custom.</summary>
        [JsonProperty("type")]
        public virtual string Type { get; set; }

        /// <summary>The phone number.</summary>
        [JsonProperty("value")]
        public virtual string Value { get; set; }

        /// <summary>The ETag of the item.</summary>
        public virtual string ETag { get; set; }
    }

    /// <summary>A person's photo.</summary>
    public class Photo : Google.Apis.Requests.IDirectResponseSchema
    {
        /// <summary>True if the photo is a default photo.</summary>
        [JsonProperty("default")]
        public virtual bool? Default__ { get; set; }

        /// <summary>Metadata about the photo.</summary>
        [JsonProperty("metadata")]
        public virtual FieldMetadata Metadata { get; set; }

        /// <summary>The URL of the photo.</summary>
        [JsonProperty("url")]
        public virtual string Url { get; set; }

        /// <summary>The ETag of the item.</summary>
        public virtual string ETag { get; set; }
    }

    /// <summary>A person's relation to another person.</summary>
    public class Relation : Google.Apis.Requests.IDirectResponseSchema
    {
        /// <summary>Output only. The type of the relation translated and formatted.</summary>
        [JsonProperty("formattedType")]
        public virtual string FormattedType { get; set; }

        /// <summary>Metadata about the relation.</summary>
        [JsonProperty("metadata")]
        public virtual FieldMetadata Metadata { get; set; }

        /// <summary>The name of the other person this relation refers to.</summary>
        [JsonProperty("person")]
        public virtual string Person { get; set; }

        /// <summary>The person's relation to the other person.</summary>
        [JsonProperty("type")]
        public virtual string Type { get; set; }

        /// <summary>The ETag of the item.</summary>
        public virtual string ETag { get; set; }
    }

    /// <summary>Deprecated: a person's relationship interest.</summary>
    public class RelationshipInterest : Google.Apis.Requests.IDirectResponseSchema
    {
        /// <summary>Output only.</summary>
        [JsonProperty("formattedValue")]
        public virtual string FormattedValue { get; set; }

        /// <summary>Metadata about the relationship interest.</summary>
        [JsonProperty("metadata")]
        public virtual FieldMetadata Metadata { get; set; }

        /// <summary>The kind of relationship the person is looking for.</summary>
        [JsonProperty("value")]
        public virtual string Value { get; set; }

        /// <summary>The ETag of the item.</summary>
        public virtual string ETag { get; set; }
    }

    /// <summary>Deprecated: a person's relationship status.</summary>
    public class RelationshipStatus : Google.Apis.Requests.IDirectResponseSchema
    {
        /// <summary>Output only.</summary>
        [JsonProperty("formattedValue")]
        public virtual string FormattedValue { get; set; }

        /// <summary>Metadata about the relationship status.</summary>
        [JsonProperty("metadata")]
        public virtual FieldMetadata Metadata { get; set; }

        /// <summary>The relationship status.</summary>
        [JsonProperty("value")]
        public virtual string Value { get; set; }

        /// <summary>The ETag of the item.</summary>
        public virtual string ETag { get; set; }
    }

    /// <summary>Deprecated: a person's past or current residence.</summary>
    public class Residence : Google.Apis.Requests.IDirectResponseSchema
    {
        /// <summary>True if the residence is the person's current residence.</summary>
        [JsonProperty("current")]
        public virtual bool? Current { get; set; }

        /// <summary>Metadata about the residence.</summary>
        [JsonProperty("metadata")]
        public virtual FieldMetadata Metadata { get; set; }

        /// <summary>The address of the residence.</summary>
        [JsonProperty("value")]
        public virtual string Value { get; set; }

        /// <summary>The ETag of the item.</summary>
        public virtual string ETag { get; set; }
    }

    /// <summary>A person's SIP address.</summary>
    public class SipAddress : Google.Apis.Requests.IDirectResponseSchema
    {
        /// <summary>Output only. The type of the SIP address translated and formatted.</summary>
        [JsonProperty("formattedType")]
        public virtual string FormattedType { get; set; }

        /// <summary>Metadata about the SIP address.</summary>
        [JsonProperty("metadata")]
        public virtual FieldMetadata Metadata { get; set; }

        /// <summary>The type of the SIP address: home, work, mobile, other or custom.</summary>
        [JsonProperty("type")]
        public virtual string Type { get; set; }

        /// <summary>The SIP address in the RFC 3261 19.1 SIP URI format.</summary>
        [JsonProperty("value")]
        public virtual string Value { get; set; }

        /// <summary>The ETag of the item.</summary>
        public virtual string ETag { get; set; }
    }

    /// <summary>A skill that the person has.</summary>
    public class Skill : Google.Apis.Requests.IDirectResponseSchema
    {
        /// <summary>Metadata about the skill.</summary>
        [JsonProperty("metadata")]
        public virtual FieldMetadata Metadata { get; set; }

        /// <summary>The skill.</summary>
        [JsonProperty("value")]
        public virtual string Value { get; set; }

        /// <summary>The ETag of the item.</summary>
        public virtual string ETag { get; set; }
    }

    /// <summary>Deprecated: a brief one-line description of the person.</summary>
    public class Tagline : Google.Apis.Requests.IDirectResponseSchema
    {
        /// <summary>Metadata about the tagline.</summary>
        [JsonProperty("metadata")]
        public virtual FieldMetadata Metadata { get; set; }

        /// <summary>The tagline.</summary>
        [JsonProperty("value")]
        public virtual string Value { get; set; }

        /// <summary>The ETag of the item.</summary>
        public virtual string ETag { get; set; }
    }

    /// <summary>A person's associated URLs.</summary>
    public class Url : Google.Apis.Requests.IDirectResponseSchema
    {
        /// <summary>Output only. The type of the URL translated and formatted.</summary>
        [JsonProperty("formattedType")]
        public virtual string FormattedType { get; set; }

        /// <summary>Metadata about the URL.</summary>
        [JsonProperty("metadata")]
        public virtual FieldMetadata Metadata { get; set; }

        /// <summary>The type of the URL: home, work, blog, profile, homePage, ftp, reservations, appInstallPage or custom.</summary>
        [JsonProperty("type")]
        public virtual string Type { get; set; }

        /// <summary>The URL.</summary>
        [JsonProperty("value")]
        public virtual string Value { get; set; }

        /// <summary>The ETag of the item.</summary>
        public virtual string ETag { get; set; }
    }

    /// <summary>Arbitrary user data that is populated by the end users.</summary>
    public class UserDefined : Google.Apis.Requests.IDirectResponseSchema
    {
        /// <summary>The end user specified key of the user defined data.</summary>
        [JsonProperty("key")]
        public virtual string Key { get; set; }

        /// <summary>Metadata about the user defined data.</summary>
        [JsonProperty("metadata")]
        public virtual FieldMetadata Metadata { get; set; }

        /// <summary>The end user specified value of the user defined data.</summary>
        [JsonProperty("value")]
        public virtual string Value { get; set; }

        /// <summary>The ETag of the item.</summary>
        public virtual string ETag { get; set; }
    }

    /// <summary>A wrapper that contains the person data to populate a newly created source.</summary>
    public class ContactToCreate : Google.Apis.Requests.IDirectResponseSchema
    {
        /// <summary>Required. The person data to populate a newly created source.</summary>
        [JsonProperty("contactPerson")]
        public virtual Person ContactPerson { get; set; }

        /// <summary>The ETag of the item.</summary>
        public virtual string ETag { get; set; }
    }

    /// <summary>A request to create a batch of contacts.</summary>
    public class BatchCreateContactsRequest : Google.Apis.Requests.IDirectResponseSchema
    {
        /// <summary>Required. The contact to create. Allows up to 200 contacts in a single request.</summary>
        [JsonProperty("contacts")]
        public virtual IList<ContactToCreate> Contacts { get; set; }

        /// <summary>Required. A field mask to restrict which fields on each person are returned (comma-separated person field names).</summary>
        [JsonProperty("readMask")]
        public virtual object ReadMask { get; set; }

        /// <summary>Optional. A mask of what source types to return. Defaults to READ_SOURCE_TYPE_CONTACT and READ_SOURCE_TYPE_PROFILE if not set.</summary>
        [JsonProperty("sources")]
        public virtual IList<string> Sources { get; set; }

        /// <summary>The ETag of the item.</summary>
        public virtual string ETag { get; set; }
    }

    /// <summary>If not successful, returns BatchCreateContactsErrorDetails which contains a list of errors for each invalid contact.</summary>
    public class BatchCreateContactsResponse : Google.Apis.Requests.IDirectResponseSchema
    {
        /// <summary>The contacts that were created, unless the request read_mask is empty.</summary>
        [JsonProperty("createdPeople")]
        public virtual IList<PersonResponse> CreatedPeople { get; set; }

        /// <summary>The ETag of the item.</summary>
        public virtual string ETag { get; set; }
    }

    /// <summary>The response for a single person.</summary>
    public class PersonResponse : Google.Apis.Requests.IDirectResponseSchema
    {
        /// <summary>Deprecated (see status). The HTTP status code of the person request.</summary>
        [JsonProperty("httpStatusCode")]
        public virtual int? HttpStatusCode { get; set; }

        /// <summary>The person.</summary>
        [JsonProperty("person")]
        public virtual Person Person { get; set; }

        /// <summary>The original requested resource name.</summary>
        [JsonProperty("requestedResourceName")]
        public virtual string RequestedResourceName { get; set; }

        /// <summary>The status of the response.</summary>
        [JsonProperty("status")]
        public virtual Status Status { get; set; }

        /// <summary>The ETag of the item.</summary>
        public virtual string ETag { get; set; }
    }

    /// <summary>The Status type defines a logical error model.</summary>
    public class Status : Google.Apis.Requests.IDirectResponseSchema
    {
        /// <summary>The status code (a google.rpc.Code value).</summary>
        [JsonProperty("code")]
        public virtual int? Code { get; set; }

        /// <summary>A list of messages that carry the error details.</summary>
        [JsonProperty("details")]
        public virtual IList<IDictionary<string, object>> Details { get; set; }

        /// <summary>A developer-facing error message, in English.</summary>
        [JsonProperty("message")]
        public virtual string Message { get; set; }

        /// <summary>The ETag of the item.</summary>
        public virtual string ETag { get; set; }
    }

    /// <summary>A request to update an existing contact's photo.</summary>
    public class UpdateContactPhotoRequest : Google.Apis.Requests.IDirectResponseSchema
    {
        /// <summary>Optional. A field mask to restrict which fields on the person are returned (comma-separated person field names). Defaults to empty, which skips the post mutate get.</summary>
        [JsonProperty("personFields")]
        public virtual object PersonFields { get; set; }

        /// <summary>Required. Raw photo bytes, base64 encoded.</summary>
        [JsonProperty("photoBytes")]
        public virtual string PhotoBytes { get; set; }

        /// <summary>Optional. A mask of what source types to return.</summary>
        [JsonProperty("sources")]
        public virtual IList<string> Sources { get; set; }

        /// <summary>The ETag of the item.</summary>
        public virtual string ETag { get; set; }
    }

    /// <summary>The response for updating a contact's photo.</summary>
    public class UpdateContactPhotoResponse : Google.Apis.Requests.IDirectResponseSchema
    {
        /// <summary>The updated person, if person_fields is set in the UpdateContactPhotoRequest; otherwise this will be unset.</summary>
        [JsonProperty("person")]
        public virtual Person Person { get; set; }

        /// <summary>The ETag of the item.</summary>
        public virtual string ETag { get; set; }
    }

    /// <summary>The response to a request for the authenticated user's connections.</summary>
    public class ListConnectionsResponse : Google.Apis.Requests.IDirectResponseSchema
    {
        /// <summary>The list of people that the requestor is connected to.</summary>
        [JsonProperty("connections")]
        public virtual IList<Person> Connections { get; set; }

        /// <summary>A token, which can be sent as page_token to retrieve the next page. If this field is omitted, there are no subsequent pages.</summary>
        [JsonProperty("nextPageToken")]
        public virtual string NextPageToken { get; set; }

        /// <summary>A token, which can be sent as sync_token to retrieve changes since the last request (not issued by this stand-in).</summary>
        [JsonProperty("nextSyncToken")]
        public virtual string NextSyncToken { get; set; }

        /// <summary>The total number of items in the list without pagination.</summary>
        [JsonProperty("totalItems")]
        public virtual int? TotalItems { get; set; }

        /// <summary>Deprecated (use totalItems). The total number of people in the list without pagination.</summary>
        [JsonProperty("totalPeople")]
        public virtual int? TotalPeople { get; set; }

        /// <summary>The ETag of the item.</summary>
        public virtual string ETag { get; set; }
    }

    /// <summary>A generic empty message.</summary>
    public class Empty : Google.Apis.Requests.IDirectResponseSchema
    {
        /// <summary>The ETag of the item.</summary>
        public virtual string ETag { get; set; }
    }
}
