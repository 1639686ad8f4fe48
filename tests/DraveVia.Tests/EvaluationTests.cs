/*
 * Checks how a DCM3 evaluates a model by asking the application's callbacks and telling results
 * back. App builds FrustumDelegates whose read delegates answer from Shape and Dim fields, and
 * whose status and transform delegates each append one line to Told, so a test can assert on the
 * order and wording of what it was told. Model builds the two-point model most tests start from. A
 * test swaps single delegates on a fresh FrustumDelegates and assigns it to dcm.Frustum before
 * Evaluate. About pulls one object's lines out of Told, leaving the rest for a later assertion.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using DraveVia;
using Xunit;

namespace DraveVia.Tests
{
    /// <summary>
    /// A geometry of the test application, which it moves as the solver asks.
    /// </summary>
    internal sealed class Shape
    {
        public readonly string Name;
        /// <summary>
        /// Returned by GIdentify, so it tells the solver what kind of geometry this is, and so
        /// which of the point, line, plane or circle delegates apply to it.
        /// </summary>
        public DCM3.GType Type;
        /// <summary>
        /// Serves as the point itself, as a point on a line or plane, or as a circle's centre,
        /// depending on Type.
        /// </summary>
        public DCM3.Position P;
        /// <summary>
        /// The direction of a line, the normal of a plane or the axis of a circle, +Z by default;
        /// Move rotates it but never translates it.
        /// </summary>
        public DCM3.Vector D = new DCM3.Vector(0, 0, 1);
        /// <summary>
        /// After construction it is read only by CircleRadius and written only by SetRadius.
        /// </summary>
        public double R;

        public Shape(string name, DCM3.GType type, double x = 0, double y = 0, double z = 0, double r = 0)
        {
            Name = name;
            Type = type;
            P = new DCM3.Position(x, y, z);
            R = r;
        }

        /// <summary>
        /// Lines in Told start with this name, e.g. "p1 Unknown Fixed", and About matches on that.
        /// </summary>
        public override string ToString() => Name;
    }

    /// <summary>
    /// A dimension, radius, variable, equation or parameter of the test application.
    /// </summary>
    internal sealed class Dim
    {
        public readonly string Name;
        public DCM3.DType Type;
        /// <summary>
        /// Returned by DimensionValue on each evaluation, so a test can change it between
        /// evaluations, as the re-evaluation test does by setting d to 4.
        /// </summary>
        public double Value;

        /// <summary>
        /// Without a type a Dim is a distance, and without a value it is 0, as for the bounded
        /// dimension or a variable.
        /// </summary>
        public Dim(string name, DCM3.DType type = DCM3.DType.Distance, double value = 0)
        {
            Name = name;
            Type = type;
            Value = value;
        }

        public override string ToString() => Name;
    }

    /// <summary>
    /// The test application: answers the solver's questions about its shapes and dimensions and
    /// notes, a line each, what the solver tells it.
    /// </summary>
    internal sealed class App
    {
        /// <summary>
        /// Holds one line per notification, in arrival order; status lines start with the object's
        /// name, followed by the old and then the new status.
        /// </summary>
        public readonly List<string> Told = new List<string>();

        /// <summary>
        /// Each call builds a new set of delegates, so a test can replace some of them without
        /// touching the others; every set still writes into this one Told list.
        /// </summary>
        public DCM3.FrustumDelegates Frustum() => new DCM3.FrustumDelegates
        {
            GIdentify = g => ((Shape)g).Type,
            PointPoint = (out DCM3.Position p, object g) => p = ((Shape)g).P,
            LinePoint = (out DCM3.Position p, object g) => p = ((Shape)g).P,
            LineDirection = (out DCM3.Vector d, object g) => d = ((Shape)g).D,
            PlanePoint = (out DCM3.Position p, object g) => p = ((Shape)g).P,
            PlaneNormal = (out DCM3.Vector d, object g) => d = ((Shape)g).D,
            CircleCenter = (out DCM3.Position p, object g) => p = ((Shape)g).P,
            CircleAxis = (out DCM3.Vector d, object g) => d = ((Shape)g).D,
            CircleRadius = g => ((Shape)g).R,
            DimensionType = d => ((Dim)d).Type,
            DimensionValue = d => ((Dim)d).Value,
            Transform = (m, g) => { Told.Add($"transform {g}"); Move((Shape)g, m); },
            SetRadius = (r, g) => { Told.Add($"radius {g} {r}"); ((Shape)g).R = r; },
            GStatus = (o, n, g) => Told.Add($"{g} {o} {n}"),
            DStatus = (o, n, d) => Told.Add($"{d} {o} {n}"),
            EStatus = (o, n, e) => Told.Add($"{e} {o} {n}"),
            DSatisfiedStatus = (st, d) => Told.Add($"{d} {st}"),
            RSatisfiedStatus = (st, r) => Told.Add($"{r} {st}"),
            ESatisfiedStatus = (st, e) => Told.Add($"{e} {st}"),
            NewUnderdefinedStatus = (o, n, g) => Told.Add($"{g} {o} {n}"),
            IntegrationDebugMessage = (dcm, type, message, details) => Told.Add($"{type} {message} {details}"),
        };

        /// <summary>
        /// Applies m as an affine transform: P goes through rows 0 to 2 plus the translation in
        /// column 3, while D, being a direction, gets the rotation only. For an identity rotation
        /// with m[0,3] = 7, P (3, 4, 0) becomes (10, 4, 0) and D stays as it was.
        /// </summary>
        private static void Move(Shape g, DCM3.TransformMatrix m)
        {
            double[] p = g.P.ToArray(), d = g.D.ToArray();
            // Dot product of the first three entries of row i with v.
            double Row(int i, double[] v) => m[i, 0] * v[0] + m[i, 1] * v[1] + m[i, 2] * v[2];
            g.P = new DCM3.Position(Row(0, p) + m[0, 3], Row(1, p) + m[1, 3], Row(2, p) + m[2, 3]);
            g.D = new DCM3.Vector(Row(0, d), Row(1, d), Row(2, d));
        }

        /// <summary>What was told about the named object, in order; it is forgotten.</summary>
        public string[] About(string name)
        {
            // Matching the name plus a space keeps "p1" from taking the lines of an object named
            // "p10".
            var lines = Told.Where(l => l.StartsWith(name + " ")).ToArray();
            // Removing the lines lets a later assertion on Told see only what is left, as in the
            // test that checks the geometry statuses last.
            Told.RemoveAll(l => l.StartsWith(name + " "));
            return lines;
        }
    }

    /// <summary>
    /// Evaluation on the solver stand-in: it reads the model through the test's callbacks,
    /// measures what the answers allow and reports the statuses back.
    /// </summary>
    public class EvaluationTests
    {
        private static readonly DCM3.EvaluateMode Standard = DCM3.EvaluateMode.Standard;

        /// <summary>Fixed p1 at the origin, p2 at (3, 4, 0) and a distance d of 5 between them.</summary>
        internal static DCM3 Model(App app, out Shape p1, out Shape p2, out Dim d)
        {
            // Linear resolution 1e-8 and size 1000, in the order GetResolution reports them.
            var dcm = new DCM3(1e-8, 1000);
            p1 = new Shape("p1", DCM3.GType.Point);
            // p2 is 5 from p1, since sqrt(3² + 4²) = 5, so d holds as given.
            p2 = new Shape("p2", DCM3.GType.Point, 3, 4);
            d = new Dim("d", DCM3.DType.Distance, 5);
            dcm.AddG(p1);
            dcm.AddG(p2);
            dcm.AddD(d, p1, p2);
            // p1 is held in place, which the evaluation reports as "p1 Unknown Fixed" while p2 is
            // reported NotChanged.
            dcm.Fix(p1);
            // Set after the nodes are added; the evaluation reads the model through these
            // delegates.
            dcm.Frustum = app.Frustum();
            return dcm;
        }

        [Fact]
        public void CallbacksAreAskedAboutTheApplicationsOwnObjects()
        {
            var app = new App();
            using var dcm = Model(app, out var p1, out var p2, out var d);
            var asked = new List<object>();
            var frustum = app.Frustum();
            // Only the point and dimension-value delegates are replaced with recording ones; the
            // rest still come from App.
            frustum.PointPoint = (out DCM3.Position p, object g) => { asked.Add(g); p = ((Shape)g).P; };
            frustum.DimensionValue = x => { asked.Add(x); return ((Dim)x).Value; };
            dcm.Frustum = frustum;

            dcm.Evaluate(Standard);

            // Both points are read before the dimension value, each exactly once. The objects
            // passed back are the very instances added, compared by reference, since Shape and Dim
            // do not override Equals.
            Assert.Equal(new object[] { p1, p2, d }, asked);
        }

        [Fact]
        public void EvaluationReportsWhatItMeasuredAgainstTheValues()
        {
            var app = new App();
            using var dcm = Model(app, out var p1, out _, out _);
            // p3 lies 2 above p1, so the distance of 3 asked for cannot hold without moving p3.
            var p3 = new Shape("p3", DCM3.GType.Point, 0, 0, 2);
            dcm.AddG(p3);
            dcm.AddD(new Dim("far", DCM3.DType.Distance, 3), p1, p3);

            dcm.Evaluate(Standard);

            // d already measures 5, so it goes from Unknown to Solved and is then reported
            // satisfied.
            Assert.Equal(new[] { "d Unknown Solved", "d Satisfied" }, app.About("d"));
            // far measures 2 against a value of 3, so it ends NotSolved and NotSatisfied.
            Assert.Equal(new[] { "far Unknown NotSolved", "far NotSatisfied" }, app.About("far"));
            // With the d and far lines removed by About, only the geometry statuses remain: p1
            // held, and neither free point moved.
            Assert.Equal(new[] { "p1 Unknown Fixed", "p2 Unknown NotChanged", "p3 Unknown NotChanged" }, app.Told);
        }

        [Fact]
        public void ReEvaluationReportsOnlyWhatChanged()
        {
            var app = new App();
            using var dcm = Model(app, out _, out var p2, out var d);
            // Before any evaluation, the next re-evaluation would be a full one.
            Assert.Equal(DCM3.SolveType.Full, dcm.NextReEvaluateType());
            dcm.Evaluate(Standard);
            // Cleared so that only what ReEvaluate reports is left to check.
            app.Told.Clear();
            // The points stay 5 apart, so the changed value can no longer hold.
            d.Value = 4;

            // Only a dimension value changed, so the re-evaluation is incremental and reports d
            // alone, going from Solved to NotSolved.
            Assert.Equal(DCM3.SolveType.Incremental, dcm.ReEvaluate());

            Assert.Equal(new[] { "d Solved NotSolved", "d NotSatisfied" }, app.Told);
            // After a geometry is added, the next re-evaluation is full, both when asked with null
            // and Standard and when p2 is passed to ReEvaluate.
            dcm.AddG(new Shape("p3", DCM3.GType.Point));
            Assert.Equal(DCM3.SolveType.Full, dcm.NextReEvaluateType(null, Standard));
            Assert.Equal(DCM3.SolveType.Full, dcm.ReEvaluate(new object[] { p2 }));
            // The new point is reported once as NotChanged and once through NewUnderdefinedStatus
            // as position underdefined.
            Assert.Equal(new[] { "p3 Unknown NotChanged", "p3 0 PositionUnderdefined" }, app.About("p3"));
        }

        [Fact]
        public void AnAnswerOfNowStopsTheEvaluationWithNothingChanged()
        {
            var app = new App();
            using var dcm = Model(app, out var p1, out var p2, out var d);
            // AbortContinue below captures this variable, so changing it changes the answer of
            // later evaluations.
            var response = DCM3.AbortResponse.Now;
            var frustum = app.Frustum();
            frustum.AbortContinue = (x, code) => response;
            frustum.AbortStop = (x, code) => { app.Told.Add("stop"); return DCM3.AbortResponse.Later; };
            dcm.Frustum = frustum;

            dcm.Evaluate(Standard);

            // With Now, the evaluation stops before reporting anything, and d keeps its Unknown
            // status.
            Assert.Empty(app.Told);
            Assert.Equal(DCM3.DNodeStatus.Unknown, dcm.StatusD(d));
            // With Later, the evaluation runs on and solves d. AbortStop is asked after every
            // status is told, since its line comes last.
            response = DCM3.AbortResponse.Later;
            dcm.Evaluate(Standard);
            Assert.Equal(DCM3.DNodeStatus.Solved, dcm.StatusD(d));
            Assert.Equal("stop", app.Told.Last());
        }

        [Fact]
        public void AMissingCallbackIsReportedOnceAnEvaluation()
        {
            var app = new App();
            using var dcm = Model(app, out _, out _, out var d);
            var frustum = app.Frustum();
            // The point delegate is removed, so neither point can be read.
            frustum.PointPoint = null;
            dcm.Frustum = frustum;

            dcm.Evaluate(Standard);

            // Although both points need the missing delegate, the debug message comes only once.
            Assert.Single(app.Told, "UnregisteredFrustumFunction Unregistered frustum function point_point");
            // Without the points, d cannot be measured, so it is reported NotSatisfied and its
            // measured status is CannotMeasure.
            Assert.Contains("d NotSatisfied", app.Told);
            Assert.Equal(DCM3.MeasuredStatus.CannotMeasure, dcm.MeasuredValue(d, out _));
        }

        [Fact]
        public void TasksReadTheGeometryThroughRunSingleTask()
        {
            var app = new App();
            using var dcm = Model(app, out var p1, out var p2, out var d);
            var read = new List<string>();
            bool inTask = false;
            DCM3.TaskManager manager = null;
            var frustum = app.Frustum();
            frustum.PointPoint = (out DCM3.Position p, object g) => { read.Add($"{g} {inTask}"); p = ((Shape)g).P; };
            // Receives the task manager of the evaluation; this callback runs task 1 itself and
            // leaves task 0 undone.
            frustum.RunMultipleTasks = (x, tasks) =>
            {
                manager = tasks;
                inTask = true;
                // Task 1 reads p2 while inTask is true.
                Assert.Equal(DCM3.TaskOutcome.OK, tasks.RunSingleTask(1));
                // With two tasks, index 2 is out of range and gives Invalid.
                Assert.Equal(DCM3.TaskOutcome.Invalid, x.RunSingleTask(tasks, 2));
                inTask = false;
                return DCM3.FOutcome.OK;
            };
            dcm.Frustum = frustum;

            dcm.Evaluate(Standard);

            Assert.Equal(2, manager.NumberOfTasks);
            // p2 was read inside task 1, and p1, whose task the callback never ran, was read
            // afterwards outside any task.
            Assert.Equal(new[] { "p2 True", "p1 False" }, read);
            Assert.Contains("d Satisfied", app.Told);
            // The manager, kept past the evaluation, no longer runs tasks.
            Assert.Equal(DCM3.TaskOutcome.Invalid, manager.RunSingleTask(0));
        }

        [Fact]
        public void DiscontinuityValuesOfAnotherCountAreResizedToTheCountAndReported()
        {
            var app = new App();
            using var dcm = new DCM3();
            dcm.AddG(new Shape("sweep", DCM3.GType.SweepSurface));
            // Three values, while SweepNDiscons says two.
            double[] values = { 0.25, 0.5, 0.75 };
            var frustum = app.Frustum();
            // Bounded limits 0 to 1; the evaluator is asked at each limit, giving "at 0" and "at
            // 1".
            frustum.SweepLimits = (out double lo, out double hi, object g) => { lo = 0; hi = 1; return DCM3.ParametricType.Bounded; };
            frustum.SweepEvaluator = (out DCM3.Position p, out DCM3.Vector p1, out DCM3.Vector p2, object g, double t) =>
                { app.Told.Add($"at {t}"); p = default; p1 = p2 = default; };
            frustum.SweepDirection = (out DCM3.Vector dir, object g) => dir = new DCM3.Vector(0, 0, 1);
            frustum.SweepNDiscons = g => 2;
            frustum.SweepDisconValues = (object g, out double[] v) => v = values;
            frustum.SweepDisconData = (out DCM3.Position p, out DCM3.Vector p1, out DCM3.Vector p2, object g, int i, double t,
                                       DCM3.DiscontinuitySide side) => { app.Told.Add($"{g} {i} {t} {side}"); p = default; p1 = p2 = default; };
            dcm.Frustum = frustum;

            dcm.Evaluate(Standard);
            // One value now, fewer than the count of two.
            values = new[] { 0.5 };
            dcm.Evaluate(Standard);

            // Sent through IntegrationDebugMessage as type, message and details, on each
            // evaluation whose values do not match the count.
            var message = "Discontinuity Inconsistent number of discontinuities SweepDisconValuesDelegate";
            // In the first evaluation, 0.75 is dropped, leaving 0.25 and 0.5. In the second, the
            // single 0.5 is padded with 0 to two values. For each discontinuity the lower side is
            // asked before the upper. The filter drops the geometry status and underdefined lines.
            Assert.Equal(new[] { "at 0", "at 1", message, "sweep 0 0.25 Lower", "sweep 0 0.25 Upper", "sweep 1 0.5 Lower",
                                 "sweep 1 0.5 Upper", "at 0", "at 1", message, "sweep 0 0.5 Lower", "sweep 0 0.5 Upper",
                                 "sweep 1 0 Lower", "sweep 1 0 Upper" }, app.Told.Where(l => !l.Contains("Unknown") && !l.Contains("defined")));
        }

        [Fact]
        public void AParametricCurveIsRegeneratedBeforeItIsRead()
        {
            var app = new App();
            using var dcm = new DCM3();
            dcm.AddG(new Shape("curve", DCM3.GType.ParametricCurve));
            var frustum = app.Frustum();
            // Logged so the order shows that regeneration comes first.
            frustum.ParametricRegenerate = g => app.Told.Add($"regenerate {g}");
            // Periodic from 1 to 2, so the evaluator is asked at t = 1 and at t = 2.
            frustum.ParametricCurveLimits = (out double lo, out double hi, object g) => { lo = 1; hi = 2; return DCM3.ParametricType.Periodic; };
            frustum.ParametricCurveEvaluator = (out DCM3.Position p, out DCM3.Vector p1, out DCM3.Vector p2, object g, double t) =>
                { app.Told.Add($"at {t}"); p = default; p1 = p2 = default; };
            frustum.ParametricCurvePlanar = (out DCM3.Position p, out DCM3.Vector dir, object g) =>
                { app.Told.Add("planar"); p = default; dir = default; return DCM3.PCurveType.Planar; };
            dcm.Frustum = frustum;

            dcm.Evaluate(Standard);

            // The curve is regenerated first, then both ends are evaluated, then planarity is
            // asked; later lines are not checked.
            Assert.Equal(new[] { "regenerate curve", "at 1", "at 2", "planar" }, app.Told.Take(4));
        }

        [Fact]
        public void DimensionsAreMeasuredByTheirTypeAndSatisfiedWithinTheResolution()
        {
            var app = new App();
            // Linear resolution 1e-6, which decides whether near counts as satisfied.
            using var dcm = new DCM3(1e-6, 100);
            // The plane passes through (0, 0, 1) with the default +Z normal, so the point (1, 2,
            // 3) lies 2 above it.
            Shape point = new Shape("point", DCM3.GType.Point, 1, 2, 3), plane = new Shape("plane", DCM3.GType.Plane, 0, 0, 1);
            // lifted is the plane z = 4, 3 above plane and 1 above point. line runs through (1, 0,
            // 0) along +Z and lies 2 from the point, whose y is 2.
            Shape lifted = new Shape("lifted", DCM3.GType.Plane, 5, 5, 4), line = new Shape("line", DCM3.GType.Line, 1);
            // The circle's axis is +X, at right angles to the line's +Z direction, and its radius
            // is 2.5.
            var circle = new Shape("circle", DCM3.GType.Circle, r: 2.5) { D = new DCM3.Vector(1, 0, 0) };
            foreach (var g in new[] { point, plane, lifted, line, circle })
                dcm.AddG(g);
            // near asks 1.00001 against a measure of 1, a gap of 1e-5. bounded keeps the default
            // value 0, as its limits come from DimensionBounds.
            Dim near = new Dim("near", DCM3.DType.Distance, 1.00001), bounded = new Dim("bounded"), radius = new Dim("radius", DCM3.DType.Radius, 2.5);
            dcm.AddD(new Dim("above", DCM3.DType.Distance, 2), point, plane);
            dcm.AddD(new Dim("between", DCM3.DType.Distance, 3), lifted, plane);
            dcm.AddD(new Dim("off", DCM3.DType.Distance, 2), line, point);
            dcm.AddD(new Dim("angle", DCM3.DType.Angle, Math.PI / 2), line, circle);
            dcm.AddD(near, point, lifted);
            dcm.AddR(radius, circle);
            dcm.AddBoundedD(bounded, point, line);
            var frustum = app.Frustum();
            // Only bounded gets a minimum of 1 and a maximum of 3; its point-to-line measure of 2
            // falls between them.
            frustum.DimensionBounds = (object x, out bool hasMin, out double min, out bool hasMax, out double max) =>
                { hasMin = hasMax = x == bounded; min = 1; max = 3; };
            dcm.Frustum = frustum;

            dcm.Evaluate(Standard);

            foreach (var name in new[] { "above", "between", "off", "angle", "radius", "bounded" })
                Assert.Contains($"{name} Satisfied", app.Told);
            // The gap of 1e-5 exceeds the resolution of 1e-6, so near fails even though it
            // measured 1.
            Assert.Contains("near NotSatisfied", app.Told);
            Assert.Equal(DCM3.MeasuredStatus.Measured, dcm.MeasuredValue(near, out double measured));
            Assert.Equal(1.0, measured, 12);
            // With a resolution of 1e-3, the same gap is within tolerance.
            Assert.Equal(DCM3.SatisfiedStatus.Satisfied, dcm.Satisfied(near, 1e-3, 100));
            // A resolution of 0 is refused rather than compared.
            Assert.Equal(DCM3.SatisfiedStatus.InvalidResolution, dcm.Satisfied(radius, 0, 100));
        }

        [Fact]
        public void HelpAnswersAreAskedForEachGeometryAndKept()
        {
            var app = new App();
            using var dcm = Model(app, out var p1, out var p2, out var d);
            var frustum = app.Frustum();
            // Logged so the order shows that alignment is asked once for the dimension, before any
            // geometry.
            frustum.DimensionAlign = x => { app.Told.Add("align"); return DCM3.Alignment.Align; };
            frustum.DimensionHalfSpace = (x, g) => { app.Told.Add($"half space {g}"); return DCM3.HalfSpace.Positive; };
            // The help point is the geometry's own position, which DimensionPointUpdate then
            // reports back.
            frustum.DimensionPoint = (out DCM3.Position hpt, object x, object g) => { hpt = ((Shape)g).P; return DCM3.HelpPoints.ToHelpPoint; };
            frustum.DimensionPointUpdate = (hpt, x, g) => app.Told.Add($"{g} point {hpt.X} {hpt.Y}");
            // p1 starts at 0.25 and p2 at 0.75; the ellipse callback sees these values as t.
            frustum.DimensionParameter = (x, g) => g == p1 ? 0.25 : 0.75;
            frustum.DimensionParameterUpdate = (t, x, g) => app.Told.Add($"{g} parameter {t}");
            frustum.DimensionParameters = (out double u, out double v, object x, object g) => { u = 1; v = g == p1 ? 2 : 3; };
            // Receives the help parameter by reference; its line names the value it started from.
            frustum.EllipseDimensionParameter = (object x, object g, ref double t) =>
                { app.Told.Add($"{g} ellipse from {t}"); return DCM3.EllipseParameter.Parameter; };
            dcm.Frustum = frustum;

            dcm.Evaluate(Standard);

            // For each geometry in turn, the half space is asked, then the ellipse parameter.
            // After that come the point and parameter updates, again p1 before p2. Status lines
            // and lines about d are filtered out.
            Assert.Equal(new[] { "align", "half space p1", "p1 ellipse from 0.25", "half space p2", "p2 ellipse from 0.75",
                                 "p1 point 0 0", "p1 parameter 0.25", "p2 point 3 4", "p2 parameter 0.75" }, app.Told.Where(l => !l.Contains("Unknown") && !l.StartsWith("d ")));
            // The DCM3 keeps the help values, and they read back as p2's point (3, 4), p1's
            // parameter 0.25, and p2's parameters u 1 and v 3 from DimensionParameters.
            dcm.HelpPoint(p2, d, out var point);
            Assert.Equal((3.0, 4.0), (point.X, point.Y));
            Assert.Equal(0.25, dcm.HelpParameter(p1, d));
            dcm.HelpParameters(p2, d, out double u, out double v);
            Assert.Equal((1.0, 3.0), (u, v));
        }

        [Fact]
        public void EquationsAreWorkedOutFromTheirVariablesAndCoefficients()
        {
            var app = new App();
            using var dcm = Model(app, out var p1, out var p2, out var d);
            // All are Dims with default values; c serves as a coefficient object, not as a node.
            Dim free = new Dim("free"), bound = new Dim("bound"), linear = new Dim("linear"), curved = new Dim("curved"), c = new Dim("c");
            dcm.AddV(free);
            // bound takes its value from d, which is 5.
            dcm.AddV(bound, d);
            // linear's constant is -11.
            dcm.AddE(linear, -11.0);
            // Adds free to linear with the coefficient object c.
            dcm.AddVToE(c, linear, free);
            // A repeated term is refused; the coefficient stays with the first.
            Assert.False(dcm.AddVToE(c, linear, free));
            // A plain number as the coefficient for bound.
            dcm.AddVToE(1.0, linear, bound);
            dcm.AddE(curved);
            dcm.AddVToE(2.0, curved, free);
            var frustum = app.Frustum();
            // Every free variable starts at 2.
            frustum.VariableStartValue = v => 2;
            // c gets 3; any other coefficient object gets NaN.
            frustum.EquationCoefficientValue = (e, v, x) => x == c ? 3 : double.NaN;
            // curved is nonlinear; only its derivative is asked, as its lines show.
            frustum.EquationType = e => e == curved ? DCM3.EType.NonLinearEquation : DCM3.EType.LinearEquation;
            // A residual of 0.5 that never reaches zero keeps curved unsatisfied.
            frustum.EquationResidual = (object e, out double r) => { r = 0.5; return DCM3.EquationStatus.OK; };
            frustum.EquationDerivativeValue = (object e, object v, object x, out double df) =>
                { app.Told.Add($"{e} {v} derivative"); df = 1; return DCM3.EquationStatus.OK; };
            dcm.Frustum = frustum;

            dcm.Evaluate(Standard);

            // free keeps its start value 2 and bound takes d's 5, so 3 × 2 + 1 × 5 − 11 = 0
            // satisfies linear.
            Assert.Equal((2.0, 5.0), (dcm.Value(free), dcm.Value(bound)));
            Assert.Equal(new[] { "linear Unknown Solved", "linear Satisfied" }, app.About("linear"));
            // curved's derivative with respect to free is asked before its statuses are reported.
            Assert.Equal(new[] { "curved free derivative", "curved Unknown NotSolved", "curved NotSatisfied" }, app.About("curved"));
            // With curved unsatisfied, the model as a whole is not satisfied.
            Assert.Equal(DCM3.SatisfiedStatus.NotSatisfied, dcm.ModelSatisfied(false, 1e-8, 1000));
        }
    }
}
