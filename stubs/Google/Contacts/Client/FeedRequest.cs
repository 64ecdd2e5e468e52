// Stand-in for the GData contacts client (Google.GData.Client) and Google's contacts server: the
// high-level request (RequestSettings, FeedRequest<T>) on which Google.Contacts.ContactsRequest is
// built. Every call goes to the in-process server of the account named by the settings' credential.
using System;
using System.Collections.Generic;
using Google.Apis.Auth.OAuth2;

namespace Google.GData.Client
{
    /// <summary>Application name, the signed-in user and paging options of a request.</summary>
    public class RequestSettings
    {
        /// <summary>
        /// Stand-in constructor (the real client took OAuth2Parameters): the account is the
        /// credential's UserId, the account's e-mail address.
        /// </summary>
        public RequestSettings(string applicationName, UserCredential credential)
        {
            Application = applicationName;
            Credential = credential;
            PageSize = -1;
        }

        public string Application { get; private set; }

        /// <summary>The signed-in user; its UserId is the account e-mail.</summary>
        public UserCredential Credential { get; private set; }

        /// <summary>When true, the feeds a request returns follow their next-page links. Default false.</summary>
        public bool AutoPaging { get; set; }

        /// <summary>Entries per page asked for when a query sets no NumberToRetrieve; -1 = server default (25).</summary>
        public int PageSize { get; set; }
    }

    public abstract class FeedRequest<T> where T : Service
    {
        private readonly RequestSettings _settings;

        protected FeedRequest(RequestSettings settings)
        {
            if (settings == null) throw new ArgumentNullException(nameof(settings));
            _settings = settings;
        }

        public RequestSettings Settings
        {
            get { return _settings; }
        }

        public T Service { get; protected set; }

        /// <summary>The feed a query asks for; the request is sent when the feed is first read.</summary>
        public Feed<Y> Get<Y>(FeedQuery q) where Y : Entry, new()
        {
            if (q == null) throw new ArgumentNullException(nameof(q));
            if (q.NumberToRetrieve <= 0 && _settings.PageSize > 0)
                q.NumberToRetrieve = _settings.PageSize;
            return new Feed<Y>(Service, q) { AutoPaging = _settings.AutoPaging };
        }

        /// <summary>GET of one entry by its id, self or edit URI. A missing or deleted entry throws (404).</summary>
        public Y Retrieve<Y>(Uri entryUri) where Y : Entry, new()
        {
            if (entryUri == null) throw new ArgumentNullException(nameof(entryUri));
            return Wrap<Y>(Service.OpenServer().GetEntry(entryUri));
        }

        /// <summary>PUT of the entry to its edit link, If-Match its ETag; returns the stored entry.</summary>
        public Y Update<Y>(Y entry) where Y : Entry, new()
        {
            if (entry == null) throw new ArgumentNullException(nameof(entry));
            return Wrap<Y>(Service.OpenServer().UpdateEntry(entry.AtomEntry, entry.ETag));
        }

        /// <summary>DELETE of the entry at its edit link, If-Match its ETag.</summary>
        public void Delete<Y>(Y entry) where Y : Entry, new()
        {
            if (entry == null) throw new ArgumentNullException(nameof(entry));
            Service.OpenServer().DeleteEntry(entry.AtomEntry, entry.ETag);
        }

        public void Delete(Uri targetUrl, string eTag)
        {
            Service.Delete(targetUrl, eTag);
        }

        /// <summary>POST of a new entry to a feed address; returns the stored entry (id, ETag, Updated).</summary>
        public Y Insert<Y>(Uri address, Y entry) where Y : Entry, new()
        {
            if (address == null) throw new ArgumentNullException(nameof(address));
            if (entry == null) throw new ArgumentNullException(nameof(entry));
            return Wrap<Y>(Service.OpenServer().InsertEntry(address, entry.AtomEntry));
        }

        public Y Insert<Y>(Feed<Y> feed, Y entry) where Y : Entry, new()
        {
            if (feed == null || feed.AtomFeed == null) throw new ArgumentNullException(nameof(feed));
            string address = feed.AtomFeed.Post ?? feed.AtomFeed.Feed;
            if (string.IsNullOrEmpty(address))
                throw new ArgumentException("The feed has no address to insert into.", nameof(feed));
            return Insert(new Uri(address), entry);
        }

        /// <summary>Sends the entries as one batch to the feed's batch address.</summary>
        public Feed<Y> Batch<Y>(List<Y> entries, Feed<Y> feed) where Y : Entry, new()
        {
            if (feed == null || feed.AtomFeed == null || string.IsNullOrEmpty(feed.AtomFeed.Batch))
                throw new ArgumentException("The feed has no batch address.", nameof(feed));
            return Batch(entries, new Uri(feed.AtomFeed.Batch), GDataBatchOperationType.Default);
        }

        /// <summary>
        /// Sends the entries as one batch. Each entry's BatchData.Type is its operation (an entry
        /// without one takes defaultOperation; Default means insert). The result holds one entry per
        /// request entry, with BatchData {Id, Type, Status {Code, Reason}}.
        /// </summary>
        public Feed<Y> Batch<Y>(List<Y> entries, Uri batchUri, GDataBatchOperationType defaultOperation)
            where Y : Entry, new()
        {
            if (entries == null) throw new ArgumentNullException(nameof(entries));
            if (batchUri == null) throw new ArgumentNullException(nameof(batchUri));
            var request = new AtomFeed { BatchDefault = defaultOperation };
            foreach (Y e in entries)
                request.Entries.Add(e.AtomEntry);
            return new Feed<Y>(Service.OpenServer().Batch(batchUri, request));
        }

        private static Y Wrap<Y>(AtomEntry atomEntry) where Y : Entry, new()
        {
            var y = new Y();
            y.AtomEntry = atomEntry;
            return y;
        }
    }
}
