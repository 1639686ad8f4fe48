/*
 * Holds reflection handles (MethodInfo) for DCM3's public operations and for the Invoke methods of
 * its nested callback delegate types, one private static readonly field each. Each operation
 * lookup pairs a method name with a parameter-type list in order, so overloads that share a name
 * get separate fields. The static initializer fills every field once, before DCM3 is first used. A
 * method lookup that finds no match leaves its field null and fails only where the field is used.
 * A nested delegate type that cannot be found throws during initialization instead, which makes
 * DCM3 unusable from then on.
 */
using System.Reflection;
using System.IO;
using System;

namespace DraveVia
{
    public partial class DCM3 : IDisposable, ILoggableProduct
    {

        /// <summary>
        /// The two AddBias overloads differ only by the trailing BiasComponent parameter. This
        /// four-type list selects the overload that has it, and the next field's three-type list
        /// selects the one without it. If either signature changes, GetMethod returns null rather
        /// than throwing, and the failure appears only when the null field is used.
        /// </summary>
        private static readonly MethodInfo AddBiasToGMethod = typeof(DCM3).GetMethod(nameof(AddBias), new Type[] { typeof(object), typeof(Bias), typeof(double), typeof(BiasComponent) });
        private static readonly MethodInfo AddBiasToVOrPMethod = typeof(DCM3).GetMethod(nameof(AddBias), new Type[] { typeof(object), typeof(Bias), typeof(double) });
        /// <summary>
        /// MakeByRefType gives the Bias[]&amp; form that C# uses for both ref and out parameters,
        /// so one list matches either modifier. A plain typeof(Bias[]) would not match a by-ref
        /// parameter and would leave the field null. The two EnquireBiases overloads are told apart
        /// by whether a by-ref BiasComponent[] comes fourth.
        /// </summary>
        private static readonly MethodInfo EnquireBiasesOnGMethod = typeof(DCM3).GetMethod(nameof(EnquireBiases), new Type[] { typeof(object), typeof(Bias[]).MakeByRefType(), typeof(double[]).MakeByRefType(), typeof(BiasComponent[]).MakeByRefType() });
        private static readonly MethodInfo EnquireBiasesOnPVMethod = typeof(DCM3).GetMethod(nameof(EnquireBiases), new Type[] { typeof(object), typeof(Bias[]).MakeByRefType(), typeof(double[]).MakeByRefType() });
        /// <summary>
        /// ListBiasedGNodes, ListBiasedPNodes and ListBiasedVNodes have the same parameter list, a
        /// Bias followed by a by-ref object[], so only the name chosen by nameof separates these
        /// three fields. nameof keeps the name in step with a rename, but a change to the
        /// parameters still needs a matching change to the Type array.
        /// </summary>
        private static readonly MethodInfo ListBiasedGNodesMethod = typeof(DCM3).GetMethod(nameof(ListBiasedGNodes), new Type[] { typeof(Bias), typeof(object[]).MakeByRefType() });
        private static readonly MethodInfo ListBiasedPNodesMethod = typeof(DCM3).GetMethod(nameof(ListBiasedPNodes), new Type[] { typeof(Bias), typeof(object[]).MakeByRefType() });
        private static readonly MethodInfo ListBiasedVNodesMethod = typeof(DCM3).GetMethod(nameof(ListBiasedVNodes), new Type[] { typeof(Bias), typeof(object[]).MakeByRefType() });
        /// <summary>
        /// UseBias and RemoveAllBias both take a single Bias, so a second one-parameter overload of
        /// either name would make the chosen overload depend on the binder.
        /// </summary>
        private static readonly MethodInfo UseBiasMethod = typeof(DCM3).GetMethod(nameof(UseBias), new Type[] { typeof(Bias) });
        private static readonly MethodInfo RemoveAllBiasMethod = typeof(DCM3).GetMethod(nameof(RemoveAllBias), new Type[] { typeof(Bias) });
        /// <summary>
        /// Check takes three object parameters. Any argument type can be passed through object, so
        /// the operation's signature adds no type checking at this point.
        /// </summary>
        private static readonly MethodInfo CheckMethod = typeof(DCM3).GetMethod(nameof(Check), new Type[] { typeof(object), typeof(object), typeof(object) });
        /// <summary>
        /// Both MoveAndEvaluate overloads share the same first five parameters. This one has a
        /// sixth, a by-ref MAndEOutcome[], and the next field's five-type list picks the overload
        /// without it. TransformMatrix?[] is an array of Nullable&lt;TransformMatrix&gt;, a
        /// different type from TransformMatrix[], so writing the non-nullable array here would not
        /// match.
        /// </summary>
        private static readonly MethodInfo MoveAndEvaluateMethod3 = typeof(DCM3).GetMethod(nameof(MoveAndEvaluate), new Type[] { typeof(object[]), typeof(TransformMatrix?[]), typeof(double[]), typeof(MoveEvalChange[]), typeof(MoveEvalMode), typeof(MAndEOutcome[]).MakeByRefType() });
        private static readonly MethodInfo MoveAndEvaluateMethod = typeof(DCM3).GetMethod(nameof(MoveAndEvaluate), new Type[] { typeof(object[]), typeof(TransformMatrix?[]), typeof(double[]), typeof(MoveEvalChange[]), typeof(MoveEvalMode) });
        /// <summary>
        /// EnquireChirality and ChangeChirality have the same signature, an object followed by two
        /// by-ref ints, so the name alone decides which method each field holds.
        /// </summary>
        private static readonly MethodInfo EnquireChiralityMethod = typeof(DCM3).GetMethod(nameof(EnquireChirality), new Type[] { typeof(object), typeof(int).MakeByRefType(), typeof(int).MakeByRefType() });
        private static readonly MethodInfo ChangeChiralityMethod = typeof(DCM3).GetMethod(nameof(ChangeChirality), new Type[] { typeof(object), typeof(int).MakeByRefType(), typeof(int).MakeByRefType() });
        /// <summary>
        /// Type.EmptyTypes matches only a Dispose that takes no parameters, which is the public
        /// method that satisfies IDisposable. A Dispose overload with parameters is not selected by
        /// this list.
        /// </summary>
        private static readonly MethodInfo DisposeMethod = typeof(DCM3).GetMethod(nameof(Dispose), Type.EmptyTypes);
        /// <summary>
        /// SetResolution takes two doubles by value, and GetResolution takes two doubles by
        /// reference. The by-ref markers are the only thing that separates the two parameter lists.
        /// </summary>
        private static readonly MethodInfo SetResolutionMethod = typeof(DCM3).GetMethod(nameof(SetResolution), new Type[] { typeof(double), typeof(double) });
        private static readonly MethodInfo GetResolutionMethod = typeof(DCM3).GetMethod(nameof(GetResolution), new Type[] { typeof(double).MakeByRefType(), typeof(double).MakeByRefType() });
        /// <summary>
        /// SetOption has two overloads, one taking an Option and one taking two ints.
        /// SetOptionMethod and SetOption2Method select them by those parameter types.
        /// </summary>
        private static readonly MethodInfo SetOptionMethod = typeof(DCM3).GetMethod(nameof(SetOption), new Type[] { typeof(Option) });
        private static readonly MethodInfo SetOption2Method = typeof(DCM3).GetMethod(nameof(SetOption), new Type[] { typeof(int), typeof(int) });
        /// <summary>
        /// OptionState and OptionDefault both take an int followed by a by-ref int, so they share
        /// the same list and differ only by name.
        /// </summary>
        private static readonly MethodInfo OptionStateMethod = typeof(DCM3).GetMethod(nameof(OptionState), new Type[] { typeof(int), typeof(int).MakeByRefType() });
        private static readonly MethodInfo OptionDefaultMethod = typeof(DCM3).GetMethod(nameof(OptionDefault), new Type[] { typeof(int), typeof(int).MakeByRefType() });
        /// <summary>
        /// JournalByName and JournalByTextWriter take the same trailing JournalOptions and int, and
        /// differ in their first parameter: a string or a System.IO TextWriter. That TextWriter
        /// parameter is why System.IO is imported.
        /// </summary>
        private static readonly MethodInfo DebugXmitMethod = typeof(DCM3).GetMethod(nameof(DebugXmit), new Type[] { typeof(string), typeof(int) });
        private static readonly MethodInfo JournalByNameMethod = typeof(DCM3).GetMethod(nameof(JournalByName), new Type[] { typeof(string), typeof(JournalOptions), typeof(int) });
        private static readonly MethodInfo JournalByTextWriterMethod = typeof(DCM3).GetMethod(nameof(JournalByTextWriter), new Type[] { typeof(TextWriter), typeof(JournalOptions), typeof(int) });
        /// <summary>
        /// SetApplicationDataChecking takes only a DataCheckingMode, so its list has a single
        /// entry.
        /// </summary>
        private static readonly MethodInfo SetApplicationDataCheckingMethod = typeof(DCM3).GetMethod(nameof(SetApplicationDataChecking), new Type[] { typeof(DataCheckingMode) });
        /// <summary>
        /// DynamicEvaluate has seven overloads, and each field is separated from the others by
        /// parameter count and order. This one takes a single TransformMatrix by value.
        /// DynamicEvaluateMethod2 takes two object[] and a TransformMatrix[].
        /// DynamicEvaluateMethod3 takes TransformMatrix?[] and double[], and puts the by-ref
        /// DragResult fifth, before a DragTransformation[].
        /// </summary>
        private static readonly MethodInfo DynamicEvaluateMethod = typeof(DCM3).GetMethod(nameof(DynamicEvaluate), new Type[] { typeof(object[]), typeof(TransformMatrix), typeof(DragResult).MakeByRefType(), typeof(DragTransformation), typeof(DragMode), typeof(DragOption) });
        private static readonly MethodInfo DynamicEvaluateMethod2 = typeof(DCM3).GetMethod(nameof(DynamicEvaluate), new Type[] { typeof(object[]), typeof(object[]), typeof(TransformMatrix[]), typeof(DragResult).MakeByRefType(), typeof(DragTransformation), typeof(DragMode), typeof(DragOption) });
        private static readonly MethodInfo DynamicEvaluateMethod3 = typeof(DCM3).GetMethod(nameof(DynamicEvaluate), new Type[] { typeof(object[]), typeof(object[]), typeof(TransformMatrix?[]), typeof(double[]), typeof(DragResult).MakeByRefType(), typeof(DragTransformation[]), typeof(DragMode), typeof(DragOption) });
        /// <summary>
        /// DynamicEvaluateMethod4 and DynamicEvaluateMethod5 both end with a by-ref DragResult
        /// followed by a DragMode, with no trailing DragOption. DynamicEvaluateMethod5 has nine
        /// parameters, adding an object[] and a double[] after the first double[], while
        /// DynamicEvaluateMethod4 has seven. Reordering any of these entries would select a
        /// different overload or none.
        /// </summary>
        private static readonly MethodInfo DynamicEvaluateMethod4 = typeof(DCM3).GetMethod(nameof(DynamicEvaluate), new Type[] { typeof(object[]), typeof(object[]), typeof(double[]), typeof(DragTransformation[]), typeof(DragOption[]), typeof(DragResult).MakeByRefType(), typeof(DragMode) });
        private static readonly MethodInfo DynamicEvaluateMethod5 = typeof(DCM3).GetMethod(nameof(DynamicEvaluate), new Type[] { typeof(object[]), typeof(object[]), typeof(double[]), typeof(object[]), typeof(double[]), typeof(DragTransformation[]), typeof(DragOption[]), typeof(DragResult).MakeByRefType(), typeof(DragMode) });
        /// <summary>
        /// The two ray forms take a Position and a Vector in place of transforms. They differ only
        /// in their first parameter, a single object or an object[], which is how
        /// DynamicEvaluateByRayMethod and DynamicEvaluateByRayMethod2 are told apart.
        /// </summary>
        private static readonly MethodInfo DynamicEvaluateByRayMethod = typeof(DCM3).GetMethod(nameof(DynamicEvaluate), new Type[] { typeof(object), typeof(Position), typeof(Vector), typeof(DragResult).MakeByRefType(), typeof(DragMode), typeof(DragOption) });
        private static readonly MethodInfo DynamicEvaluateByRayMethod2 = typeof(DCM3).GetMethod(nameof(DynamicEvaluate), new Type[] { typeof(object[]), typeof(Position), typeof(Vector), typeof(DragResult).MakeByRefType(), typeof(DragMode), typeof(DragOption) });
        /// <summary>
        /// StatusG, StatusD, StatusV, StatusE, StatusR and StatusP are six differently named
        /// methods, each with one object parameter. No overloads compete here, so each list only
        /// confirms the expected signature.
        /// </summary>
        private static readonly MethodInfo StatusGMethod = typeof(DCM3).GetMethod(nameof(StatusG), new Type[] { typeof(object) });
        private static readonly MethodInfo StatusDMethod = typeof(DCM3).GetMethod(nameof(StatusD), new Type[] { typeof(object) });
        private static readonly MethodInfo StatusVMethod = typeof(DCM3).GetMethod(nameof(StatusV), new Type[] { typeof(object) });
        private static readonly MethodInfo StatusEMethod = typeof(DCM3).GetMethod(nameof(StatusE), new Type[] { typeof(object) });
        private static readonly MethodInfo StatusRMethod = typeof(DCM3).GetMethod(nameof(StatusR), new Type[] { typeof(object) });
        private static readonly MethodInfo StatusPMethod = typeof(DCM3).GetMethod(nameof(StatusP), new Type[] { typeof(object) });
        /// <summary>
        /// Satisfied and ModelSatisfied both end with two doubles. Their first parameter differs,
        /// an object in one and a bool in the other.
        /// </summary>
        private static readonly MethodInfo SatisfiedMethod = typeof(DCM3).GetMethod(nameof(Satisfied), new Type[] { typeof(object), typeof(double), typeof(double) });
        private static readonly MethodInfo ModelSatisfiedMethod = typeof(DCM3).GetMethod(nameof(ModelSatisfied), new Type[] { typeof(bool), typeof(double), typeof(double) });
        /// <summary>
        /// ConstraintBalance returns its results through three by-ref ints, so each entry must be
        /// the by-ref int type and not typeof(int).
        /// </summary>
        private static readonly MethodInfo ConstraintBalanceMethod = typeof(DCM3).GetMethod(nameof(ConstraintBalance), new Type[] { typeof(int).MakeByRefType(), typeof(int).MakeByRefType(), typeof(int).MakeByRefType() });
        private static readonly MethodInfo UnderdefinedStatusMethod = typeof(DCM3).GetMethod(nameof(UnderdefinedStatus), new Type[] { typeof(object) });
        private static readonly MethodInfo OverdefinedStatusMethod = typeof(DCM3).GetMethod(nameof(OverdefinedStatus), new Type[] { typeof(object) });
        /// <summary>
        /// OverdefinedRegions takes one by-ref int. GetOverdefinedRegion takes an int by value,
        /// then a by-ref OverdefinedRegionType and a by-ref PieceData[]. GetPieces shares that
        /// PieceData[] output type with GetOverdefinedRegion.
        /// </summary>
        private static readonly MethodInfo OverdefinedRegionsMethod = typeof(DCM3).GetMethod(nameof(OverdefinedRegions), new Type[] { typeof(int).MakeByRefType() });
        private static readonly MethodInfo GetOverdefinedRegionMethod = typeof(DCM3).GetMethod(nameof(GetOverdefinedRegion), new Type[] { typeof(int), typeof(OverdefinedRegionType).MakeByRefType(), typeof(PieceData[]).MakeByRefType() });
        private static readonly MethodInfo GetPiecesMethod = typeof(DCM3).GetMethod(nameof(GetPieces), new Type[] { typeof(object), typeof(PieceData[]).MakeByRefType() });
        /// <summary>
        /// UnderdefinedDOF has seventeen parameters: an object, four by-ref ints, and then six
        /// by-ref DOFStatus values. Each DOFStatus is followed by a by-ref Position or Vector, in
        /// the order Position, Vector, Position, Vector, Vector, Vector. Changing any one entry in
        /// this sequence makes GetMethod return null.
        /// </summary>
        private static readonly MethodInfo UnderdefinedDOFMethod = typeof(DCM3).GetMethod(nameof(UnderdefinedDOF), new Type[] { typeof(object), typeof(int).MakeByRefType(), typeof(int).MakeByRefType(), typeof(int).MakeByRefType(), typeof(int).MakeByRefType(), typeof(DOFStatus).MakeByRefType(), typeof(Position).MakeByRefType(), typeof(DOFStatus).MakeByRefType(), typeof(Vector).MakeByRefType(), typeof(DOFStatus).MakeByRefType(), typeof(Position).MakeByRefType(), typeof(DOFStatus).MakeByRefType(), typeof(Vector).MakeByRefType(), typeof(DOFStatus).MakeByRefType(), typeof(Vector).MakeByRefType(), typeof(DOFStatus).MakeByRefType(), typeof(Vector).MakeByRefType() });
        /// <summary>
        /// nameof(DraveVia.DCM3.Transform) evaluates to just "Transform"; the qualification only
        /// chooses which symbol the compiler checks. These two Enquire fields hold the Transform
        /// method, with two or four parameters. The field named TransformMethod below holds
        /// TransformDelegate's Invoke instead.
        /// </summary>
        private static readonly MethodInfo EnquireTransformMethod = typeof(DCM3).GetMethod(nameof(DraveVia.DCM3.Transform), new Type[] { typeof(object), typeof(TransformMatrix).MakeByRefType() });
        private static readonly MethodInfo EnquireTransformMethod2 = typeof(DCM3).GetMethod(nameof(DraveVia.DCM3.Transform), new Type[] { typeof(object), typeof(TransformMatrix).MakeByRefType(), typeof(double).MakeByRefType(), typeof(double).MakeByRefType() });
        /// <summary>
        /// TransformGroup takes an object and a by-ref int. Value and PatternValue each take one
        /// object.
        /// </summary>
        private static readonly MethodInfo TransformGroupMethod = typeof(DCM3).GetMethod(nameof(TransformGroup), new Type[] { typeof(object), typeof(int).MakeByRefType() });
        private static readonly MethodInfo ValueMethod = typeof(DCM3).GetMethod(nameof(Value), new Type[] { typeof(object) });
        private static readonly MethodInfo PatternValueMethod = typeof(DCM3).GetMethod(nameof(PatternValue), new Type[] { typeof(object) });
        /// <summary>
        /// EnquirePatternTransform takes an object, then a double[] by value, then a second
        /// double[] by reference. The by-ref marker is the only difference between the two array
        /// entries.
        /// </summary>
        private static readonly MethodInfo EnquirePatternTransformMethod = typeof(DCM3).GetMethod(nameof(EnquirePatternTransform), new Type[] { typeof(object), typeof(double[]), typeof(double[]).MakeByRefType() });
        /// <summary>
        /// HelpPoint, HelpParameter and HelpParameters all begin with two objects. HelpPoint adds a
        /// by-ref Position, and HelpParameters adds two by-ref doubles.
        /// </summary>
        private static readonly MethodInfo HelpPointMethod = typeof(DCM3).GetMethod(nameof(HelpPoint), new Type[] { typeof(object), typeof(object), typeof(Position).MakeByRefType() });
        private static readonly MethodInfo HelpParameterMethod = typeof(DCM3).GetMethod(nameof(HelpParameter), new Type[] { typeof(object), typeof(object) });
        private static readonly MethodInfo HelpParametersMethod = typeof(DCM3).GetMethod(nameof(HelpParameters), new Type[] { typeof(object), typeof(object), typeof(double).MakeByRefType(), typeof(double).MakeByRefType() });
        /// <summary>
        /// RigidityStatus takes one object, and MeasuredValue takes an object and a by-ref double.
        /// </summary>
        private static readonly MethodInfo RigidityStatusMethod = typeof(DCM3).GetMethod(nameof(RigidityStatus), new Type[] { typeof(object) });
        private static readonly MethodInfo MeasuredValueMethod = typeof(DCM3).GetMethod(nameof(MeasuredValue), new Type[] { typeof(object), typeof(double).MakeByRefType() });
        /// <summary>
        /// GetVersion is named by a string literal rather than nameof. Renaming the method would
        /// therefore still compile, and this field would be null until the literal is changed to
        /// match.
        /// </summary>
        private static readonly MethodInfo GetVersionMethod = typeof(DCM3).GetMethod("GetVersion", new Type[] { typeof(VersionInfo).MakeByRefType() });
        /// <summary>
        /// NextReEvaluateType has the same parameter list as the object[]-taking Evaluate overload
        /// held in EvaluateSoftMethod.
        /// </summary>
        private static readonly MethodInfo NextReEvaluateTypeMethod = typeof(DCM3).GetMethod(nameof(NextReEvaluateType), new Type[] { typeof(object[]), typeof(EvaluateMode) });
        /// <summary>
        /// The Evaluate and ReEvaluate fields come in pairs. The plain form takes only an
        /// EvaluateMode (ReEvaluate also takes a bool), and the Soft form adds a leading object[].
        /// Leaving out the object[] entry selects the other member of the pair.
        /// </summary>
        private static readonly MethodInfo EvaluateMethod = typeof(DCM3).GetMethod(nameof(Evaluate), new Type[] { typeof(EvaluateMode) });
        private static readonly MethodInfo EvaluateSoftMethod = typeof(DCM3).GetMethod(nameof(Evaluate), new Type[] { typeof(object[]), typeof(EvaluateMode) });
        private static readonly MethodInfo ReEvaluateMethod = typeof(DCM3).GetMethod(nameof(ReEvaluate), new Type[] { typeof(bool), typeof(EvaluateMode) });
        private static readonly MethodInfo ReEvaluateSoftMethod = typeof(DCM3).GetMethod(nameof(ReEvaluate), new Type[] { typeof(object[]), typeof(bool), typeof(EvaluateMode) });
        /// <summary>
        /// Type.EmptyTypes restricts this lookup to the parameterless Reset.
        /// </summary>
        private static readonly MethodInfo ResetMethod = typeof(DCM3).GetMethod(nameof(Reset), Type.EmptyTypes);
        /// <summary>
        /// C# exposes a property's accessors as methods named get_ and set_ followed by the
        /// property name, so these calls find Frustum's getter and setter. GetMethod(string)
        /// without a type list throws AmbiguousMatchException if more than one public method has
        /// that name.
        /// </summary>
        private static readonly MethodInfo GetFrustumMethod = typeof(DCM3).GetMethod("get_" + nameof(Frustum));
        private static readonly MethodInfo SetFrustumMethod = typeof(DCM3).GetMethod("set_" + nameof(Frustum));

        /// <summary>
        /// Each callback field looks up a nested delegate type by string name and takes its Invoke
        /// method, whose parameter and return types are exactly the delegate's.
        /// GetNestedType(string) finds only public nested types. When a type is missing or not
        /// public it returns null, and calling GetMethod on that null throws during type
        /// initialization.
        /// </summary>
        private static readonly MethodInfo GIdentifyMethod = typeof(DCM3).GetNestedType("GIdentifyDelegate").GetMethod("Invoke");
        private static readonly MethodInfo PointPointMethod = typeof(DCM3).GetNestedType("PointPointDelegate").GetMethod("Invoke");
        private static readonly MethodInfo LinePointMethod = typeof(DCM3).GetNestedType("LinePointDelegate").GetMethod("Invoke");
        private static readonly MethodInfo LineDirectionMethod = typeof(DCM3).GetNestedType("LineDirectionDelegate").GetMethod("Invoke");
        private static readonly MethodInfo CircleCenterMethod = typeof(DCM3).GetNestedType("CircleCenterDelegate").GetMethod("Invoke");
        private static readonly MethodInfo CircleAxisMethod = typeof(DCM3).GetNestedType("CircleAxisDelegate").GetMethod("Invoke");
        private static readonly MethodInfo CircleRadiusMethod = typeof(DCM3).GetNestedType("CircleRadiusDelegate").GetMethod("Invoke");
        private static readonly MethodInfo PlaneNormalMethod = typeof(DCM3).GetNestedType("PlaneNormalDelegate").GetMethod("Invoke");
        private static readonly MethodInfo PlanePointMethod = typeof(DCM3).GetNestedType("PlanePointDelegate").GetMethod("Invoke");
        /// <summary>
        /// Cylinder, sphere, cone, torus and ellipse each have their own delegate types. Because
        /// the names are strings and not nameof, renaming a delegate is not checked at compile time
        /// and only fails at initialization.
        /// </summary>
        private static readonly MethodInfo CylinderCenterMethod = typeof(DCM3).GetNestedType("CylinderCenterDelegate").GetMethod("Invoke");
        private static readonly MethodInfo CylinderAxisMethod = typeof(DCM3).GetNestedType("CylinderAxisDelegate").GetMethod("Invoke");
        private static readonly MethodInfo CylinderRadiusMethod = typeof(DCM3).GetNestedType("CylinderRadiusDelegate").GetMethod("Invoke");
        private static readonly MethodInfo SphereCenterMethod = typeof(DCM3).GetNestedType("SphereCenterDelegate").GetMethod("Invoke");
        private static readonly MethodInfo SphereRadiusMethod = typeof(DCM3).GetNestedType("SphereRadiusDelegate").GetMethod("Invoke");
        private static readonly MethodInfo ConeDataMethod = typeof(DCM3).GetNestedType("ConeDataDelegate").GetMethod("Invoke");
        private static readonly MethodInfo TorusDataMethod = typeof(DCM3).GetNestedType("TorusDataDelegate").GetMethod("Invoke");
        private static readonly MethodInfo EllipseDataMethod = typeof(DCM3).GetNestedType("EllipseDataDelegate").GetMethod("Invoke");
        private static readonly MethodInfo PatternDataMethod = typeof(DCM3).GetNestedType("PatternDataDelegate").GetMethod("Invoke");
        private static readonly MethodInfo DOFOfSetMethod = typeof(DCM3).GetNestedType("DOFOfSetDelegate").GetMethod("Invoke");
        /// <summary>
        /// The dimension callbacks each have a separate delegate type, so each field holds a
        /// distinct Invoke signature even where the names are close, such as DimensionPoint and
        /// DimensionPointUpdate.
        /// </summary>
        private static readonly MethodInfo DimensionTypeMethod = typeof(DCM3).GetNestedType("DimensionTypeDelegate").GetMethod("Invoke");
        private static readonly MethodInfo DimensionValueMethod = typeof(DCM3).GetNestedType("DimensionValueDelegate").GetMethod("Invoke");
        private static readonly MethodInfo PatternNewValueMethod = typeof(DCM3).GetNestedType("PatternNewValueDelegate").GetMethod("Invoke");
        private static readonly MethodInfo PatternMultipliersMethod = typeof(DCM3).GetNestedType("PatternMultipliersDelegate").GetMethod("Invoke");
        private static readonly MethodInfo DimensionBoundsMethod = typeof(DCM3).GetNestedType("DimensionBoundsDelegate").GetMethod("Invoke");
        private static readonly MethodInfo DimensionAlignMethod = typeof(DCM3).GetNestedType("DimensionAlignDelegate").GetMethod("Invoke");
        private static readonly MethodInfo TangentAlignmentMethod = typeof(DCM3).GetNestedType("TangentAlignmentDelegate").GetMethod("Invoke");
        private static readonly MethodInfo DimensionHalfSpaceMethod = typeof(DCM3).GetNestedType("DimensionHalfSpaceDelegate").GetMethod("Invoke");
        private static readonly MethodInfo DimensionSurfaceOrientationMethod = typeof(DCM3).GetNestedType("DimensionSurfaceOrientationDelegate").GetMethod("Invoke");
        private static readonly MethodInfo EqualRadiusTypeMethod = typeof(DCM3).GetNestedType("EqualRadiusTypeDelegate").GetMethod("Invoke");
        private static readonly MethodInfo DStatusMethod = typeof(DCM3).GetNestedType("DStatusDelegate").GetMethod("Invoke");
        private static readonly MethodInfo DimensionToComponentMethod = typeof(DCM3).GetNestedType("DimensionToComponentDelegate").GetMethod("Invoke");
        private static readonly MethodInfo DimensionPointMethod = typeof(DCM3).GetNestedType("DimensionPointDelegate").GetMethod("Invoke");
        private static readonly MethodInfo DimensionPointUpdateMethod = typeof(DCM3).GetNestedType("DimensionPointUpdateDelegate").GetMethod("Invoke");
        /// <summary>
        /// The Parameter and Parameters delegates, and their Update forms, are separate nested
        /// types. Each string must match its type's name exactly, since GetNestedType matches the
        /// name as written with the default binding.
        /// </summary>
        private static readonly MethodInfo DimensionParameterMethod = typeof(DCM3).GetNestedType("DimensionParameterDelegate").GetMethod("Invoke");
        private static readonly MethodInfo DimensionParameterUpdateMethod = typeof(DCM3).GetNestedType("DimensionParameterUpdateDelegate").GetMethod("Invoke");
        private static readonly MethodInfo DimensionParametersMethod = typeof(DCM3).GetNestedType("DimensionParametersDelegate").GetMethod("Invoke");
        private static readonly MethodInfo DimensionParametersUpdateMethod = typeof(DCM3).GetNestedType("DimensionParametersUpdateDelegate").GetMethod("Invoke");
        private static readonly MethodInfo EllipseDimensionParameterMethod = typeof(DCM3).GetNestedType("EllipseDimensionParameterDelegate").GetMethod("Invoke");
        private static readonly MethodInfo DimensionRigidMethod = typeof(DCM3).GetNestedType("DimensionRigidDelegate").GetMethod("Invoke");
        private static readonly MethodInfo DirectedDistanceMethod = typeof(DCM3).GetNestedType("DirectedDistanceDelegate").GetMethod("Invoke");
        private static readonly MethodInfo DSatisfiedStatusMethod = typeof(DCM3).GetNestedType("DSatisfiedStatusDelegate").GetMethod("Invoke");
        private static readonly MethodInfo ESatisfiedStatusMethod = typeof(DCM3).GetNestedType("ESatisfiedStatusDelegate").GetMethod("Invoke");
        private static readonly MethodInfo RSatisfiedStatusMethod = typeof(DCM3).GetNestedType("RSatisfiedStatusDelegate").GetMethod("Invoke");
        /// <summary>
        /// TransformMethod is TransformDelegate's Invoke, the callback signature, not the Transform
        /// method held in EnquireTransformMethod and EnquireTransformMethod2.
        /// </summary>
        private static readonly MethodInfo TransformMethod = typeof(DCM3).GetNestedType("TransformDelegate").GetMethod("Invoke");
        private static readonly MethodInfo SetRadiusMethod = typeof(DCM3).GetNestedType("SetRadiusDelegate").GetMethod("Invoke");
        private static readonly MethodInfo SetMinorRadiusMethod = typeof(DCM3).GetNestedType("SetMinorRadiusDelegate").GetMethod("Invoke");
        private static readonly MethodInfo SetHalfAngleMethod = typeof(DCM3).GetNestedType("SetHalfAngleDelegate").GetMethod("Invoke");
        private static readonly MethodInfo GStatusMethod = typeof(DCM3).GetNestedType("GStatusDelegate").GetMethod("Invoke");
        private static readonly MethodInfo PStatusMethod = typeof(DCM3).GetNestedType("PStatusDelegate").GetMethod("Invoke");
        private static readonly MethodInfo NewUnderdefinedStatusMethod = typeof(DCM3).GetNestedType("NewUnderdefinedStatusDelegate").GetMethod("Invoke");
        /// <summary>
        /// The sweep callbacks form a group of six delegate types: limits, evaluator, direction,
        /// discontinuity count, values and data. Spin has only limits, evaluator and axis.
        /// </summary>
        private static readonly MethodInfo SweepLimitsMethod = typeof(DCM3).GetNestedType("SweepLimitsDelegate").GetMethod("Invoke");
        private static readonly MethodInfo SweepEvaluatorMethod = typeof(DCM3).GetNestedType("SweepEvaluatorDelegate").GetMethod("Invoke");
        private static readonly MethodInfo SweepDirectionMethod = typeof(DCM3).GetNestedType("SweepDirectionDelegate").GetMethod("Invoke");
        private static readonly MethodInfo SweepNDisconsMethod = typeof(DCM3).GetNestedType("SweepNDisconsDelegate").GetMethod("Invoke");
        private static readonly MethodInfo SweepDisconValuesMethod = typeof(DCM3).GetNestedType("SweepDisconValuesDelegate").GetMethod("Invoke");
        private static readonly MethodInfo SweepDisconDataMethod = typeof(DCM3).GetNestedType("SweepDisconDataDelegate").GetMethod("Invoke");
        private static readonly MethodInfo SpinLimitsMethod = typeof(DCM3).GetNestedType("SpinLimitsDelegate").GetMethod("Invoke");
        private static readonly MethodInfo SpinEvaluatorMethod = typeof(DCM3).GetNestedType("SpinEvaluatorDelegate").GetMethod("Invoke");
        private static readonly MethodInfo SpinAxisMethod = typeof(DCM3).GetNestedType("SpinAxisDelegate").GetMethod("Invoke");
        /// <summary>
        /// The parametric curve and parametric surface groups both have limits and evaluator
        /// delegates, plus three discontinuity delegates with PCurve or PSurf prefixes. Only the
        /// curve group has a Planar delegate.
        /// </summary>
        private static readonly MethodInfo ParametricCurveLimitsMethod = typeof(DCM3).GetNestedType("ParametricCurveLimitsDelegate").GetMethod("Invoke");
        private static readonly MethodInfo ParametricCurveEvaluatorMethod = typeof(DCM3).GetNestedType("ParametricCurveEvaluatorDelegate").GetMethod("Invoke");
        private static readonly MethodInfo PCurveNDisconsMethod = typeof(DCM3).GetNestedType("PCurveNDisconsDelegate").GetMethod("Invoke");
        private static readonly MethodInfo PCurveDisconValuesMethod = typeof(DCM3).GetNestedType("PCurveDisconValuesDelegate").GetMethod("Invoke");
        private static readonly MethodInfo PCurveDisconDataMethod = typeof(DCM3).GetNestedType("PCurveDisconDataDelegate").GetMethod("Invoke");
        private static readonly MethodInfo ParametricCurvePlanarMethod = typeof(DCM3).GetNestedType("ParametricCurvePlanarDelegate").GetMethod("Invoke");
        private static readonly MethodInfo ParametricSurfaceLimitsMethod = typeof(DCM3).GetNestedType("ParametricSurfaceLimitsDelegate").GetMethod("Invoke");
        private static readonly MethodInfo ParametricSurfaceEvaluatorMethod = typeof(DCM3).GetNestedType("ParametricSurfaceEvaluatorDelegate").GetMethod("Invoke");
        private static readonly MethodInfo PSurfNDisconsMethod = typeof(DCM3).GetNestedType("PSurfNDisconsDelegate").GetMethod("Invoke");
        private static readonly MethodInfo PSurfDisconValuesMethod = typeof(DCM3).GetNestedType("PSurfDisconValuesDelegate").GetMethod("Invoke");
        private static readonly MethodInfo PSurfDisconDataMethod = typeof(DCM3).GetNestedType("PSurfDisconDataDelegate").GetMethod("Invoke");
        /// <summary>
        /// SplineChanged, SplineStatus and SplineUpdate are callback delegate types, separate from
        /// the AddSplineG and UpdateSpline operations looked up below.
        /// </summary>
        private static readonly MethodInfo SplineChangedMethod = typeof(DCM3).GetNestedType("SplineChangedDelegate").GetMethod("Invoke");
        private static readonly MethodInfo SplineStatusMethod = typeof(DCM3).GetNestedType("SplineStatusDelegate").GetMethod("Invoke");
        private static readonly MethodInfo SplineUpdateMethod = typeof(DCM3).GetNestedType("SplineUpdateDelegate").GetMethod("Invoke");
        /// <summary>
        /// The equation and variable callbacks each have their own delegate type. EStatusDelegate
        /// and VStatusDelegate are looked up here as well, separately from the StatusE and StatusV
        /// operations above.
        /// </summary>
        private static readonly MethodInfo EquationConstantValueMethod = typeof(DCM3).GetNestedType("EquationConstantValueDelegate").GetMethod("Invoke");
        private static readonly MethodInfo EquationCoefficientValueMethod = typeof(DCM3).GetNestedType("EquationCoefficientValueDelegate").GetMethod("Invoke");
        private static readonly MethodInfo VariableStartValueMethod = typeof(DCM3).GetNestedType("VariableStartValueDelegate").GetMethod("Invoke");
        private static readonly MethodInfo VariableNewValueMethod = typeof(DCM3).GetNestedType("VariableNewValueDelegate").GetMethod("Invoke");
        private static readonly MethodInfo VariableAngleValueMethod = typeof(DCM3).GetNestedType("VariableAngleValueDelegate").GetMethod("Invoke");
        private static readonly MethodInfo EStatusMethod = typeof(DCM3).GetNestedType("EStatusDelegate").GetMethod("Invoke");
        private static readonly MethodInfo VStatusMethod = typeof(DCM3).GetNestedType("VStatusDelegate").GetMethod("Invoke");
        private static readonly MethodInfo EquationTypeMethod = typeof(DCM3).GetNestedType("EquationTypeDelegate").GetMethod("Invoke");
        private static readonly MethodInfo EquationDerivativeValueMethod = typeof(DCM3).GetNestedType("EquationDerivativeValueDelegate").GetMethod("Invoke");
        private static readonly MethodInfo EquationResidualMethod = typeof(DCM3).GetNestedType("EquationResidualDelegate").GetMethod("Invoke");
        /// <summary>
        /// ErasedNode, AbortContinue, AbortStop, ParametricRegenerate, IntegrationDebugMessage and
        /// RunMultipleTasks end the delegate lookups. Like every entry in this block, each one
        /// throws during type initialization if its nested type is absent.
        /// </summary>
        private static readonly MethodInfo ErasedNodeMethod = typeof(DCM3).GetNestedType("ErasedNodeDelegate").GetMethod("Invoke");
        private static readonly MethodInfo AbortContinueMethod = typeof(DCM3).GetNestedType("AbortContinueDelegate").GetMethod("Invoke");
        private static readonly MethodInfo AbortStopMethod = typeof(DCM3).GetNestedType("AbortStopDelegate").GetMethod("Invoke");
        private static readonly MethodInfo ParametricRegenerateMethod = typeof(DCM3).GetNestedType("ParametricRegenerateDelegate").GetMethod("Invoke");
        private static readonly MethodInfo IntegrationDebugMessageMethod = typeof(DCM3).GetNestedType("IntegrationDebugMessageDelegate").GetMethod("Invoke");
        private static readonly MethodInfo RunMultipleTasksMethod = typeof(DCM3).GetNestedType("RunMultipleTasksDelegate").GetMethod("Invoke");

        /// <summary>
        /// The generated-surface operations exchange GeneratedSurfaceData by reference.
        /// AddGeneratedSurfaceG also takes a by-ref GeneratedSurfaceStatus.
        /// </summary>
        private static readonly MethodInfo AddGeneratedSurfaceGMethod = typeof(DCM3).GetMethod(nameof(AddGeneratedSurfaceG), new Type[] { typeof(object), typeof(GeneratedSurfaceData).MakeByRefType(), typeof(GeneratedSurfaceStatus).MakeByRefType() });
        private static readonly MethodInfo EnquireGeneratedSurfaceMethod = typeof(DCM3).GetMethod(nameof(EnquireGeneratedSurface), new Type[] { typeof(object), typeof(GeneratedSurfaceData).MakeByRefType() });
        private static readonly MethodInfo UpdateGeneratedSurfaceMethod = typeof(DCM3).GetMethod(nameof(UpdateGeneratedSurface), new Type[] { typeof(object), typeof(GeneratedSurfaceData).MakeByRefType() });
        private static readonly MethodInfo GeneratedSurfaceParameterLimitsMethod = typeof(DCM3).GetMethod(nameof(GeneratedSurfaceParameterLimits), new Type[] { typeof(object), typeof(double).MakeByRefType(), typeof(double).MakeByRefType() });
        /// <summary>
        /// GeneratedSurfaceEvaluator takes two double parameters but only one DiscontinuitySide.
        /// SplineSurfaceEvaluator, further down, takes two sides, so copying one list onto the
        /// other would not match.
        /// </summary>
        private static readonly MethodInfo GeneratedSurfaceEvaluatorMethod = typeof(DCM3).GetMethod(nameof(GeneratedSurfaceEvaluator), new Type[] { typeof(object), typeof(double), typeof(double), typeof(int), typeof(DiscontinuitySide), typeof(double[]).MakeByRefType() });
        /// <summary>
        /// GeneratedSurfaceDiscontinuities takes an object and an int, and returns a by-ref
        /// double[].
        /// </summary>
        private static readonly MethodInfo GeneratedSurfaceDiscontinuitiesMethod = typeof(DCM3).GetMethod(nameof(GeneratedSurfaceDiscontinuities), new Type[] { typeof(object), typeof(int), typeof(double[]).MakeByRefType() });

        /// <summary>
        /// AddPatternArrayG takes an object followed by an object[], which separates it from AddG's
        /// single object.
        /// </summary>
        private static readonly MethodInfo AddGMethod = typeof(DCM3).GetMethod(nameof(AddG), new Type[] { typeof(object) });
        private static readonly MethodInfo AddPatternArrayGMethod = typeof(DCM3).GetMethod(nameof(AddPatternArrayG), new Type[] { typeof(object), typeof(object[]) });
        /// <summary>
        /// AddD has a three-object and a four-object overload, held in AddDMethod and AddD3Method.
        /// AddBoundedD and AddInfoD have the same three-object signature and differ from AddD only
        /// by name.
        /// </summary>
        private static readonly MethodInfo AddDMethod = typeof(DCM3).GetMethod(nameof(AddD), new Type[] { typeof(object), typeof(object), typeof(object) });
        private static readonly MethodInfo AddD3Method = typeof(DCM3).GetMethod(nameof(AddD), new Type[] { typeof(object), typeof(object), typeof(object), typeof(object) });
        /// <summary>
        /// AddR and MoveToSet both take two objects. ParameterNode takes three.
        /// </summary>
        private static readonly MethodInfo AddRMethod = typeof(DCM3).GetMethod(nameof(AddR), new Type[] { typeof(object), typeof(object) });
        private static readonly MethodInfo AddBoundedDMethod = typeof(DCM3).GetMethod(nameof(AddBoundedD), new Type[] { typeof(object), typeof(object), typeof(object) });
        private static readonly MethodInfo AddInfoDMethod = typeof(DCM3).GetMethod(nameof(AddInfoD), new Type[] { typeof(object), typeof(object), typeof(object) });
        private static readonly MethodInfo MoveToSetMethod = typeof(DCM3).GetMethod(nameof(MoveToSet), new Type[] { typeof(object), typeof(object) });
        private static readonly MethodInfo ParameterNodeMethod = typeof(DCM3).GetMethod(nameof(ParameterNode), new Type[] { typeof(object), typeof(object), typeof(object) });
        /// <summary>
        /// Fix and Erase take one object each. SetLabel pairs an object with a string.
        /// </summary>
        private static readonly MethodInfo FixMethod = typeof(DCM3).GetMethod(nameof(Fix), new Type[] { typeof(object) });
        private static readonly MethodInfo EraseMethod = typeof(DCM3).GetMethod(nameof(Erase), new Type[] { typeof(object) });
        private static readonly MethodInfo SetLabelMethod = typeof(DCM3).GetMethod(nameof(SetLabel), new Type[] { typeof(object), typeof(string) });
        /// <summary>
        /// The seven List...Nodes methods each take one by-ref object[], so each field is fixed
        /// only by its nameof name.
        /// </summary>
        private static readonly MethodInfo ListGNodesMethod = typeof(DCM3).GetMethod(nameof(ListGNodes), new Type[] { typeof(object[]).MakeByRefType() });
        private static readonly MethodInfo ListDNodesMethod = typeof(DCM3).GetMethod(nameof(ListDNodes), new Type[] { typeof(object[]).MakeByRefType() });
        private static readonly MethodInfo ListRNodesMethod = typeof(DCM3).GetMethod(nameof(ListRNodes), new Type[] { typeof(object[]).MakeByRefType() });
        private static readonly MethodInfo ListVNodesMethod = typeof(DCM3).GetMethod(nameof(ListVNodes), new Type[] { typeof(object[]).MakeByRefType() });
        private static readonly MethodInfo ListENodesMethod = typeof(DCM3).GetMethod(nameof(ListENodes), new Type[] { typeof(object[]).MakeByRefType() });
        private static readonly MethodInfo ListPNodesMethod = typeof(DCM3).GetMethod(nameof(ListPNodes), new Type[] { typeof(object[]).MakeByRefType() });
        private static readonly MethodInfo ListPassiveGNodesMethod = typeof(DCM3).GetMethod(nameof(ListPassiveGNodes), new Type[] { typeof(object[]).MakeByRefType() });
        /// <summary>
        /// Identify takes an object and returns a by-ref GType.
        /// </summary>
        private static readonly MethodInfo IdentifyMethod = typeof(DCM3).GetMethod(nameof(Identify), new Type[] { typeof(object), typeof(GType).MakeByRefType() });
        /// <summary>
        /// Every Get...Of... method has the same signature, an object followed by a by-ref
        /// object[]. A wrong name in one of these lines would still find a method if that other
        /// name exists, so each nameof must match its field.
        /// </summary>
        private static readonly MethodInfo GetGOfGMethod = typeof(DCM3).GetMethod(nameof(GetGOfG), new Type[] { typeof(object), typeof(object[]).MakeByRefType() });
        private static readonly MethodInfo GetDOfGMethod = typeof(DCM3).GetMethod(nameof(GetDOfG), new Type[] { typeof(object), typeof(object[]).MakeByRefType() });
        private static readonly MethodInfo GetROfGMethod = typeof(DCM3).GetMethod(nameof(GetROfG), new Type[] { typeof(object), typeof(object[]).MakeByRefType() });
        private static readonly MethodInfo GetPOfGMethod = typeof(DCM3).GetMethod(nameof(GetPOfG), new Type[] { typeof(object), typeof(object[]).MakeByRefType() });
        private static readonly MethodInfo GetSOfGMethod = typeof(DCM3).GetMethod(nameof(GetSOfG), new Type[] { typeof(object), typeof(object[]).MakeByRefType() });
        private static readonly MethodInfo GetGOfDMethod = typeof(DCM3).GetMethod(nameof(GetGOfD), new Type[] { typeof(object), typeof(object[]).MakeByRefType() });
        private static readonly MethodInfo GetVOfDMethod = typeof(DCM3).GetMethod(nameof(GetVOfD), new Type[] { typeof(object), typeof(object[]).MakeByRefType() });
        private static readonly MethodInfo GetPOfDMethod = typeof(DCM3).GetMethod(nameof(GetPOfD), new Type[] { typeof(object), typeof(object[]).MakeByRefType() });
        private static readonly MethodInfo GetVOfRMethod = typeof(DCM3).GetMethod(nameof(GetVOfR), new Type[] { typeof(object), typeof(object[]).MakeByRefType() });
        private static readonly MethodInfo GetGOfRMethod = typeof(DCM3).GetMethod(nameof(GetGOfR), new Type[] { typeof(object), typeof(object[]).MakeByRefType() });
        private static readonly MethodInfo GetDOfPMethod = typeof(DCM3).GetMethod(nameof(GetDOfP), new Type[] { typeof(object), typeof(object[]).MakeByRefType() });
        private static readonly MethodInfo GetGOfPMethod = typeof(DCM3).GetMethod(nameof(GetGOfP), new Type[] { typeof(object), typeof(object[]).MakeByRefType() });
        private static readonly MethodInfo GetROfVMethod = typeof(DCM3).GetMethod(nameof(GetROfV), new Type[] { typeof(object), typeof(object[]).MakeByRefType() });
        private static readonly MethodInfo GetDOfVMethod = typeof(DCM3).GetMethod(nameof(GetDOfV), new Type[] { typeof(object), typeof(object[]).MakeByRefType() });
        private static readonly MethodInfo GetEOfVMethod = typeof(DCM3).GetMethod(nameof(GetEOfV), new Type[] { typeof(object), typeof(object[]).MakeByRefType() });
        private static readonly MethodInfo GetVOfEMethod = typeof(DCM3).GetMethod(nameof(GetVOfE), new Type[] { typeof(object), typeof(object[]).MakeByRefType() });
        /// <summary>
        /// ChangeObject takes two objects.
        /// </summary>
        private static readonly MethodInfo ChangeObjectMethod = typeof(DCM3).GetMethod(nameof(ChangeObject), new Type[] { typeof(object), typeof(object) });
        /// <summary>
        /// RunSingleTask takes a TaskManager and an int, and sits beside the
        /// RunMultipleTasksDelegate Invoke looked up above.
        /// </summary>
        private static readonly MethodInfo RunSingleTaskMethod = typeof(DCM3).GetMethod(nameof(RunSingleTask), new Type[] { typeof(TaskManager), typeof(int) });

        /// <summary>
        /// The curve spline operations exchange BSData by reference. AddSplineG also returns a
        /// by-ref BSStatus. TransformSpline takes its TransformMatrix by value.
        /// </summary>
        private static readonly MethodInfo AddSplineGMethod = typeof(DCM3).GetMethod(nameof(AddSplineG), new Type[] { typeof(object), typeof(BSData).MakeByRefType(), typeof(BSStatus).MakeByRefType() });
        private static readonly MethodInfo UpdateSplineMethod = typeof(DCM3).GetMethod(nameof(UpdateSpline), new Type[] { typeof(object), typeof(BSData).MakeByRefType() });
        private static readonly MethodInfo EnquireSplineMethod = typeof(DCM3).GetMethod(nameof(EnquireSpline), new Type[] { typeof(object), typeof(BSData).MakeByRefType() });
        private static readonly MethodInfo TransformSplineMethod = typeof(DCM3).GetMethod(nameof(TransformSpline), new Type[] { typeof(object), typeof(TransformMatrix) });
        private static readonly MethodInfo SplineParameterLimitsMethod = typeof(DCM3).GetMethod(nameof(SplineParameterLimits), new Type[] { typeof(object), typeof(double).MakeByRefType(), typeof(double).MakeByRefType() });
        /// <summary>
        /// SplineEvaluator takes one double, an int and one DiscontinuitySide before the by-ref
        /// double[] output. SplineDiscontinuities takes an int and returns a by-ref double[].
        /// </summary>
        private static readonly MethodInfo SplineEvaluatorMethod = typeof(DCM3).GetMethod(nameof(SplineEvaluator), new Type[] { typeof(object), typeof(double), typeof(int), typeof(DiscontinuitySide), typeof(double[]).MakeByRefType() });
        private static readonly MethodInfo SplineDiscontinuitiesMethod = typeof(DCM3).GetMethod(nameof(SplineDiscontinuities), new Type[] { typeof(object), typeof(int), typeof(double[]).MakeByRefType() });

        /// <summary>
        /// The spline-surface operations use BSSurfaceData by reference. AddSplineSurfaceG shares
        /// the by-ref BSStatus output with AddSplineG.
        /// </summary>
        private static readonly MethodInfo AddSplineSurfaceGMethod = typeof(DCM3).GetMethod(nameof(AddSplineSurfaceG), new Type[] { typeof(object), typeof(BSSurfaceData).MakeByRefType(), typeof(BSStatus).MakeByRefType() });
        private static readonly MethodInfo EnquireSplineSurfaceMethod = typeof(DCM3).GetMethod(nameof(EnquireSplineSurface), new Type[] { typeof(object), typeof(BSSurfaceData).MakeByRefType() });
        private static readonly MethodInfo UpdateSplineSurfaceMethod = typeof(DCM3).GetMethod(nameof(UpdateSplineSurface), new Type[] { typeof(object), typeof(BSSurfaceData).MakeByRefType() });
        /// <summary>
        /// SplineSurfaceEvaluator takes two doubles, an int and two DiscontinuitySide values, one
        /// more side than GeneratedSurfaceEvaluator.
        /// </summary>
        private static readonly MethodInfo SplineSurfaceEvaluatorMethod = typeof(DCM3).GetMethod(nameof(SplineSurfaceEvaluator), new Type[] { typeof(object), typeof(double), typeof(double), typeof(int), typeof(DiscontinuitySide), typeof(DiscontinuitySide), typeof(double[]).MakeByRefType() });
        /// <summary>
        /// SplineSurfaceParameterLimits returns four by-ref doubles. SplineSurfaceDiscontinuities
        /// takes two ints and returns two by-ref double[].
        /// </summary>
        private static readonly MethodInfo SplineSurfaceParameterLimitsMethod = typeof(DCM3).GetMethod(nameof(SplineSurfaceParameterLimits), new Type[] { typeof(object), typeof(double).MakeByRefType(), typeof(double).MakeByRefType(), typeof(double).MakeByRefType(), typeof(double).MakeByRefType() });
        private static readonly MethodInfo SplineSurfaceDiscontinuitiesMethod = typeof(DCM3).GetMethod(nameof(SplineSurfaceDiscontinuities), new Type[] { typeof(object), typeof(int), typeof(int), typeof(double[]).MakeByRefType(), typeof(double[]).MakeByRefType() });
        /// <summary>
        /// UndoEvaluation takes a single UndoMode.
        /// </summary>
        private static readonly MethodInfo UndoEvaluationMethod = typeof(DCM3).GetMethod(nameof(UndoEvaluation), new Type[] { typeof(UndoMode) });

        /// <summary>
        /// AddV has a two-object and a one-object overload, held in AddVMethod and
        /// AddVSimpleMethod. AddE has a one-object form and a form that adds a double, held in
        /// AddEMethod and AddEConstMethod.
        /// </summary>
        private static readonly MethodInfo AddVMethod = typeof(DCM3).GetMethod(nameof(AddV), new Type[] { typeof(object), typeof(object) });
        private static readonly MethodInfo AddVSimpleMethod = typeof(DCM3).GetMethod(nameof(AddV), new Type[] { typeof(object) });
        private static readonly MethodInfo AddEMethod = typeof(DCM3).GetMethod(nameof(AddE), new Type[] { typeof(object) });
        private static readonly MethodInfo AddEConstMethod = typeof(DCM3).GetMethod(nameof(AddE), new Type[] { typeof(object), typeof(double) });
        /// <summary>
        /// The two AddVToE overloads differ only in the type of their first parameter, object or
        /// double. These lists name that first type to pick AddVToEMethod or AddVToEValueMethod.
        /// </summary>
        private static readonly MethodInfo AddVToEMethod = typeof(DCM3).GetMethod(nameof(AddVToE), new Type[] { typeof(object), typeof(object), typeof(object) });
        private static readonly MethodInfo AddVToEValueMethod = typeof(DCM3).GetMethod(nameof(AddVToE), new Type[] { typeof(double), typeof(object), typeof(object) });

    }
}
