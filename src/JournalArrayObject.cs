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

        /// <summary>
        /// Each element becomes an Item element, written as the Logger writes an argument; a null
        /// array writes nothing.
        /// </summary>
        void IJournible.WriteXml(XmlWriter writer, Journaler journaler)
        {
            if (array == null)
                return;
            foreach (object item in array)
                Logger.WriteValue(writer, journaler, "Item", item, false);
        }
    }
}
