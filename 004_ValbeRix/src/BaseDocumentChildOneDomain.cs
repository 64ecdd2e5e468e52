/*
 * Represents one event fragment within a time domain. Its occurrence times live in a
 * BaseDocumentChildTimes object, and documents tied to particular occurrence dates are kept in a
 * list that is searched by date. Fragments are merged by appending the other fragment's occurrence
 * lists and tied documents. Their instance-date lists can be compared exactly or checked for any
 * overlap.
 */
using System;
using System.CodeDom.Compiler;
using System.Collections.Generic;
using System.Linq;
using ValbeRix.Calendar;

namespace ValbeRix {
    /////////////////////////////////////////////////////////////////////////
    /// <summary>
    /// Класс описывает событие в определенном временном домене
    /// </summary>
    /////////////////////////////////////////////////////////////////////////
    internal class BaseDocumentChildOneDomain : BaseDocument, IComparable<BaseDocumentChildOneDomain> {
        /// <summary>
        /// Об. Частоты повторения
        /// </summary>
        protected BaseDocumentChildTimes _childTimes;
        /// <summary>
        /// Является ли фрагмент основным
        /// </summary>
        protected bool _isMainEvent = false;
        /// <summary>
        /// Об. Связанных документов с данным событием
        /// </summary>
        protected List<BaseTiedDocument> _tiedDocuments = new List<BaseTiedDocument>();
        /// <summary>
        /// Является ли событие перерывом?
        /// </summary>
        protected bool _isHole = false;
        /// <summary>
        /// Является ли домен валидным
        /// </summary>
        protected bool _isValidDomain = true;

        /// <summary>
        /// Словарь подсобытий, сгруппированых по папкам
        /// </summary>
        protected Dictionary<string, BaseDocumentChildOneDomain> _subDomains=new Dictionary<string, BaseDocumentChildOneDomain>();

        /// <summary>
        /// The child-times object is not created here, so ChildTimes must be assigned before Merge,
        /// EqualInstDate or IntersectInstDate run, because they dereference it.
        /// </summary>
        public BaseDocumentChildOneDomain(AldeMexMain aldeMexMain, CalendarSynchronize calendarSynchronize, bool isNewDoc)
            : base(aldeMexMain, calendarSynchronize, isNewDoc) { }

        public BaseDocumentChildTimes ChildTimes {
            get { return _childTimes; }
            set { _childTimes = value; }
        }
        public bool IsMainEvent {
            get { return _isMainEvent; }
            set { _isMainEvent = value; }
        }
        /// <summary>
        /// Returns the live list, so callers add and remove tied documents directly on it.
        /// </summary>
        public List<BaseTiedDocument> TiedDocuments {
            get { return _tiedDocuments; }
        }
        /// <summary>
        /// Является ли событие перерывом?
        /// </summary>
        public bool IsHole {
            get {
                return _isHole;
            }
            set {
                _isHole = value;
            }
        }
        /// <summary>
        /// Является ли домен валидным
        /// </summary>
        public bool IsValidDomain {
            get {
                return _isValidDomain;
            }
        }
        /// <summary>
        /// Словарь подсобытий, сгруппированых по папкам
        /// </summary>
        public Dictionary<string, BaseDocumentChildOneDomain> SubDomains {
            get {
                return _subDomains;
            }
            set {
                _subDomains = value;
            }
        }
        /// <summary>
        /// Returns the first tied document whose TiedDates contain exactly this DateTime, to the
        /// tick. If none matches, it throws DateException instead of returning null.
        /// </summary>
        public BaseTiedDocument GetTiedDocByInstDate(DateTime dateTime) {
            foreach (var item in _tiedDocuments) {
                if (item.TiedDates.Contains(dateTime))
                    return item;
            }
            throw new DateException(string.Format(Lang.Log_BaseDocChildOneDomNoTied, dateTime));
        }
        /// <summary>
        /// Является ли связанный документ исключением
        /// </summary>
        /// <param name="date">Дата вхождения связанного документа</param>
        public bool IsTiedDocException(DateTime date) {
            // Uses the same first-match search as GetTiedDocByInstDate but returns the match's
            // IsException flag. A missing date raises ArgumentException naming the date parameter.
            foreach (var item in _tiedDocuments) {
                if (item.TiedDates.Contains(date))
                    return item.IsException;
            }
            throw new ArgumentException(Lang.Log_BaseDocChildOneDomNoTiedErr, "date");
        }
        /// <summary>
        /// Appends the other fragment's instance, start and end lists, so index alignment holds if
        /// it held in both inputs. Tied documents are added by reference and shared afterwards. The
        /// main-event flag can only turn on.
        /// </summary>
        public void Merge(BaseDocumentChildOneDomain other) {
            _childTimes.InstanceDates.AddRange(other._childTimes.InstanceDates);
            _childTimes.StartDateTimes.AddRange(other._childTimes.StartDateTimes);
            _childTimes.EndDateTimes.AddRange(other._childTimes.EndDateTimes);
            _tiedDocuments.AddRange(other._tiedDocuments);
            if (other.IsMainEvent)
                this.IsMainEvent = true;
        }

        public override void Remove() {

        }

        public override void Update() {

        }

        /// <summary>
        /// Compares element by element, so order matters: [5 Mar, 6 Mar] against [6 Mar, 5 Mar] is
        /// false. Two empty lists give true.
        /// </summary>
        internal bool EqualInstDate(BaseDocumentChildOneDomain prevDom) {
            var cur = _childTimes.InstanceDates;
            var prev = prevDom.ChildTimes.InstanceDates;
            if (cur.Count != prev.Count)
                return false;
            for (int i = 0; i < cur.Count; i++) {
                if (cur[i] != prev[i])
                    return false;
            }
            return true;
        }

        /// <summary>
        /// Returns true as soon as any current instance date appears in the other list, and false
        /// for an empty current list. Each Contains is a linear scan.
        /// </summary>
        internal bool IntersectInstDate(BaseDocumentChildOneDomain prevDom) {
            var cur = _childTimes.InstanceDates;
            var prev = prevDom.ChildTimes.InstanceDates;
            for (int i = 0; i < cur.Count; i++) {
                if (prev.Contains(cur[i]))
                    return true;
            }
            return false;
        }
        /// <summary>
        /// Сравнивает событие с другим
        /// </summary>
        /// <param name="other">Другое событие</param>
        /// <returns>Результат сравнения</returns>
        public int CompareTo(BaseDocumentChildOneDomain other) {
            // Returns 1 (different) when the hole flags differ or either side has sub-domains, so
            // a fragment with sub-domains never compares equal, even to itself. Otherwise the base
            // comparison decides.
            if (_isHole != other._isHole || _subDomains.Count > 0 || other._subDomains.Count > 0)
                return 1;
            return base.CompareTo(other);
        }

        internal BaseDocumentChildOneDomain Split(List<DateTime> repeatInstDates) {
 	        return null;
        }
    }
}
