/*
 * Collects a contact's phone numbers from a Lotus Notes document into the inherited _phones list
 * of (type, number) pairs and picks _primaryPhone. Fields maps each key, a comma-separated list of
 * fallback item names, to the type its numbers get. The constructor reads each key's names in
 * order until one yields a number. Then it appends the GoogleExtraPhones entries, retypes repeated
 * work faxes, and makes the first number primary if none matched PrimaryPhoneNumber.
 */
using System;
using System.Collections.Generic;
using log4net;
using ValbeRix.Domino;

namespace ValbeRix.Contacs
{
    internal class LotusContactPhones : BaseContactPhones
    {
        private static readonly ILog _log = LogManager.GetLogger(typeof (LotusContactPhones));
        private readonly NotesDocument _lotusDoc; //lotus document

        public readonly Dictionary<string, string> PhonesByVal = new Dictionary<string, string>();

        /// <summary>
        /// Built anew on every get. Per key it gives the phone type plus label item names, of which
        /// the constructor uses only the type; in "PhoneNumber_8,AssistantPhone", AssistantPhone is
        /// read only when PhoneNumber_8 yields no number.
        /// </summary>
        internal static Dictionary<string, KeyValuePair<PhoneTypes.Types, string[]>> Fields
        {
            get
            {
                var fields = new Dictionary<string, KeyValuePair<PhoneTypes.Types, string[]>>();
                fields.Add("OfficePhoneNumber",
                        new KeyValuePair<PhoneTypes.Types, string[]>(PhoneTypes.Types.Work,
                                                                     new string[] {"phonelabel_1", "DefaultLabel1"}));
                fields.Add("OfficeFAXPhoneNumber",
                        new KeyValuePair<PhoneTypes.Types, string[]>(PhoneTypes.Types.WorkFax,
                                                                     new string[] {"phonelabel_3", "DefaultLabel2"}));
                fields.Add("CellPhoneNumber", new KeyValuePair<PhoneTypes.Types, string[]>(PhoneTypes.Types.Cell,
                                                                                        new string[]
                                                                                            {
                                                                                                "phonelabel_5",
                                                                                                "DefaultLabel3"
                                                                                            }));
                fields.Add("PhoneNumber_6", new KeyValuePair<PhoneTypes.Types, string[]>(PhoneTypes.Types.Pager,
                                                                                      new string[]
                                                                                          {
                                                                                              "phonelabel_6",
                                                                                              "DefaultLabel4"
                                                                                          }));
                fields.Add("PhoneNumber", new KeyValuePair<PhoneTypes.Types, string[]>(PhoneTypes.Types.Home,
                                                                                    new string[]
                                                                                        {
                                                                                            "phonelabel_2",
                                                                                            "DefaultLabel5"
                                                                                        }));
                fields.Add("HomeFAXPhoneNumber",
                        new KeyValuePair<PhoneTypes.Types, string[]>(PhoneTypes.Types.HomeFax,
                                                                     new string[] {"phonelabel_4", "DefaultLabel6a"}));
                fields.Add("PersPager", new KeyValuePair<PhoneTypes.Types, string[]>(PhoneTypes.Types.Cell,
                                                                                  new string[]
                                                                                      {"PersPagerLabel", "DefaultLabel7"}));
                fields.Add("PhoneNumber_8,AssistantPhone", new KeyValuePair<PhoneTypes.Types, string[]>(
                                                            PhoneTypes.Types.Other,
                                                            new string[] {"DefaultLabel8"}));
                fields.Add("PhoneNumber_9",
                        new KeyValuePair<PhoneTypes.Types, string[]>(PhoneTypes.Types.Work,
                                                                     new string[] {"DefaultLabel9"}));
                fields.Add("PhoneNumber_10,Home2Phone", new KeyValuePair<PhoneTypes.Types, string[]>(
                                                         PhoneTypes.Types.Home,
                                                         new string[] {"DefaultLabel10"}));
                return fields;
            }
        }

        /// <summary>
        /// Конструктор
        /// </summary>
        public LotusContactPhones(NotesDocument lotusDoc, LotusContact parent)
            : base(parent)
        {
            _lotusDoc = lotusDoc;            
            
            //Сначала определяем номер телефона основного телефона
            var mainPhoneNo = LotusHelper.GetItemValue<string>(_lotusDoc, "PrimaryPhoneNumber", false);
            // Replaced by a single empty string when missing or empty, so mainPhoneNo[0] below is
            // always valid.
            if (mainPhoneNo == null || !(mainPhoneNo.Count > 0) || String.IsNullOrEmpty(mainPhoneNo[0]))
                mainPhoneNo = new List<string>(new[] {string.Empty});

            foreach (var fld in Fields)
            {
                var nms = fld.Key.Split(',');
                foreach (var nm in nms)
                {
                    var vals = LotusHelper.GetItemValue<string>(_lotusDoc, nm, false);
                    if (vals != null && vals.Count > 0)
                    {
                        var added = false;

                        // An item is the primary one when its raw first value equals the raw first
                        // PrimaryPhoneNumber value, before trim or fix; its first number that
                        // survives the fix then becomes _primaryPhone, and a later matching item
                        // overwrites it. Example: PrimaryPhoneNumber "555 1" and CellPhoneNumber
                        // ["555 1", "555 2"] make "555 1" primary.
                        bool isMainPhone = (mainPhoneNo[0] == vals[0]);
                        foreach (var val in vals)
                        {
                            if (!String.IsNullOrEmpty(val))
                            {
                                var line = StringUtils.FixStringBeforeGoogle(val.Trim());
                                
                                if (!String.IsNullOrEmpty(line))
                                {
                                    _phones.Add(new KeyValuePair<PhoneTypes.Types, string>(fld.Value.Key, line));
                                    added = true;

                                    if (isMainPhone)
                                    {
                                        isMainPhone = false;
                                        _primaryPhone = line;
                                    }
                                }
                            }
                        }
                        // Once a name adds a number, the key's remaining fallback names are
                        // skipped; a name whose values are all empty after the fix lets the next
                        // name be tried.
                        if (added)
                        {
                            break;
                        }
                    }
                }
            }
            // Extras come before the fax pass, so their faxes are retyped too, and the fallback
            // primary below may pick an extra number.
            AddExtraPhones();
            FixFaxes();

            //Если основной телефон не определен, берем первый из списка
            if (String.IsNullOrEmpty(_primaryPhone) && _phones.Count>0) _primaryPhone = _phones[0].Value;
        }

        /// <summary>
        /// Entries are "rel~|~number", typed by PhoneTypes.GetTypeByRel; the number is trimmed but
        /// not fixed, and entries with no rel before "~|~" are skipped.
        /// </summary>
        private void AddExtraPhones()
        {
            var extraPhones = LotusHelper.GetItemValue<string>(_lotusDoc, "GoogleExtraPhones", false);
            if (extraPhones == null || !(extraPhones.Count > 0)) return;

            foreach (var ephone in extraPhones)
            {
                var i = ephone.IndexOf("~|~");
                if (i > 0)
                {
                    var rel = ephone.Substring(0, i);
                    var val = ephone.Substring(i + "~|~".Length).Trim();

                    _phones.Add(new KeyValuePair<PhoneTypes.Types, string>(PhoneTypes.GetTypeByRel(rel), val));
                }
            }
        }

        /// <summary>
        /// Keeps the first WorkFax and retypes every later one as HomeFax, leaving order and other
        /// types alone: [WorkFax a, Cell b, WorkFax c] becomes [WorkFax a, Cell b, HomeFax c].
        /// Several WorkFax entries can arise because an item may hold several values.
        /// </summary>
        private void FixFaxes()
        {
            bool workFaxSeen = false;
            var news = new List<KeyValuePair<PhoneTypes.Types, string>>();

            foreach (var ph in _phones)
            {
                var phoneType = ph.Key;
                if (ph.Key == PhoneTypes.Types.WorkFax)
                {
                    if (!workFaxSeen) workFaxSeen = true;
                    else phoneType = PhoneTypes.Types.HomeFax;

                    news.Add(new KeyValuePair<PhoneTypes.Types, string>(phoneType, ph.Value));
                }
                else news.Add(ph);
            }
            _phones = news;
        }
    }
}
