/*
 * Copies a Lotus-side contact into a Google Contacts Contact and queues it for batch upload.
 * GoogleContactCreator is a visitor: each Visit overload receives one section of a BaseContact
 * (names, emails, addresses, phones, dates, persons, others) and writes it onto the same Google
 * Contact, mostly clearing a list first and rebuilding it. GoogleContAddRemMgr.Add makes a new
 * Contact, runs the visitor over the Lotus contact through Accept, stamps the Lotus UNID and
 * replica ID on it, and queues it as a batch insert. Remove filters by category before delegating
 * to the base class, and both paths update progress counters.
 */
#region << Using >>

using System.Collections.Generic;
using Google.Contacts;
using Google.GData.Client;
using Google.GData.Contacts;
using Google.GData.Extensions;
using Organization = Google.GData.Extensions.Organization;
using UserDefinedField = Google.GData.Contacts.UserDefinedField;

#endregion

namespace ValbeRix.Contacs
{
	// ######################################################################################
	internal class GoogleContactCreator : BaseContactsCreator
	{
		/// <summary>
		/// Target contact shared by every Visit overload, so the sections accumulate into this one
		/// object.
		/// </summary>
		private readonly Contact _googleContact;

		/// <summary>
		/// May be null; the photo is queued only when a batch processor was given.
		/// </summary>
		private readonly BatchProcessor _batch;

		/// <summary>
		/// UNID of the source contact, used as the key when queuing the photo.
		/// </summary>
		private readonly string _unid;

	    /// <summary>
	    /// May be null, in which case group membership is left untouched.
	    /// </summary>
	    private readonly GoogleGroupsEngine _groups;

	    /// <summary>
	    /// Read only for IsTrial when the comment text is written to Content.
	    /// </summary>
	    private Settings _settings;

		/// <summary>
		/// isNewDoc goes into a field not declared in this class.
		/// </summary>
		public GoogleContactCreator(Contact googleContact, bool isNewDoc, BatchProcessor batch, string unid, GoogleGroupsEngine groups, Settings settings)
		{
		    _googleContact = googleContact;
		    _isNewDoc = isNewDoc;
		    _batch = batch;
		    _unid = unid;
		    _groups = groups;
		    _settings = settings;
		}

		//Overrided
		//call by visitor
		public override void Visit(BaseContact acceptor)
		{
		}

		#region << Visitor >>

		// Contact Name ..............................................................
		//call by visitor
		public override void Visit(BaseContactNames acceptor)
		{
			// Every name part is overwritten, including with null values from the source.
			_googleContact.Name.NamePrefix = acceptor.Prefix;
			_googleContact.Name.NameSuffix = acceptor.Suffix;

			_googleContact.Name.FullName = acceptor.FullName;
			_googleContact.Name.GivenName = acceptor.FirstName;
			_googleContact.Name.AdditionalName = acceptor.MiddleName;
			_googleContact.Name.FamilyName = acceptor.LastName;

			_googleContact.ContactEntry.ShortName = acceptor.ShortName;
        }

		// Emails ....................................................................
		//call by visitor
		public override void Visit(BaseContactEmails acceptor)
		{
			// Clearing first makes a repeated visit replace the emails rather than append to them.
			_googleContact.Emails.Clear();
            var isPrimaryAdded = false;
            var primary = acceptor.PrimaryEmail ?? string.Empty;
		    // Two passes fill this list: pass 0 takes entries equal to the primary, pass 1 the
		    // rest. Example: Work:a, Home:b, Other:b with primary b gives Home:b, Other:b, Work:a.
		    var arrEmails = new List<KeyValuePair<EmailTypes.Types, string>>();

            // puting the Primary email to the beginning is important 
            // for correct initial state on Google contact's side
            for (var notPrimary = 0; notPrimary < 2; notPrimary++)
                foreach (var email in acceptor.Emails)
                    if ((email.Value.CompareTo(primary) == 0) == (notPrimary == 0))
                        arrEmails.Add(email);

			foreach (var i in arrEmails)
			{
                var e = new EMail(i.Value);
                // Only the first match is flagged Primary; in the example Home:b is primary and
                // Other:b is not.
                if (!isPrimaryAdded && primary.CompareTo(i.Value) == 0)
                {
                    isPrimaryAdded = true;
				    e.Primary = true;
				}
				e.Rel = EmailTypes.GetRelByType(i.Key);
				_googleContact.Emails.Add(e);
			}
		}

		// Post address ..............................................................
		//call by visitor
		public override void Visit(BaseContactPostAddr acceptor)
		{
			// Existing addresses are dropped; one StructuredPostalAddress is built per AddrList
			// entry, with Rel taken from its key.
			_googleContact.PostalAddresses.Clear();
			foreach (var kp in acceptor.AddrList)
			{
				var addr = new StructuredPostalAddress
							   {
							       Rel = Address.GetRelByType(kp.Key),
							       Country = kp.Value.Country,
							       Postcode = kp.Value.Postcode,
							       Region = kp.Value.Region,
							       City = kp.Value.City,
							       Street = kp.Value.Street,
							       FormattedAddress = kp.Value.FormattedAddress
							   };
				_googleContact.PostalAddresses.Add(addr);
			}
		}

		// Phones ....................................................................
		//call by visitor
		public override void Visit(BaseContactPhones acceptor)
		{
			_googleContact.Phonenumbers.Clear();
            var isPrimaryAdded = false;
		    // PrimaryPhone is not coalesced; if it is null, string.CompareTo(null) returns a
		    // positive value, so no phone moves to the front and none is flagged Primary.
		    var arrPhones = new List<KeyValuePair<PhoneTypes.Types, string>>();

            // puting the Primary phone to the beginning is important 
            // for correct initial state on Google contact's side
            for (var notPrimary = 0; notPrimary < 2; notPrimary++)
                foreach (var phone in acceptor.Phones)
                    if ((phone.Value.CompareTo(acceptor.PrimaryPhone) == 0) == (notPrimary == 0))
                        arrPhones.Add(phone);

			foreach (var i in arrPhones)
			{
                var p = new PhoneNumber { Rel = PhoneTypes.GetRelByType(i.Key), Value = i.Value };
                // Same first-match-only rule as for emails, so duplicate numbers yield a single
                // primary.
                if (!isPrimaryAdded && i.Value.CompareTo(acceptor.PrimaryPhone) == 0)
                {
                    isPrimaryAdded = true;
                    p.Primary = true;
                }
				_googleContact.Phonenumbers.Add(p);
			}
		}

		// Dates, Birthday ...........................................................
		//call by visitor
		public override void Visit(BaseContactDates acceptor)
		{
			// Basic fields
			_googleContact.ContactEntry.Birthday = acceptor.Birthday == System.DateTime.MinValue
													   ? null
													   : acceptor.Birthday.ToString("yyyy'-'MM'-'dd");
			// Custom fields
			_googleContact.ContactEntry.Events.Clear();
			// The birthday above is cleared when the source holds DateTime.MinValue, otherwise
			// written as yyyy-MM-dd. For each date, a key "LABEL:xyz" becomes the custom label
			// "xyz" (6 is the length of "LABEL:"); any other key is used as the relation.
			foreach (var i in acceptor.Dates)
			{
				var dateEvent = new Event { When = new When(i.Value, System.DateTime.MinValue, true) };
				if (i.Key.StartsWith("LABEL:")) dateEvent.Label = i.Key.Substring(6);
				else dateEvent.Relation = i.Key;
				_googleContact.ContactEntry.Events.Add(dateEvent);
			}
		}

		// Persons ...................................................................
		//call by visitor
		public override void Visit(BaseContactPersons acceptor)
		{
			// Manager, assistant and child entries that are null or empty are skipped; spouse is a
			// single value with the same check.
			_googleContact.ContactEntry.Relations.Clear();
			foreach (var i in acceptor.Manager)
				if (!string.IsNullOrEmpty(i))	//remove empty strings
					_googleContact.ContactEntry.Relations.Add(new Relation { Rel = "manager", Value = i });
			foreach (var i in acceptor.Assistant)
				if (!string.IsNullOrEmpty(i))	//remove empty strings
					_googleContact.ContactEntry.Relations.Add(new Relation { Rel = "assistant", Value = i });
			if (!string.IsNullOrEmpty(acceptor.Spouse))
				_googleContact.ContactEntry.Relations.Add(new Relation { Rel = "spouse", Value = acceptor.Spouse });
			foreach (var i in acceptor.Children)
				if (!string.IsNullOrEmpty(i))	//remove empty strings
					_googleContact.ContactEntry.Relations.Add(new Relation { Rel = "child", Value = i });
			foreach (var i in acceptor.Others)
			{
				// Other persons are encoded as "type~|~name" or "LABEL:label~|~name"; entries
				// where the separator is missing or at position 0 are dropped.
				var ind = i.IndexOf("~|~");
				if (ind > 0)
				{
					string relLabel = null;
					string relType = null;
					if (i.StartsWith("LABEL:"))
						relLabel = i.Substring(6, ind - 6);
					else
						relType = i.Substring(0, ind);
					// Example: "LABEL:Coach~|~ Ann " gives Label "Coach" and Value "Ann";
					// "friend~|~Bob" gives Rel "friend".
					var name = i.Substring(ind + "~|~".Length).Trim();
					var rel = new Relation {Value = name};
					if (relType != null) rel.Rel = relType;
					if (relLabel != null) rel.Label = relLabel;
					_googleContact.ContactEntry.Relations.Add(rel);
				}
			}
		}

		// Others ....................................................................
		//call by visitor
		public override void Visit(BaseContactOthers acceptor)
		{
			// Groups, Categories, folders
            if (_groups != null) _groups.SetGroups(_googleContact, acceptor.Groups);

			// Basic work fields
			if (_googleContact.Organizations.Count <= 0)
				_googleContact.Organizations.Add(new Organization { Rel = "http://schemas.google.com/g/2005#work" });
			// Only the first organization is updated; a work-typed one is created when the contact
			// has none.
			var org = _googleContact.Organizations[0];
			org.Title = acceptor.JobTitle;
			org.Name = acceptor.CompanyName;
			org.Department = acceptor.Department;
			org.Location = acceptor.Location;
			// The comment goes into Content after passing through InsertTrialText with the trial
			// flag from settings.
			_googleContact.Content = GoogleHelper.InsertTrialText(acceptor.Comment, _settings.IsTrial);

			// Fields
			_googleContact.ContactEntry.Websites.Clear();
			// Same "LABEL:" rule as dates: a prefixed key becomes the site's Label, any other key
			// its Rel.
			foreach(var i in acceptor.Sites)
			{
					string webType = null;
					string webLabel = null;
					if (i.Key.StartsWith("LABEL:"))
						webLabel = i.Key.Substring(6);
					else
						webType = i.Key;
				    var web = new Website {Href = i.Value};
					if (webType != null)
                        web.Rel = webType;
					if (webLabel != null)
                        web.Label = webLabel;
					_googleContact.ContactEntry.Websites.Add(web);
			}

			// Customs
			_googleContact.ContactEntry.UserDefinedFields.Clear();
			// Pairs with an empty key or value are skipped; note the constructor takes the value
			// first, then the key.
			foreach(var i in acceptor.Customs)
				if (!string.IsNullOrEmpty(i.Key) && !string.IsNullOrEmpty(i.Value)) // avoid add empty customs
					_googleContact.ContactEntry.UserDefinedFields.Add(new UserDefinedField(i.Value, i.Key));

			// Photo
            if (_batch != null) _batch.SetPhotoToSend(_unid, acceptor.Photo, acceptor.PhotoEtagPrev);
		}

		#endregion

        private static readonly log4net.ILog _log = log4net.LogManager.GetLogger(typeof(GoogleContactCreator));
	}

	// ######################################################################################
	internal class GoogleContAddRemMgr: BaseContAddRemMgr
	{
		private readonly BatchProcessor _batch;

        private readonly GoogleGroupsEngine _groups;

        private readonly ProgressInfo _contInfo;

        private readonly ValbeRix.Domino.NotesDatabase _lotusDb;
        private readonly LotusGroupsEngine _lotusGroupsEngine;

		/// <summary>
		/// Index and settings go to the base class, which exposes them as _index and _settings.
		/// </summary>
		public GoogleContAddRemMgr(ContactsIndex index, Settings settings, BatchProcessor batch, 
                    GoogleGroupsEngine groups, ProgressInfo contInfo, 
                    ValbeRix.Domino.NotesDatabase lotusDb, LotusGroupsEngine lotusGroupsEngine) : base(index, settings)
		{
		    _batch = batch;
		    _groups = groups;
            _contInfo = contInfo;
            _lotusDb = lotusDb;
            _lotusGroupsEngine = lotusGroupsEngine;
        }

		//Add ........................................................................
		//call by visitor
		public override void Add(BaseContact parLotusContact)
		{
            if (parLotusContact.SkipContactByEmptyName)
            {
                _log.DebugFormat(Lang.Log_GoogleContAddRemEmptySkipped,
                                 (parLotusContact.Emails.Emails.Count > 0
                                      ? parLotusContact.Emails.Emails[0].Value + " "
                                      : "") + "(" + parLotusContact.Unid + ")");
                return;
            }

            // Only LotusContact is accepted, since its UNID is needed below; any other type
            // throws.
            var lotusContact = parLotusContact as LotusContact;
            if (lotusContact == null)
                throw new AldemexException("parLotusContact is not LotusContact", "");

            // Contacts whose categories are not selected for sync are logged and not added.
            if (!BaseContSyncManager.IsCategValidForSync(lotusContact, _settings))
            {
                _log.DebugFormat(Lang.Log_GoogleContAddRemSkippedByCat, lotusContact, lotusContact.Unid);
                return;
            }

            var googleContact = new Contact();
			// isNewDoc is true because this path always builds a fresh Google contact.
			var googleCreator = new GoogleContactCreator(googleContact, true, _batch, lotusContact.Unid, _groups, _settings);
            // Accept dispatches to the Visit overloads above, filling googleContact and possibly
            // queuing the photo.
            lotusContact.Accept(googleCreator);
            // Stores the replica ID and UNID on the Google contact under "LotusContactUnid",
            // linking it back to its Lotus document.
            Google.GoogleHelper.SetLotusUnid(googleContact, "LotusContactUnid", _lotusDb.ReplicaID, lotusContact.Unid);
            // Queued as an insert keyed by the UNID, the same key used for the photo.
            _batch.Add(lotusContact, googleContact, GDataBatchOperationType.insert, lotusContact.Unid);
            _logStat.InfoFormat(Lang.Log_GoogleContAddRemAdded, GetContactInfo(lotusContact));
            // Counted when queued, before the batch is sent.
            _contInfo.GoogleNew++;
		}

		//Remove ........................................................................
        public override void Remove(BaseContact doc)
        {
            // For contacts outside the synced categories, only the index entry is removed and
            // base.Remove is not called.
            if (!BaseContSyncManager.IsCategValidForSync(doc, _settings))
            {
                _index.RemoveId(doc.Id);
                _log.DebugFormat(Lang.Log_GooglContAddRemNotRemByCat, doc, doc.Id);
                return;
            }

            // base.Remove performs the removal; the log line and GoogleDel count follow only on
            // this path.
            base.Remove(doc);

            _logStat.InfoFormat(Lang.Log_GoogleContAddRemFromGoogle, GetContactInfo(doc));
            _contInfo.GoogleDel++;
        }

        private static readonly log4net.ILog _log = log4net.LogManager.GetLogger(typeof(GoogleContAddRemMgr));
        /// <summary>
        /// Separate named logger that collects per-contact add and delete statistics.
        /// </summary>
        private static readonly log4net.ILog _logStat = log4net.LogManager.GetLogger("ContactsStat");
	}

	// ######################################################################################
}
