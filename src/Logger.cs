using System;
using System.Globalization;
using System.Reflection;
using System.Runtime.CompilerServices;
using System.Xml;

namespace DraveVia
{
    /// <summary>
    /// Journals the calls of a product and the callbacks it answers; it does nothing for a
    /// product that has no Journaler.
    /// </summary>
    /// <remarks>
    /// A call is an Enter element with its arguments and a Leave element with its result and
    /// arguments, the callbacks it gives rise to between them. A callback is a Frustum element
    /// holding a Call element with the arguments it is given and an Answer element with its
    /// result and arguments, those of its out and ref parameters marked byref="true".
    /// </remarks>
    internal static class Logger
    {
        /// <summary>
        /// The Journaler of each product that journals.
        /// </summary>
        private static readonly ConditionalWeakTable<ILoggableProduct, Journaler> journalers =
            new ConditionalWeakTable<ILoggableProduct, Journaler>();

        /// <summary>
        /// Journals the calls of product through journaler from now on; a null journaler journals
        /// nothing.
        /// </summary>
        internal static void Attach(ILoggableProduct product, Journaler journaler)
        {
            if (journaler != null)
                journalers.AddOrUpdate(product, journaler);
        }

        internal static void FunctionEnter(ILoggableProduct product, MethodBase method, params object[] args)
        {
            Journaler journaler = JournalerOf(product);
            if (journaler == null)
                return;
            product.LogSpecialTypes(journaler, journaler.Writer, method, true, null, args);
            journaler.Writer.WriteStartElement("Enter");
            journaler.Writer.WriteAttributeString("method", NameOf(method));
            WriteArgs(journaler, method, args, false);
            journaler.Writer.WriteEndElement();
        }

        internal static void FunctionLeave(ILoggableProduct product, MethodBase method, object retVal,
                                           params object[] args)
        {
            Journaler journaler = JournalerOf(product);
            if (journaler == null)
                return;
            // The labels are settled first, so that the objects written carry them.
            product.LogSpecialTypes(journaler, journaler.Writer, method, false, retVal, args);
            journaler.Writer.WriteStartElement("Leave");
            journaler.Writer.WriteAttributeString("method", NameOf(method));
            WriteValue(journaler.Writer, journaler, "Return", retVal, false);
            WriteArgs(journaler, method, args, false);
            journaler.Writer.WriteEndElement();
        }

        internal static void FrustumFunctionEnter(ILoggableProduct product, MethodBase method)
        {
            Journaler journaler = JournalerOf(product);
            if (journaler == null)
                return;
            journaler.Writer.WriteStartElement("Frustum");
            journaler.Writer.WriteAttributeString("method", NameOf(method));
        }

        internal static void FrustumFunctionCall(ILoggableProduct product, MethodBase method, params object[] args)
        {
            Journaler journaler = JournalerOf(product);
            if (journaler == null)
                return;
            journaler.Writer.WriteStartElement("Call");
            WriteArgs(journaler, method, args, false);
            journaler.Writer.WriteEndElement();
        }

        /// <summary>
        /// args are the callback's arguments in the order of its parameters, its out and ref
        /// parameters with the values the application gave them.
        /// </summary>
        internal static void FrustumFunctionLeave(ILoggableProduct product, MethodBase method, object retVal,
                                                  params object[] args)
        {
            Journaler journaler = JournalerOf(product);
            if (journaler == null)
                return;
            product.LogSpecialTypes(journaler, journaler.Writer, method, false, retVal, args);
            journaler.Writer.WriteStartElement("Answer");
            WriteValue(journaler.Writer, journaler, "Return", retVal, false);
            WriteArgs(journaler, method, args, true);
            journaler.Writer.WriteEndElement();
            journaler.Writer.WriteEndElement();
        }

        /// <summary>
        /// Writes value as an element called name: an IJournible through its WriteXml, an array
        /// through JournalArrayObject, a string or any other value type as its text, any other
        /// object as a reference to its JournalObject (its id and label); each with its type, and
        /// null as an element without one.
        /// </summary>
        internal static void WriteValue(XmlWriter writer, Journaler journaler, string name, object value, bool byRef)
        {
            writer.WriteStartElement(name);
            if (byRef)
                writer.WriteAttributeString("byref", "true");
            if (value != null)
            {
                writer.WriteAttributeString("type", value.GetType().ToString());
                if (value is IJournible)
                    ((IJournible)value).WriteXml(writer, journaler);
                else if (value is Array)
                    ((IJournible)new JournalArrayObject((Array)value)).WriteXml(writer, journaler);
                else if (value is string || value.GetType().IsValueType)
                    writer.WriteString(Convert.ToString(value, CultureInfo.InvariantCulture));
                else
                {
                    JournalObject jobj = journaler.GetJournalObjectFromHash(value, writer);
                    writer.WriteAttributeString("id", jobj.ToString());
                    writer.WriteAttributeString("label", jobj.Label);
                }
            }
            writer.WriteEndElement();
        }

        private static Journaler JournalerOf(ILoggableProduct product)
        {
            Journaler journaler;
            if (journalers.TryGetValue(product, out journaler) && journaler.Writer != null)
                return journaler;
            return null;
        }

        /// <summary>
        /// One Arg element an argument; with byRefs, those of the out and ref parameters are
        /// marked.
        /// </summary>
        private static void WriteArgs(Journaler journaler, MethodBase method, object[] args, bool byRefs)
        {
            ParameterInfo[] parameters = method.GetParameters();
            for (int i = 0; i < args.Length; i++)
                WriteValue(journaler.Writer, journaler, "Arg", args[i], byRefs && parameters[i].ParameterType.IsByRef);
        }

        /// <summary>
        /// The declaring type, name and parameter types of method, e.g. DCM3.AddG(System.Object)
        /// or GIdentifyDelegate.Invoke(System.Object) for a callback.
        /// </summary>
        private static string NameOf(MethodBase method)
        {
            return method.DeclaringType.Name + "." + method.Name + "(" +
                   string.Join(", ", Array.ConvertAll(method.GetParameters(), p => p.ParameterType.ToString())) + ")";
        }
    }
}
