using System.Collections.Generic;

namespace ValbeRix.Contacs
{
	/// <summary>
	/// Contacts updates
	/// </summary>
	internal class ContactsUpdater : BaseVisitorContacts
	{

		/// <summary>
		/// destination document
		/// </summary>
		private BaseContact _doc;

		/// <summary>
		/// Constructor 
		/// </summary>
		/// <param name="doc"> document to update </param>

		public ContactsUpdater(BaseContact doc)
		{
			_doc = doc;
		}

		/// <summary>
		/// Update names
		/// </summary>
		/// <param name="acceptor"> source names </param>
		public override void Visit(BaseContactNames acceptor)
		{
			_doc.Names.Prefix = acceptor.Prefix;
			_doc.Names.Suffix = acceptor.Suffix;
			_doc.Names.FullName = acceptor.FullName;
			_doc.Names.FirstName = acceptor.FirstName;
			_doc.Names.MiddleName = acceptor.MiddleName;
			_doc.Names.LastName = acceptor.LastName;
			_doc.Names.ShortName = acceptor.ShortName;
		}

		/// <summary>
		/// Update emails
		/// </summary>
		/// <param name="acceptor"> source emails </param>
		public override void Visit(BaseContactEmails acceptor)
		{
			_doc.Emails.PrimaryEmail = acceptor.PrimaryEmail;
			// The old email list is kept in EmailsPrev before it is replaced, so the destination
			// can compare the previous and new values when it saves.
			_doc.Emails.EmailsPrev = _doc.Emails.Emails;
			// New lists are copied so the source and destination never share one list instance;
			// the same applies to the list copies below.
			_doc.Emails.Emails = new List<KeyValuePair<EmailTypes.Types, string>>(acceptor.Emails);
		}

		/// <summary>
		/// Update post addresses
		/// </summary>
		/// <param name="acceptor"> source addresses </param>
		public override void Visit(BaseContactPostAddr acceptor)
		{
			_doc.PostAddress.AddrList = new List<KeyValuePair<AddressType, Address>>(acceptor.AddrList);
		}

		/// <summary>
		/// Update phones
		/// </summary>
		public override void Visit(BaseContactPhones acceptor)
		{
			_doc.Phones.PrimaryPhone = acceptor.PrimaryPhone;
			_doc.Phones.Phones = new List<KeyValuePair<PhoneTypes.Types, string>>(acceptor.Phones);
		}

		/// <summary>
		/// Update dates
		/// </summary>
		public override void Visit(BaseContactDates acceptor)
		{
			_doc.Dates.Birthday = acceptor.Birthday;
			// Dates is assigned by reference, unlike the other collections in this class.
			_doc.Dates.Dates = acceptor.Dates;
		}

		/// <summary>
		/// Update persons
		/// </summary>
		public override void Visit(BaseContactPersons acceptor)
		{
			_doc.Persons.Manager = new List<string>(acceptor.Manager);
			_doc.Persons.Assistant = new List<string>(acceptor.Assistant);
			_doc.Persons.Spouse = acceptor.Spouse;
			_doc.Persons.Children = new List<string>(acceptor.Children);
			_doc.Persons.Others = new List<string>(acceptor.Others);
		}

		/// <summary>
		/// Update other fields
		/// </summary>
		public override void Visit(BaseContactOthers acceptor)
		{
			_doc.Others.Groups = new Dictionary<string, string>(acceptor.Groups);
			_doc.Others.Sites = new List<KeyValuePair<string, string>>(acceptor.Sites);
			_doc.Others.JobTitle = acceptor.JobTitle;
			_doc.Others.CompanyName = acceptor.CompanyName;
			_doc.Others.Comment = acceptor.Comment;
			_doc.Others.Department = acceptor.Department;
			_doc.Others.Location = acceptor.Location;
			_doc.Others.Customs = new List<KeyValuePair<string, string>>(acceptor.Customs);
			// Photo is assigned by reference. The previous ETag is kept before it is overwritten
			// so that a change of photo can be detected.
			_doc.Others.Photo = acceptor.Photo;
			_doc.Others.PhotoEtagPrev = _doc.Others.PhotoEtag;
			_doc.Others.PhotoEtag = acceptor.PhotoEtag;
		}
	}
}
