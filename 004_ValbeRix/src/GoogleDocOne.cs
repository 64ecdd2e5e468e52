/*
 * Collects the Google entries of one recurring event: a single live main entry, canceled main
 * entries keyed by calendar id, and exception instances keyed by event id plus calendar id, along
 * with the calendars that hold exceptions. The constructors seed it from ids or from a main entry
 * and/or one exception. AddMainEntry, AddException and AddExceptionIds merge more entries in, and
 * DelExceptionById drops one exception and rebuilds the calendar list.
 */
using System;
using System.Collections.Generic;
using ValbeRix;
using ValbeRix.Calendar;
using log4net;

namespace ValbeRix {
  class GoogleDocOne {
    private static readonly ILog _log = LogManager.GetLogger(typeof(GoogleDocOne));

    private readonly Dictionary<string, GoogleEntry> _canceledMainEntries = new Dictionary<string, GoogleEntry>();
    private GoogleEntry _mainEntry;
    private readonly Dictionary<KeyValuePair<string, string>, GoogleEntry> _exceptions = new Dictionary<KeyValuePair<string, string>, GoogleEntry>();
    private List<string> _exceptCals = new List<string>();

    private readonly string _mainEventId;
    private bool _isSyncronized = false;
    private bool _isValidDocument = true;
    /// <summary>
    /// Starts true, and only AddMainEntry with a non-canceled entry clears it, so a document built
    /// from ids alone still reports canceled.
    /// </summary>
    private bool _isCanceled = true;

    internal GoogleEntry MainEntry {
      get { return _mainEntry; }
    }

    internal Dictionary<KeyValuePair<string, string>, GoogleEntry> Exceptions {
      get { return _exceptions; }
    }

    internal string MainEventId {
      get { return _mainEventId; }
    }

    internal Dictionary<string, GoogleEntry> CanceledMainEntries {
      get { return _canceledMainEntries; }
    }

    public bool IsSyncronized {
      get { return _isSyncronized; }
      set { _isSyncronized = value; }
    }

    public bool IsValidDocument {
      get { return _isValidDocument; }
      set { _isValidDocument = value; }
    }

    public bool IsCanceled {
      get { return _isCanceled; }
    }

    internal List<string> ExceptCals {
      get { return _exceptCals; }
    }

    public GoogleDocOne(string calId, string mainId) {
      _mainEventId = mainId;
      _mainEntry = new GoogleEntry(calId, mainId, null, DateTime.MinValue, false, false);
    }

    public GoogleDocOne(GoogleEntry mainEntry, GoogleEntry oneException) {
      if (mainEntry != null) {
        _mainEventId = mainEntry.EventId;
        AddMainEntry(mainEntry);
      }

      // When both arguments are given, the exception's RecurringEventId overwrites the id taken
      // from the main entry.
      if (oneException != null) {
        _mainEventId = oneException.Entry.RecurringEventId;
        AddException(oneException);
      }
    }

    internal void AddException(GoogleEntry oneException) {
      KeyValuePair<string, string> exceptId =
        new KeyValuePair<string, string>(oneException.EventId, oneException.CalId);

      // A duplicate key keeps the stored entry and only fills in its Entry when that is still
      // null, which completes placeholders added by AddExceptionIds.
      if (!_exceptions.ContainsKey(exceptId)) {
        _exceptions.Add(exceptId, oneException);
        if (!_exceptCals.Contains(oneException.CalId))
          _exceptCals.Add(oneException.CalId);
      }
      else if (_exceptions[exceptId].Entry == null)
        _exceptions[exceptId].Entry = oneException.Entry;
    }

    internal void AddExceptionIds(Dictionary<KeyValuePair<string, string>, IndexException> exceptions) {
      if (exceptions == null)
        return;
      foreach (var kvp in exceptions) {
        // Keys already present are left untouched, so loaded exceptions are never replaced by
        // id-only placeholders.
        if (!_exceptions.ContainsKey(kvp.Key)) {
          _exceptions.Add(kvp.Key,
                          new GoogleEntry(kvp.Value.CalId, kvp.Value.EventId, null, kvp.Value.InstanceTime,
                                          kvp.Value.IsCanceled, kvp.Value.IsCanceled));
          if (!_exceptCals.Contains(kvp.Value.CalId))
            _exceptCals.Add(kvp.Value.CalId);
        }
      }
    }

    internal void DelExceptionById(KeyValuePair<string, string> exceptId) {
      _exceptions.Remove(exceptId);

      // The list is rebuilt from the exceptions that remain, with one item per exception, so a
      // calendar whose last exception was removed drops out.
      List<string> tmpCals = new List<string>();
      foreach (var exceptKvp in _exceptions)
        tmpCals.Add(exceptKvp.Value.CalId);
      _exceptCals = tmpCals;
    }


    internal void AddMainEntry(GoogleEntry mainEntry) {
      if (mainEntry.IsCanceled) {
        // Only the first canceled main entry seen for each calendar is kept.
        if (!_canceledMainEntries.ContainsKey(mainEntry.CalId))
          _canceledMainEntries.Add(mainEntry.CalId, mainEntry);
      }
      else {
        // Each non-canceled entry replaces the previous main entry, so the last one added wins.
        _mainEntry = mainEntry;
        _isCanceled = false;
      }
    }
  }
}
