/*
 * Abstract base for managers that add contacts to one side of the sync and remove them from it.
 * Subclasses supply Add. Remove deletes the contact and drops its entry from the shared contacts
 * index only when that deletion reports success. GetContactInfo builds a short name-and-email
 * label, which the sync managers write to their statistics log.
 */
using System;
using System.Collections.Generic;
using log4net;

namespace ValbeRix.Contacs
{
	internal abstract class BaseContAddRemMgr
	{
		/// <summary>
		/// Contacts index
		/// </summary>
		protected ContactsIndex _index;
		/// <summary>
		/// Settings
		/// </summary>
		protected Settings _settings;

		private static readonly ILog _log = LogManager.GetLogger(typeof(BaseContAddRemMgr));

		/// <summary>
		/// Add
		/// </summary>
		public abstract void Add(BaseContact doc);

		/// <summary>
		/// Constructor
		/// </summary>
		/// <param name="index"> Index file </param>
		protected BaseContAddRemMgr(ContactsIndex index, Settings settings)
		{
			_index = index;
			_settings = settings;
		}

		/// <summary>
		/// Remove
		/// </summary>
		public virtual void Remove(BaseContact doc)
		{
			if (doc.Remove())
				RemoveFromIndex(doc);
		}

		/// <summary>
		/// Remove contact
		/// </summary>
		private void RemoveFromIndex(BaseContact doc)
		{
			// Id takes precedence over Unid; a contact with neither leaves the index untouched.
			if (!string.IsNullOrEmpty(doc.Id))
				_index.RemoveId(doc.Id);
			else if (!string.IsNullOrEmpty(doc.Unid))
				_index.RemoveUnid(doc.Unid);
		}


		/// <summary>
		/// Get short info about contact: name and email
		/// </summary>
		protected internal static string GetContactInfo(BaseContact contact)
		{
			string name = string.Empty;
			string mail = string.Empty;

			try
			{
				// FullName wins; otherwise first and last names are joined and trimmed, so a lone
				// first name gets no trailing space.
				if (!string.IsNullOrEmpty(contact.Names.FullName))
					name = contact.Names.FullName;
				else if (!string.IsNullOrEmpty(contact.Names.FirstName)
					|| !string.IsNullOrEmpty(contact.Names.LastName))
					name = (contact.Names.FirstName + " " + contact.Names.LastName).Trim();

				if (!string.IsNullOrEmpty(contact.Emails.PrimaryEmail))
					mail = contact.Emails.PrimaryEmail;
				else
				{
					// Without a primary email, the first non-empty address in the list is used.
					foreach (var email in contact.Emails.Emails)
						if (!string.IsNullOrEmpty(email.Value))
						{
							mail = email.Value;
							break;
						}
				}
			}
			catch (Exception ex)
			{
				// An exception while reading names or emails is only logged; whatever name or mail
				// was already gathered is still returned.
				_log.WarnFormat(Lang.Log_BaseContAddRemMgrCantGetContInfo, ex.Message);
			}

			List<string> output = new List<string>();
			if (!string.IsNullOrEmpty(name))
				output.Add(name);
			if (!string.IsNullOrEmpty(mail))
				output.Add(mail);
			// The mail is quoted only when a name precedes it: name N and mail M give N "M",
			// either alone comes back unquoted, and neither gives an empty string.
			if (output.Count >= 2)
				output[1] = @"""" + output[1] + @"""";
			return string.Join(" ", output.ToArray());
		}
	}
}
