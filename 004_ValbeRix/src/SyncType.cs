using System;

namespace ValbeRix
{
    /// <summary>
    /// Which parts a synchronisation run covers, and whether each is a whole (not incremental) run.
    /// </summary>
    public class SyncType
    {
        [Flags]
        public enum Types
        {
            Disable = 0,
            Events = 1,
            Contacts = 2,
            Tasks = 4,
            Notebook = 8,
            Everything = Events | Contacts | Tasks | Notebook,
        }

        public Types Type { get; private set; }

        public bool IsWholeSync { get; private set; }

        public void SetType(Types types, bool isWholeSync)
        {
            Type = types;
            IsWholeSync = isWholeSync;
        }
    }
}
