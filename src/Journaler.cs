using System;
using System.Collections.Generic;
using System.Xml;

namespace DraveVia
{
    /// <summary>
    /// Writes one XML journal of the calls made on the products that journal through it.
    /// </summary>
    public class Journaler : IDisposable
    {
        /// <summary>
        /// The last id given to a JournalObject.
        /// </summary>
        private int lastId;

        /// <summary>
        /// One JournalObject per journaled object, so each is written under the same id; objects
        /// are told apart by reference, as the nodes are.
        /// </summary>
        public Dictionary<object, JournalObject> UIDHash { get; } =
            new Dictionary<object, JournalObject>(ReferenceEqualityComparer.Instance);

        /// <summary>
        /// The writer of the journal; null once the journal is closed.
        /// </summary>
        internal XmlWriter Writer { get; private set; }

        /// <summary>
        /// Creates the journal file and opens its document. It is written without indentation,
        /// so that a reader meets no whitespace between the elements.
        /// </summary>
        public Journaler(string fileName)
        {
            Writer = XmlWriter.Create(fileName);
            Writer.WriteStartDocument();
            Writer.WriteStartElement("Journal");
        }

        internal int NextId()
        {
            return ++lastId;
        }

        public JournalObject GetJournalObjectFromHash(object obj, XmlWriter writer)
        {
            JournalObject jobj;
            if (!UIDHash.TryGetValue(obj, out jobj))
                jobj = new JournalObject(this, writer, obj, "");
            return jobj;
        }

        /// <summary>
        /// Closes the document and the file; the calls journaled through it afterwards are not
        /// written.
        /// </summary>
        public void Dispose()
        {
            if (Writer == null)
                return;
            Writer.WriteEndDocument();
            Writer.Dispose();
            Writer = null;
        }
    }
}
