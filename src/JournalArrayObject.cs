using System;
using System.Xml;

namespace DraveVia
{
    /// <summary>
    /// Writes an array into a journal, one element after another.
    /// </summary>
    public class JournalArrayObject : IJournible
    {
        private readonly Array array;

        public JournalArrayObject(Array array)
        {
            this.array = array;
        }

        void IJournible.WriteXml(XmlWriter writer, Journaler journaler)
        {
        }
    }
}
