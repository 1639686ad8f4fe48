using System.Xml;

namespace DraveVia
{
    /// <summary>
    /// A value that writes itself into a journal, and, where it can be replayed, reads itself
    /// back from one.
    /// </summary>
    public interface IJournible
    {
        void WriteXml(XmlWriter writer, Journaler journaler);

        void ReadXml(JournalXmlReader reader, object returned)
        {
        }
    }
}
