/*
 * Holds a task group's name, id and modification time along with four public timing fields. The
 * name can change after construction, while the id and modification time are fixed by the
 * constructor. CopyWriteValues moves only the timing fields from another group into this one.
 */
using System;

namespace ValbeRix.Tasks
{
    public class GoogleTasksGroup
    {
        private string _GroupName;
        private readonly string _GroupId;
        private readonly DateTime _Modified;

        // timing fields
        public DateTime LotusTimeStart;
        public DateTime GoogleTimeStart;
        public DateTime LotusTimeFinish;
        public DateTime GoogleTimeFinish;

        /// <summary>
        /// Delegates to the full constructor with DateTime.MinValue for all four timing fields, so
        /// they read MinValue until they are assigned or copied in.
        /// </summary>
        public GoogleTasksGroup(string groupName, string groupId, DateTime modified) : this(groupName, groupId, modified, DateTime.MinValue, DateTime.MinValue, DateTime.MinValue, DateTime.MinValue)
        {
   
        }

        public GoogleTasksGroup(string groupName, string groupId, DateTime modified, DateTime lotusTimeStart, DateTime googleTimeStart, DateTime lotusTimeFinish, DateTime googleTimeFinish)
        {
            _GroupName = groupName;
            _GroupId = groupId;
            _Modified = modified;

            // timing fields
            LotusTimeStart = lotusTimeStart;
            GoogleTimeStart = googleTimeStart;
            LotusTimeFinish = lotusTimeFinish;
            GoogleTimeFinish = googleTimeFinish;
        }

        public string GroupName { get => _GroupName; set => _GroupName = value; }

        public string GroupId
        {
            get
            {
                return _GroupId;
            }
        }


        /// <summary>
        /// Copies only the four timing fields and leaves name, id and modification time as they
        /// were. A null newGroup throws NullReferenceException on the first read.
        /// </summary>
        internal void CopyWriteValues(GoogleTasksGroup newGroup)
        {
            LotusTimeStart = newGroup.LotusTimeStart;
            GoogleTimeStart = newGroup.GoogleTimeStart;
            LotusTimeFinish = newGroup.LotusTimeFinish;
            GoogleTimeFinish = newGroup.GoogleTimeFinish;
        }
    }
}
