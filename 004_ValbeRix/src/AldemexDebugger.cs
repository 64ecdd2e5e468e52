using System.Text;

namespace ValbeRix
{
    /// <summary>
    /// Collects breadcrumbs of a code path (t += "-3") so that an error log shows how far it got.
    /// </summary>
    public class AldemexDebugger
    {
        private readonly StringBuilder _trail = new StringBuilder();

        public AldemexDebugger()
        {
        }

        public AldemexDebugger(SyncType.Types type, string context)
        {
            Context = type + ": " + context;
        }

        public string Context { get; private set; }

        public static AldemexDebugger operator +(AldemexDebugger debugger, string step)
        {
            debugger._trail.Append(step);
            return debugger;
        }

        public override string ToString()
        {
            return Context == null ? _trail.ToString() : Context + " " + _trail;
        }
    }
}
