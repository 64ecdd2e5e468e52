// Stands in for the Google Calendar v3 client library (Google.Apis.Calendar.v3): CalendarService
// with the resources and requests the program calls. The service is a BaseClientService of the
// served Google.Apis core; its requests do not go over HTTP but are answered by the in-process
// Calendar server (Server/) of the signed-in account, the e-mail in the initializer's
// UserCredential.UserId ("default" without one), from the data kept under %GOOGLE_DATA%.
using System;
using System.Collections.Generic;
using Google.Apis.Auth.OAuth2;
using Google.Apis.Calendar.v3.Data;
using Google.Apis.Calendar.v3.Server;
using Google.Apis.Services;

namespace Google.Apis.Calendar.v3
{
    /// <summary>The Calendar Service.</summary>
    public class CalendarService : BaseClientService
    {
        /// <summary>The API version.</summary>
        public const string Version = "v3";

        /// <summary>Constructs a new service.</summary>
        public CalendarService()
            : this(new Initializer())
        {
        }

        /// <summary>Constructs a new service for the account of the initializer's credential.</summary>
        public CalendarService(Initializer initializer)
            : base(initializer)
        {
            var credential = initializer.HttpClientInitializer as UserCredential;
            // Each service builds its own CalendarServer for the credential's UserId and answers
            // every request in-process. The library's CalendarService instead sends requests over
            // HTTP through the initializer's HTTP client initializer.
            Server = new CalendarServer(credential != null ? credential.UserId : null);
            CalendarList = new CalendarListResource(this);
            Calendars = new CalendarsResource(this);
            Events = new EventsResource(this);
            Settings = new SettingsResource(this);
        }

        /// <summary>The account the service works for (e-mail, lower case; "default" without a credential).</summary>
        public string Account
        {
            // Account has no counterpart on the library's CalendarService.
            get { return Server.Account; }
        }

        internal CalendarServer Server { get; }

        public override IList<string> Features
        {
            get { return new string[0]; }
        }

        public override string Name
        {
            get { return "calendar"; }
        }

        public override string BaseUri
        {
            get { return BaseUriOverride ?? "https://www.googleapis.com/calendar/v3/"; }
        }

        public override string BasePath
        {
            get { return "calendar/v3/"; }
        }

        public virtual CalendarListResource CalendarList { get; }

        public virtual CalendarsResource Calendars { get; }

        public virtual EventsResource Events { get; }

        public virtual SettingsResource Settings { get; }

        /// <summary>OAuth scopes of the Calendar API.</summary>
        public static class Scope
        {
            public const string Calendar = "https://www.googleapis.com/auth/calendar";
            /// <summary>
            /// Only these two scope constants are defined here. The library's Scope class has more,
            /// such as the events-only scopes.
            /// </summary>
            public const string CalendarReadonly = "https://www.googleapis.com/auth/calendar.readonly";
        }
    }

    /// <summary>A request; Execute() sends it and returns the answer, or throws GoogleApiException.</summary>
    public abstract class CalendarBaseServiceRequest<TResponse>
    {
        protected CalendarBaseServiceRequest(CalendarService service)
        {
            Service = service;
        }

        public CalendarService Service { get; }

        /// <summary>
        /// Execute answers synchronously from the service's in-process server. The library's
        /// request goes over HTTP and also offers ExecuteAsync and standard parameters such as
        /// Fields, none of which exist here.
        /// </summary>
        public TResponse Execute()
        {
            return Send(Service.Server);
        }

        internal abstract TResponse Send(CalendarServer server);
    }

    /// <summary>The calendar list of the account.</summary>
    public class CalendarListResource
    {
        private readonly CalendarService _service;

        public CalendarListResource(CalendarService service)
        {
            _service = service;
        }

        public virtual ListRequest List()
        {
            return new ListRequest(_service);
        }

        /// <summary>Adds an existing calendar to the list (someone else's: read-only).</summary>
        public virtual InsertRequest Insert(CalendarListEntry body)
        {
            return new InsertRequest(_service, body);
        }

        public class ListRequest : CalendarBaseServiceRequest<CalendarList>
        {
            public ListRequest(CalendarService service) : base(service)
            {
            }

            public enum MinAccessRoleEnum
            {
                FreeBusyReader,
                Owner,
                Reader,
                Writer,
            }

            public virtual string PageToken { get; set; }
            public virtual int? MaxResults { get; set; }
            public virtual bool? ShowHidden { get; set; }
            /// <summary>
            /// The library's calendar list request also has ShowDeleted and SyncToken, which this
            /// stub does not offer.
            /// </summary>
            public virtual MinAccessRoleEnum? MinAccessRole { get; set; }

            internal override CalendarList Send(CalendarServer server)
            {
                string role = null;
                if (MinAccessRole.HasValue)
                {
                    role = MinAccessRole.Value.ToString();
                    role = char.ToLowerInvariant(role[0]) + role.Substring(1);
                }
                return server.ListCalendars(ShowHidden ?? false, role, PageToken, MaxResults);
            }
        }

        public class InsertRequest : CalendarBaseServiceRequest<CalendarListEntry>
        {
            private readonly CalendarListEntry _body;

            public InsertRequest(CalendarService service, CalendarListEntry body) : base(service)
            {
                _body = body;
            }

            internal override CalendarListEntry Send(CalendarServer server)
            {
                return server.InsertListEntry(_body);
            }
        }
    }

    /// <summary>Calendars themselves: read, create, delete.</summary>
    public class CalendarsResource
    {
        private readonly CalendarService _service;

        public CalendarsResource(CalendarService service)
        {
            _service = service;
        }

        /// <summary>
        /// Only Get, Insert and Delete are offered. The library's CalendarsResource also has Clear,
        /// Patch and Update.
        /// </summary>
        public virtual GetRequest Get(string calendarId)
        {
            return new GetRequest(_service, calendarId);
        }

        public virtual InsertRequest Insert(Data.Calendar body)
        {
            return new InsertRequest(_service, body);
        }

        public virtual DeleteRequest Delete(string calendarId)
        {
            return new DeleteRequest(_service, calendarId);
        }

        public class GetRequest : CalendarBaseServiceRequest<Data.Calendar>
        {
            public GetRequest(CalendarService service, string calendarId) : base(service)
            {
                CalendarId = calendarId;
            }

            public virtual string CalendarId { get; }

            internal override Data.Calendar Send(CalendarServer server)
            {
                return server.GetCalendar(CalendarId);
            }
        }

        public class InsertRequest : CalendarBaseServiceRequest<Data.Calendar>
        {
            private readonly Data.Calendar _body;

            public InsertRequest(CalendarService service, Data.Calendar body) : base(service)
            {
                _body = body;
            }

            internal override Data.Calendar Send(CalendarServer server)
            {
                return server.InsertCalendar(_body);
            }
        }

        public class DeleteRequest : CalendarBaseServiceRequest<string>
        {
            public DeleteRequest(CalendarService service, string calendarId) : base(service)
            {
                CalendarId = calendarId;
            }

            public virtual string CalendarId { get; }

            internal override string Send(CalendarServer server)
            {
                return server.DeleteCalendar(CalendarId);
            }
        }
    }

    /// <summary>Events of a calendar.</summary>
    public class EventsResource
    {
        private readonly CalendarService _service;

        public EventsResource(CalendarService service)
        {
            _service = service;
        }

        /// <summary>
        /// The library's EventsResource also has Move, QuickAdd and Watch, which this stub lacks.
        /// </summary>
        public virtual ListRequest List(string calendarId)
        {
            return new ListRequest(_service, calendarId);
        }

        public virtual GetRequest Get(string calendarId, string eventId)
        {
            return new GetRequest(_service, calendarId, eventId);
        }

        public virtual InsertRequest Insert(Event body, string calendarId)
        {
            return new InsertRequest(_service, body, calendarId);
        }

        /// <summary>Adds a private copy of an event by its iCalUID (replaces an event with that iCalUID).</summary>
        public virtual ImportRequest Import(Event body, string calendarId)
        {
            return new ImportRequest(_service, body, calendarId);
        }

        public virtual UpdateRequest Update(Event body, string calendarId, string eventId)
        {
            return new UpdateRequest(_service, body, calendarId, eventId);
        }

        public virtual PatchRequest Patch(Event body, string calendarId, string eventId)
        {
            return new PatchRequest(_service, body, calendarId, eventId);
        }

        public virtual DeleteRequest Delete(string calendarId, string eventId)
        {
            return new DeleteRequest(_service, calendarId, eventId);
        }

        public virtual InstancesRequest Instances(string calendarId, string eventId)
        {
            return new InstancesRequest(_service, calendarId, eventId);
        }

        /// <summary>
        /// Events of a calendar, in pages. With SyncToken: the events changed since that listing
        /// (deleted ones included); NextSyncToken comes with the last page.
        /// </summary>
        public class ListRequest : CalendarBaseServiceRequest<Data.Events>
        {
            public ListRequest(CalendarService service, string calendarId) : base(service)
            {
                CalendarId = calendarId;
            }

            public virtual string CalendarId { get; }
            public virtual string SyncToken { get; set; }
            public virtual DateTime? UpdatedMin { get; set; }
            public virtual DateTime? TimeMin { get; set; }
            public virtual DateTime? TimeMax { get; set; }
            public virtual bool? ShowDeleted { get; set; }
            public virtual bool? SingleEvents { get; set; }
            public virtual int? MaxResults { get; set; }
            /// <summary>
            /// These are the only list parameters here. The library's list request also has others,
            /// such as Q, OrderBy and ICalUID.
            /// </summary>
            public virtual string PageToken { get; set; }

            internal override Data.Events Send(CalendarServer server)
            {
                return server.ListEvents(CalendarId, new EventQuery
                {
                    SyncToken = SyncToken,
                    UpdatedMin = UpdatedMin,
                    TimeMin = TimeMin,
                    TimeMax = TimeMax,
                    ShowDeleted = ShowDeleted ?? false,
                    SingleEvents = SingleEvents ?? false,
                    MaxResults = MaxResults,
                    PageToken = PageToken,
                });
            }
        }

        /// <summary>Instances of a recurring event; OriginalStart (RFC 3339 or yyyy-MM-dd) picks one.</summary>
        public class InstancesRequest : CalendarBaseServiceRequest<Data.Events>
        {
            public InstancesRequest(CalendarService service, string calendarId, string eventId) : base(service)
            {
                CalendarId = calendarId;
                EventId = eventId;
            }

            public virtual string CalendarId { get; }
            public virtual string EventId { get; }
            public virtual string OriginalStart { get; set; }
            public virtual DateTime? TimeMin { get; set; }
            public virtual DateTime? TimeMax { get; set; }
            public virtual bool? ShowDeleted { get; set; }
            public virtual int? MaxResults { get; set; }
            public virtual string PageToken { get; set; }

            internal override Data.Events Send(CalendarServer server)
            {
                return server.Instances(CalendarId, EventId, new EventQuery
                {
                    OriginalStart = OriginalStart,
                    TimeMin = TimeMin,
                    TimeMax = TimeMax,
                    ShowDeleted = ShowDeleted ?? false,
                    MaxResults = MaxResults,
                    PageToken = PageToken,
                });
            }
        }

        public class GetRequest : CalendarBaseServiceRequest<Event>
        {
            public GetRequest(CalendarService service, string calendarId, string eventId) : base(service)
            {
                CalendarId = calendarId;
                EventId = eventId;
            }

            public virtual string CalendarId { get; }
            public virtual string EventId { get; }

            internal override Event Send(CalendarServer server)
            {
                return server.GetEvent(CalendarId, EventId);
            }
        }

        public class InsertRequest : CalendarBaseServiceRequest<Event>
        {
            private readonly Event _body;

            public InsertRequest(CalendarService service, Event body, string calendarId) : base(service)
            {
                _body = body;
                CalendarId = calendarId;
            }

            public virtual string CalendarId { get; }

            internal override Event Send(CalendarServer server)
            {
                return server.InsertEvent(CalendarId, _body, false);
            }
        }

        public class ImportRequest : CalendarBaseServiceRequest<Event>
        {
            private readonly Event _body;

            public ImportRequest(CalendarService service, Event body, string calendarId) : base(service)
            {
                _body = body;
                CalendarId = calendarId;
            }

            public virtual string CalendarId { get; }

            internal override Event Send(CalendarServer server)
            {
                return server.InsertEvent(CalendarId, _body, true);
            }
        }

        public class UpdateRequest : CalendarBaseServiceRequest<Event>
        {
            private readonly Event _body;

            public UpdateRequest(CalendarService service, Event body, string calendarId, string eventId) : base(service)
            {
                _body = body;
                CalendarId = calendarId;
                EventId = eventId;
            }

            public virtual string CalendarId { get; }
            public virtual string EventId { get; }

            internal override Event Send(CalendarServer server)
            {
                return server.UpdateEvent(CalendarId, EventId, _body, false);
            }
        }

        public class PatchRequest : CalendarBaseServiceRequest<Event>
        {
            private readonly Event _body;

            public PatchRequest(CalendarService service, Event body, string calendarId, string eventId) : base(service)
            {
                _body = body;
                CalendarId = calendarId;
                EventId = eventId;
            }

            public virtual string CalendarId { get; }
            public virtual string EventId { get; }

            internal override Event Send(CalendarServer server)
            {
                return server.UpdateEvent(CalendarId, EventId, _body, true);
            }
        }

        public class DeleteRequest : CalendarBaseServiceRequest<string>
        {
            public DeleteRequest(CalendarService service, string calendarId, string eventId) : base(service)
            {
                CalendarId = calendarId;
                EventId = eventId;
            }

            public virtual string CalendarId { get; }
            public virtual string EventId { get; }

            internal override string Send(CalendarServer server)
            {
                return server.DeleteEvent(CalendarId, EventId);
            }
        }
    }

    /// <summary>User settings; "timezone" is the zone of the primary calendar.</summary>
    public class SettingsResource
    {
        private readonly CalendarService _service;

        public SettingsResource(CalendarService service)
        {
            _service = service;
        }

        public virtual GetRequest Get(string setting)
        {
            return new GetRequest(_service, setting);
        }

        public class GetRequest : CalendarBaseServiceRequest<Setting>
        {
            public GetRequest(CalendarService service, string setting) : base(service)
            {
                Setting = setting;
            }

            public virtual string Setting { get; }

            internal override Setting Send(CalendarServer server)
            {
                return server.GetSetting(Setting);
            }
        }
    }
}
