using System;
using System.Collections.Generic;
using ValbeRix.Lotus.Interface;

namespace ValbeRix {
    /////////////////////////////////////////////////////////////////////////
    /// <summary>
    /// Класс описывает браться, которые указывают, что встреча 
    /// длится несколько дней или описывает письмо, которое относится к встрече
    /// </summary>
    /////////////////////////////////////////////////////////////////////////
    internal class BaseTiedDocument {
        public string Id { get; set; }
        public object TiedObject { get; set; }
        public List<DateTime> TiedDates { get; set; }
        public bool IsException { get; set; }

        /// <summary>
        /// The dates list is stored as given, so later changes by the caller show here.
        /// </summary>
        public BaseTiedDocument(string id, object tiedObject, List<DateTime> tiedDates, bool isException) {
            TiedObject = tiedObject;
            TiedDates = tiedDates;
            IsException = isException;
            Id = id;
        }
    }
}
