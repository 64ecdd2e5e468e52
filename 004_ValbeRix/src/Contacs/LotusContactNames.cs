/*
 * Fills the inherited name fields of a contact from a Lotus Notes document: prefix, suffix, full
 * name, first, middle, last and short name, each trimmed and passed through
 * StringUtils.FixStringBeforeGoogle.
 */
using System;
using log4net;
using ValbeRix.Domino;

namespace ValbeRix.Contacs
{
    internal class LotusContactNames : BaseContactNames
    {
        private static readonly ILog _log = LogManager.GetLogger(typeof(LotusContactNames));

        public LotusContactNames(NotesDocument lotusDoc, LotusContact parent, Settings settings)
            : base(parent)
        {
            //1. Заполенние _prefix
            var pref = LotusHelper.GetItemValueString(lotusDoc, "Title")[0].Trim();
            _prefix = StringUtils.FixStringBeforeGoogle(pref);

            // A prefix of exactly "0" after the fix counts as no value; the suffix follows the
            // same rule.
            if (_prefix == "0") _prefix = String.Empty;
            
            //2. Заполенние _suffix
            var suf = LotusHelper.GetItemValueString(lotusDoc, "Suffix")[0].Trim();
            _suffix = StringUtils.FixStringBeforeGoogle(suf);
            if (_suffix == "0") _suffix = String.Empty;

            //3. Заполнение _fullName
            var fullNamesList = LotusHelper.GetItemValue<string>(lotusDoc, "FullName", true);
            // FullName may be missing: an absent or empty list gives an empty string instead of an
            // index error.
            var fullName = fullNamesList != null && fullNamesList.Count>0 ? fullNamesList[0].Trim() : "";

            //4. Берем сокращенное имя и отрезаем часть после «/»
            var line = StringUtils.FixStringBeforeGoogle( LotusHelper.GetAbbreviated(fullName));

            int ndx = line.IndexOf("/");
            // Only the text before the first "/" of the abbreviated name is kept, e.g.
            // "Name/Unit/Org" becomes "Name"; a name without "/" is kept whole.
            _fullName = ndx < 0 ? line : line.Substring(0, ndx);
            
            //5. Заполняем остальные строки
            string firstName = LotusHelper.GetItemValueString(lotusDoc, "FirstName")[0].Trim();
            _firstName = StringUtils.FixStringBeforeGoogle(firstName);

            string middleName = LotusHelper.GetItemValueString(lotusDoc, "MiddleInitial")[0].Trim();
            _middleName = StringUtils.FixStringBeforeGoogle(middleName);

            string lastName = LotusHelper.GetItemValueString(lotusDoc, "LastName")[0].Trim();
            _lastName = StringUtils.FixStringBeforeGoogle(lastName);

            string shortName = LotusHelper.GetItemValueString(lotusDoc, "ShortName")[0].Trim();
            _shortName = StringUtils.FixStringBeforeGoogle(shortName);
        }
    }
}
