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
            /// Rebuilds this struct from a journal: every field is cleared, then each callback the
            /// journal marks true is replaced by a lambda that replays recorded answers through
            /// reader.ReadFrustum. The reader must be positioned on the first child element; the
            /// loop stops at the parent's end element and leaves the reader there.
            /// </summary>
            void IJournible.ReadXml(JournalXmlReader reader, object returned)
            {
                // Replay needs the reader's DCM, so a reader without one is rejected before any
                // field is touched.
                if (reader.DCM == null) throw new InvalidDataException();

                //проверка
                Dictionary<string, bool> dic = new Dictionary<string, bool>();
                // GetFields() with no flags returns only public instance fields, so every public
                // delegate field gets a key here; a field added later without a matching if-block
                // below simply stays null after reading.
                foreach (System.Reflection.FieldInfo field in typeof(FrustumDelegates).GetFields())
                {
                    // Seeding every field name with false means a journal that omits an element
                    // leaves that callback unset rather than making the lookups below throw
                    // KeyNotFoundException.
                    dic.Add(field.Name, false);
                    // Because "this" is a struct, SetValue receives a boxed copy, so this call
                    // does not change the fields of this instance; the fields are cleared only by
                    // the assignments further down.
                    field.SetValue(this, null);
                }

                // Each child must have the exact shape <Name>true|false</Name>; any comment,
                // whitespace node, empty element or attribute-only element breaks the shape and
                // raises InvalidDataException.
                while (reader.NodeType != XmlNodeType.EndElement)
                {
                    // Anything other than an element at this point means the journal does not have
                    // the expected shape.
                    if (reader.NodeType != XmlNodeType.Element) throw new InvalidDataException();
                    string name = reader.Name;
                    // Moves onto the element's text; an empty element has no text node and fails
                    // the next check.
                    reader.Read();
                    if (reader.NodeType != XmlNodeType.Text) throw new InvalidDataException();
                    // The indexer adds any unknown name instead of throwing, so extra elements in
                    // the journal are accepted and ignored. Convert.ToBoolean accepts only "True"
                    // or "False" in any case, with surrounding whitespace allowed, and throws
                    // FormatException on other text.
                    dic[name] = Convert.ToBoolean(reader.Value);
                    reader.Read();
                    // The closing tag must match the opening name; this rejects nested or mixed
                    // content inside a flag element.
                    if (!(reader.NodeType == XmlNodeType.EndElement && reader.Name == name)) throw new InvalidDataException();
                    // Steps past the end tag so that the loop sees either the next flag element or
                    // the parent's end element.
                    reader.Read();
                }
                //конец проверки            
                if (dic["GIdentify"])
                {
                    // Single-argument callbacks pass the argument straight through and cast the
                    // replayed return value; a recorded value of a different type raises
                    // InvalidCastException at call time, not while the journal is read.
                    GIdentify = x => (DCM3.GType)reader.ReadFrustum(x);
                }

                if (dic["PointPoint"])
                {
                    // For out-parameter callbacks, the array keeps the callback's parameter order,
                    // with null in each out slot, and ReadFrustum is expected to fill those slots
                    // in place; the out values are then read back from the same indices.
                    PointPoint = (out DCM3.Position x, object y) =>
                    {
                        // Slot 0 is the out position and slot 1 carries the input y, so the array
                        // order must match the order of the recorded arguments.
                        object[] obj = { null, y };
                        reader.ReadFrustum(obj);
                        x = (DCM3.Position)obj[0];
                    };
                }

                if (dic["LinePoint"])
                {
                    LinePoint = (out DCM3.Position x, object y) =>
                    {
                        object[] obj = { null, y };
                        reader.ReadFrustum(obj);
                        x = (DCM3.Position)obj[0];
                    };
                }

                if (dic["LineDirection"])
                {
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
                    // The cast to double unboxes, so a recorded value that is not boxed exactly as
                    // a double fails even when it is numeric.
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
                    // Slot 0 carries the input, and slots 1 to 5 receive position, vector and
                    // three doubles in declaration order.
                    ConeData = (object x, out DCM3.Position y, out DCM3.Vector z, out double r, out double s, out double t) =>
                    {
                        // The placeholders 0 are boxed ints; unless ReadFrustum overwrites slots 3
                        // to 5 with boxed doubles, the (double) casts below throw
                        // InvalidCastException.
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
                    TorusData = (object x, out DCM3.Position y, out DCM3.Vector z, out double r, out double s, out DCM3.TorusType t) =>
                    {
                        // Slot 5 starts as a boxed int 0 but is cast to TorusType; an enum unbox
                        // from an int box works only when the enum's underlying type is int.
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
                    PatternNewValue = (x, y) =>
                    {
                        // Callbacks with no outputs still go through ReadFrustum so that the
                        // replay can consume and match the recorded call; the result is discarded.
                        reader.ReadFrustum(new object[] { x,y});
                    };
                }

                if (dic["DimensionBounds"])
                {
                    DimensionBounds = (object obj, out bool has_min, out double min, out bool has_max, out double max) =>
                    {
                        // has_min and has_max start as false and the bounds start as int 0; they
                        // must be replaced by boxed doubles before the casts below.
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
                    // Two-argument returning callbacks use the params-style overload, passing the
                    // arguments without an array.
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
                        object[] a = {null, y, z };
                        // Both the out slot and the return value are replayed: slot 0 yields the
                        // position and the returned object is the HelpPoints result.
                        var obj = reader.ReadFrustum(a);
                        x = (DCM3.Position)a[0];
                        return (DCM3.HelpPoints)obj;
                    };
                }

                if (dic["DimensionPointUpdate"])
                {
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
                        // Out slots 0 and 1 come first, followed by inputs z and a, which follows
                        // the delegate's parameter order rather than the usual "inputs first"
                        // layout.
                        object[] obj = { 0, 0, z, a };
                        reader.ReadFrustum(obj);
                        x = (double)obj[0];
                        y = (double)obj[1];
                    };
                }

                if (dic["DimensionParametersUpdate"])
                {
                    DimensionParametersUpdate = (x, y, z,a) =>
                    {
                        reader.ReadFrustum(new object[] { x, y, z, a });
                    };
                }

                if (dic["EllipseDimensionParameter"])
                {
                    EllipseDimensionParameter = (object x, object y, ref double z) =>
                    {
                        // z is a ref parameter, but its incoming value is not passed on: slot 2
                        // starts at 0 and the replayed value overwrites z.
                        object[] obj = { x, y, 0 };
                        var o = reader.ReadFrustum(obj);
                        z = (double)obj[2];
                        return (DCM3.EllipseParameter)o;
                    };
                }

                if (dic["PatternMultipliers"])
                {
                    this.PatternMultipliers = (object x, int y, out DCM3.PatternMultipliers z) =>
                    {
                        object[] obj = { x, y, null };
                        reader.ReadFrustum(obj);
                        z = (DCM3.PatternMultipliers)obj[2];
                    };
                }

                if (dic["DimensionRigid"])
                {
                    DimensionRigid = x => (DCM3.DRigidity)reader.ReadFrustum(x);
                }

                if (dic["DirectedDistance"])
                {
                    DirectedDistance = x => (double)reader.ReadFrustum(x);
                }

                if (dic["DSatisfiedStatus"])
                {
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
                    Transform = (x, y, z, a) =>
                    {
                        reader.ReadFrustum(new object[] { x, y, z, a });
                    };
                }

                if (dic["SetRadius"])
                {
                    // Lambdas with an expression body are used whether the delegate returns a
                    // value or not; the call is the same either way.
                    SetRadius = (x, y) => reader.ReadFrustum(new object[] { x, y });
                }

                if (dic["SetMinorRadius"])
                {
                    SetMinorRadius = x => reader.ReadFrustum(new object[] { x});
                }

                if (dic["SetHalfAngle"])
                {
                    SetHalfAngle = x => reader.ReadFrustum(new object[] { x });
                }

                if (dic["GStatus"])
                {
                    GStatus = (x, y) =>
                    {
                        reader.ReadFrustum(new object[] { x, y });
                    };
                }

                if (dic["PStatus"])
                {
                    PStatus = (x, y) =>
                    {
                        reader.ReadFrustum(new object[] { x, y });
                    };
                }

                if (dic["NewUnderdefinedStatus"])
                {
                    NewUnderdefinedStatus = x => reader.ReadFrustum(new object[] {x});
                }

                if (dic["SweepLimits"])
                {
                    SweepLimits = (out double x, out double y) =>
                    {
                        object[] obj = { 0, 0 };
                        reader.ReadFrustum(obj);
                        x = (double)obj[0];
                        y = (double)obj[1];
                    };
                }

                if (dic["SweepEvaluator"])
                {
                    SweepEvaluator = (out DCM3.Position x, out DCM3.Vector y, out DCM3.Vector z, out double d, object o) =>
                    {
                        object[] obj = { null, null, null, 0, o };
                        var ret = reader.ReadFrustum(obj);
                        x = (DCM3.Position)obj[0];
                        y = (DCM3.Vector)obj[1];
                        z = (DCM3.Vector)obj[2];
                        d = (double)obj[3];
                        return (DCM3.EvalResult)ret;
                    };
                }

                if (dic["SweepDirection"])
                {
                    SweepDirection = x => (DCM3.Sense)reader.ReadFrustum(x);
                }

                if (dic["SweepNDiscons"])
                {
                    SweepNDiscons = x => (int)reader.ReadFrustum(x);
                }

                if (dic["SweepDisconValues"])
                {
                    SweepDisconValues = (object x, out double y) =>
                    {
                        object[] obj = { x, 0 };
                        reader.ReadFrustum(obj);
                        y = (double)obj[1];
                    };
                }

                if (dic["SweepDisconData"])
                {
                    SweepDisconData = (out string x, out string y) =>
                    {
                        object[] obj = { null, null };
                        reader.ReadFrustum(obj);
                        x = (string)obj[0];
                        y = (string)obj[1];
                    };
                }

                if (dic["SpinLimits"])
                {
                    SpinLimits = (out double x, out double y) =>
                    {
                        object[] obj = { 0, 0 };
                        reader.ReadFrustum(obj);
                        x = (double)obj[0];
                        y = (double)obj[1];
                    };
                }

                if (dic["SpinEvaluator"])
                {
                    SpinEvaluator = (out DCM3.Position x, out DCM3.Vector y, out DCM3.Vector z, out double d, object o) =>
                    {
                        object[] obj = { null, null, null, 0, o };
                        var ret = reader.ReadFrustum(obj);
                        x = (DCM3.Position)obj[0];
                        y = (DCM3.Vector)obj[1];
                        z = (DCM3.Vector)obj[2];
                        d = (double)obj[3];
                        return (DCM3.EvalResult)ret;
                    };
                }

                if (dic["SpinAxis"])
                {
                    SpinAxis = (out DCM3.Position x, out DCM3.Vector y) =>
                    {
                        object[] obj = { null, null };
                        reader.ReadFrustum(obj);
                        x = (DCM3.Position)obj[0];
                        y = (DCM3.Vector)obj[1];
                    };
                }

                if (dic["ParametricCurveLimits"])
                {
                    ParametricCurveLimits = (out double x, out double y) =>
                    {
                        object[] obj = { 0, 0 };
                        reader.ReadFrustum(obj);
                        x = (double)obj[0];
                        y = (double)obj[1];
                    };
                }

                if (dic["ParametricCurveEvaluator"])
                {
                    ParametricCurveEvaluator = (out DCM3.Position x, out DCM3.Vector y, double t) =>
                    {
                        object[] obj = { null, null };
                        // Unlike the other evaluators, parameter t is sent in a separate array, so
                        // only the two outputs are filled in obj and t is recorded as input alone.
                        var ret = reader.ReadFrustum(obj, new object[] { t });
                        x = (DCM3.Position)obj[0];
                        y = (DCM3.Vector)obj[1];
                        return (DCM3.eCURVEEVALRESULT)ret;
                    };
                }

                if (dic["PCurveNDiscons"])
                {
                    PCurveNDiscons = x => (int)reader.ReadFrustum(x);
                }

                if (dic["PCurveDisconValues"])
                {
                    PCurveDisconValues = (object x, out double t) =>
                    {
                        object[] obj = { x, 0 };
                        reader.ReadFrustum(obj);
                        t = (double)obj[1];
                    };
                }

                if (dic["PCurveDisconData"])
                {
                    PCurveDisconData = (out string x, out string y) =>
                    {
                        object[] obj = { null, null };
                        reader.ReadFrustum(obj);
                        x = (string)obj[0];
                        y = (string)obj[1];
                    };
                }

                if (dic["ParametricCurvePlanar"])
                {
                    ParametricCurvePlanar = x => (bool)reader.ReadFrustum(x);
                }

                if (dic["ParametricSurfaceLimits"])
                {
                    ParametricSurfaceLimits = (out double x, out double y, out double z, out double t) =>
                    {
                        object[] obj = { 0, 0, 0, 0 };
                        reader.ReadFrustum(obj);
                        x = (double)obj[0];
                        y = (double)obj[1];
                        z = (double)obj[2];
                        t = (double)obj[3];
                    };
                }

                if (dic["ParametricSurfaceEvaluator"])
                {
                    ParametricSurfaceEvaluator = (out DCM3.Position x, out DCM3.Vector y, out DCM3.Vector z, double u, double v, DCM3.Params p, DCM3.Derivative d) =>
                    {
                        // The enum inputs p and d are cast to int before boxing, so the journal
                        // stores their numeric values rather than enum boxes.
                        object[] obj = { null, null, null, u, v, (int)p, (int)d };
                        var ret = reader.ReadFrustum(obj);
                        x = (DCM3.Position)obj[0];
                        y = (DCM3.Vector)obj[1];
                        z = (DCM3.Vector)obj[2];
                        return (DCM3.eSURFACEEVALRESULT)ret;
                    };
                }

                if (dic["PSurfNDiscons"])
                {
                    PSurfNDiscons = (x,y) => (int)reader.ReadFrustum(x,y);
                }

                if (dic["PSurfDisconValues"])
                {
                    PSurfDisconValues = (object x, object y, out double u, out double v) =>
                    {
                        object[] obj = { x, y, 0, 0 };
                        reader.ReadFrustum(obj);
                        u = (double)obj[2];
                        v = (double)obj[3];
                    };
                }

                if (dic["PSurfDisconData"])
                {
                    PSurfDisconData = (out string x, out string y) =>
                    {
                        object[] obj = { null, null };
                        reader.ReadFrustum(obj);
                        x = (string)obj[0];
                        y = (string)obj[1];
                    };
                }

                if (dic["SplineChanged"])
                {
                    SplineChanged = (x, y, z) =>
                    {
                        reader.ReadFrustum(new object[] { x, y, z });
                    };
                }

                if (dic["SplineStatus"])
                {
                    SplineStatus = x => { reader.ReadFrustum(new object[] { x }); };
                }

                if (dic["SplineUpdate"])
                {
                    SplineUpdate = x => { reader.ReadFrustum(new object[] { x }); };
                }

                if (dic["EquationConstantValue"])
                {
                    EquationConstantValue = (out string v, string id) =>
                    {
                        // The string id is an input in slot 1, and slot 0 receives the replayed
                        // string value.
                        object[] obj = { null, id };
                        reader.ReadFrustum(obj);
                        v = (string)obj[0];
                    };
                }

                if (dic["EquationCoefficientValue"])
                {
                    EquationCoefficientValue = (out string v, string id) =>
                    {
                        object[] obj = { null, id };
                        reader.ReadFrustum(obj);
                        v = (string)obj[0];
                    };
                }

                if (dic["VariableStartValue"])
                {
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
                    VariableAngleValue = (x, y) =>
                    {
                        reader.ReadFrustum(new object[] { x,y });
                    };
                }

                if (dic["EStatus"])
                {
                    EStatus = (x, y) =>
                    {
                        reader.ReadFrustum(new object[] { x, y });
                    };
                }

                if (dic["VStatus"])
                {
                    VStatus = (x, y, z,a) =>
                    {
                        reader.ReadFrustum(new object[] { x, y, z, a });
                    };
                }

                if (dic["EquationType"])
                {
                    EquationType = x => reader.ReadFrustum(new object[] { x });
                }

                if (dic["EquationDerivativeValue"])
                {
                    EquationDerivativeValue = (out string v) =>
                    {
                        object[] obj = { null };
                        reader.ReadFrustum(obj);
                        v = (string)obj[0];
                    };
                }

                if (dic["EquationResidual"])
                {
                    EquationResidual = (out double x) =>
                    {
                        // The placeholder is an int 0, so the replay must overwrite slot 0 with a
                        // double before the cast.
                        object[] obj = { 0 };
                        reader.ReadFrustum(obj);
                        x = (double)obj[0];
                    };
                }

                if (dic["ErasedNode"])
                {
                    ErasedNode = (object x, object y, PART z) => reader.ReadFrustum(new object[] { x, y, z });
                }

                if (dic["AbortContinue"])
                {
                    // The last callbacks are bound as a method group, so ReadFrustum must have an
                    // overload whose signature matches each delegate type exactly, or this line
                    // fails to compile.
                    AbortContinue = reader.ReadFrustum;
                }

                if (dic["AbortStop"])
                {
                    AbortStop = reader.ReadFrustum;
                }

                if (dic["ParametricRegenerate"])
                {
                    ParametricRegenerate = reader.ReadFrustum;
                }

                if (dic["IntegrationDebugMessage"])
                {
                    IntegrationDebugMessage = reader.ReadFrustum;
                }

                if (dic["RunMultipleTasks"])
                {
                    RunMultipleTasks = reader.ReadFrustum;
                }
            }
        }
    }
}
