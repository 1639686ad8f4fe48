using System;
using System.Collections.Generic;
using System.Xml;

namespace DraveVia
{
    /// <summary>
    /// Writes one XML journal of the calls made on the products that journal through it.
    /// </summary>
    public class Journaler
    {
        /// <summary>
        /// One JournalObject per journaled object, so each is written under the same id.
        /// </summary>
        public Dictionary<object, JournalObject> UIDHash { get; } = new Dictionary<object, JournalObject>();

        public JournalObject GetJournalObjectFromHash(object obj, XmlWriter writer)
        {
            JournalObject jobj;
            if (!UIDHash.TryGetValue(obj, out jobj))
                jobj = new JournalObject(this, writer, obj, "");
            return jobj;
        }
    }
}
