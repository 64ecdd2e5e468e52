// Stands in for the data classes of the Google Calendar v3 client library
// (Google.Apis.Calendar.v3.Data): plain objects with the members the program uses, named and
// serialised (Newtonsoft.Json) like the Calendar API's JSON.
using System;
using System.Collections.Generic;
using Newtonsoft.Json;

namespace Google.Apis.Calendar.v3.Data
{
    /// <summary>A calendar (its own properties, the same for every user).</summary>
    public class Calendar
    {
        [JsonProperty("id")] public virtual string Id { get; set; }
        [JsonProperty("summary")] public virtual string Summary { get; set; }
        [JsonProperty("description")] public virtual string Description { get; set; }
        [JsonProperty("location")] public virtual string Location { get; set; }
        [JsonProperty("timeZone")] public virtual string TimeZone { get; set; }
        [JsonProperty("kind")] public virtual string Kind { get; set; }
        [JsonProperty("etag")] public virtual string ETag { get; set; }
    }

    /// <summary>A calendar in the user's calendar list.</summary>
    public class CalendarListEntry
    {
        [JsonProperty("id")] public virtual string Id { get; set; }
        [JsonProperty("summary")] public virtual string Summary { get; set; }
        [JsonProperty("summaryOverride")] public virtual string SummaryOverride { get; set; }
        [JsonProperty("description")] public virtual string Description { get; set; }
        /// <summary>"freeBusyReader", "reader", "writer" or "owner".</summary>
        [JsonProperty("accessRole")] public virtual string AccessRole { get; set; }
        [JsonProperty("timeZone")] public virtual string TimeZone { get; set; }
        [JsonProperty("primary")] public virtual bool? Primary { get; set; }
        [JsonProperty("deleted")] public virtual bool? Deleted { get; set; }
        [JsonProperty("hidden")] public virtual bool? Hidden { get; set; }
        [JsonProperty("kind")] public virtual string Kind { get; set; }
        [JsonProperty("etag")] public virtual string ETag { get; set; }
    }

    /// <summary>A page of the calendar list.</summary>
    public class CalendarList
    {
        [JsonProperty("items")] public virtual IList<CalendarListEntry> Items { get; set; }
        [JsonProperty("nextPageToken")] public virtual string NextPageToken { get; set; }
        [JsonProperty("kind")] public virtual string Kind { get; set; }
        [JsonProperty("etag")] public virtual string ETag { get; set; }
    }

    /// <summary>A user setting (e.g. "timezone").</summary>
    public class Setting
    {
        [JsonProperty("id")] public virtual string Id { get; set; }
        [JsonProperty("value")] public virtual string Value { get; set; }
        [JsonProperty("kind")] public virtual string Kind { get; set; }
        [JsonProperty("etag")] public virtual string ETag { get; set; }
    }

    /// <summary>A page of events of one calendar.</summary>
    public class Events
    {
        [JsonProperty("items")] public virtual IList<Event> Items { get; set; }
        [JsonProperty("nextPageToken")] public virtual string NextPageToken { get; set; }
        /// <summary>Only on the last page.</summary>
        [JsonProperty("nextSyncToken")] public virtual string NextSyncToken { get; set; }
        [JsonProperty("summary")] public virtual string Summary { get; set; }
        [JsonProperty("description")] public virtual string Description { get; set; }
        [JsonProperty("timeZone")] public virtual string TimeZone { get; set; }
        [JsonProperty("accessRole")] public virtual string AccessRole { get; set; }
        /// <summary>Last change of the calendar (UTC).</summary>
        [JsonProperty("updated")] public virtual DateTime? Updated { get; set; }
        [JsonProperty("kind")] public virtual string Kind { get; set; }
        [JsonProperty("etag")] public virtual string ETag { get; set; }
    }

    /// <summary>A calendar event.</summary>
    public class Event
    {
        [JsonProperty("id")] public virtual string Id { get; set; }
        /// <summary>"confirmed", "tentative" or "cancelled".</summary>
        [JsonProperty("status")] public virtual string Status { get; set; }
        [JsonProperty("summary")] public virtual string Summary { get; set; }
        [JsonProperty("description")] public virtual string Description { get; set; }
        [JsonProperty("location")] public virtual string Location { get; set; }
        /// <summary>"default", "public", "private" or "confidential".</summary>
        [JsonProperty("visibility")] public virtual string Visibility { get; set; }
        /// <summary>"opaque" or "transparent".</summary>
        [JsonProperty("transparency")] public virtual string Transparency { get; set; }
        [JsonProperty("iCalUID")] public virtual string ICalUID { get; set; }
        /// <summary>Id of the series, for an instance of a recurring event.</summary>
        [JsonProperty("recurringEventId")] public virtual string RecurringEventId { get; set; }
        [JsonProperty("start")] public virtual EventDateTime Start { get; set; }
        [JsonProperty("end")] public virtual EventDateTime End { get; set; }
        /// <summary>Start of an instance as the series places it.</summary>
        [JsonProperty("originalStartTime")] public virtual EventDateTime OriginalStartTime { get; set; }
        /// <summary>RRULE, RDATE and EXDATE lines (RFC 5545).</summary>
        [JsonProperty("recurrence")] public virtual IList<string> Recurrence { get; set; }
        [JsonProperty("attendees")] public virtual IList<EventAttendee> Attendees { get; set; }
        [JsonProperty("reminders")] public virtual RemindersData Reminders { get; set; }
        [JsonProperty("privateCopy")] public virtual bool? PrivateCopy { get; set; }
        [JsonProperty("guestsCanModify")] public virtual bool? GuestsCanModify { get; set; }
        [JsonProperty("guestsCanInviteOthers")] public virtual bool? GuestsCanInviteOthers { get; set; }
        [JsonProperty("guestsCanSeeOtherGuests")] public virtual bool? GuestsCanSeeOtherGuests { get; set; }
        [JsonProperty("sequence")] public virtual int? Sequence { get; set; }
        /// <summary>Last change on the server (UTC, milliseconds).</summary>
        [JsonProperty("updated")] public virtual DateTime? Updated { get; set; }
        /// <summary>Creation on the server (UTC, milliseconds).</summary>
        [JsonProperty("created")] public virtual DateTime? Created { get; set; }
        [JsonProperty("organizer")] public virtual OrganizerData Organizer { get; set; }
        [JsonProperty("creator")] public virtual CreatorData Creator { get; set; }
        [JsonProperty("extendedProperties")] public virtual ExtendedPropertiesData ExtendedProperties { get; set; }
        [JsonProperty("htmlLink")] public virtual string HtmlLink { get; set; }
        [JsonProperty("kind")] public virtual string Kind { get; set; }
        [JsonProperty("etag")] public virtual string ETag { get; set; }

        /// <summary>Reminders of the event.</summary>
        public class RemindersData
        {
            [JsonProperty("overrides")] public virtual IList<EventReminder> Overrides { get; set; }
            [JsonProperty("useDefault")] public virtual bool? UseDefault { get; set; }
        }

        /// <summary>The organizer (the calendar for events created in it).</summary>
        public class OrganizerData
        {
            [JsonProperty("id")] public virtual string Id { get; set; }
            [JsonProperty("email")] public virtual string Email { get; set; }
            [JsonProperty("displayName")] public virtual string DisplayName { get; set; }
            [JsonProperty("self")] public virtual bool? Self { get; set; }
        }

        /// <summary>The account that created the event.</summary>
        public class CreatorData
        {
            [JsonProperty("id")] public virtual string Id { get; set; }
            [JsonProperty("email")] public virtual string Email { get; set; }
            [JsonProperty("displayName")] public virtual string DisplayName { get; set; }
            [JsonProperty("self")] public virtual bool? Self { get; set; }
        }

        /// <summary>Name/value pairs kept with the event.</summary>
        public class ExtendedPropertiesData
        {
            /// <summary>Seen only in this calendar's copy of the event.</summary>
            [JsonProperty("private")] public virtual IDictionary<string, string> Private__ { get; set; }
            /// <summary>Seen in every attendee's copy.</summary>
            [JsonProperty("shared")] public virtual IDictionary<string, string> Shared { get; set; }
        }
    }

    /// <summary>Start or end of an event: Date (yyyy-MM-dd) for all-day events, else DateTime.</summary>
    public class EventDateTime
    {
        [JsonProperty("date")] public virtual string Date { get; set; }
        /// <summary>
        /// Given: UTC or local kind as is; unspecified kind is a wall time in TimeZone (or the
        /// calendar's zone). Returned: local kind.
        /// </summary>
        [JsonProperty("dateTime")] public virtual DateTime? DateTime { get; set; }
        /// <summary>IANA zone name, e.g. "Europe/Berlin" (required for recurring events).</summary>
        [JsonProperty("timeZone")] public virtual string TimeZone { get; set; }
    }

    /// <summary>A guest of an event.</summary>
    public class EventAttendee
    {
        [JsonProperty("id")] public virtual string Id { get; set; }
        [JsonProperty("email")] public virtual string Email { get; set; }
        [JsonProperty("displayName")] public virtual string DisplayName { get; set; }
        /// <summary>"needsAction", "declined", "tentative" or "accepted".</summary>
        [JsonProperty("responseStatus")] public virtual string ResponseStatus { get; set; }
        [JsonProperty("organizer")] public virtual bool? Organizer { get; set; }
        [JsonProperty("self")] public virtual bool? Self { get; set; }
        [JsonProperty("optional")] public virtual bool? Optional { get; set; }
        [JsonProperty("resource")] public virtual bool? Resource { get; set; }
        [JsonProperty("comment")] public virtual string Comment { get; set; }
        [JsonProperty("additionalGuests")] public virtual int? AdditionalGuests { get; set; }
    }

    /// <summary>A reminder: Method "email", "popup" or "sms", Minutes before the start.</summary>
    public class EventReminder
    {
        [JsonProperty("method")] public virtual string Method { get; set; }
        [JsonProperty("minutes")] public virtual int? Minutes { get; set; }
    }
}
