using System.Collections.Generic;
using System.IO;

namespace ValbeRix.Contacs
{
    /// <summary>
    /// Groups, web sites, work details, comment, custom fields and photo of a contact. The
    /// collections start empty.
    /// </summary>
    internal class BaseContactOthers : BaseVisitableContacts
    {
        /// <summary>Group (category) name to Google group id ("" when not known).</summary>
        protected Dictionary<string, string> _groups = new Dictionary<string, string>();
        /// <summary>Kind ("work", "blog", a rel or "LABEL:text") to address.</summary>
        protected List<KeyValuePair<string, string>> _sites = new List<KeyValuePair<string, string>>();
        /// <summary>Label to value.</summary>
        protected List<KeyValuePair<string, string>> _customs = new List<KeyValuePair<string, string>>();
        protected string _jobTitle;
        protected string _companyName;
        protected string _department;
        protected string _location;
        protected string _comment;
        protected Stream _photo;
        protected string _photoEtag;
        protected string _photoEtagPrev;

        public BaseContactOthers(BaseContact parent)
        {
            _parent = parent;
        }

        public Dictionary<string, string> Groups { get { return _groups; } set { _groups = value; } }
        public List<KeyValuePair<string, string>> Sites { get { return _sites; } set { _sites = value; } }
        public List<KeyValuePair<string, string>> Customs { get { return _customs; } set { _customs = value; } }
        public string JobTitle { get { return _jobTitle; } set { _jobTitle = value; } }
        public string CompanyName { get { return _companyName; } set { _companyName = value; } }
        public string Department { get { return _department; } set { _department = value; } }
        public string Location { get { return _location; } set { _location = value; } }
        public string Comment { get { return _comment; } set { _comment = value; } }
        /// <summary>The photo; null when the contact has none (or photos are not synced).</summary>
        public Stream Photo { get { return _photo; } set { _photo = value; } }
        /// <summary>ETag of the Google photo; null on the Notes side.</summary>
        public string PhotoEtag { get { return _photoEtag; } set { _photoEtag = value; } }
        /// <summary>The destination's photo ETag before a ContactsUpdater replaced it.</summary>
        public string PhotoEtagPrev { get { return _photoEtagPrev; } set { _photoEtagPrev = value; } }

        internal override void Accept(BaseVisitorContacts visitor)
        {
            visitor.Visit(this);
        }
    }
}
