/*
 * Reads a Lotus contact's dates. The Birthday item gives the birthday, the Anniversary item gives
 * an anniversary entry, and the GoogleExtraDates item gives further dated entries stored as
 * relation, separator, yyyy-MM-dd strings. Unlike the Google side, no early-date cutoff is
 * applied.
 */
using System;
using System.Collections.Generic;
using System.Reflection;
using ValbeRix.Contacs.Google;
using ValbeRix.Domino;

namespace ValbeRix.Contacs
{
    /// <summary>
    /// Lotus contact dates.
    /// </summary>
    class LotusContactDates : BaseContactDates
    {
        private static readonly log4net.ILog _log = log4net.LogManager.GetLogger(MethodInfo.GetCurrentMethod().DeclaringType);

        private readonly ValbeRix.Domino.NotesDocument _lotusDoc;

        /// <summary>
        /// constructor
        /// </summary>
        /// <param name="lotusDoc"></param>
        /// <param name="parent"></param>
        public LotusContactDates(ValbeRix.Domino.NotesDocument lotusDoc, LotusContact parent)
            : base(parent)
        {
            _lotusDoc = lotusDoc;

            var birthDate = LotusHelper.GetDatesField(_lotusDoc, "Birthday", false);
            // When the item holds several dates, only the first one is used.
            if (birthDate != null)
                _birthday = birthDate[0];

            var anniDate = LotusHelper.GetDatesField(_lotusDoc, "Anniversary", false);
            if (anniDate != null)
                _dates.Add(new KeyValuePair<string, DateTime>("anniversary", anniDate[0]));

            AddExtraDates();
        }

        /// <summary>
        /// Parses each GoogleExtraDates entry of the form relation~|~yyyy-MM-dd into a dated entry.
        /// Example: LABEL:Graduation~|~ 2010-06-30 gives relation LABEL:Graduation and, after
        /// trimming, the date 2010-06-30.
        /// </summary>
        private void AddExtraDates()
        {
            List<string> strExtraDates = LotusHelper.GetItemValue<string>(_lotusDoc, "GoogleExtraDates", false);

            if (strExtraDates == null || strExtraDates.Count <= 0)
                return;

            // One try wraps the whole loop. The first date that fails to parse logs a warning and
            // drops that entry and every entry after it; entries added before it remain.
            try
            {
                foreach (string strDate in strExtraDates)
                {
                    int splitIndex = strDate.IndexOf("~|~");

                    // Entries with no separator are skipped, and so are entries with the separator
                    // at position 0, which would mean an empty relation.
                    if (splitIndex > 0)
                    {
                        string relation = strDate.Substring(0, splitIndex);
                        string strvalue = strDate.Substring(splitIndex + "~|~".Length).Trim();
                        DateTime value = DateTime.ParseExact(strvalue, "yyyy-MM-dd", null, System.Globalization.DateTimeStyles.AdjustToUniversal);
                        _dates.Add(new KeyValuePair<string, DateTime>(relation, value));
                    }
                }
            }
            catch (Exception ex)
            {
                _log.WarnFormat(Lang.Log_LotusContDatesCantAddExtra, ex.Message);
            }
        }
    }
}
