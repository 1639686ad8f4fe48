using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Xml;
using System.Xml.Linq;

namespace DraveVia
{
    /// <summary>
    /// Reads a journal back, for a given DCM3, and replays the callback answers it recorded.
    /// </summary>
    public class JournalXmlReader : IDisposable
    {
        private readonly XmlReader reader;

        /// <summary>
        /// The objects of this run that stand where the journal's ids stood, learnt from the
        /// arguments of the callbacks replayed.
        /// </summary>
        private readonly Dictionary<string, object> objects = new Dictionary<string, object>();

        /// <summary>
        /// The callbacks read from the journal and not yet replayed, in the order they were
        /// called: a callback's element holds those made inside it, before its own answer.
        /// </summary>
        private readonly Queue<XElement> frustums = new Queue<XElement>();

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

        /// <summary>
        /// Takes the answer recorded for the next callback, in call order: args holds the
        /// callback's arguments in the order of its parameters, and the slots of its out and ref
        /// parameters are filled with the values recorded; the result recorded is returned. A node
        /// recorded in such a slot comes back as the object that this run passed where the journal
        /// had its id.
        /// </summary>
        public dynamic ReadFrustum(params object[] args)
        {
            if (frustums.Count == 0)
            {
                // ReadToFollowing moves on before it looks, so a callback just after the last one
                // read is taken where the reader stands.
                if (!(reader.NodeType == XmlNodeType.Element && reader.Name == "Frustum")
                    && !reader.ReadToFollowing("Frustum"))
                    throw new InvalidDataException();
                foreach (XElement frustum in ((XElement)XNode.ReadFrom(reader)).DescendantsAndSelf("Frustum"))
                    frustums.Enqueue(frustum);
            }
            XElement answer = frustums.Dequeue().Element("Answer");
            int i = 0;
            foreach (XElement arg in answer.Elements("Arg"))
            {
                if ((string)arg.Attribute("byref") == "true")
                    args[i] = ValueOf(arg);
                else if (arg.Attribute("id") != null)
                    objects[(string)arg.Attribute("id")] = args[i];
                i++;
            }
            return ValueOf(answer.Element("Return"));
        }

        /// <summary>
        /// Closes the journal.
        /// </summary>
        public void Dispose()
        {
            reader.Dispose();
        }

        /// <summary>
        /// The value of an element that the Logger wrote.
        /// </summary>
        private object ValueOf(XElement element)
        {
            string typeName = (string)element.Attribute("type");
            if (typeName == null)
                return null;
            if (element.Attribute("id") != null)
            {
                object obj;
                objects.TryGetValue((string)element.Attribute("id"), out obj);
                return obj;
            }
            Type type = Type.GetType(typeName, true);
            if (type.IsArray)
            {
                XElement[] items = element.Elements("Item").ToArray();
                Array array = Array.CreateInstance(type.GetElementType(), items.Length);
                for (int k = 0; k < items.Length; k++)
                    array.SetValue(ValueOf(items[k]), k);
                return array;
            }
            if (typeof(IJournible).IsAssignableFrom(type))
            {
                // A struct such as a Position: one element a field.
                object value = Activator.CreateInstance(type);
                foreach (XElement field in element.Elements())
                {
                    FieldInfo info = type.GetField(field.Name.LocalName);
                    info.SetValue(value, Parse(info.FieldType, field.Value));
                }
                return value;
            }
            return Parse(type, element.Value);
        }

        private static object Parse(Type type, string text)
        {
            if (type.IsEnum)
                return Enum.Parse(type, text);
            return Convert.ChangeType(text, type, CultureInfo.InvariantCulture);
        }
    }
}
