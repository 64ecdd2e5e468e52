/*
 * Collects a contact's e-mail addresses from a Lotus Notes document into the inherited _emails
 * list of (type, address) pairs and picks _primaryEmail. The constructor reads the items named by
 * Fields in passes and keeps the first case-insensitive copy of each non-empty value. It then
 * chooses the primary address, appends the GoogleExtraEmails entries and normalizes every value
 * through MailAddress. Whether the SavedUpdate item holds a value decides which key set Fields
 * returns. LotusContEmailFld holds, per key, the type its values get and the item that gates
 * reading them.
 */
using System;
using System.Collections.Generic;
using System.Net.Mail;
using log4net;
using ValbeRix.Domino;
using ValbeRix.Synchronzr;

namespace ValbeRix.Contacs
{
    internal class LotusContactEmails : BaseContactEmails
    {
        private static readonly ILog _log = LogManager.GetLogger(typeof(LotusContactEmails));
        private readonly NotesDocument _lotusDoc;    //lotus document

        public readonly Dictionary<string, string> EmailsByVal = new Dictionary<string, string>();

        /// <summary>
        /// Конструктор
        /// </summary>
        public LotusContactEmails(NotesDocument lotusDoc, ContactsEngine contactsEngine, LotusContact parent)
            : base(parent)
        {
            _lotusDoc = lotusDoc;

            // Each "#n" appended below is a checkpoint; the catch logs this object with the
            // exception message, showing how far the constructor got.
            var todebug = new AldemexDebugger(SyncType.Types.Contacts, "LotusContactEmails.LotusContactEmails");

            //Вычисляем сохраненный адрес, является ли он основным адресом
            var savedVal = LotusHelper.GetItemValue<string>(_lotusDoc, "SavedUpdate", false);
            // Set from a plain bool expression, so it is never null and the later ?? false only
            // satisfies the bool? type; it picks both the Fields key set and the way the primary
            // address is chosen.
            bool? isSaved = (savedVal != null && savedVal.Count > 0 && !String.IsNullOrEmpty(savedVal[0]));

            todebug += "#1";
            try
            {
                //Проходим по всем полям содержащим адреса
                for (int nameIndex = 0; ; ++nameIndex)
                {
                    bool anyNameLeft = false;
                    // In pass nameIndex each key, in the dictionary's enumeration order,
                    // contributes only its nameIndex-th comma-separated item name. With the larger
                    // key set, "email_1,MailAddress,InternetAddress" is read in passes 0, 1 and 2,
                    // while two-name keys drop out after pass 1, so addresses land as all first
                    // names, then all second names, and so on.
                    foreach (var fld in Fields(isSaved ?? false))
                    {
                        todebug += "#2";

                        bool readField;

                        // An empty FldEmailType means the values are always read; otherwise they
                        // are read when the named item is missing or has an empty first value, or
                        // when that first value is exactly "5", and skipped for any other value.
                        if (String.IsNullOrEmpty(fld.Value.FldEmailType))
                            readField = true;
                        else
                        {
                            var emailTyp = LotusHelper.GetItemValue<string>(_lotusDoc, fld.Value.FldEmailType, false);
                            readField = !(emailTyp != null && emailTyp.Count > 0 && !String.IsNullOrEmpty(emailTyp[0])) ||
                                     emailTyp[0] == "5";
                        }

                        todebug += "#3";

                        string[] fldName = fld.Key.Split(',');
                        // anyNameLeft records that at least one key still has a name for this pass.
                        // The loop ends after the first pass in which no key does.
                        if (nameIndex < fldName.Length)
                        {
                            string itemname = fldName[nameIndex];
                            anyNameLeft = true;

                            todebug += "#4";
                            var vals = LotusHelper.GetItemValue<string>(_lotusDoc, itemname, false);
                            if (vals != null && vals.Count > 0 && readField)
                            {
                                #region Добавим значения

                                todebug += "#5";
                                foreach (var aval in vals)
                                {
                                    todebug += "#6";
                                    //Обработка строки для того чтобы она удовлетворяла формату гугля
                                    string line = StringUtils.FixStringBeforeGoogle(aval);

                                    todebug += "#7";
                                    if (!String.IsNullOrEmpty(line))
                                    {
                                        var val = line.Trim();
                                        if (!String.IsNullOrEmpty(val))
                                        {
                                            bool found = false;
                                            foreach (var dEmail in _emails)
                                                if (String.Compare(dEmail.Value, val, true) == 0) found = true;
                                            if (!found)
                                            {
                                                _emails.Add(new KeyValuePair<EmailTypes.Types, string>(fld.Value.FldType,
                                                                                                       val));
                                            }

                                        }
                                    }
                                }
                                todebug += "#8";

                                #endregion
                            }
                        }
                    }
                    if (!anyNameLeft)
                    {
                        break; //Цикл
                    }
                }
                todebug += "#9";
                // True only when isSaved is false; then the first collected address is primary.
                // Otherwise AddPrimaryEmail matches against the MailAddress item.
                if (!isSaved ?? false)
                {
                    if (_emails.Count > 0) _primaryEmail = _emails[0].Value;
                }
                else AddPrimaryEmail();
               
                todebug += "#10";

                // Extras are appended after the primary is chosen, so they cannot become primary
                // here, and they bypass the duplicate check above.
                AddExtraEmails();

                todebug += "#11";

                // Runs last, over field and extra addresses alike; _primaryEmail is not rewritten
                // by it.
                FixEmails();

                todebug += "#12";
            }
            catch (Exception er)
            {
                _log.WarnFormat(Lang.Log_LotusContEmailsErrIn, er.Message, todebug);
                throw;
            }
        }
        private void AddPrimaryEmail()
        {//Значения которые брали из полей, если они удовлетворяют сохраненному значению считаем что основной адрес заполнен

            var savedMails = LotusHelper.GetItemValue<string>(_lotusDoc, "MailAddress", false);
            if (savedMails != null && savedMails.Count > 0)
            {
                foreach (var email in _emails)
                {
                    if (email.Value.Equals(savedMails[0], StringComparison.CurrentCultureIgnoreCase))
                    {
                        _primaryEmail = email.Value;
                        break;
                    }
                }
            }
            if (_emails.Count > 0 && String.IsNullOrEmpty(_primaryEmail))
                _primaryEmail = _emails[0].Value;//Иначе основным считаем первый адрес
        }
        private void AddExtraEmails()
        {
            var todebug = new AldemexDebugger(SyncType.Types.Contacts, "LotusContactEmails.AddExtraEmails");

            var extraEmails = LotusHelper.GetItemValue<string>(_lotusDoc, "GoogleExtraEmails", false);
            if (extraEmails == null || !(extraEmails.Count > 0)) return;

            todebug += "#1";
            foreach (var email in extraEmails)
            {
                todebug += "#2";
                var i = email.IndexOf("~|~");
                if (i > 0)
                {
                    var rel = email.Substring(0, i);
                    var val = email.Substring(i + "~|~".Length).Trim();

                    _emails.Add(new KeyValuePair<EmailTypes.Types, string>(EmailTypes.GetTypeByRel(rel), val));
                }
            }
            todebug += "#3";
        }
        private void FixEmails()
        {
            var todebug = new AldemexDebugger(SyncType.Types.Contacts, "LotusContactEmails.FixEmails");

            var news = new List<KeyValuePair<EmailTypes.Types, string>>();

            foreach (var email in _emails)
            {
                todebug += "#1";

// ReSharper disable RedundantAssignment
                MailAddress mailAddress = null;
                try
                {
                    mailAddress = new MailAddress(email.Value);
                }
                catch
                {
                }

                todebug += "#2";
// ReSharper restore RedundantAssignment
                news.Add(new KeyValuePair<EmailTypes.Types, string>(email.Key, mailAddress == null ? email.Value : mailAddress.Address));
            }

            todebug += "#3";
            _emails = news;
        }

        //false если R8-дизайн
        internal static Dictionary<string, LotusContEmailFld> Fields(bool isR8Design)
        {
            //Сначала формтруем классический дизайн:
            if (isR8Design)
            {
                // Used when isR8Design is true, which callers pass as isSaved: five keys led by
                // email_1, MiscPhone1, MiscPhone2, MiscPhone3 and email_5, with their later names
                // read in later passes and each key gated by its MS_ item.
                var ret = new Dictionary<string, LotusContEmailFld>();
                ret.Add("email_1,MailAddress,InternetAddress",
                        new LotusContEmailFld(
                            EmailTypes.Types.Work,
                            new[] { "ELabel1" },
                            "MS_email_1"));
                ret.Add("MiscPhone1,HomeEmail", new LotusContEmailFld(
                                                    EmailTypes.Types.Home,
                                                    new[] { "ELabel2", "MiscLabel1" },
                                                    "MS_miscphone1"));
                ret.Add("MiscPhone2,Work1Email",
                        new LotusContEmailFld(
                            EmailTypes.Types.Other,
                            new[] { "ELabel3", "MiscLabel2" },
                            "MS_miscphone2"));
                ret.Add("MiscPhone3,Work2Email",
                        new LotusContEmailFld(
                            EmailTypes.Types.Work,
                            new[] { "ELabel4", "MiscLabel3" },
                             "MS_miscphone3"));
                ret.Add("email_5,SchoolEmail",
                        new LotusContEmailFld(EmailTypes.Types.Home, new[] { "ELabel5" }, "MS_email_5"));
                return ret;
            }
            else
            { //Иначе - R8
                // Used when isR8Design is false: MailAddress then InternetAddress, the three
                // MiscPhone items and email_5, all with an empty FldEmailType, so their values are
                // read ungated.
                var ret = new Dictionary<string, LotusContEmailFld>();
                ret.Add("MailAddress,InternetAddress",
                        new LotusContEmailFld(
                            EmailTypes.Types.Work,
                            new[] { "" },
                            ""));
                ret.Add("MiscPhone1", new LotusContEmailFld(EmailTypes.Types.Home, new[] 
                                                            { "MiscLabel1" },
                                                            ""));
                ret.Add("MiscPhone2",
                        new LotusContEmailFld(EmailTypes.Types.Other, new[] { "MiscLabel2" },
                                              ""));
                ret.Add("MiscPhone3", new LotusContEmailFld(
                                          EmailTypes.Types.Work,
                                          new[] { "MiscLabel3" }, ""));
                ret.Add("email_5",
                        new LotusContEmailFld(EmailTypes.Types.Home, new[] { "ELabel5" },
                                              ""));
                return ret;    
            }
        }
    }

    /// <summary>
    /// Per-key settings for Fields: FldType is the type given to each address read for the key,
    /// FldEmailType names the gating item (empty for none), and FldNames holds label item names
    /// that the collection loop above does not consult.
    /// </summary>
    internal class LotusContEmailFld
    {
        public EmailTypes.Types FldType;
        public string[] FldNames;
        public string FldEmailType;

        public LotusContEmailFld(EmailTypes.Types fldType, string[] fldNames, string fldEmailType)
        {    
            FldType = fldType;
            FldNames = fldNames;
            FldEmailType = fldEmailType;
        }
    }
}
