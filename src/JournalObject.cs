using System.Xml;

namespace DraveVia
{
    /// <summary>
    /// The journal's record of one object: its id and its label.
    /// </summary>
    public class JournalObject
    {
        private readonly int id;

        public string Label { get; set; }

        public JournalObject(Journaler journaler, XmlWriter writer, object obj, string label)
        {
            id = journaler.NextId();
            Label = label;
            journaler.UIDHash[obj] = this;
        }

        public override string ToString()
        {
            return id.ToString();
        }
    }
}
