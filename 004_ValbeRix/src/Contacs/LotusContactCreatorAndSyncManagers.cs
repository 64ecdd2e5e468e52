/*
 * Writes Google contact data into Lotus Notes person documents and decides which way each matched
 * pair of contacts is synchronised. LotusContactCreator is a visitor whose Visit overloads each
 * take one part of a BaseContact (names, emails, addresses, phones, dates, related persons, other
 * fields) and write it to the single NotesDocument it was built with. Values that have no Lotus
 * field go into "GoogleExtra…" items as "key~|~value" strings. LotusContAddRemMgr.Add creates and
 * saves a new Lotus document through that visitor, then records it in the ContactsIndex and in the
 * caller's shared UNID lists. The six sync managers override Sync to choose a source and a target
 * and pass them to SyncMain: the one-way ones always write one side, the "IfOlder" ones only when
 * the target looks older or unchanged, and the two-way ones compare modified times against the
 * index's stored sync times.
 */
using Google.Contacts;
using ValbeRix.Contacs.Lotus;
using ValbeRix.Domino;
using System;
using System.Collections.Generic;
using System.Linq;
using log4net;

namespace ValbeRix.Contacs
{
// ReSharper disable once InconsistentNaming
	internal class LotusContactCreator : BaseContactsCreator
	{
		/// <summary>
		/// The document that every Visit writes into; nothing in this class saves it, so the caller
		/// must save it afterwards (Add does so after Accept).
		/// </summary>
		private readonly NotesDocument	_lotusContact;
		private readonly ContactsEngine	_contactsEngine;
		private readonly LotusGroupsEngine	_lotusGroupsEngine;
		private readonly Settings		_settings;
		private readonly ContactsIndex	_index;

		/// <summary>
		/// isNewDoc decides where the emails visit gets the design flag: from the engine for a new
		/// document, or from the document's own SavedUpdate item for an existing one.
		/// </summary>
		public LotusContactCreator(NotesDocument lotusContact, bool isNewDoc, ContactsEngine contactsEngine, Settings settings,
										  ContactsIndex index)
		{
			_lotusContact		= lotusContact;
			_isNewDoc			= isNewDoc;
			_contactsEngine		= contactsEngine;
			_lotusGroupsEngine	= contactsEngine.LotusGroupsEngine;
			_settings			= settings;
			_index				= index;
		}

		public override void Visit(BaseContact acceptor)
		{
			// The disposed and invalid checks only log a warning; the visit still goes on and
			// writes to the document.
			if (_lotusContact.DisposeTime != DateTime.MinValue)
				_log.WarnFormat("LotusContactCreator.Visit. NotesDocument was disposed at {0}, stack: {1}, track: {2}",
					_lotusContact.DisposeTime.ToString("G") + "." + _lotusContact.DisposeTime.ToString("ffffff"),
					_lotusContact.DisposeStack, _lotusContact.DisposeTrack);
			if (!_lotusContact.IsValid || _lotusContact.IsDeleted)
				_log.Warn("LotusContactCreator.Visit. NotesDocument is invalid");

			// Form and Type are always set to "Person", overwriting whatever an existing document
			// held.
			_lotusContact.ReplaceItemValue("Form", "Person");
			_lotusContact.ReplaceItemValue("Type", "Person");

			try
			{
				// Existing authors are kept and the configured Notes user is added only if it is
				// missing, so repeated syncs don't duplicate it.
				List<string> authors = LotusHelper.GetItemValue<string>(_lotusContact, "DocumentAccessAuthor", false) ?? new List<string>();
				if (!authors.Contains(_contactsEngine._settings.NotesUser))
					authors.Add(_contactsEngine._settings.NotesUser);
				_lotusContact.ReplaceItemValue("DocumentAccessAuthor", authors.ToArray());
				// The item is fetched again after the write so it can be flagged as an Authors
				// field; any failure in this block is only logged, so the later visits still run.
				using(NotesItem item = _lotusContact.GetFirstItem("DocumentAccessAuthor"))
					if(item != null) item.IsAuthors = true;
			}
			catch (Exception ex)
			{
				_log.WarnFormat("Error in Visit.BaseContact: {0}", ex.Message);
			}
		}

		public override void Visit(BaseContactNames acceptor)
		{
			// When only a full name is known it also becomes the first name, e.g. FullName "Front
			// Desk" with empty first and last names gives FirstName "Front Desk".
			string firstName = acceptor.FirstName;
			if (string.IsNullOrEmpty(firstName) && string.IsNullOrEmpty(acceptor.LastName) && !string.IsNullOrEmpty(acceptor.FullName))
			{
				firstName = acceptor.FullName;
			}
			
			_lotusContact.ReplaceItemValue("Title", acceptor.Prefix ?? "");
			_lotusContact.ReplaceItemValue("Suffix", acceptor.Suffix ?? "");
			string fullName = acceptor.FullName;
			List<string> oldFullNames = LotusHelper.GetItemValue<string>(_lotusContact, "FullName", false) ?? new List<string>();
			// A plain new name inherits the hierarchy of the stored one: with new "Jane Doe" and
			// an old name that abbreviates to "Jane Roe/Sales", the part from the first "/" is
			// appended, giving "Jane Doe/Sales" before canonicalisation.
			if (!string.IsNullOrEmpty(fullName) && !fullName.Contains("/"))
			{
				if (oldFullNames.Count > 0 && !string.IsNullOrEmpty(oldFullNames[0]) && oldFullNames[0].Contains("/"))
				{
					oldFullNames[0] = LotusHelper.GetAbbreviated(oldFullNames[0]);
					fullName += oldFullNames[0].Substring(oldFullNames[0].IndexOf("/"));
				}
			}
			// GetCanonical always runs, on "" when FullName is null.
			fullName = LotusHelper.GetCanonical(fullName ?? "");
			
			// Only the first FullName entry is replaced and any further entries are kept; an empty
			// list gets one entry so that index 0 exists.
			List<string> newFullNames = new List<string>(oldFullNames);
			if (newFullNames.Count <= 0)
				newFullNames.Add(fullName);
			newFullNames[0] = fullName;
			_lotusContact.ReplaceItemValue("FullName", newFullNames.ToArray());

			// Both input items get the raw Google full name, not the canonical value written to
			// FullName.
			string fullNameInput = acceptor.FullName ?? string.Empty;
			_lotusContact.ReplaceItemValue("FullNameInput", fullNameInput);
			_lotusContact.ReplaceItemValue("NameHelperInput", fullNameInput);
			_lotusContact.ReplaceItemValue("FirstName", firstName ?? "");
			_lotusContact.ReplaceItemValue("LastName", acceptor.LastName ?? "");
			_lotusContact.ReplaceItemValue("MiddleInitial", acceptor.MiddleName ?? "");
			_lotusContact.ReplaceItemValue("ShortName", acceptor.ShortName ?? "");
			// NameDisplayPref is only set when there is no last name; otherwise the value already
			// on the document is left alone.
			if (string.IsNullOrEmpty(acceptor.LastName))
				_lotusContact.ReplaceItemValue("NameDisplayPref", "1");
		}

		public override void Visit(BaseContactEmails acceptor)
		{
			// For an existing document the design is judged by whether SavedUpdate holds a
			// non-empty value; a new document that uses that design gets SavedUpdate set so later
			// runs detect it the same way.
			bool is85Design = _isNewDoc ? _contactsEngine._isLotusR8Design : !string.IsNullOrEmpty(LotusHelper.GetItemValue<string>(_lotusContact, "SavedUpdate", true)[0]);
			if(_isNewDoc & is85Design) _lotusContact.ReplaceItemValue("SavedUpdate", "1");

			string primaryPickKey = string.Empty;
			Dictionary<string, List<string>> emailsByFldNames = new Dictionary<string, List<string>>();
			List<string> googleOtherEmails = new List<string>();

			// First pass: assign each Google email to a Lotus email slot in memory. Nothing is
			// written to the document until the second pass.
			foreach(KeyValuePair<EmailTypes.Types, string> emailPair in acceptor.Emails)
			{
				bool isPicked = false;
				var isPrimaryEmail = emailPair.Value == acceptor.PrimaryEmail;
				var emailTypeCorrected = GetCorrectedEmailType(emailPair, acceptor.EmailsPrev);

				foreach (KeyValuePair<string, LotusContEmailFld> fldKeyValue in LotusContactEmails.Fields(is85Design))
					if(emailTypeCorrected == fldKeyValue.Value.FldType && !emailsByFldNames.ContainsKey(fldKeyValue.Key))
					{
						// A slot counts as free when it has no type item, its type item is empty
						// or "5" (the value this method writes below, so slots filled by an
						// earlier sync count as free again), or its first field is empty. A slot
						// with another type value and a filled address is left to Lotus.
						bool emailTypeNotExist = (string.IsNullOrEmpty(fldKeyValue.Value.FldEmailType) ||
							LotusHelper.GetItemValue<string>(_lotusContact, fldKeyValue.Value.FldEmailType, false) == null ||
							LotusHelper.GetItemValue<string>(_lotusContact, fldKeyValue.Value.FldEmailType, false).Count <= 0 ||
							string.IsNullOrEmpty(LotusHelper.GetItemValue<string>(_lotusContact, fldKeyValue.Value.FldEmailType, false)[0]) ||
							LotusHelper.GetItemValue<string>(_lotusContact, fldKeyValue.Value.FldEmailType, false)[0] == "5");
						// A slot key may list several comma-separated field names; only the first
						// one is read and written.
						string[] fields = fldKeyValue.Key.Split(new[] { ',' });
						var currentValues = LotusHelper.GetItemValue<string>(_lotusContact, fields[0], false);
						if (emailTypeNotExist || currentValues == null || currentValues.Count <= 0 || string.IsNullOrEmpty(currentValues[0]))
						{
							isPicked = true;
							emailsByFldNames.Add(fldKeyValue.Key, new List<string> { emailPair.Value });
							if (isPrimaryEmail) primaryPickKey = fldKeyValue.Key;
							// Each email takes at most one slot, and the ContainsKey check gives
							// each slot at most one email.
							break;
						}
					}

				// Emails with no free slot of their type are kept as "rel~|~address" in
				// GoogleExtraEmails.
				if (!isPicked)
					googleOtherEmails.Add(EmailTypes.GetRelByType(emailTypeCorrected) + "~|~" + emailPair.Value);
			}

			string primaryEmail = string.Empty;
			string primaryPickEmailFromPastSync = string.Empty;

			// Second pass: every free slot is written, so a free slot that received no email is
			// cleared to "", and each written slot with a type item is marked "5". Slots held by
			// Lotus data are skipped.
			foreach (KeyValuePair<string, LotusContEmailFld> fldKeyValue in LotusContactEmails.Fields(is85Design))
			{
				bool emailTypeNotExist = (string.IsNullOrEmpty(fldKeyValue.Value.FldEmailType) ||
					LotusHelper.GetItemValue<string>(_lotusContact, fldKeyValue.Value.FldEmailType, false) == null ||
					LotusHelper.GetItemValue<string>(_lotusContact, fldKeyValue.Value.FldEmailType, false).Count <= 0 ||
					string.IsNullOrEmpty(LotusHelper.GetItemValue<string>(_lotusContact, fldKeyValue.Value.FldEmailType, false)[0]) ||
					LotusHelper.GetItemValue<string>(_lotusContact, fldKeyValue.Value.FldEmailType, false)[0] == "5");
				string[] fields = fldKeyValue.Key.Split(new[] { ',' });
				var currentValues = LotusHelper.GetItemValue<string>(_lotusContact, fields[0], false);
				if (emailTypeNotExist || currentValues == null || currentValues.Count <= 0 || string.IsNullOrEmpty(currentValues[0]))
				{
					List<string> values = emailsByFldNames.ContainsKey(fldKeyValue.Key) ? emailsByFldNames[fldKeyValue.Key] : new List<string>();
					string emailsString = String.Join("; ", values.ToArray());
					_lotusContact.ReplaceItemValue(fields[0], emailsString);
					if (!string.IsNullOrEmpty(fldKeyValue.Value.FldEmailType))
						_lotusContact.ReplaceItemValue(fldKeyValue.Value.FldEmailType, "5");
					// Primary email
					if (fldKeyValue.Key == primaryPickKey)
					{
						primaryEmail = emailsString;
						foreach (string fieldTypeName in fldKeyValue.Value.FldNames)
						{
							if (string.IsNullOrEmpty(fieldTypeName))
								continue;
							var googleEmailType = LotusHelper.GetItemValue<string>(_lotusContact, fieldTypeName, false);
							if (googleEmailType != null && googleEmailType.Count > 0 && !string.IsNullOrEmpty(googleEmailType[0]))
							{
								primaryPickEmailFromPastSync = string.Format("({0}) {1}", googleEmailType[0], primaryEmail);
								break;
							}
						}
					}
				}
			}
			// GoogleExtraEmails is always rewritten, as an empty array when every email found a
			// slot.
			_lotusContact.ReplaceItemValue("GoogleExtraEmails", googleOtherEmails.ToArray());

			// The primary-address items are only written for the newer design.
			if (is85Design)
			{
				_lotusContact.ReplaceItemValue("PrimaryPick", primaryPickEmailFromPastSync);
				_lotusContact.ReplaceItemValue("MailAddress", primaryEmail ?? "");
				_lotusContact.ReplaceItemValue("InternetAddress", GetPureEmail(primaryEmail) ?? "");
			}
		}

		/// <summary>
		/// Only an Other type is corrected: it takes the type of a previous email with the same
		/// address, compared case-insensitively. The loop does not stop at the first match, so the
		/// last match wins.
		/// </summary>
		private static EmailTypes.Types GetCorrectedEmailType(KeyValuePair<EmailTypes.Types, string> email, 
														List<KeyValuePair<EmailTypes.Types, string>> prevEmails)
		{
			EmailTypes.Types type = email.Key;
			if (type == EmailTypes.Types.Other)
			{
				foreach (KeyValuePair<EmailTypes.Types, string> prevEmail in prevEmails)
				{
					if (String.Compare(email.Value, prevEmail.Value, true) == 0)
						type = prevEmail.Key;
				}
			}
			return type;
		}

		private static string GetPureEmail(string fullEmail)
		{
			string retVal = fullEmail;
			try
			{
				System.Net.Mail.MailAddress parsedEmail = new System.Net.Mail.MailAddress(fullEmail);
				retVal = parsedEmail.Address;
			}
			catch
			{
			}
			return retVal;
		}

		public override void Visit(BaseContactPostAddr acceptor)
		{
			// d gathers step markers that are added to the warning, so a logged failure shows how
			// far the visit got.
			var d = new AldemexDebugger(SyncType.Types.Contacts, "LotusContactCreator.Visit/BaseContactPostAddr");
			// unfilledTypes holds the address types still unfilled. Only the first address of each
			// type is written, and types left over have all their fields removed below.
			var unfilledTypes = new List<AddressType> { AddressType.Work, AddressType.Home, AddressType.Other };
			d += "#1";
			try
			{
				foreach (KeyValuePair<AddressType, Address> addr in acceptor.AddrList)
				{
					d += "#2";
					if (unfilledTypes.Contains(addr.Key) && addr.Value != null)
					{
						d += "#3";
						unfilledTypes.Remove(addr.Key);
						d += "#4";
						// LotusFields gives the five field names for an address type in the order
						// country, postcode, region, city, street.
						ReplaceLotusAddressField(_lotusContact, Address.LotusFields[addr.Key][0], addr.Value.Country);
						ReplaceLotusAddressField(_lotusContact, Address.LotusFields[addr.Key][1], addr.Value.Postcode);
						ReplaceLotusAddressField(_lotusContact, Address.LotusFields[addr.Key][2], addr.Value.Region);
						ReplaceLotusAddressField(_lotusContact, Address.LotusFields[addr.Key][3], addr.Value.City);
						ReplaceLotusAddressField(_lotusContact, Address.LotusFields[addr.Key][4], addr.Value.Street);
						d += "#6";
					}
				}
				d += "#7";
				//remove not filled attributes added by notes
				foreach (AddressType type in unfilledTypes)
					foreach (string attr in Address.LotusFields[type])
						_lotusContact.RemoveItem(attr);
				d += "#8";
			}
			catch (Exception ex)
			{
				_log.WarnFormat("Error in Visit.BaseContactPostAddr: {0} Debug: {1}", ex.Message, d);
				throw;
			}
		}

		/// <summary>
		/// A null document or an empty field name is silently ignored.
		/// </summary>
		private static void ReplaceLotusAddressField(NotesDocument lotusContact, string fldName, string fldValue)
		{
			if (lotusContact == null || string.IsNullOrEmpty(fldName))
				return;

			var d = new AldemexDebugger(SyncType.Types.Contacts, "LotusContactCreator.ReplaceLotusAddressField");
			try
			{
				d += "#1 (" + fldName +")";
				// The item is removed first, so an empty value leaves the field absent instead of
				// holding an empty string.
				lotusContact.RemoveItem(fldName);
				d += "#2";
				if (!string.IsNullOrEmpty(fldValue))
					lotusContact.ReplaceItemValue(fldName, fldValue);
				d += "#2";
			}
			catch (Exception ex)
			{
				_log.WarnFormat("Error in ReplaceLotusAddressField: {0}, Debug: {1}", ex.Message, d);
				throw;
			}
		}

		public override void Visit(BaseContactPhones acceptor)
		{
			// Phones are grouped by Lotus field key in memory first, then every field is written
			// in one pass below.
			Dictionary<string, List<string>> phonesByFldNames = new Dictionary<string, List<string>>();
			List<string> googleOtherPhones = new List<string>();

			string primaryPickKey = string.Empty;
			foreach (KeyValuePair<PhoneTypes.Types, string> phone in acceptor.Phones)
			{
				string validatedKey = string.Empty;
				bool isPicked = false;
				var isPrimaryPhone = phone.Value == acceptor.PrimaryPhone;
				foreach (KeyValuePair<string, KeyValuePair<PhoneTypes.Types, string[]>> fldKeyValue in LotusContactPhones.Fields)
					if (phone.Key == fldKeyValue.Value.Key)
					{
						// validatedKey ends as the last field key matching the phone's type,
						// because the loop only breaks once a phone is placed.
						validatedKey = fldKeyValue.Key;
						if (!phonesByFldNames.ContainsKey(fldKeyValue.Key))
						{
							isPicked = true;
							phonesByFldNames.Add(fldKeyValue.Key, new List<string> { phone.Value });
							if (isPrimaryPhone) primaryPickKey = fldKeyValue.Key;
							break;
						}
					}

				// When every field of a phone's type is taken, the phone joins the last such
				// field. With one mobile field, two mobile numbers 111 and 222 give "111; 222"
				// there. Only types with no Lotus field at all go to GoogleExtraPhones.
				if (!isPicked)
				{
					if (validatedKey.Length > 0)
					{
						if(isPrimaryPhone) primaryPickKey = validatedKey;
						phonesByFldNames[validatedKey].Add(phone.Value);
					}
					else
						googleOtherPhones.Add(PhoneTypes.GetRelByType(phone.Key) + "~|~" + phone.Value);
				}
			}

			string primaryPhone = string.Empty;
			string primaryPickPhoneFromPastSync = string.Empty;

			// Unlike emails, every phone field is rewritten, and each comma-separated name in a
			// key gets the same value, so fields with no Google phone are cleared.
			foreach (KeyValuePair<string, KeyValuePair<PhoneTypes.Types, string[]>> fldKeyValue in LotusContactPhones.Fields)
			{
				List<string> values = phonesByFldNames.ContainsKey(fldKeyValue.Key) ? phonesByFldNames[fldKeyValue.Key] : new List<string>();
				var phonesString = String.Join("; ", values.ToArray());
				string[] fields = fldKeyValue.Key.Split(new[] { ',' });
				foreach (string fld in fields)
					_lotusContact.ReplaceItemValue(fld, phonesString);

				// Primary phone
				if (fldKeyValue.Key == primaryPickKey)
				{
					// primaryPhone is the whole joined field value, so it can hold several numbers
					// when phones of that type overflowed into one field.
					primaryPhone = phonesString;
					foreach (string fieldTypeName in fldKeyValue.Value.Value)
					{
						var googlePhoneType = LotusHelper.GetItemValue<string>(_lotusContact, fieldTypeName, false);
						if (googlePhoneType != null && googlePhoneType.Count > 0 && !string.IsNullOrEmpty(googlePhoneType[0]))
						{
							primaryPickPhoneFromPastSync = string.Format("({0}) {1}", googlePhoneType[0], primaryPhone);
							break;
						}
					}
				}
			}
			
			// All three items are always written, as empty values when there is nothing to store.
			_lotusContact.ReplaceItemValue("GoogleExtraPhones", googleOtherPhones.ToArray());
			_lotusContact.ReplaceItemValue("PrimaryPhoneNumber", primaryPhone);
			_lotusContact.ReplaceItemValue("PrimaryPickP", primaryPickPhoneFromPastSync);	
		}

		public override void Visit(BaseContactDates acceptor)
		{
			// Dates on or before this bound, including an unset DateTime.MinValue, are treated as
			// missing and their item is removed.
			var minLotusTime = new DateTime(1701, 1, 1);
			if (acceptor.Birthday > minLotusTime)
				LotusHelper.SaveDateOnly(_lotusContact, "Birthday", acceptor.Birthday);
			else
				_lotusContact.RemoveItem("Birthday");

			List<string> extraDates = new List<string>();
			DateTime anniversary = DateTime.MinValue;

			foreach (KeyValuePair<string, DateTime> date in acceptor.Dates)
			{
				// Only the first "anniversary" goes to the Anniversary item; later ones and all
				// other labels are stored as "label~|~yyyy-MM-dd".
				if (date.Key == "anniversary" && anniversary == DateTime.MinValue)
					anniversary = date.Value;
				else
					extraDates.Add(date.Key + "~|~" + date.Value.ToString("yyyy'-'MM'-'dd"));
			}
			if (anniversary > minLotusTime)
				LotusHelper.SaveDateOnly(_lotusContact, "Anniversary", anniversary);
			else
				_lotusContact.RemoveItem("Anniversary");

			// GoogleExtraDates is removed when empty, whereas the other extras items are written
			// as empty arrays.
			if (extraDates.Count > 0)
				_lotusContact.ReplaceItemValue("GoogleExtraDates", extraDates.ToArray());
			else
				_lotusContact.RemoveItem("GoogleExtraDates");
		}

		public override void Visit(BaseContactPersons acceptor)
		{
			// Spouse is stored as a single value; the other relations are multi-value items.
			_lotusContact.ReplaceItemValue("Manager", acceptor.Manager.ToArray());
			_lotusContact.ReplaceItemValue("Assistant", acceptor.Assistant.ToArray());
			_lotusContact.ReplaceItemValue("Spouse", acceptor.Spouse);
			_lotusContact.ReplaceItemValue("Children", acceptor.Children.ToArray());
			_lotusContact.ReplaceItemValue("GoogleExtraPersons", acceptor.Others.ToArray());
		}

		public override void Visit(BaseContactOthers acceptor)
		{
			// Group handling reads the FullName item as it stands on the document, so for a new
			// document it depends on the names visit having written it already.
			UpdateGroupsAndCategs(acceptor.Groups);
			SaveSites(acceptor.Sites);
			_lotusContact.ReplaceItemValue("JobTitle", acceptor.JobTitle ?? "");
			_lotusContact.ReplaceItemValue("CompanyName", acceptor.CompanyName ?? "");
			_lotusContact.ReplaceItemValue("Department", acceptor.Department ?? "");
			_lotusContact.ReplaceItemValue("Location", acceptor.Location ?? "");
			LotusHelper.ReplaceRtfField(_lotusContact, "Comment", acceptor.Comment ?? "");					

			//Customs
			int customPos = 0;
			List<string> extraCusts = new List<string>();
			foreach (KeyValuePair<string, string> custom in acceptor.Customs)
			{
				// Only three custom slots exist: with five customs, the first three go to
				// CLabel1..3/Custom1..3 and the last two to GoogleExtraCusts.
				if (++customPos > 3)
					extraCusts.Add(custom.Key + "~|~" + custom.Value);
				else
				{
					_lotusContact.ReplaceItemValue("CLabel" + customPos, custom.Key);
					// A comma-separated value becomes a trimmed multi-value item, e.g. "a, b"
					// gives ["a", "b"].
					string[] values = custom.Value.Split(new[]{','});
					for (int i=0; i<values.Length; i++)
						values[i] = values[i].Trim();
					_lotusContact.ReplaceItemValue("Custom" + customPos, values);
				}
			}
			_lotusContact.ReplaceItemValue("GoogleExtraCusts", extraCusts.ToArray());
			// After the loop customPos holds the number of customs, and the pre-increment starts
			// removal at the next slot: one custom removes slots 2 and 3, while three or more
			// remove nothing.
			for (int i = ++customPos; i <= 3; i++)
			{
				_lotusContact.RemoveItem("CLabel" + i);
				_lotusContact.RemoveItem("Custom" + i);
			}
			//photo
			var photoParent = acceptor.Parent == null ? null : acceptor.Parent as BaseContact; 
			Lotus.LotusHelper.SavePhoto(_lotusContact, acceptor.Photo, "Photo_Tmp", "ContactPhoto", photoParent != null ? photoParent.Id : null, _index,
										 _settings);
		}

		/// <summary>
		/// UpdateGroupMembers reports the contact's resulting groups in allgroups, as name to id;
		/// without a stored full name it is not called and allgroups stays empty.
		/// </summary>
		private void UpdateGroupsAndCategs(Dictionary<string, string> groups)
		{
			List<string> fullName = LotusHelper.GetItemValue<string>(_lotusContact, "FullName", false);
			Dictionary<string, string> allgroups = new Dictionary<string, string>();
			// allgroups can be empty (for instance if group came from google shared contacts)
			if (fullName != null && fullName.Count >= 1 && !string.IsNullOrEmpty(fullName[0]))
				_lotusGroupsEngine.UpdateGroupMembers(fullName[0], "", groups, out allgroups, false);
			// For the Categories and Both modes, the categories are rewritten from allgroups as
			// names plus "name~id" pairs, so an empty allgroups clears both items.
			if (_contactsEngine._settings.ContGroupType == ContactsGroupType.Categories || _contactsEngine._settings.ContGroupType == ContactsGroupType.Both)
			{
				var categories = new List<string>();
				var categoryIds = new List<string>();
				foreach (var group in allgroups)
				{
					categories.Add(group.Key);
					categoryIds.Add(group.Key + "~" + group.Value);
				}

				_lotusContact.ReplaceItemValue("Categories", categories.ToArray());
				_lotusContact.ReplaceItemValue("CategoriesIds", categoryIds.ToArray());
			}
		}

		/// <summary>
		/// The first "work" and first "blog" sites get their own items; any others, and later
		/// duplicates, go to GoogleExtraSites. A work site with an empty value lets a later work
		/// site replace it.
		/// </summary>
		private void SaveSites(IEnumerable<KeyValuePair<string, string>> sites)
		{
			string workSite = string.Empty, blogSite = string.Empty;
			List<string> otherSites = new List<string>();
			foreach (KeyValuePair<string, string> site in sites)
			{
				if (site.Key == "work" && string.IsNullOrEmpty(workSite))
					workSite = site.Value;
				else if (site.Key == "blog" && string.IsNullOrEmpty(blogSite))
					blogSite = site.Value;
				else
					otherSites.Add(site.Key + "~|~" + site.Value);
			}
			_lotusContact.ReplaceItemValue("WebSite", workSite ?? "");
			_lotusContact.ReplaceItemValue("blogSite", blogSite ?? "");
			_lotusContact.ReplaceItemValue("GoogleExtraSites", otherSites.ToArray());
		}

		private static readonly ILog _log = LogManager.GetLogger(typeof(LotusContactCreator));
	}
	
	/// <summary>
	/// Creates Lotus documents for Google contacts that have no Lotus match, and removes Lotus
	/// contacts, keeping the index, the shared lists and the progress counters in step.
	/// </summary>
	internal class LotusContAddRemMgr : BaseContAddRemMgr
	{
		private static readonly ILog _log = LogManager.GetLogger(typeof(LotusContAddRemMgr));
		private static readonly ILog _logStat = LogManager.GetLogger("ContactsStat");
		private readonly NotesDatabase _localAb;
		/// <summary>
		/// Shared with the caller: maps each Lotus UNID to the contact's uppercased full name; Add
		/// puts new documents here.
		/// </summary>
		private readonly Dictionary<string, string> _allLotusLocalContacts;
		private readonly List<string> _processedIds;
		private readonly ProgressInfo _contInfo;
		private readonly ContactsEngine _contactsEngine;


		public LotusContAddRemMgr(ContactsIndex index, Settings settings, NotesDatabase localAb, Dictionary<string, string> allLotusLocalContacts,
										List<string> processedIds, ProgressInfo contInfo, ContactsEngine contactsEngine) : base(index, settings)
		{
			_localAb = localAb;
			_allLotusLocalContacts = allLotusLocalContacts;
			_processedIds = processedIds;
			_contInfo = contInfo;
			_contactsEngine = contactsEngine;

		}

		#region Overrides of BaseContAddRemMgr

		public override void Add(BaseContact googleDoc)
		{
			// Contacts without a usable name or outside the synced categories are skipped with a
			// debug entry and never reach Lotus.
			if (googleDoc.SkipContactByEmptyName)
			{
				_log.DebugFormat(Lang.Log_GoogleContAddRemEmptySkipped, (googleDoc.Emails.Emails.Count > 0 ? "(" + googleDoc.Emails.Emails[0].Value + ") " : "") + googleDoc.Id);
				return;
			}

			if (!BaseContSyncManager.IsCategValidForSync(googleDoc, _settings))
			{
				_log.DebugFormat(Lang.Log_GoogleContAddRemSkippedByCat, googleDoc, googleDoc.Id);
				return;
			}
			// Order matters: the visitor fills the document, ComputeWithForm runs the form logic,
			// the Google id is stored, and only after Save are the UNID and LastModified read for
			// the index.
			using (NotesDocument lotusCont = _localAb.CreateDocument())
			{
				var lotusCreator = new LotusContactCreator(lotusCont, true, _contactsEngine, _settings, _index);
				googleDoc.Accept(lotusCreator);
				lotusCont.ComputeWithForm(false, false);
				//save google id to lotus
				LotusHelper.SaveGoogleIdToLotus(_settings, lotusCont, googleDoc.Id, googleDoc.SelfUri);
				lotusCont.Save(true, false, true);

				//update index
				List<string> lotusFullname = LotusHelper.GetItemValue<string>(lotusCont, "FullName", true);
				string name = (lotusFullname != null && lotusFullname.Count > 0) ? lotusFullname[0] : "";
				_index.ReplaceLotusSyncTime(lotusCont.UniversalID, lotusCont.LastModified, true, true,
													 _contactsEngine.LotusGroupsEngine.GetLotusGroups(name, true));

				// Dictionary.Add throws on a duplicate key, so this relies on the new document's
				// UNID being absent from the shared map.
				_allLotusLocalContacts.Add(lotusCont.UniversalID, name.ToUpper());
				_processedIds.Add(lotusCont.UniversalID);

				if (_index.ContainsKey(googleDoc.Id)) _index.RemoveId(googleDoc.Id); //is needed for new google user with test contacts
				_index.AddPair(googleDoc.Id, lotusCont.UniversalID, googleDoc.SelfUri, name, _localAb.ReplicaID, _contactsEngine.LotusGroupsEngine.GetLotusGroups(name, true));
			}

			_logStat.InfoFormat(Lang.Log_LotusContAddRemAdded, GetContactInfo(googleDoc));
			_contInfo.LotusNew++;
		}

		public override void Remove(BaseContact doc)
		{
			if (!BaseContSyncManager.IsCategValidForSync(doc, _settings))
			{
				// An out-of-category contact is only dropped from the index; its Lotus document
				// stays and is not counted as deleted.
				_index.RemoveUnid(doc.Unid);
				_log.DebugFormat(Lang.Log_GooglContAddRemNotRemByCat, doc, doc.Unid);
				return;
			}
			base.Remove(doc);
			_logStat.InfoFormat(Lang.Log_LotusContAddRemFromLotus, GetContactInfo(doc));
			_contInfo.LotusDel++;

		}

		#endregion
	}
	
	/// <summary>
	/// One-way Google-to-Lotus sync that only overwrites Lotus when Lotus looks older or unchanged
	/// since the last sync.
	/// </summary>
	internal class Google2LotusIfOlderSyncManager : BaseContSyncManager
	{
		public Google2LotusIfOlderSyncManager(ContactsIndex index, Settings settings, ProgressInfo contInfo, LotusGroupsEngine lotusGroupsEngine, GoogleGroupsEngine googleGroupsEngine,
															ContactsRequest contReq, BatchProcessor batch) : 
											base(index, settings, contInfo, lotusGroupsEngine, googleGroupsEngine, contReq, batch)
		{
		}

		#region Overrides of BaseContSyncManager

		public override void Sync(BaseContact lotusCont, BaseContact googleCont)
		{
			if (lotusCont.IsReadOnly) return;

			// Lotus is overwritten when it is older than Google, or when DatesEqual reports its
			// modified time equal to its last sync time, meaning it has not changed since.
			if(lotusCont.ModifiedTime < googleCont.ModifiedTime || DatesEqual(lotusCont.ModifiedTime, lotusCont.LastSyncTime))
				SyncMain(googleCont, lotusCont, false);
		}

		#endregion
	}
	
	/// <summary>
	/// One-way Google-to-Lotus sync that overwrites every writable Lotus contact without comparing
	/// times.
	/// </summary>
	internal class Google2LotusSyncManager : BaseContSyncManager
	{
		public Google2LotusSyncManager(ContactsIndex index, Settings settings, ProgressInfo contInfo, LotusGroupsEngine lotusGroupsEngine, GoogleGroupsEngine googleGroupsEngine,
												 ContactsRequest contReq, BatchProcessor batch) : 
			base(index, settings, contInfo, lotusGroupsEngine, googleGroupsEngine, contReq, batch)
		{
		}

		#region Overrides of BaseContSyncManager

		public override void Sync(BaseContact lotusCont, BaseContact googleCont)
		{
			if (lotusCont.IsReadOnly) return;

			SyncMain(googleCont, lotusCont, false);
		}

		#endregion
	}
	
	/// <summary>
	/// Two-way sync in which Google wins unless only Lotus has changed since the last sync.
	/// </summary>
	internal class Google2LotusSyncManagerTwoWay : BaseContSyncManager
	{
		public Google2LotusSyncManagerTwoWay(ContactsIndex index, Settings settings, ProgressInfo contInfo, LotusGroupsEngine lotusGroupsEngine, GoogleGroupsEngine googleGroupsEngine,
															ContactsRequest contReq, BatchProcessor batch) : 
										base(index, settings, contInfo, lotusGroupsEngine, googleGroupsEngine, contReq, batch)
		{
		}

		#region Overrides of BaseContSyncManager

		public override void Sync(BaseContact lotusCont, BaseContact googleCont)
		{
			// With both sides read-only there is no direction to copy in, so this is raised as an
			// error.
			if (lotusCont.IsReadOnly && googleCont.IsReadOnly) throw new AldemexException("Both lotus and google docs are readonly", "");

			BaseContact fromContact;
			BaseContact toContact;

			// The stored per-side sync times are global to the index, not per contact; a missing
			// entry counts as DateTime.MinValue.
			DateTime lastSyncTimeForLotus = _index.SyncTimes.ContainsKey(DocType.Lotus) ? _index.SyncTimes[DocType.Lotus].Value : DateTime.MinValue;
			DateTime lastSyncTimeForGoogle = _index.SyncTimes.ContainsKey(DocType.Google) ? _index.SyncTimes[DocType.Google].Value : DateTime.MinValue;
			DateTime lastSyncTimeForGoogleContact;
			DateTime lastSyncTimeForLotusContact;
			// If the object passed as lotusCont is not actually the Lotus side, the two sync times
			// are swapped so each is compared with the matching contact.
			if (lotusCont.DocType == DocType.Lotus)
			{
				lastSyncTimeForLotusContact = lastSyncTimeForLotus;
				lastSyncTimeForGoogleContact = lastSyncTimeForGoogle;
			}
			else
			{
				lastSyncTimeForLotusContact = lastSyncTimeForGoogle;
				lastSyncTimeForGoogleContact = lastSyncTimeForLotus;
			}
			// Lotus is copied to Google only when Lotus changed after its sync time and Google did
			// not; every other case, including both sides changed, copies Google to Lotus. A
			// read-only Google forces Google to Lotus, and a read-only Lotus (with Google
			// writable) forces Lotus to Google.
			bool needSwitch = false;
			if (googleCont.IsReadOnly)
				needSwitch = true;
			else if (!lotusCont.IsReadOnly)
			{
				if ((lotusCont.ModifiedTime > lastSyncTimeForLotusContact && googleCont.ModifiedTime < lastSyncTimeForGoogleContact) == false)
					needSwitch = true;
			}
			//Determine the from and to directions based on modification time when compared to global last sync time
			if (needSwitch)
			{
				toContact = lotusCont;
				fromContact = googleCont;
			}
			else
			{
				toContact = googleCont;
				fromContact = lotusCont;
			}

			// The group check only runs when data flows from a Lotus contact to a Google contact.
			if (fromContact is LotusContact && toContact is GoogleContact)
				_googleGroupsEngine.NeedChangeLotusGroups((LotusContact)fromContact, (GoogleContact)toContact);

			SyncMain(fromContact, toContact, true);
		}

		#endregion
	}
	
	/// <summary>
	/// One-way Lotus-to-Google sync that only overwrites Google when Google looks older or
	/// unchanged since the last sync.
	/// </summary>
	internal class Lotus2GoogleIfOlderSyncManager : BaseContSyncManager
	{
		public Lotus2GoogleIfOlderSyncManager(ContactsIndex index, Settings settings, ProgressInfo contInfo, LotusGroupsEngine lotusGroupsEngine, GoogleGroupsEngine googleGroupsEngine,
															ContactsRequest contReq, BatchProcessor batch) : 
										base(index, settings, contInfo, lotusGroupsEngine, googleGroupsEngine, contReq, batch)
		{
		}

		#region Overrides of BaseContSyncManager

		public override void Sync(BaseContact lotusCont, BaseContact googleCont)
		{
			if (googleCont.IsReadOnly) return;

			// Google is overwritten when it is older than Lotus, or when DatesEqual reports its
			// modified time equal to its last sync time.
			if(googleCont.ModifiedTime < lotusCont.ModifiedTime || DatesEqual(googleCont.ModifiedTime, googleCont.LastSyncTime))
			{
				_googleGroupsEngine.NeedChangeLotusGroups((LotusContact)lotusCont, (GoogleContact)googleCont);
				SyncMain(lotusCont, googleCont, false);
			}
		}

		#endregion
	}

	/// <summary>
	/// One-way Lotus-to-Google sync that overwrites every writable Google contact without comparing
	/// times.
	/// </summary>
	internal class Lotus2GoogleSyncManager : BaseContSyncManager
	{
		public Lotus2GoogleSyncManager(ContactsIndex index, Settings settings, ProgressInfo contInfo, LotusGroupsEngine lotusGroupsEngine, GoogleGroupsEngine googleGroupsEngine,
												ContactsRequest contReq, BatchProcessor batch) : 
										base(index, settings, contInfo, lotusGroupsEngine, googleGroupsEngine, contReq, batch)
		{
		}

		#region Overrides of BaseContSyncManager

		public override void Sync(BaseContact lotusCont, BaseContact googleCont)
		{
			if (googleCont.IsReadOnly) return;

			// The casts expect a LotusContact and a GoogleContact; other types throw
			// InvalidCastException here.
			_googleGroupsEngine.NeedChangeLotusGroups((LotusContact)lotusCont, (GoogleContact)googleCont);
			SyncMain(lotusCont, googleCont, false);
		}

		#endregion
	}

	/// <summary>
	/// Two-way sync in which Lotus wins unless only Google has changed since the last sync.
	/// </summary>
	internal class Lotus2GoogleSyncManagerTwoWay : BaseContSyncManager
	{
		public Lotus2GoogleSyncManagerTwoWay(ContactsIndex index, Settings settings, ProgressInfo contInfo, LotusGroupsEngine lotusGroupsEngine, GoogleGroupsEngine googleGroupsEngine,
															ContactsRequest contReq, BatchProcessor batch) : 
												base(index, settings, contInfo, lotusGroupsEngine, googleGroupsEngine, contReq, batch)
		{
		}

		#region Overrides of BaseContSyncManager

		public override void Sync(BaseContact lotusCont, BaseContact googleCont)
		{
			if (lotusCont.IsReadOnly && googleCont.IsReadOnly) throw new AldemexException("Both lotus and google docs are readonly", "");

			BaseContact fromContact;
			BaseContact toContact;

			// Determine the last sync time for the Lotus and Google contacts that were matched up
			DateTime lastSyncTimeForLotus = _index.SyncTimes.ContainsKey(DocType.Lotus) ? _index.SyncTimes[DocType.Lotus].Value : DateTime.MinValue;
			DateTime lastSyncTimeForGoogle = _index.SyncTimes.ContainsKey(DocType.Google) ? _index.SyncTimes[DocType.Google].Value : DateTime.MinValue;
			DateTime lastSyncTimeForGoogleContact;
			DateTime lastSyncTimeForLotusContact;
			if (lotusCont.DocType == DocType.Lotus)
			{
				lastSyncTimeForLotusContact = lastSyncTimeForLotus;
				lastSyncTimeForGoogleContact = lastSyncTimeForGoogle;
			}
			else
			{
				lastSyncTimeForLotusContact = lastSyncTimeForGoogle;
				lastSyncTimeForGoogleContact = lastSyncTimeForLotus;
			}
			bool needSwitch = false;
			if (googleCont.IsReadOnly)
				needSwitch = true;
			else if (!lotusCont.IsReadOnly)
			{
				// Google is copied to Lotus only when Google changed after its sync time and Lotus
				// did not; otherwise, including when both changed, Lotus is copied to Google.
				if (googleCont.ModifiedTime > lastSyncTimeForGoogleContact && lotusCont.ModifiedTime < lastSyncTimeForLotusContact)
					needSwitch = true;
			}
			// Determine the from and to directions based on modification time when compared to global last sync time
			if (needSwitch)
			{
				fromContact = googleCont;
				toContact = lotusCont;
			}
			else
			{
				fromContact = lotusCont;
				toContact = googleCont;
			}

			if(fromContact is LotusContact && toContact is GoogleContact)
			_googleGroupsEngine.NeedChangeLotusGroups((LotusContact)fromContact, (GoogleContact)toContact);

			SyncMain(fromContact, toContact, true);
		}

		#endregion
	}
}
