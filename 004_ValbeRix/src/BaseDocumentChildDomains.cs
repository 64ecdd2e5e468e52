/*
 * Keeps a document's current and previous lists of child domains and folds neighbouring child
 * domains of a recurring document together. MergeChildDomains maps each repeat date to its
 * position, drops non-main domains whose instance dates are not repeat dates, and merges each pair
 * of neighbours through MergeDomains. It then calls SetMainDomain, which picks one domain, absorbs
 * the matching later domains into it and marks it as the main event. A comparer orders domains by
 * their first start date or first instance date, and lookups return the domain, or the start and
 * end pair, for a given instance date.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using ValbeRix.Domino;
using log4net;

namespace ValbeRix {
    #region class ChildDocmainsComparier
    /// <summary>
    /// Sorting with this comparer puts any domain with a null or empty InstanceDates list after
    /// every domain that has instance dates.
    /// </summary>
    internal class ChildDocmainsComparier : IComparer<BaseDocumentChildOneDomain> {
        private static readonly ILog _log = LogManager.GetLogger(typeof(ChildDocmainsComparier));
        private readonly bool _isStartDate;
        public ChildDocmainsComparier(bool isStartDate) {
            _isStartDate = isStartDate;
        }
        #region IComparer<BaseDocumentChildOneDomain> implementation
        public int Compare(BaseDocumentChildOneDomain x, BaseDocumentChildOneDomain y) {
            try {
                if(x.ChildTimes.InstanceDates == null || x.ChildTimes.InstanceDates.Count <= 0) return 1;
                if(y.ChildTimes.InstanceDates == null || y.ChildTimes.InstanceDates.Count <= 0) return -1;
                // With isStartDate true the domains are ordered by FirstStartDate, otherwise by
                // their first instance date.
                DateTime x1 = _isStartDate? x.ChildTimes.FirstStartDate : x.ChildTimes.InstanceDates[0];
                DateTime y1 = _isStartDate? y.ChildTimes.FirstStartDate : y.ChildTimes.InstanceDates[0];
                if (x1 < y1) return -1;
                if (x1 > y1) return 1;
                return 0;
            } catch (Exception exc) {
                _log.WarnFormat(Lang.Log_BaseDocChildDomCantCompDoms, exc.Message);
                throw new AldemexException(exc.Message, Lang.Log_BaseDocChildDomCantComp, exc);
            }
        }
        #endregion
    }
    #endregion class ChildDocmainsComparier

    /// <summary>
    /// To manage list of childrens domains
    /// </summary>
    internal class BaseDocumentChildDomains : BaseVisitable {
        private static readonly ILog _log = LogManager.GetLogger(typeof(BaseDocumentChildDomains));

        /// <summary>
        /// The order of this list matters because MergeChildDomains only tries to merge domains
        /// that sit next to each other.
        /// </summary>
        protected List<BaseDocumentChildOneDomain> _childDoms;
        protected List<BaseDocumentChildOneDomain> _childDomsPrev;

        public List<BaseDocumentChildOneDomain> ChildDoms {
            get {
                return _childDoms;
            }
            set {
                _childDoms = value;
            }
        }
        public List<BaseDocumentChildOneDomain> ChildDomsPrev {
            set {
                _childDomsPrev = value;
            }
            get {
                return _childDomsPrev;
            }
        }
        /// <summary>
        /// Returns the first domain flagged as main, or null when none is flagged.
        /// </summary>
        public BaseDocumentChildOneDomain ChildDomsMain {
            get {
                foreach (BaseDocumentChildOneDomain one in _childDoms) if (one.IsMainEvent) return one;
                return null;
            }
        }
        /// <summary>
        /// Unlike ChildDomsMain, this throws when no previous domain is flagged as main.
        /// </summary>
        public BaseDocumentChildOneDomain ChildDomsPrevMain {
            get {
                foreach (BaseDocumentChildOneDomain one in _childDomsPrev) if (one.IsMainEvent) return one;
                throw new Exception(Lang.Log_BaseDocChildDomNoMainDom);
            }
        }
        /// <summary>
        /// Builds a new list on each call, so adding to or removing from the result leaves
        /// _childDoms unchanged.
        /// </summary>
        public List<BaseDocumentChildOneDomain> ChildDomsException {
            get {
                List<BaseDocumentChildOneDomain> exceptions = new List<BaseDocumentChildOneDomain>();
                foreach (BaseDocumentChildOneDomain one in _childDoms) if(!one.IsMainEvent) exceptions.Add(one);
                return exceptions;
            }
        }
        /// <summary>
        /// Returns an empty list when no previous domains were set.
        /// </summary>
        public List<BaseDocumentChildOneDomain> ChildDomsPrevException {
            get {
                List<BaseDocumentChildOneDomain> exceptions = new List<BaseDocumentChildOneDomain>();
                if (_childDomsPrev == null) return exceptions;
                foreach (BaseDocumentChildOneDomain one in _childDomsPrev) if (!one.IsMainEvent) exceptions.Add(one);
                return exceptions;
            }
        }

        public BaseDocumentChildDomains(BaseVisitable parent) {
            _parent = parent;
        }

        /// <summary>
        /// Merges the second domain into the first one if they are adjacent and alike; returns the merged domain or null
        /// </summary>
        internal static BaseDocumentChildOneDomain MergeDomains(Dictionary<DateTime, int> repeatDatesDict, BaseDocumentChildOneDomain doc1, BaseDocumentChildOneDomain doc2) {
            // Both domains must have instance dates. The last date of doc1 and the first date of
            // doc2 must be keys of repeatDatesDict, or an exception lists all known keys.
            if(doc1.ChildTimes.InstanceDates.Count <= 0 || doc2.ChildTimes.InstanceDates.Count <= 0) {
                return null;
            } else {
                // Positions come from repeatDatesDict. If doc1 ends on repeat date 3 and doc2
                // starts on repeat date 4, the difference is 1 and merging goes on; if doc2 starts
                // on repeat date 5, null is returned.
                DateTime lastInstDateFirst = doc1.ChildTimes.InstanceDates[doc1.ChildTimes.InstanceDates.Count - 1];
                if (!repeatDatesDict.ContainsKey(lastInstDateFirst))
                    throw new Exception(String.Format(Lang.Log_BaseDocChildDomInstDateAbs, lastInstDateFirst, KeysToString(repeatDatesDict, ", ")));

                DateTime firstInstDateSecond = doc2.ChildTimes.InstanceDates[0];
                if (!repeatDatesDict.ContainsKey(firstInstDateSecond))
                    throw new Exception(String.Format(Lang.Log_BaseDocChildDomInstDateAbs, firstInstDateSecond, KeysToString(repeatDatesDict, ", ")));

                // Only adjacent repeat dates are merged
                if((repeatDatesDict[firstInstDateSecond] - repeatDatesDict[lastInstDateFirst]) != 1) return null;

                // Check times
                if (!doc2.ChildTimes.ValidateTimeDiff(doc1.ChildTimes, false)) return null;

                // Compare (as BaseDocumentsChildOneDomain) doc1 and doc2 (to avoid merging diff repeats belonging to same recurrence)
                if(doc1.CompareTo(doc2) != 0) return null;

                // Merging all into first domain
                doc1.Merge(doc2);

                // OK
                return doc1;
            }
        }
        /// <summary>
        /// Joins the dictionary keys with the separator for use in error and log messages; an empty
        /// dictionary gives an empty string.
        /// </summary>
        private static String KeysToString(Dictionary<DateTime, int> dates, String sep) {
            String ret = String.Empty;
            foreach (KeyValuePair<DateTime, int> pair in dates) {
                ret += (String.IsNullOrEmpty(ret)? String.Empty : sep) + pair.Key.ToString();
            }
            return ret;
        }
        private static String ListDatesToString(List<DateTime> dates, String sep) {
            String ret = String.Empty;
            foreach (DateTime date in dates)
                ret += (String.IsNullOrEmpty(ret) ? String.Empty : sep) + date.ToString();
            return ret;
        }
        /// <summary>
        /// Repeat dates must be distinct, because Dictionary.Add throws on a duplicate date. A
        /// Custom repeat unit leaves the domains untouched.
        /// </summary>
        internal void MergeChildDomains(DateTime[] repeatDates, RepeatUnit unit, DateTime untilTime, BaseDocumentTimes times) {
            if(unit == RepeatUnit.Custom) return;
            // Create repeated dates dictionary
            Dictionary<DateTime, int> repeatDatesDict = new Dictionary<DateTime, int>();
            for (int i = 0; i < repeatDates.Length; i++)
                repeatDatesDict.Add(repeatDates[i], i);

            // Filter doms with incorrect dates
            FilterDomsWithIncorrectDates(repeatDatesDict);

            // Merge domains horizontally
            int i1 = 0;
            // i1 is only advanced when no merge happens, so a merged domain is tried again against
            // its new neighbour. With adjacent domains A, B and C, B is merged into A and removed,
            // then A is compared with C.
            while (i1 < _childDoms.Count - 1) {
                BaseDocumentChildOneDomain one = MergeDomains(repeatDatesDict, _childDoms[i1], _childDoms[i1 + 1]);
                if (one != null) {
                    // MergeDomains returns the first domain itself after merging the second into
                    // it.
                    _childDoms[i1] = one;
                    _childDoms.RemoveAt(i1 + 1);
                } else {
                    i1++;
                }
            }

            // Reset main event - domain should be the same as a main one - we're using the one with maximum events number here
            SetMainDomain(times);
        }

        /// <summary>
        /// Filter out domains with incorrect dates
        /// </summary>
        /// <param name="repeatDates"></param>
        private void FilterDomsWithIncorrectDates(Dictionary<DateTime, int> repeatDates) {
            // A domain is kept only if all its instance dates are repeat dates, or if it is the
            // main event, which is kept regardless. dateRemoved holds the last unmatched date, for
            // the warning only.
            List<BaseDocumentChildOneDomain> newChildDoms = new List<BaseDocumentChildOneDomain>();
            foreach (BaseDocumentChildOneDomain one in _childDoms) {
                bool isValid = true;
                DateTime dateRemoved = DateTime.MinValue;
                foreach(DateTime dt in one.ChildTimes.InstanceDates) {
                    if(!repeatDates.ContainsKey(dt)) {
                        isValid = false;
                        dateRemoved = dt;
                    }
                }
                if (isValid || one.IsMainEvent) newChildDoms.Add(one);
                else _log.WarnFormat(Lang.Log_BaseDocChildDomRemoved, one.IsHole ? " (hole)" : "", dateRemoved, ListDatesToString(one.ChildTimes.InstanceDates, ", "), KeysToString(repeatDates, ", "));
            }
            // This replaces the list object, so a reference to the old ChildDoms list does not see
            // the filtering.
            _childDoms = newChildDoms;
        }

        /// <summary>
        /// Set Main domain out of current domains (replacing previous one if needed)
        /// </summary>
        private void SetMainDomain(BaseDocumentTimes times) {
            // Find domain
            KeyValuePair<BaseDocumentChildOneDomain, List<BaseDocumentChildOneDomain>> bestDomain = new KeyValuePair<BaseDocumentChildOneDomain, List<BaseDocumentChildOneDomain>>();
            // Holes and domains whose times do not equal the instance times are skipped. For each
            // remaining domain, the later domains that pass ValidateTimeDiff and compare equal are
            // collected as merge candidates.
            for (int i = 0; i < _childDoms.Count; i++) {
                BaseDocumentChildOneDomain one = _childDoms[i];
                if (one.IsHole) continue; // a hole

                // Search in forward direction all
                List<BaseDocumentChildOneDomain> domList = new List<BaseDocumentChildOneDomain>();
                if (!one.ChildTimes.IsEqualToInstance(times))  continue;

                for (int i1 = i + 1; i1 < _childDoms.Count; i1++) {
                    if(one.ChildTimes.ValidateTimeDiff(_childDoms[i1].ChildTimes, true) && one.CompareTo(_childDoms[i1]) == 0) {
                        domList.Add(_childDoms[i1]);
                    }
                }
                // The candidate with more matching later domains wins. A tie goes to the one with
                // more instance dates; for example, two domains with 1 match each, one with 3
                // instance dates and one with 2, resolve to the one with 3. On a full tie the
                // earlier domain stays best because the test is strict.
                if (bestDomain.Key == null || domList.Count > bestDomain.Value.Count ||
                    (domList.Count == bestDomain.Value.Count && one.ChildTimes.InstanceDates.Count > bestDomain.Key.ChildTimes.InstanceDates.Count))
                    bestDomain = new KeyValuePair<BaseDocumentChildOneDomain,List<BaseDocumentChildOneDomain>>(one, domList);
            }

            // The matching domains are merged into the best one and removed from the list. The
            // main flag is then cleared on all other domains so that only the best one carries it.
            if (bestDomain.Key != null) { // merging all into bestDomain
                foreach (BaseDocumentChildOneDomain one in bestDomain.Value) {
                    bestDomain.Key.Merge(one);
                    _childDoms.Remove(one);
                }
                foreach (BaseDocumentChildOneDomain other in _childDoms) other.IsMainEvent = false;
                bestDomain.Key.IsMainEvent = true;
            }

            // Finally set the best found as a main
            List<BaseDocumentChildOneDomain> mainDomains = new List<BaseDocumentChildOneDomain>();
            foreach (BaseDocumentChildOneDomain one in _childDoms) {
                if (one.IsMainEvent) mainDomains.Add(one);
            }
            // When no best domain is found, a main flag set earlier is not cleared, so more than one domain can be main. Only
            // the first one is set again here; the others keep the flag.
            if (mainDomains.Count < 1) {
            } else if (mainDomains.Count == 1) {
                mainDomains[0].IsMainEvent = true;
            } else {
                mainDomains[0].IsMainEvent = true;
            }
        }

        /// <summary>
        /// Returns the first domain whose instance dates contain instDate, or null.
        /// </summary>
        internal BaseDocumentChildOneDomain GetDomainByInstDate(DateTime instDate) {
            foreach(BaseDocumentChildOneDomain domain in _childDoms) {
                if(domain.ChildTimes.InstanceDates.Contains(instDate)) return domain;
            }
            return null;
        }
        /// <summary>
        /// This relies on StartDateTimes and EndDateTimes being index-aligned with InstanceDates:
        /// the match at position i returns the start and end at i. If no domain has the date, it
        /// logs a warning and returns null.
        /// </summary>
        public KeyValuePair<DateTime, DateTime>? GetDateByInstance(DateTime instDate) {
            foreach (BaseDocumentChildOneDomain domain in _childDoms) {
                for(int i = 0; i < domain.ChildTimes.InstanceDates.Count; i++) {
                    if(domain.ChildTimes.InstanceDates[i] == instDate) return new KeyValuePair<DateTime,DateTime>(domain.ChildTimes.StartDateTimes[i], domain.ChildTimes.EndDateTimes[i]);
                }
            }
            _log.WarnFormat(Lang.Log_BaseDocChildDomCantFindStart, instDate);
            return null;
        }

        /// <summary>
        /// Does nothing here; subclasses may override it.
        /// </summary>
        public virtual void Clear() {
        }

        /// <summary>
        /// Double dispatch: the visitor's overload for this type handles the object.
        /// </summary>
        internal override void Accept(BaseVisitor visitor) {
            visitor.Visit(this);
        }
    }
}
