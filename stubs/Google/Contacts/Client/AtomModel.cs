// Stand-in for the GData contacts client (Google.GData.Client) and Google's contacts server: the
// Atom objects. An AtomEntry/AtomFeed holds what the in-process server (Server/ContactsServer.cs)
// sends back; SaveToXml writes it as GData Atom XML, the same XML the server keeps on disk.
using System;
using System.Collections.ObjectModel;
using System.IO;
using System.Text;
using System.Xml;
using Google.GData.Contacts.StandIn;

namespace Google.GData.Client
{
    /// <summary>Base of the Atom objects; only SaveToXml is offered.</summary>
    public abstract class AtomBase
    {
        /// <summary>Writes the object as Atom XML (UTF-8, no BOM). The stream is left open.</summary>
        public void SaveToXml(Stream outputStream)
        {
            if (outputStream == null) throw new ArgumentNullException(nameof(outputStream));
            var settings = new XmlWriterSettings
            {
                Encoding = new UTF8Encoding(false),
                CloseOutput = false,
                Indent = false,
                NewLineHandling = NewLineHandling.Entitize,
            };
            using (var writer = XmlWriter.Create(outputStream, settings))
                SaveToXml(writer);
        }

        public void SaveToXml(XmlWriter writer)
        {
            if (writer == null) throw new ArgumentNullException(nameof(writer));
            ToXElement().WriteTo(writer);
            writer.Flush();
        }

        internal abstract System.Xml.Linq.XElement ToXElement();
    }

    /// <summary>One Atom entry. Contacts and groups use the subclasses ContactEntry and GroupEntry.</summary>
    public class AtomEntry : AtomBase
    {
        /// <summary>Atom id (for contacts http://www.google.com/m8/feeds/contacts/ACCOUNT/base/HEX).</summary>
        internal string IdUri;
        internal string TitleText;
        internal string ContentText;
        /// <summary>rel="self" link.</summary>
        internal string SelfLink;
        /// <summary>rel="edit" link.</summary>
        internal string EditLink;

        /// <summary>Last change, UTC.</summary>
        public DateTime Updated { get; set; }

        /// <summary>The gd:etag of the entry; Update and Delete send it as If-Match.</summary>
        public string Etag { get; set; }

        /// <summary>Batch id, operation and (in results) status.</summary>
        public GDataBatchEntryData BatchData { get; set; }

        internal override System.Xml.Linq.XElement ToXElement()
        {
            return GDataXml.EntryToXml(this);
        }
    }

    /// <summary>Base of the typed entries, as in the real client.</summary>
    public abstract class AbstractEntry : AtomEntry
    {
    }

    internal class AtomEntryCollection : Collection<AtomEntry>
    {
    }

    /// <summary>One page of a feed as the server answered it.</summary>
    public class AtomFeed : AtomBase
    {
        private readonly AtomEntryCollection _entries = new AtomEntryCollection();

        internal AtomFeed()
        {
        }

        internal string IdUri;
        internal string TitleText;
        internal string Self;
        internal string Post;
        internal string NextChunk;
        internal string AuthorEmail;
        internal int TotalResults;
        internal int StartIndex;
        internal int ItemsPerPage;
        /// <summary>Default operation of a batch request feed.</summary>
        internal GDataBatchOperationType BatchDefault = GDataBatchOperationType.Default;

        internal AtomEntryCollection Entries
        {
            get { return _entries; }
        }

        /// <summary>Server time of the answer, UTC.</summary>
        public DateTime Updated { get; set; }

        /// <summary>The feed's own address (link rel="http://schemas.google.com/g/2005#feed").</summary>
        public string Feed { get; set; }

        /// <summary>The batch address (link rel="http://schemas.google.com/g/2005#batch").</summary>
        public string Batch { get; set; }

        internal override System.Xml.Linq.XElement ToXElement()
        {
            return GDataXml.FeedToXml(this);
        }
    }
}
