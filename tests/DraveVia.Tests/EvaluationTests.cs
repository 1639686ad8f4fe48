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
    }
}
