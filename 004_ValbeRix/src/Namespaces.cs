// Namespaces that some files only name in a `using` line (from other versions of the code). A
// namespace exists only when a type is declared in it, so each gets one empty placeholder type;
// ValbeRix.Lotus also carries the LotusHelper that Notebook/NotebookEngine.cs calls as
// `Lotus.LotusHelper` (the namespace ValbeRix.Lotus then wins over ValbeRix.LotusHelper there).
using System.Collections.Generic;
using ValbeRix.Domino;

namespace ValbeRix.Lotus
{
    internal static class LotusHelper
    {
        internal static List<T> GetItemValue<T>(NotesDocument doc, string item, bool notNull = true)
        {
            return global::ValbeRix.LotusHelper.GetItemValue<T>(doc, item, notNull);
        }
    }
}

namespace ValbeRix.Lotus.Interface
{
    internal static class LotusInterfaceNamespace
    {
    }
}

namespace ValbeRix.Lotus.Notes.Run
{
    internal static class LotusNotesRunNamespace
    {
    }
}

namespace ValbeRix.Google.GCal
{
    internal static class GoogleGCalNamespace
    {
    }
}

namespace ValbeRix.Synchronzr
{
    internal static class SynchronzrNamespace
    {
    }
}

namespace ValbeRix.Calendar.Domino.Grouping
{
    internal static class CalendarDominoGroupingNamespace
    {
    }
}

namespace ValbeRix.CommonTypes
{
    internal static class CommonTypesNamespace
    {
    }
}

namespace ValbeRix.Calendar.Google.Run.Calendar.Change
{
    internal static class CalendarChangeNamespace
    {
    }
}

namespace ValbeRix.Calendar.Google.Grouping
{
    internal static class CalendarGoogleGroupingNamespace
    {
    }
}

namespace LotusUtils
{
    // Public: the WinForms program (another assembly) names this namespace.
    public static class LotusUtilsNamespace
    {
    }
}
