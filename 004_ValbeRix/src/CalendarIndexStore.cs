using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Text;
using System.Xml.Linq;
using log4net;
using ValbeRix.Domino;

namespace ValbeRix
{
    /// <summary>
    /// Where the calendar indexes live: a profile document of the mail database (one per Google
    /// account, form AldeMexCalendarIndex) holding each index as XML with the date it was saved and
    /// the trial start, and a copy in a file of the data folder. The newer copy is read.
    /// </summary>
    internal static class CalendarIndexStore
    {
        private static readonly ILog _log = LogManager.GetLogger(typeof(CalendarIndexStore));

        internal const string IndexForm = "AldeMexCalendarIndex";
        internal const string DateItemSuffix = "Date";
        internal const string TrialItem = "TrialStartedAtLN";

        /// <summary>
        /// The XML of the index <paramref name="textItem"/>: the Notes copy, or the file when it is
        /// newer (or the only one) and belongs to this account and database; null when there is
        /// none. <paramref name="trialStarted"/> is the trial start kept in Notes (null without one).
        /// </summary>
        public static XElement Read(NotesDatabase db, Settings settings, string textItem, string file, out DateTime? trialStarted)
        {
            trialStarted = null;
            XElement fromNotes = null;
            DateTime notesDate = DateTime.MinValue;
            if (LotusHelper.CanWritePublicDocs(db))
            {
                try
                {
                    using (NotesDocument doc = db.GetProfileDocument(IndexForm, settings.GoogleAccount))
                    {
                        var trial = LotusHelper.GetDatesField(doc, TrialItem, false);
                        if (trial != null)
                            trialStarted = trial[0];
                        var date = LotusHelper.GetDatesField(doc, textItem + DateItemSuffix, false);
                        if (date != null)
                            notesDate = date[0];
                        string text = null;
                        if (doc.HasItem(textItem))
                        {
                            using (NotesItem item = doc.GetFirstItem(textItem))
                            using (var reader = new ItemReader(item))
                                text = reader.ReadText();
                        }
                        if (!string.IsNullOrEmpty(text))
                            fromNotes = XElement.Parse(text);
                    }
                }
                catch (Exception ex)
                {
                    _log.WarnFormat("The calendar index {0} can't be read from Notes: {1}", textItem, ex.Message);
                    fromNotes = null;
                }
            }

            if (!File.Exists(file) || (fromNotes != null && File.GetLastWriteTime(file) <= notesDate.AddSeconds(1)))
                return fromNotes;
            try
            {
                XElement fromFile = XElement.Parse(File.ReadAllText(file, Encoding.UTF8));
                if ((string)fromFile.Attribute("account") == settings.GoogleAccount && (string)fromFile.Attribute("db") == DbKey(db))
                    return fromFile;
                _log.InfoFormat("The index file {0} belongs to another account or database; it is not used.", file);
            }
            catch (Exception ex)
            {
                _log.WarnFormat("The calendar index file {0} can't be read: {1}", file, ex.Message);
            }
            return fromNotes;
        }

        /// <summary>Writes the index to the file and, unless only the file is asked for, to Notes.</summary>
        public static void Write(NotesDatabase db, Settings settings, string textItem, string file, XElement index, bool fileOnly)
        {
            index.SetAttributeValue("account", settings.GoogleAccount);
            index.SetAttributeValue("db", DbKey(db));
            string text = index.ToString(SaveOptions.DisableFormatting);
            try
            {
                File.WriteAllText(file, text, Encoding.UTF8);
            }
            catch (Exception ex)
            {
                _log.WarnFormat("The calendar index file {0} can't be written: {1}", file, ex.Message);
            }
            if (fileOnly || !LotusHelper.CanWritePublicDocs(db))
                return;
            try
            {
                using (NotesDocument doc = db.GetProfileDocument(IndexForm, settings.GoogleAccount))
                {
                    LotusHelper.RemoveItemIfExist(doc, textItem);
                    using (NotesRichTextItem rtf = doc.CreateRichTextItem(textItem))
                        LotusHelper.WriteStringToRtf(text, rtf);
                    LotusHelper.ReplaceItemValue(doc, textItem + DateItemSuffix, DateTime.Now);
                    if (settings.TrialStartedAtLN.HasValue)
                        LotusHelper.ReplaceItemValue(doc, TrialItem, settings.TrialStartedAtLN.Value);
                    doc.Save(true, false, true);
                }
            }
            catch (Exception ex)
            {
                _log.WarnFormat("The calendar index {0} can't be saved in Notes: {1}", textItem, ex.Message);
            }
        }

        private static string DbKey(NotesDatabase db)
        {
            try
            {
                return db.ReplicaID;
            }
            catch (Exception)
            {
                return "";
            }
        }

        internal static string Text(DateTime t)
        {
            return t.ToString("o", CultureInfo.InvariantCulture);
        }

        internal static DateTime Time(XAttribute a)
        {
            DateTime t;
            if (a == null || !DateTime.TryParse(a.Value, CultureInfo.InvariantCulture, DateTimeStyles.RoundtripKind, out t))
                return DateTime.MinValue;
            return t;
        }
    }
}
