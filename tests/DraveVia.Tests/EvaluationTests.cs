using System;
using System.Collections.Generic;
using System.Linq;
using DraveVia;
using Xunit;

namespace DraveVia.Tests
{
    /// <summary>
    /// A geometry of the test application: what it answers about itself, moved as the solver asks.
    /// </summary>
    internal sealed class Shape
    {
        public readonly string Name;
        public DCM3.GType Type;
        public DCM3.Position P;
        public DCM3.Vector D;
        public double R;

        public Shape(string name, DCM3.GType type, double x, double y, double z, double r = 0)
        {
            Name = name;
            Type = type;
            P = new DCM3.Position(x, y, z);
            D = new DCM3.Vector(0, 0, 1);
            R = r;
        }

        public override string ToString() => Name;
    }

    /// <summary>
    /// A dimension, radius, variable or equation of the test application.
    /// </summary>
    internal sealed class Dim
    {
        public readonly string Name;
        public DCM3.DType Type;
        public double Value;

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
    /// notes what the solver tells it, one line a call.
    /// </summary>
    internal sealed class App
    {
        public readonly List<string> Told = new List<string>();

        public DCM3.FrustumDelegates Frustum()
        {
            return new DCM3.FrustumDelegates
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
                IntegrationDebugMessage = (dcm, type, message, details) => Told.Add($"{type} {details}"),
            };
        }

        private static void Move(Shape g, DCM3.TransformMatrix m)
        {
            double[] p = g.P.ToArray(), d = g.D.ToArray();
            g.P = new DCM3.Position(Row(m, 0, p) + m[0, 3], Row(m, 1, p) + m[1, 3], Row(m, 2, p) + m[2, 3]);
            g.D = new DCM3.Vector(Row(m, 0, d), Row(m, 1, d), Row(m, 2, d));
        }

        private static double Row(DCM3.TransformMatrix m, int i, double[] v) => m[i, 0] * v[0] + m[i, 1] * v[1] + m[i, 2] * v[2];

        /// <summary>What was told about the named object, in order; it is forgotten.</summary>
        public string[] About(string name)
        {
            var lines = Told.Where(l => l.StartsWith(name + " ")).ToArray();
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
        internal static DCM3 Model(App app, out Shape p1, out Shape p2, out Dim d)
        {
            var dcm = new DCM3(1e-8, 1000);
            p1 = new Shape("p1", DCM3.GType.Point, 0, 0, 0);
            p2 = new Shape("p2", DCM3.GType.Point, 3, 4, 0);
            d = new Dim("d", DCM3.DType.Distance, 5);
            dcm.AddG(p1);
            dcm.AddG(p2);
            dcm.AddD(d, p1, p2);
            dcm.Fix(p1);
            dcm.Frustum = app.Frustum();
            return dcm;
        }

        [Fact]
        public void CallbacksAreAskedAboutTheApplicationsOwnObjects()
        {
            var asked = new List<object>();
            var app = new App();
            using var dcm = Model(app, out var p1, out var p2, out var d);
            var frustum = app.Frustum();
            frustum.PointPoint = (out DCM3.Position p, object g) => { asked.Add(g); p = ((Shape)g).P; };
            frustum.DimensionValue = x => { asked.Add(x); return ((Dim)x).Value; };
            dcm.Frustum = frustum;

            dcm.Evaluate(DCM3.EvaluateMode.Standard);

            Assert.Equal(new object[] { p1, p2, d }, asked);
        }

        [Fact]
        public void EvaluationReportsWhatItMeasuredAgainstTheValues()
        {
            var app = new App();
            using var dcm = Model(app, out var p1, out var p2, out var d);
            var p3 = new Shape("p3", DCM3.GType.Point, 0, 0, 2);
            var far = new Dim("far", DCM3.DType.Distance, 3);
            dcm.AddG(p3);
            dcm.AddD(far, p1, p3);

            dcm.Evaluate(DCM3.EvaluateMode.Standard);

            Assert.Equal(new[] { "d Unknown Solved", "d Satisfied" }, app.About("d"));
            Assert.Equal(new[] { "far Unknown NotSolved", "far NotSatisfied" }, app.About("far"));
            Assert.Contains("p1 Unknown Fixed", app.Told);
            Assert.Contains("p2 Unknown NotChanged", app.Told);
            Assert.DoesNotContain(app.Told, l => l.Contains("Underdefined"));
        }

        [Fact]
        public void ReEvaluationReportsOnlyWhatChanged()
        {
            var app = new App();
            using var dcm = Model(app, out var p1, out var p2, out var d);
            Assert.Equal(DCM3.SolveType.Full, dcm.NextReEvaluateType());
            dcm.Evaluate(DCM3.EvaluateMode.Standard);
            app.Told.Clear();
            d.Value = 4;

            Assert.Equal(DCM3.SolveType.Incremental, dcm.ReEvaluate());

            Assert.Equal(new[] { "d Solved NotSolved", "d NotSatisfied" }, app.Told);
            dcm.AddG(new Shape("p3", DCM3.GType.Point, 1, 1, 1));
            Assert.Equal(DCM3.SolveType.Full, dcm.NextReEvaluateType(null, DCM3.EvaluateMode.Standard));
            Assert.Equal(DCM3.SolveType.Full, dcm.ReEvaluate(new object[] { p2 }));
            Assert.Equal(new[] { "p3 Unknown NotChanged", "p3 0 PositionUnderdefined" }, app.About("p3"));
        }

        [Fact]
        public void AnAnswerOfNowStopsTheEvaluationWithNothingChanged()
        {
            var app = new App();
            using var dcm = Model(app, out var p1, out var p2, out var d);
            var frustum = app.Frustum();
            frustum.AbortContinue = (x, code) => DCM3.AbortResponse.Now;
            frustum.AbortStop = (x, code) => { app.Told.Add("stop"); return DCM3.AbortResponse.Later; };
            dcm.Frustum = frustum;

            dcm.Evaluate(DCM3.EvaluateMode.Standard);

            Assert.Empty(app.Told);
            Assert.Equal(DCM3.DNodeStatus.Unknown, dcm.StatusD(d));
            frustum.AbortContinue = (x, code) => DCM3.AbortResponse.Later;
            dcm.Frustum = frustum;
            dcm.Evaluate(DCM3.EvaluateMode.Standard);
            Assert.Equal(DCM3.DNodeStatus.Solved, dcm.StatusD(d));
            Assert.Equal("stop", app.Told.Last());
        }

        [Fact]
        public void AMissingCallbackIsReportedOnceAnEvaluation()
        {
            var app = new App();
            using var dcm = Model(app, out var p1, out var p2, out var d);
            var frustum = app.Frustum();
            frustum.PointPoint = null;
            dcm.Frustum = frustum;

            dcm.Evaluate(DCM3.EvaluateMode.Standard);

            Assert.Single(app.Told, "UnregisteredFrustumFunction point_point");
            Assert.Contains("d NotSatisfied", app.Told);
            Assert.Equal(DCM3.MeasuredStatus.CannotMeasure, dcm.MeasuredValue(d, out _));
        }

        [Fact]
        public void TasksReadTheGeometryThroughRunSingleTask()
        {
            var app = new App();
            using var dcm = Model(app, out var p1, out var p2, out var d);
            var frustum = app.Frustum();
            var read = new List<string>();
            bool inTask = false;
            DCM3.TaskManager manager = null;
            frustum.PointPoint = (out DCM3.Position p, object g) => { read.Add($"{g} {inTask}"); p = ((Shape)g).P; };
            frustum.RunMultipleTasks = (x, tasks) =>
            {
                manager = tasks;
                inTask = true;
                Assert.Equal(DCM3.TaskOutcome.OK, tasks.RunSingleTask(1));
                Assert.Equal(DCM3.TaskOutcome.OK, x.RunSingleTask(tasks, 0));
                Assert.Equal(DCM3.TaskOutcome.Invalid, tasks.RunSingleTask(2));
                inTask = false;
                return DCM3.FOutcome.OK;
            };
            dcm.Frustum = frustum;

            dcm.Evaluate(DCM3.EvaluateMode.Standard);

            Assert.Equal(2, manager.NumberOfTasks);
            Assert.Equal(new[] { "p2 True", "p1 True" }, read);
            Assert.Contains("d Satisfied", app.Told);
            Assert.Equal(DCM3.TaskOutcome.Invalid, manager.RunSingleTask(0));
        }

        [Fact]
        public void TasksTheApplicationLeavesUndoneAreRunByTheSolver()
        {
            var app = new App();
            using var dcm = Model(app, out var p1, out var p2, out var d);
            var frustum = app.Frustum();
            frustum.RunMultipleTasks = (x, tasks) => DCM3.FOutcome.NotImplemented;
            dcm.Frustum = frustum;

            dcm.Evaluate(DCM3.EvaluateMode.Standard);

            Assert.Contains("d Satisfied", app.Told);
        }

        [Fact]
        public void DiscontinuityValuesOfAnotherCountAreResizedToTheCountAndReported()
        {
            var app = new App();
            using var dcm = new DCM3();
            var sweep = new Shape("sweep", DCM3.GType.SweepSurface, 0, 0, 0);
            dcm.AddG(sweep);
            var frustum = app.Frustum();
            var told = new List<string>();
            frustum.SweepLimits = (out double lo, out double hi, object g) => { lo = 0; hi = 1; return DCM3.ParametricType.Bounded; };
            frustum.SweepEvaluator = (out DCM3.Position p, out DCM3.Vector p1, out DCM3.Vector p2, object g, double t) =>
            {
                told.Add($"at {t}");
                p = new DCM3.Position(t, 0, 0);
                p1 = p2 = new DCM3.Vector(1, 0, 0);
            };
            frustum.SweepDirection = (out DCM3.Vector dir, object g) => dir = new DCM3.Vector(0, 0, 1);
            frustum.SweepNDiscons = g => 2;
            double[] values = { 0.25, 0.5, 0.75 };
            frustum.SweepDisconValues = (object g, out double[] v) => v = values;
            frustum.SweepDisconData = (out DCM3.Position p, out DCM3.Vector p1, out DCM3.Vector p2, object g, int i, double t,
                                       DCM3.DiscontinuitySide side) =>
            {
                told.Add($"{g} {i} {t} {side}");
                p = default;
                p1 = p2 = default;
            };
            frustum.IntegrationDebugMessage = (x, type, message, details) => told.Add($"{type} {message}");
            dcm.Frustum = frustum;

            dcm.Evaluate(DCM3.EvaluateMode.Standard);
            values = new[] { 0.5 };
            dcm.Evaluate(DCM3.EvaluateMode.Standard);

            var message = "Discontinuity Inconsistent number of discontinuities";
            Assert.Equal(new[] { "at 0", "at 1", message, "sweep 0 0.25 Lower", "sweep 0 0.25 Upper", "sweep 1 0.5 Lower",
                                 "sweep 1 0.5 Upper", "at 0", "at 1", message, "sweep 0 0.5 Lower", "sweep 0 0.5 Upper",
                                 "sweep 1 0 Lower", "sweep 1 0 Upper" }, told);
        }

        [Fact]
        public void ParametricGeometryIsRegeneratedBeforeItIsRead()
        {
            var app = new App();
            using var dcm = new DCM3();
            var curve = new Shape("curve", DCM3.GType.ParametricCurve, 0, 0, 0);
            var surface = new Shape("surface", DCM3.GType.ParametricSurface, 0, 0, 0);
            dcm.AddG(curve);
            dcm.AddG(surface);
            var frustum = app.Frustum();
            var told = new List<string>();
            frustum.ParametricRegenerate = g => told.Add($"regenerate {g}");
            frustum.ParametricCurveLimits = (out double lo, out double hi, object g) => { lo = 1; hi = 2; return DCM3.ParametricType.Periodic; };
            frustum.ParametricCurveEvaluator = (out DCM3.Position p, out DCM3.Vector p1, out DCM3.Vector p2, object g, double t) =>
            {
                told.Add($"{g} at {t}");
                p = default;
                p1 = p2 = default;
            };
            frustum.PCurveNDiscons = g => 1;
            frustum.PCurveDisconValues = (object g, out double[] v) => v = new[] { 1.5 };
            frustum.PCurveDisconData = (out DCM3.Position p, out DCM3.Vector p1, out DCM3.Vector p2, object g, int i, double t,
                                        DCM3.DiscontinuitySide side) =>
            {
                told.Add($"{g} {i} {t} {side}");
                p = default;
                p1 = p2 = default;
            };
            frustum.ParametricCurvePlanar = (out DCM3.Position p, out DCM3.Vector dir, object g) =>
            {
                told.Add($"planar {g}");
                p = default;
                dir = new DCM3.Vector(0, 0, 1);
                return DCM3.PCurveType.Planar;
            };
            frustum.ParametricSurfaceLimits = (out DCM3.ParametricType ut, out double u0, out double u1, out DCM3.ParametricType vt,
                                               out double v0, out double v1, object g) =>
            {
                ut = vt = DCM3.ParametricType.Bounded;
                u0 = v0 = 0;
                u1 = v1 = 1;
            };
            frustum.ParametricSurfaceEvaluator = (out DCM3.Position q, out DCM3.Vector qu, out DCM3.Vector qv, out DCM3.Vector quu,
                                                  out DCM3.Vector quv, out DCM3.Vector qvv, object g, double u, double v) =>
            {
                told.Add($"{g} at {u} {v}");
                q = default;
                qu = qv = quu = quv = qvv = default;
            };
            frustum.PSurfNDiscons = (object g, out int nu, out int nv) => { nu = 0; nv = 1; };
            frustum.PSurfDisconValues = (object g, out double[] u, out double[] v) => { u = new double[0]; v = new[] { 0.5 }; };
            frustum.PSurfDisconData = (out DCM3.Position p, out DCM3.Vector pu, out DCM3.Vector pv, out DCM3.Vector puu,
                                       out DCM3.Vector puv, out DCM3.Vector pvv, object g, int i, int j, double u, double v,
                                       DCM3.DiscontinuitySide us, DCM3.DiscontinuitySide vs) =>
            {
                told.Add($"{g} {j} {v} {vs}");
                p = default;
                pu = pv = puu = puv = pvv = default;
            };
            dcm.Frustum = frustum;

            dcm.Evaluate(DCM3.EvaluateMode.Standard);

            Assert.Equal(new[] { "regenerate curve", "curve at 1", "curve at 2", "curve 0 1.5 Lower", "curve 0 1.5 Upper",
                                 "planar curve", "regenerate surface", "surface at 0 0", "surface at 1 1", "surface 0 0.5 Lower",
                                 "surface 0 0.5 Upper" }, told);
        }

        [Fact]
        public void DimensionsAreMeasuredByTheirTypeAndSatisfiedWithinTheResolution()
        {
            var app = new App();
            using var dcm = new DCM3(1e-6, 100);
            var point = new Shape("point", DCM3.GType.Point, 1, 2, 3);
            var plane = new Shape("plane", DCM3.GType.Plane, 0, 0, 1);
            var lifted = new Shape("lifted", DCM3.GType.Plane, 5, 5, 4);
            var line = new Shape("line", DCM3.GType.Line, 1, 0, 0) { D = new DCM3.Vector(0, 0, 2) };
            var circle = new Shape("circle", DCM3.GType.Circle, 0, 0, 0, 2.5) { D = new DCM3.Vector(1, 0, 0) };
            var bounded = new Dim("bounded");
            var dims = new[]
            {
                (new Dim("above", DCM3.DType.Distance, 2), point, plane),
                (new Dim("between", DCM3.DType.Distance, 3), lifted, plane),
                (new Dim("off", DCM3.DType.Distance, 2), line, point),
                (new Dim("angle", DCM3.DType.Angle, Math.PI / 2), line, circle),
                (new Dim("near", DCM3.DType.Distance, 1.00001), point, lifted),
            };
            foreach (var g in new[] { point, plane, lifted, line, circle })
                dcm.AddG(g);
            foreach (var (dim, g1, g2) in dims)
                dcm.AddD(dim, g1, g2);
            var radius = new Dim("radius", DCM3.DType.Radius, 2.5);
            dcm.AddR(radius, circle);
            dcm.AddBoundedD(bounded, point, line);
            var frustum = app.Frustum();
            frustum.DimensionBounds = (object x, out bool hasMin, out double min, out bool hasMax, out double max) =>
            {
                hasMin = hasMax = x == bounded;
                min = 1;
                max = 3;
            };
            dcm.Frustum = frustum;

            dcm.Evaluate(DCM3.EvaluateMode.Standard);

            foreach (var name in new[] { "above", "between", "off", "angle", "radius", "bounded" })
                Assert.Contains($"{name} Satisfied", app.Told);
            Assert.Contains("near NotSatisfied", app.Told);
            Assert.Equal(DCM3.MeasuredStatus.Measured, dcm.MeasuredValue(dims[4].Item1, out double measured));
            Assert.Equal(1.0, measured, 12);
            Assert.Equal(DCM3.SatisfiedStatus.Satisfied, dcm.Satisfied(dims[4].Item1, 1e-3, 100));
            Assert.Equal(DCM3.SatisfiedStatus.InvalidResolution, dcm.Satisfied(radius, 0, 100));
        }

        [Fact]
        public void DimensionCallbacksAreAskedOnceAboutEachGeometryAndTheHelpAnswersKept()
        {
            var app = new App();
            using var dcm = Model(app, out var p1, out var p2, out var d);
            var frustum = app.Frustum();
            var told = new List<string>();
            frustum.DimensionAlign = x => { told.Add("align"); return DCM3.Alignment.Align; };
            frustum.TangentAlignment = x => { told.Add("tangent"); return DCM3.TanAlignment.Free; };
            frustum.DimensionSurfaceOrientation = x => { told.Add("orientation"); return DCM3.SurfaceOrientation.Align; };
            frustum.DimensionRigid = x => { told.Add("rigid"); return DCM3.DRigidity.NonRigid; };
            frustum.DirectedDistance = (object x, ref DCM3.Vector dir, ref object g) => { told.Add("directed"); return DCM3.DirectedType.NotDirected; };
            frustum.PatternMultipliers = (object x, int n, out DCM3.PatternMultipliers m) => { told.Add($"multipliers {n}"); m = new DCM3.PatternMultipliers(1); };
            frustum.DimensionHalfSpace = (x, g) => { told.Add($"half space {g}"); return DCM3.HalfSpace.Positive; };
            frustum.EqualRadiusType = (x, g) => { told.Add($"equal radius {g}"); return DCM3.DType.Radius; };
            frustum.DimensionToComponent = (x, g) => { told.Add($"to {g}"); return DCM3.DimensionTo.CentrePoint; };
            frustum.EllipseDimensionParameter = (object x, object g, ref double t) => { told.Add($"ellipse {g}"); return DCM3.EllipseParameter.Parameter; };
            frustum.DimensionPoint = (out DCM3.Position hpt, object x, object g) => { hpt = ((Shape)g).P; return DCM3.HelpPoints.ToHelpPoint; };
            frustum.DimensionPointUpdate = (hpt, x, g) => told.Add($"{x} {g} point {hpt.X} {hpt.Y}");
            frustum.DimensionParameter = (x, g) => g == p1 ? 0.25 : 0.75;
            frustum.DimensionParameterUpdate = (t, x, g) => told.Add($"{x} {g} parameter {t}");
            frustum.DimensionParameters = (out double u, out double v, object x, object g) => { u = 1; v = g == p1 ? 2 : 3; };
            frustum.DimensionParametersUpdate = (u, v, x, g) => told.Add($"{x} {g} parameters {u} {v}");
            dcm.Frustum = frustum;

            dcm.Evaluate(DCM3.EvaluateMode.Standard);

            Assert.Equal(new[] { "align", "tangent", "orientation", "rigid", "directed", "multipliers 3", "to p1", "half space p1",
                                 "equal radius p1", "ellipse p1", "to p2", "half space p2", "equal radius p2", "ellipse p2",
                                 "d p1 point 0 0", "d p1 parameter 0.25", "d p1 parameters 1 2", "d p2 point 3 4",
                                 "d p2 parameter 0.75", "d p2 parameters 1 3" }, told);
            dcm.HelpPoint(p2, d, out var point);
            Assert.Equal((3.0, 4.0), (point.X, point.Y));
            Assert.Equal(0.25, dcm.HelpParameter(p1, d));
            dcm.HelpParameters(p2, d, out double hu, out double hv);
            Assert.Equal((1.0, 3.0), (hu, hv));
        }

        [Fact]
        public void EquationsAreWorkedOutFromTheirVariablesAndCoefficients()
        {
            var app = new App();
            using var dcm = Model(app, out var p1, out var p2, out var d);
            Dim free = new Dim("free"), bound = new Dim("bound"), linear = new Dim("linear"), curved = new Dim("curved");
            var coefficient = new Dim("coefficient");
            dcm.AddV(free);
            dcm.AddV(bound, d);
            dcm.AddE(linear, -11.0);
            dcm.AddVToE(coefficient, linear, free);
            dcm.AddVToE(1.0, linear, bound);
            dcm.AddE(curved);
            dcm.AddVToE(2.0, curved, free);
            var frustum = app.Frustum();
            var derivatives = new List<string>();
            frustum.VariableStartValue = v => 2;
            frustum.EquationCoefficientValue = (e, v, c) => c == coefficient ? 3 : double.NaN;
            frustum.EquationType = e => e == curved ? DCM3.EType.NonLinearEquation : DCM3.EType.LinearEquation;
            frustum.EquationResidual = (object e, out double r) => { r = 0.5; return DCM3.EquationStatus.OK; };
            frustum.EquationDerivativeValue = (object e, object v, object c, out double df) => { derivatives.Add($"{e} {v}"); df = 1; return DCM3.EquationStatus.OK; };
            dcm.Frustum = frustum;

            dcm.Evaluate(DCM3.EvaluateMode.Standard);

            Assert.Equal(2.0, dcm.Value(free));
            Assert.Equal(5.0, dcm.Value(bound));
            Assert.Equal(new[] { "linear Unknown Solved", "linear Satisfied" }, app.About("linear"));
            Assert.Equal(new[] { "curved Unknown NotSolved", "curved NotSatisfied" }, app.About("curved"));
            Assert.Equal(new[] { "curved free" }, derivatives);
            Assert.Equal(DCM3.SatisfiedStatus.NotSatisfied, dcm.ModelSatisfied(false, 1e-8, 1000));
            Assert.Equal(DCM3.SatisfiedStatus.Satisfied, dcm.Satisfied(curved, 1, 1000));
        }
    }
}
