// Stand-in for the GData contacts client (Google.GData.Client) and Google's contacts server: the
// high-level Entry and Feed<T> of the "RequestSettings" API. Feed<T> runs its query lazily against
// the in-process server and, with AutoPaging, follows the next-page links.
using System;
using System.Collections.Generic;

namespace Google.GData.Client
{
    /// <summary>Wrapper around an AtomEntry (base of Google.Contacts.Contact and Group).</summary>
    public class Entry
    {
        private AtomEntry _atomEntry;

        public Entry()
        {
        }

        /// <summary>The wrapped Atom entry; created on first use.</summary>
        public AtomEntry AtomEntry
        {
            get
            {
                EnsureInnerObject();
                return _atomEntry;
            }
            set { _atomEntry = value; }
        }

        protected void EnsureInnerObject()
        {
            if (_atomEntry == null)
                _atomEntry = CreateAtomSubElement();
        }

        protected virtual AtomEntry CreateAtomSubElement()
        {
            return new AtomEntry();
        }

        /// <summary>Atom id as a string (for batch queries a self URI may be put here).</summary>
        public string Id
        {
            get { return AtomEntry.IdUri; }
            set { AtomEntry.IdUri = value; }
        }

        public string Title
        {
            get { return AtomEntry.TitleText; }
            set { AtomEntry.TitleText = value; }
        }

        /// <summary>Text content (for contacts: the notes).</summary>
        public string Content
        {
            get { return AtomEntry.ContentText; }
            set { AtomEntry.ContentText = value; }
        }

        public DateTime Updated
        {
            get { return AtomEntry.Updated; }
            set { AtomEntry.Updated = value; }
        }

        public string ETag
        {
            get { return AtomEntry.Etag; }
            set { AtomEntry.Etag = value; }
        }

        /// <summary>The entry's self link (…/full/HEX), null for an entry not yet on the server.</summary>
        public string Self
        {
            get { return AtomEntry.SelfLink ?? AtomEntry.EditLink; }
        }

        public GDataBatchEntryData BatchData
        {
            get { return AtomEntry.BatchData; }
            set { AtomEntry.BatchData = value; }
        }
    }

    /// <summary>A feed of typed entries.</summary>
    public class Feed<T> where T : Entry, new()
    {
        private AtomFeed _atomFeed;
        private readonly Service _service;
        private readonly FeedQuery _query;

        /// <summary>Wraps a feed already at hand (no paging: there is no service to ask).</summary>
        public Feed(AtomFeed af)
        {
            _atomFeed = af;
        }

        /// <summary>A feed whose query runs on the first access to AtomFeed or Entries.</summary>
        internal Feed(Service service, FeedQuery q)
        {
            _service = service;
            _query = q;
        }

        /// <summary>When true, Entries goes on with the following pages of the result.</summary>
        public bool AutoPaging { get; set; }

        /// <summary>The first page; reading it sends the query (and throws if the request fails).</summary>
        public AtomFeed AtomFeed
        {
            get
            {
                if (_atomFeed == null && _service != null && _query != null)
                    _atomFeed = _service.QueryFeed(_query.Uri);
                return _atomFeed;
            }
        }

        /// <summary>Number of entries matching the query (all pages).</summary>
        public int TotalResults
        {
            get { return AtomFeed == null ? 0 : AtomFeed.TotalResults; }
        }

        public IEnumerable<T> Entries
        {
            get
            {
                AtomFeed page = AtomFeed;
                while (page != null)
                {
                    foreach (AtomEntry ae in page.Entries)
                    {
                        var t = new T();
                        t.AtomEntry = ae;
                        yield return t;
                    }
                    if (!AutoPaging || _service == null || string.IsNullOrEmpty(page.NextChunk))
                        yield break;
                    page = _service.QueryFeed(new Uri(page.NextChunk));
                }
            }
        }
    }
}
