using System.Xml;

namespace DraveVia
{
    /// <summary>
    /// Reads a journal back, for a given DCM3, and replays the callback answers it recorded.
    /// </summary>
    public class JournalXmlReader
    {
        private readonly XmlReader reader;

        public DCM3 DCM { get; }

        public JournalXmlReader(XmlReader reader, DCM3 dcm)
        {
            this.reader = reader;
            DCM = dcm;
        }

        public XmlNodeType NodeType => reader.NodeType;

        public string Name => reader.Name;

        public string Value => reader.Value;

        public bool Read() => reader.Read();

        public dynamic ReadFrustum(params object[] args)
        {
            return null;
        }
    }
}
