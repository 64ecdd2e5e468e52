/*
 * Overrides BaseContAddRemMgr's add and remove with empty bodies, so every contact passed in is
 * ignored.
 */
using Google.GData.Contacts;
using Google.GData.Extensions;
using log4net;

namespace ValbeRix.Contacs
{
    internal class EmptyContAddRemMgr : BaseContAddRemMgr
    {
        /// <summary>
        /// Hands the index and settings to the base class unchanged.
        /// </summary>
        public EmptyContAddRemMgr(ContactsIndex index, Settings settings) : base(index, settings) { }

        public override void Add(BaseContact doc) 
        { 
        }

        public override void Remove(BaseContact doc) 
        { 
        }
    }
}
