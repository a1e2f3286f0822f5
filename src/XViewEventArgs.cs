/*
 * Event data holding a name together with an index, an index and a description, or a list of
 * objects. Fields that the chosen constructor does not set keep their default null or zero.
 */
using System;
using System.Collections.Generic;

namespace DrameVia
{
    /// <summary>
    /// Info on a Plugin Event
    /// </summary>
    public class XViewEventArgs : EventArgs
    {
        public readonly string EventName;
        public readonly int EventIndex;
        public readonly string EventDesc;
        public readonly Object CastObject;

        public XViewEventArgs(string eventName, int eventIndex)
        {
            EventName = eventName;
            EventIndex = eventIndex;
        }

        /// <summary>
        /// The list is stored as a plain Object, so receivers must cast CastObject back to
        /// List&lt;Object&gt;.
        /// </summary>
        public XViewEventArgs(string eventName, List<Object> castObject)
        {
            EventName = eventName;
            CastObject = castObject;
        }

        public XViewEventArgs(string eventName, int eventIndex, string desc)
        {
            EventName = eventName;
            EventIndex = eventIndex;
            EventDesc = desc;
        }
    }
}
