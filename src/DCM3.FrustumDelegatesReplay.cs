/*
 * Restores a FrustumDelegates value from a journal so that recorded callback traffic can be
 * replayed. ReadXml first nulls every public field. It then reads a flat list of child elements,
 * each naming a field and holding a boolean. For every flag that is true, it installs a lambda in
 * that field which packs its arguments into an object array, calls reader.ReadFrustum, and returns
 * or copies out whatever the call result and the array slots then hold. Every lambda keeps using
 * the reader passed to ReadXml, so replay depends on that reader's state when a delegate is
 * called, not when it was loaded.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Xml;

namespace DraveVia
{
    public partial class DCM3 : IDisposable, ILoggableProduct
    {
        public partial struct FrustumDelegates : IJournible
        {
            /// <summary>
            /// Explicit interface implementation, so it runs only through an IJournible reference;
            /// on a struct that reference is a box, and the field writes below land on that box.
            /// The reader must already sit on the first child element or on the container's end
            /// tag, and it is left on that end tag.
            /// </summary>
            void IJournible.ReadXml(JournalXmlReader reader, object returned)
            {
                // Checked before anything is written, so a reader without a DCM leaves every field
                // of the struct as it was.
                if (reader.DCM == null) throw new InvalidDataException();
                // Kept in the struct, but the lambdas below capture the reader parameter instead,
                // because an anonymous function inside a struct cannot use this.
                this.reader = reader;

                //проверка
                Dictionary<string, bool> dic = new Dictionary<string, bool>();
                // GetFields() without binding flags returns only public fields, so only their
                // names become keys and only they are reset to null before the flags are applied.
                foreach (System.Reflection.FieldInfo field in typeof(FrustumDelegates).GetFields())
                {
                    // Every known name starts as false, so a field with no element in the journal
                    // keeps the null written next and is never installed.
                    dic.Add(field.Name, false);
                    // "this" is a struct, so the field is cleared through a reference to it;
                    // SetValue would clear a boxed copy.
                    field.SetValueDirect(__makeref(this), null);
                }

                // Reads sibling elements until the first end tag, which is the container's; each
                // sibling must have exactly the form <Name>text</Name>.
                while (reader.NodeType != XmlNodeType.EndElement)
                {
                    // Any node type other than an element that reaches this check, such as a
                    // comment or a stray text node, rejects the whole record.
                    if (reader.NodeType != XmlNodeType.Element) throw new InvalidDataException();
                    string name = reader.Name;
                    reader.Read();
                    // An empty element such as <GIdentify/> or <GIdentify></GIdentify> has no Text
                    // node and throws here.
                    if (reader.NodeType != XmlNodeType.Text) throw new InvalidDataException();
                    // Convert.ToBoolean accepts "true" or "false" in any letter case and throws
                    // FormatException otherwise. The indexer setter adds names it does not know,
                    // so an element with no matching field is accepted and then ignored, and a
                    // repeated name keeps its last value.
                    dic[name] = Convert.ToBoolean(reader.Value);
                    reader.Read();
                    // The closing tag must close the same element; nested children or a different
                    // closing name throw.
                    if (!(reader.NodeType == XmlNodeType.EndElement && reader.Name == name)) throw new InvalidDataException();
                    // Moves to the next sibling, or to the container's end tag, which ends the
                    // loop without being consumed.
                    reader.Read();
                }
                //конец проверки            
                if (dic["GIdentify"])
                {
                    // The single-argument form unboxes the result of ReadFrustum, so a value that
                    // is not a boxed GType throws InvalidCastException when the delegate is
                    // called, not during loading.
                    GIdentify = x => (DCM3.GType)reader.ReadFrustum(x);
                }

                // Flags are read with the indexer, so a name used here that is no longer a public
                // field of FrustumDelegates throws KeyNotFoundException while loading.
                if (dic["PointPoint"])
                {
                    // Out-parameter shape: slot 0 is a null placeholder for the position, slot 1
                    // carries the input, and after the call the lambda casts whatever slot 0
                    // holds.
                    PointPoint = (out DCM3.Position x, object y) =>
                    {
                        object[] obj = { null, y };
                        reader.ReadFrustum(obj);
                        x = (DCM3.Position)obj[0];
                    };
                }

                if (dic["LinePoint"])
                {
                    // Same slot layout as PointPoint: output first, input second.
                    LinePoint = (out DCM3.Position x, object y) =>
                    {
                        object[] obj = { null, y };
                        reader.ReadFrustum(obj);
                        x = (DCM3.Position)obj[0];
                    };
                }

                if (dic["LineDirection"])
                {
                    // Same layout, with slot 0 cast to a Vector instead of a Position.
                    LineDirection = (out DCM3.Vector x, object y) =>
                    {
                        object[] obj = { null, y };
                        reader.ReadFrustum(obj);
                        x = (DCM3.Vector)obj[0];
                    };
                }

                if (dic["CircleCenter"])
                {
                    CircleCenter = (out DCM3.Position x, object y) =>
                    {
                        object[] obj = { null, y };
                        reader.ReadFrustum(obj);
                        x = (DCM3.Position)obj[0];
                    };
                }

                if (dic["CircleAxis"])
                {
                    CircleAxis = (out DCM3.Vector x, object y) =>
                    {
                        object[] obj = { null, y };
                        reader.ReadFrustum(obj);
                        x = (DCM3.Vector)obj[0];
                    };
                }

                if (dic["CircleRadius"])
                {
                    // The result must be a boxed double for the unboxing cast to succeed.
                    CircleRadius = x => (double)reader.ReadFrustum(x);
                }

                if (dic["PlaneNormal"])
                {
                    PlaneNormal = (out DCM3.Vector x, object y) =>
                    {
                        object[] obj = { null, y };
                        reader.ReadFrustum(obj);
                        x = (DCM3.Vector)obj[0];
                    };
                }

                if (dic["PlanePoint"])
                {
                    PlanePoint = (out DCM3.Position x, object y) =>
                    {
                        object[] obj = { null, y };
                        reader.ReadFrustum(obj);
                        x = (DCM3.Position)obj[0];
                    };
                }

                if (dic["CylinderCenter"])
                {
                    CylinderCenter = (out DCM3.Position x, object y) =>
                    {
                        object[] obj = { null, y };
                        reader.ReadFrustum(obj);
                        x = (DCM3.Position)obj[0];
                    };
                }

                if (dic["CylinderAxis"])
                {
                    CylinderAxis = (out DCM3.Vector x, object y) =>
                    {
                        object[] obj = { null, y };
                        reader.ReadFrustum(obj);
                        x = (DCM3.Vector)obj[0];
                    };
                }

                if (dic["CylinderRadius"])
                {
                    CylinderRadius = x =>(double) reader.ReadFrustum(x);
                }

                if (dic["SphereCenter"])
                {
                    SphereCenter = (out DCM3.Position x, object y) =>
                    {
                        object[] obj = { null, y };
                        reader.ReadFrustum(obj);
                        x = (DCM3.Position)obj[0];
                    };
                }

                if (dic["SphereRadius"])
                {
                    SphereRadius = x => (double)reader.ReadFrustum(x);
                }

                if (dic["ConeData"])
                {
                    ConeData = (object x, out DCM3.Position y, out DCM3.Vector z, out double r, out double s, out double t) =>
                    {
                        // The input comes first here, so the outputs are read from slots 1 to 5 in
                        // the order of the parameters y, z, r, s, t.
                        object[] obj = { x, null, null, 0, 0, 0 };
                        reader.ReadFrustum(obj);
                        y = (DCM3.Position)obj[1];
                        z = (DCM3.Vector)obj[2];
                        r = (double)obj[3];
                        s = (double)obj[4];
                        t = (double)obj[5];
                    };
                }

                if (dic["TorusData"])
                {
                    // Same layout as ConeData, except that the last slot is cast to TorusType.
                    TorusData = (object x, out DCM3.Position y, out DCM3.Vector z, out double r, out double s, out DCM3.TorusType t) =>
                    {
                        object[] obj = { x, null, null, 0, 0, 0 };
                        reader.ReadFrustum(obj);
                        y = (DCM3.Position)obj[1];
                        z = (DCM3.Vector)obj[2];
                        r = (double)obj[3];
                        s = (double)obj[4];
                        t = (DCM3.TorusType)obj[5];
                    };
                }

                if (dic["EllipseData"])
                {
                    // Two vector outputs sit in slots 2 and 3, followed by two doubles in slots 4
                    // and 5.
                    EllipseData = (object x, out DCM3.Position y, out DCM3.Vector z, out DCM3.Vector r, out double s, out double t) =>
                    {
                        object[] obj = { x, null, null, null, 0, 0 };
                        reader.ReadFrustum(obj);
                        y = (DCM3.Position)obj[1];
                        z = (DCM3.Vector)obj[2];
                        r = (DCM3.Vector)obj[3];
                        s = (double)obj[4];
                        t = (double)obj[5];
                    };
                }

                if (dic["PatternData"])
                {
                    PatternData = (object x, out double y, out DCM3.Vector z, out DCM3.Position r) =>
                    {
                        // Slots follow the parameter order: input, then a double, a Vector and a
                        // Position.
                        object[] obj = { x, 0, null, null };
                        reader.ReadFrustum(obj);
                        y = (double)obj[1];
                        z = (DCM3.Vector)obj[2];
                        r = (DCM3.Position)obj[3];
                    };
                }

                if (dic["DOFOfSet"])
                {
                    DOFOfSet = x => (DCM3.DOF)reader.ReadFrustum(x);
                }

                if (dic["DimensionType"])
                {
                    DimensionType = x => (DCM3.DType)reader.ReadFrustum(x);
                }

                if (dic["DimensionValue"])
                {
                    DimensionValue = x => (double)(reader.ReadFrustum(x));
                }

                if (dic["PatternNewValue"])
                {
                    // The delegate returns nothing, so any result of ReadFrustum is dropped; both
                    // arguments are still passed in a two-element array.
                    PatternNewValue = (x, y) =>
                    {
                        reader.ReadFrustum(new object[] { x,y});
                    };
                }

                if (dic["DimensionBounds"])
                {
                    DimensionBounds = (object obj, out bool has_min, out double min, out bool has_max, out double max) =>
                    {
                        // Slot order mirrors the parameters: input, min flag, min value, max flag,
                        // max value; each output is unboxed from its slot after the call.
                        object[] o = { obj, false, 0, false, 0 };
                        reader.ReadFrustum(o);
                        has_min = (bool)o[1];
                        min = (double)o[2];
                        has_max = (bool)o[3];
                        max = (double)o[4];
                    };
                }

                if (dic["DimensionAlign"])
                {
                    DimensionAlign = x => (DCM3.Alignment)reader.ReadFrustum(x);
                }

                if (dic["TangentAlignment"])
                {
                    TangentAlignment = x => (DCM3.TanAlignment)reader.ReadFrustum(x);
                }

                if (dic["DimensionHalfSpace"])
                {
                    // Two-argument form: x and y go straight to ReadFrustum rather than through an
                    // explicitly built array, and the result is unboxed as HalfSpace.
                    DimensionHalfSpace = (x, y) => (DCM3.HalfSpace)reader.ReadFrustum(x, y);
                }

                if (dic["DimensionSurfaceOrientation"])
                {
                    DimensionSurfaceOrientation = x => (DCM3.SurfaceOrientation)reader.ReadFrustum(x);
                }

                if (dic["EqualRadiusType"])
                {
                    EqualRadiusType = (x, y) => (DCM3.DType)reader.ReadFrustum(x, y);
                }

                if (dic["DStatus"])
                {
                    // Three inputs, no outputs; the result is discarded.
                    DStatus = (x, y, z) =>
                    {
                        reader.ReadFrustum(new object[] { x,y,z});
                    };
                }

                if (dic["DimensionToComponent"])
                {
                    DimensionToComponent = (x, y) => (DCM3.DimensionTo)reader.ReadFrustum(x, y);
                }

                if (dic["DimensionPoint"])
                {
                    DimensionPoint = (out DCM3.Position x, object y, object z) =>
                    {
                        // Data comes back on two channels: slot 0 supplies the out position, and
                        // the call's own result is unboxed as the HelpPoints return value.
                        object[] a = {null, y, z };
                        var obj = reader.ReadFrustum(a);
                        x = (DCM3.Position)a[0];
                        return (DCM3.HelpPoints)obj;
                    };
                }

                if (dic["DimensionPointUpdate"])
                {
                    // Three inputs, no outputs; the result of ReadFrustum is discarded.
                    DimensionPointUpdate = (x, y, z) =>
                    {
                        reader.ReadFrustum(new object[] { x, y, z });
                    };
                }

                if (dic["DimensionParameter"])
                {
                    DimensionParameter = (x, y) => (double)reader.ReadFrustum(x, y);
                }

                if (dic["DimensionParameterUpdate"])
                {
                    DimensionParameterUpdate = (x,y,z) =>
                    {
                        reader.ReadFrustum(new object[] { x,y,z});
                    };
                }

                if (dic["DimensionParameters"])
                {
                    DimensionParameters = (out double x, out double y, object z, object a) =>
                    {
                        // Outputs come first and the two inputs last, so x and y are read from
                        // slots 0 and 1 after the call.
                        object[] obj = { 0, 0, z, a };
                        reader.ReadFrustum(obj);
                        x = (double)obj[0];
                        y = (double)obj[1];
                    };
                }

                if (dic["DimensionParametersUpdate"])
                {
                    // Four inputs passed in order, no outputs.
                    DimensionParametersUpdate = (x, y, z,a) =>
                    {
                        reader.ReadFrustum(new object[] { x, y, z, a });
                    };
                }

                if (dic["EllipseDimensionParameter"])
                {
                    EllipseDimensionParameter = (object x, object y, ref double z) =>
                    {
                        // z is a ref parameter: slot 2 starts at its incoming value and the
                        // replayed value overwrites z.
                        object[] obj = { x, y, z };
                        var o = reader.ReadFrustum(obj);
                        z = (double)obj[2];
                        return (DCM3.EllipseParameter)o;
                    };
                }

                if (dic["PatternMultipliers"])
                {
                    // this. names the field; the out parameter's type is spelled
                    // DCM3.PatternMultipliers. The integer y rides in slot 1 boxed, and slot 2
                    // receives the output.
                    this.PatternMultipliers = (object x, int y, out DCM3.PatternMultipliers z) =>
                    {
                        object[] obj = { x, y, null };
                        reader.ReadFrustum(obj);
                        z = (DCM3.PatternMultipliers)obj[2];
                    };
                }

                if (dic["DimensionRigid"])
                {
                    // Unboxes the result as DRigidity.
                    DimensionRigid = x => (DCM3.DRigidity)reader.ReadFrustum(x);
                }

                if (dic["DirectedDistance"])
                {
                    // Both y and z are ref, so their slots start with the caller's values and are
                    // overwritten afterwards; z is copied back as a plain object with no cast, so
                    // any type passes through.
                    DirectedDistance = (object x, ref DCM3.Vector y, ref object z) =>
                    {
                        object[] obj = { x, y, z };
                        var ret = reader.ReadFrustum(obj);
                        y = (DCM3.Vector)obj[1];
                        z = obj[2];
                        return (DCM3.DirectedType)ret;
                    };
                }

                if (dic["DSatisfiedStatus"])
                {
                    // Two inputs, no outputs. ESatisfiedStatus and RSatisfiedStatus below have the
                    // same shape.
                    DSatisfiedStatus = (x, y) =>
                    {
                        reader.ReadFrustum(new object[] { x, y });
                    };
                }

                if (dic["ESatisfiedStatus"])
                {
                    ESatisfiedStatus = (x, y) =>
                    {
                        reader.ReadFrustum(new object[] { x, y });
                    };
                }

                if (dic["RSatisfiedStatus"])
                {
                    RSatisfiedStatus = (x, y) =>
                    {
                        reader.ReadFrustum(new object[] { x,y });
                    };
                }

                if (dic["Transform"])
                {
                    // Two inputs, no outputs; any result is dropped.
                    Transform = (x, y) =>
                    {
                        reader.ReadFrustum(new object[] { x, y });
                    };
                }

                if (dic["SetRadius"])
                {
                    // Expression-bodied, so whether the ReadFrustum result is returned or
                    // discarded depends on the delegate type of SetRadius. The same holds for
                    // SetMinorRadius and SetHalfAngle.
                    SetRadius = (x, y) => reader.ReadFrustum(new object[] { x, y });
                }

                if (dic["SetMinorRadius"])
                {
                    SetMinorRadius = (x, y) => reader.ReadFrustum(new object[] { x, y });
                }

                if (dic["SetHalfAngle"])
                {
                    SetHalfAngle = (x, y) => reader.ReadFrustum(new object[] { x, y });
                }

                if (dic["GStatus"])
                {
                    // Three inputs, no outputs; PStatus below is identical in shape.
                    GStatus = (x, y, z) =>
                    {
                        reader.ReadFrustum(new object[] { x, y, z });
                    };
                }

                if (dic["PStatus"])
                {
                    PStatus = (x, y, z) =>
                    {
                        reader.ReadFrustum(new object[] { x, y, z });
                    };
                }

                if (dic["NewUnderdefinedStatus"])
                {
                    // Expression-bodied like SetRadius, so the delegate type decides whether the
                    // result is returned.
                    NewUnderdefinedStatus = (x, y, z) => reader.ReadFrustum(new object[] { x, y, z });
                }

                if (dic["SweepLimits"])
                {
                    SweepLimits = (out double x, out double y, object z) =>
                    {
                        // Output slots start as boxed 0.0, so a slot that is still unchanged after
                        // the call unboxes to 0.0. The call result is the ParametricType return
                        // value.
                        object[] obj = { 0.0, 0.0, z };
                        var ret = reader.ReadFrustum(obj);
                        x = (double)obj[0];
                        y = (double)obj[1];
                        return (DCM3.ParametricType)ret;
                    };
                }

                if (dic["SweepEvaluator"])
                {
                    SweepEvaluator = (out DCM3.Position x, out DCM3.Vector y, out DCM3.Vector z, object o, double t) =>
                    {
                        // Three outputs occupy slots 0 to 2, followed by the input object and the
                        // parameter t, boxed as a double.
                        object[] obj = { null, null, null, o, t };
                        reader.ReadFrustum(obj);
                        x = (DCM3.Position)obj[0];
                        y = (DCM3.Vector)obj[1];
                        z = (DCM3.Vector)obj[2];
                    };
                }

                if (dic["SweepDirection"])
                {
                    SweepDirection = (out DCM3.Vector x, object y) =>
                    {
                        object[] obj = { null, y };
                        reader.ReadFrustum(obj);
                        x = (DCM3.Vector)obj[0];
                    };
                }

                if (dic["SweepNDiscons"])
                {
                    // The result must be a boxed int for the unboxing cast to succeed.
                    SweepNDiscons = x => (int)reader.ReadFrustum(x);
                }

                if (dic["SweepDisconValues"])
                {
                    SweepDisconValues = (object x, out double[] y) =>
                    {
                        // The array is taken from slot 1 by reference, not copied; if the slot is
                        // still null, y is null.
                        object[] obj = { x, null };
                        reader.ReadFrustum(obj);
                        y = (double[])obj[1];
                    };
                }

                if (dic["SweepDisconData"])
                {
                    SweepDisconData = (out DCM3.Position x, out DCM3.Vector y, out DCM3.Vector z, object o, int i, double t, DCM3.DiscontinuitySide s) =>
                    {
                        // Seven slots: outputs 0 to 2, then the input object, the index i, the
                        // parameter t and the side s, all in parameter order.
                        object[] obj = { null, null, null, o, i, t, s };
                        reader.ReadFrustum(obj);
                        x = (DCM3.Position)obj[0];
                        y = (DCM3.Vector)obj[1];
                        z = (DCM3.Vector)obj[2];
                    };
                }

                if (dic["SpinLimits"])
                {
                    SpinLimits = (out double x, out double y, object z) =>
                    {
                        // Same pattern as SweepLimits: double output slots start at 0.0, and the
                        // result gives the ParametricType.
                        object[] obj = { 0.0, 0.0, z };
                        var ret = reader.ReadFrustum(obj);
                        x = (double)obj[0];
                        y = (double)obj[1];
                        return (DCM3.ParametricType)ret;
                    };
                }

                if (dic["SpinEvaluator"])
                {
                    SpinEvaluator = (out DCM3.Position x, out DCM3.Vector y, out DCM3.Vector z, object o, double t) =>
                    {
                        // Same layout as SweepEvaluator: three outputs, then o and t.
                        object[] obj = { null, null, null, o, t };
                        reader.ReadFrustum(obj);
                        x = (DCM3.Position)obj[0];
                        y = (DCM3.Vector)obj[1];
                        z = (DCM3.Vector)obj[2];
                    };
                }

                if (dic["SpinAxis"])
                {
                    SpinAxis = (out DCM3.Position x, out DCM3.Vector y, object z) =>
                    {
                        // Two outputs, a Position and a Vector, precede the single input in slot
                        // 2.
                        object[] obj = { null, null, z };
                        reader.ReadFrustum(obj);
                        x = (DCM3.Position)obj[0];
                        y = (DCM3.Vector)obj[1];
                    };
                }

                if (dic["ParametricCurveLimits"])
                {
                    ParametricCurveLimits = (out double x, out double y, object z) =>
                    {
                        // Same shape as SweepLimits and SpinLimits.
                        object[] obj = { 0.0, 0.0, z };
                        var ret = reader.ReadFrustum(obj);
                        x = (double)obj[0];
                        y = (double)obj[1];
                        return (DCM3.ParametricType)ret;
                    };
                }

                if (dic["ParametricCurveEvaluator"])
                {
                    ParametricCurveEvaluator = (out DCM3.Position x, out DCM3.Vector y, out DCM3.Vector z, object o, double t) =>
                    {
                        // Same three-output evaluator layout as the sweep and spin evaluators.
                        object[] obj = { null, null, null, o, t };
                        reader.ReadFrustum(obj);
                        x = (DCM3.Position)obj[0];
                        y = (DCM3.Vector)obj[1];
                        z = (DCM3.Vector)obj[2];
                    };
                }

                if (dic["PCurveNDiscons"])
                {
                    // Unboxed as int, like SweepNDiscons.
                    PCurveNDiscons = x => (int)reader.ReadFrustum(x);
                }

                if (dic["PCurveDisconValues"])
                {
                    PCurveDisconValues = (object x, out double[] t) =>
                    {
                        // Slot 1 supplies the array by reference; a null slot gives a null t.
                        object[] obj = { x, null };
                        reader.ReadFrustum(obj);
                        t = (double[])obj[1];
                    };
                }

                if (dic["PCurveDisconData"])
                {
                    PCurveDisconData = (out DCM3.Position x, out DCM3.Vector y, out DCM3.Vector z, object o, int i, double t, DCM3.DiscontinuitySide s) =>
                    {
                        // Same seven-slot layout as SweepDisconData.
                        object[] obj = { null, null, null, o, i, t, s };
                        reader.ReadFrustum(obj);
                        x = (DCM3.Position)obj[0];
                        y = (DCM3.Vector)obj[1];
                        z = (DCM3.Vector)obj[2];
                    };
                }

                if (dic["ParametricCurvePlanar"])
                {
                    ParametricCurvePlanar = (out DCM3.Position x, out DCM3.Vector y, object z) =>
                    {
                        // Slots 0 and 1 supply the Position and Vector outputs, and the call
                        // result is unboxed as PCurveType.
                        object[] obj = { null, null, z };
                        var ret = reader.ReadFrustum(obj);
                        x = (DCM3.Position)obj[0];
                        y = (DCM3.Vector)obj[1];
                        return (DCM3.PCurveType)ret;
                    };
                }

                if (dic["ParametricSurfaceLimits"])
                {
                    ParametricSurfaceLimits = (out DCM3.ParametricType a, out double x, out double y, out DCM3.ParametricType b, out double z, out double t, object o) =>
                    {
                        // Six output slots, with the u-direction type and its two doubles in slots
                        // 0 to 2 and the v-direction type and its doubles in slots 3 to 5; the
                        // input object is last.
                        object[] obj = { null, 0.0, 0.0, null, 0.0, 0.0, o };
                        reader.ReadFrustum(obj);
                        a = (DCM3.ParametricType)obj[0];
                        x = (double)obj[1];
                        y = (double)obj[2];
                        b = (DCM3.ParametricType)obj[3];
                        z = (double)obj[4];
                        t = (double)obj[5];
                    };
                }

                if (dic["ParametricSurfaceEvaluator"])
                {
                    ParametricSurfaceEvaluator = (out DCM3.Position x, out DCM3.Vector y, out DCM3.Vector z, out DCM3.Vector a, out DCM3.Vector b, out DCM3.Vector c, object o, double u, double v) =>
                    {
                        // Nine slots: six outputs (one Position, five Vectors) in slots 0 to 5,
                        // then the input object and the parameters u and v.
                        object[] obj = { null, null, null, null, null, null, o, u, v };
                        reader.ReadFrustum(obj);
                        x = (DCM3.Position)obj[0];
                        y = (DCM3.Vector)obj[1];
                        z = (DCM3.Vector)obj[2];
                        a = (DCM3.Vector)obj[3];
                        b = (DCM3.Vector)obj[4];
                        c = (DCM3.Vector)obj[5];
                    };
                }

                if (dic["PSurfNDiscons"])
                {
                    PSurfNDiscons = (object x, out int u, out int v) =>
                    {
                        // Two int outputs in slots 1 and 2 follow the input; each must hold a
                        // boxed int after the call.
                        object[] obj = { x, 0, 0 };
                        reader.ReadFrustum(obj);
                        u = (int)obj[1];
                        v = (int)obj[2];
                    };
                }

                if (dic["PSurfDisconValues"])
                {
                    PSurfDisconValues = (object x, out double[] u, out double[] v) =>
                    {
                        // Both arrays are taken from their slots by reference; a slot left null
                        // gives a null array.
                        object[] obj = { x, null, null };
                        reader.ReadFrustum(obj);
                        u = (double[])obj[1];
                        v = (double[])obj[2];
                    };
                }

                if (dic["PSurfDisconData"])
                {
                    PSurfDisconData = (out DCM3.Position x, out DCM3.Vector y, out DCM3.Vector z, out DCM3.Vector a, out DCM3.Vector b, out DCM3.Vector c, object o, int i, int j, double u, double v, DCM3.DiscontinuitySide us, DCM3.DiscontinuitySide vs) =>
                    {
                        // Thirteen slots: the six outputs come first, then o, the indices i and j,
                        // the parameters u and v, and the two sides, in parameter order.
                        object[] obj = { null, null, null, null, null, null, o, i, j, u, v, us, vs };
                        reader.ReadFrustum(obj);
                        x = (DCM3.Position)obj[0];
                        y = (DCM3.Vector)obj[1];
                        z = (DCM3.Vector)obj[2];
                        a = (DCM3.Vector)obj[3];
                        b = (DCM3.Vector)obj[4];
                        c = (DCM3.Vector)obj[5];
                    };
                }

                if (dic["SplineChanged"])
                {
                    // The single argument is wrapped in an explicit one-element array, and the
                    // block body drops any result.
                    SplineChanged = x =>
                    {
                        reader.ReadFrustum(new object[] { x });
                    };
                }

                if (dic["SplineStatus"])
                {
                    SplineStatus = x => { reader.ReadFrustum(new object[] { x }); };
                }

                if (dic["SplineUpdate"])
                {
                    // Two inputs, no outputs.
                    SplineUpdate = (x, y) => { reader.ReadFrustum(new object[] { x, y }); };
                }

                if (dic["EquationConstantValue"])
                {
                    // The result must unbox as a double.
                    EquationConstantValue = x => (double)reader.ReadFrustum(new object[] { x });
                }

                if (dic["EquationCoefficientValue"])
                {
                    // Three inputs; the result is unboxed as the coefficient value.
                    EquationCoefficientValue = (x, y, z) => (double)reader.ReadFrustum(new object[] { x, y, z });
                }

                if (dic["VariableStartValue"])
                {
                    // Expression-bodied; whether the result is returned depends on the delegate
                    // type of VariableStartValue. EquationType below works the same way.
                    VariableStartValue = x => reader.ReadFrustum(new object[] { x });
                }

                if (dic["VariableNewValue"])
                {
                    VariableNewValue = (x, y) =>
                    {
                        reader.ReadFrustum(new object[] { x, y });
                    };
                }

                if (dic["VariableAngleValue"])
                {
                    VariableAngleValue = (object x, out double y) =>
                    {
                        // The input sits in slot 0 and the double output in slot 1; the call
                        // result becomes the VariableAngleReturn.
                        object[] obj = { x, 0.0 };
                        var ret = reader.ReadFrustum(obj);
                        y = (double)obj[1];
                        return (DCM3.VariableAngleReturn)ret;
                    };
                }

                if (dic["EStatus"])
                {
                    // Three inputs, no outputs; VStatus below has the same shape.
                    EStatus = (x, y, z) =>
                    {
                        reader.ReadFrustum(new object[] { x, y, z });
                    };
                }

                if (dic["VStatus"])
                {
                    VStatus = (x, y, z) =>
                    {
                        reader.ReadFrustum(new object[] { x, y, z });
                    };
                }

                if (dic["EquationType"])
                {
                    EquationType = x => reader.ReadFrustum(new object[] { x });
                }

                if (dic["EquationDerivativeValue"])
                {
                    EquationDerivativeValue = (object x, object y, object z, out double v) =>
                    {
                        // Three inputs come first and the single double output is read from slot
                        // 3; the call result is the EquationStatus.
                        object[] obj = { x, y, z, 0.0 };
                        var ret = reader.ReadFrustum(obj);
                        v = (double)obj[3];
                        return (DCM3.EquationStatus)ret;
                    };
                }

                if (dic["EquationResidual"])
                {
                    EquationResidual = (object x, out double y) =>
                    {
                        // Slot 0 carries the input and slot 1 receives the residual; the replayed
                        // result is the equation status.
                        object[] obj = { x, 0.0 };
                        var ret = reader.ReadFrustum(obj);
                        y = (double)obj[1];
                        return (DCM3.EquationStatus)ret;
                    };
                }

                if (dic["ErasedNode"])
                {
                    // Two inputs; the delegate type decides whether the result is passed back.
                    ErasedNode = (x, y) => reader.ReadFrustum(new object[] { x, y });
                }

                if (dic["AbortContinue"])
                {
                    // Both abort delegates pass two inputs and unbox the result as AbortResponse;
                    // they differ only in the field they fill.
                    AbortContinue = (x, y) => (DCM3.AbortResponse)reader.ReadFrustum(new object[] { x, y });
                }

                if (dic["AbortStop"])
                {
                    AbortStop = (x, y) => (DCM3.AbortResponse)reader.ReadFrustum(new object[] { x, y });
                }

                if (dic["ParametricRegenerate"])
                {
                    ParametricRegenerate = x => reader.ReadFrustum(new object[] { x });
                }

                if (dic["IntegrationDebugMessage"])
                {
                    // Four inputs, passed in parameter order.
                    IntegrationDebugMessage = (x, y, z, a) => reader.ReadFrustum(new object[] { x, y, z, a });
                }

                if (dic["RunMultipleTasks"])
                {
                    // Two inputs; the result is unboxed as FOutcome.
                    RunMultipleTasks = (x, y) => (DCM3.FOutcome)reader.ReadFrustum(new object[] { x, y });
                }
            }
        }
    }
}
