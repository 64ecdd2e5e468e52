/*
 * Builds the location text of a Lotus calendar document for Google: the Location item from the
 * first child or the main document, plus, for AppointmentType 3, bracketed lists of rooms and
 * resources from the main document when the settings allow each. Names lose everything from their
 * last '@', and the final string goes through the Google string fixer.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using ValbeRix.Domino;
using log4net;

namespace ValbeRix
{
    class LotusDocumentLocation : BaseDocumentLocation
    {
        private NotesDocument _doc;
        private static readonly ILog _log = LogManager.GetLogger(typeof(LotusDocumentLocation));

        public LotusDocumentLocation(BaseVisitable parent, NotesDocument doc, List<NotesDocument> childs, Settings settings)
            : base(parent)
        {
            if (!settings.Policy.PrivEnabled(settings.SyncLnLocation, SettingsPolicy.PrivType.Where, true))
                _canSync = false;
            _doc = doc;
            // Main and child documents may hold differing values, so the first child is preferred
            // when present.
            NotesDocument defDoc = childs != null && childs.Count > 0 ? childs[0] : _doc;

            // на уровне основого документа и дочерних может содержаться раходящаяся информация
            List<string> resLoc = LotusHelper.GetItemValue<string>(defDoc, "Location", false);
            // Only the first Location value is used.
            if (resLoc != null)
                _text = resLoc[0];
            List<string> appType = LotusHelper.GetItemValue<string>(_doc, "AppointmentType", true);
            // Rooms and resources are read from the main document, not the child, and only for
            // AppointmentType 3.
            if (appType != null && appType[0] == "3")
            {
                if (settings.SyncLnRooms)
                {
                    List<string> rooms = LotusHelper.GetItemValue<string>(_doc, "Room", true);
                    _text += GetRooms("Rooms", rooms);
                }
                if (settings.SyncLnResources)
                {
                    List<string> resources = LotusHelper.GetItemValue<string>(_doc, "RequiredResources", true);
                    _text += GetRooms("Resources", resources);
                }
            }
            _text = StringUtils.FixStringBeforeGoogle(_text, " ");
        }

        private static string GetRooms(string resType, List<string> rooms)
        {
            // An empty list, or a list holding one empty string, adds nothing to the location.
            if (rooms.Count < 1 || rooms.Count == 1 && string.IsNullOrEmpty(rooms[0]))
                return string.Empty;
            List<string> shortRooms = new List<string>();
            foreach (string room in rooms)
            {
                string shortRoom = room;
                // The part from the last '@' on is dropped, e.g. 'Room1@Site' becomes 'Room1'.
                if (shortRoom.Contains("@"))
                    shortRoom = room.Substring(0, shortRoom.LastIndexOf("@"));
                shortRooms.Add(shortRoom);
            }
            // E.g. type Rooms with 'A@x' and 'B' gives ' [Rooms: A, B]', with a leading space so
            // it can be appended to the location.
            return " [" + resType + ": " + string.Join(", ", shortRooms.ToArray()) + "]";
        }

        public override void Clear()
        {
            if (_doc == null)
                return;
        }

    }
}
