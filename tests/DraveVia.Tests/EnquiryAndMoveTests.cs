/*
 * Exercises DCM3 enquiries and drags on models built mostly by EvaluationTests.Model, which gives
 * two geometries p1 and p2 and a dimension d, while the App records in app.Told what the solver
 * tells the application. Each test evaluates first, then either reads status, balance, region and
 * transform enquiries, or drives DynamicEvaluate and MoveAndEvaluate and compares shape positions
 * and Told lines. The enquiry test needs its order: Reset comes after the evaluated answers,
 * because every enquiry after it reports that nothing has been evaluated. Positions are compared
 * after rounding, so tiny floating error from matrix products does not break tuple equality.
 */
using System;
using System.Linq;
using DraveVia;
using Xunit;

namespace DraveVia.Tests
{
    /// <summary>
    /// Enquiries after an evaluation on the solver stand-in, and the moves that hand a change to
    /// the application, keep it and evaluate.
    /// </summary>
    public class EnquiryAndMoveTests
    {
        private static readonly DCM3.EvaluateMode Standard = DCM3.EvaluateMode.Standard;
        /// <summary>
        /// The drag mode and option are the same in every DynamicEvaluate call, so the drags differ
        /// only in their geometry, transformations and targets.
        /// </summary>
        private const DCM3.DragMode Drag = DCM3.DragMode.MinimumMove;
        private const DCM3.DragOption Specific = DCM3.DragOption.Specific;

        /// <summary>
        /// Builds a 3x4 matrix row by row: identity rotation with the translation in the last
        /// column. For example, Translation(-3, 1, 0) puts -3 at mat[0,3] and 1 at mat[1,3], which
        /// the drag test reads back from Transform.
        /// </summary>
        private static DCM3.TransformMatrix Translation(double x, double y, double z) =>
            new DCM3.TransformMatrix(1, 0, 0, x, 0, 1, 0, y, 0, 0, 1, z);

        /// <summary>
        /// Rounds each coordinate to nine decimals, so a computed 4.9999999999 still equals 5.0 in
        /// the tuple assertions.
        /// </summary>
        private static (double, double, double) At(Shape g) => (Math.Round(g.P.X, 9), Math.Round(g.P.Y, 9), Math.Round(g.P.Z, 9));

        /// <summary>
        /// Wraps UnderdefinedDOF and keeps only its first and third out values, the rotation and
        /// translation counts. Every other out value is discarded.
        /// </summary>
        private static DCM3.DOFResultStatus Freedoms(DCM3 dcm, object g, out int rotations, out int translations) =>
            dcm.UnderdefinedDOF(g, out rotations, out _, out translations, out _, out _, out _, out _, out _, out _, out _,
                                out _, out _, out _, out _, out _, out _);

        [Fact]
        public void EnquiriesAnswerFromTheLastEvaluationAndNotEvaluatedWithoutOne()
        {
            var app = new App();
            using var dcm = EvaluationTests.Model(app, out var p1, out var p2, out var d);
            // lone is added with no dimension, so after evaluation it reports its position
            // underdefined, with three rotations and three translations free.
            var lone = new Shape("lone", DCM3.GType.Point, 9, 9, 9);
            dcm.AddG(lone);
            dcm.Evaluate(Standard);

            Assert.Equal((DCM3.GNodeStatus.Fixed, DCM3.GNodeStatus.NotChanged), (dcm.StatusG(p1), dcm.StatusG(p2)));
            Assert.Equal(DCM3.DNodeStatus.Solved, dcm.StatusD(d));
            Assert.Equal(DCM3.UnderdefinedGStatus.PositionUnderdefined, dcm.UnderdefinedStatus(lone));
            // A status of zero means p2 has no underdefined flag set, unlike lone.
            Assert.Equal((DCM3.UnderdefinedGStatus)0, dcm.UnderdefinedStatus(p2));
            Assert.Equal(DCM3.ConsbalStatus.Completed, dcm.ConstraintBalance(out int dof, out int constraints, out int rigid));
            Assert.Equal((6, 1, 0), (dof, constraints, rigid));
            Assert.Equal((DCM3.RigidityInfo.RigidToFixed, DCM3.RigidityInfo.NotRigid), (dcm.RigidityStatus(p1), dcm.RigidityStatus(p2)));
            // p1 and p2 share transform group 1, while lone, linked to nothing, is in group 3.
            Assert.Equal(new[] { 1, 1, 3 }, new[] { p1, p2, lone }.Select(g => { dcm.TransformGroup(g, out int group); return group; }));
            Assert.Equal(DCM3.DOFResultStatus.Succeed, Freedoms(dcm, lone, out int rotations, out int translations));
            Assert.Equal((3, 3), (rotations, translations));
            // Asking for p2's freedoms gives Unknown, even though lone's count succeeds.
            Assert.Equal(DCM3.DOFResultStatus.Unknown, Freedoms(dcm, p2, out _, out _));
            Assert.Equal(DCM3.SatisfiedStatus.Satisfied, dcm.ModelSatisfied(false, 1e-8, 1000));

            // Reset discards the evaluation. The checks below expect each enquiry to give its
            // not-evaluated answer instead of stale results. This includes Check, which is given a
            // probe dimension that was never added.
            dcm.Reset();

            Assert.Equal((DCM3.GNodeStatus.Unknown, DCM3.DNodeStatus.Unknown), (dcm.StatusG(p1), dcm.StatusD(d)));
            Assert.Equal(DCM3.SatisfiedStatus.NotChecked, dcm.Satisfied(d, 1e-8, 1000));
            Assert.Equal(DCM3.SatisfiedStatus.NotChecked, dcm.ModelSatisfied(true, 1e-8, 1000));
            Assert.Equal(DCM3.ConsbalStatus.NotEvaluated, dcm.ConstraintBalance(out _, out _, out _));
            Assert.Equal(DCM3.OverdefinedRegionsReturn.NotEvaluated, dcm.OverdefinedRegions(out _));
            Assert.Equal(DCM3.RigidityInfo.NotEvaluated, dcm.RigidityStatus(p1));
            Assert.Equal(DCM3.Outcome.Failed, dcm.TransformGroup(p1, out _));
            Assert.Equal(DCM3.MeasuredStatus.CannotMeasure, dcm.MeasuredValue(d, out _));
            Assert.Equal(DCM3.DOFResultStatus.NotEvaluated, Freedoms(dcm, lone, out _, out _));
            Assert.Equal(DCM3.CheckResult.NotEvaluated, dcm.Check(new Dim("probe"), p1, p2));
            Assert.Equal(DCM3.ChiralityStatus.NotEvaluated, dcm.EnquireChirality(p2, out _, out _));
        }

        [Fact]
        public void TwoDimensionsOnOnePairOfGeometryFormAnOverdefinedRegion()
        {
            var app = new App();
            using var dcm = EvaluationTests.Model(app, out var p1, out var p2, out var d);
            // again repeats a distance of 5 on the same pair, given in reverse order. info is
            // added as an info dimension, so it is expected to stay out of the overdefined region.
            Dim again = new Dim("again", DCM3.DType.Distance, 5), info = new Dim("info");
            dcm.AddD(again, p2, p1);
            dcm.AddInfoD(info, p1, p2);
            var frustum = app.Frustum();
            // The frustum answers CentrePoint for p1 and Exterior for any other geometry. The
            // piece for again reports exactly these two answers.
            frustum.DimensionToComponent = (x, g) => g == p1 ? DCM3.DimensionTo.CentrePoint : DCM3.DimensionTo.Exterior;
            dcm.Frustum = frustum;

            dcm.Evaluate(Standard);

            Assert.Equal(DCM3.OverdefinedRegionsReturn.OverDefined, dcm.OverdefinedRegions(out int regions));
            Assert.Equal(1, regions);
            Assert.Equal(DCM3.OverdefinedDStatus.OtherOverdefined, dcm.OverdefinedStatus(again));
            Assert.Equal((DCM3.OverdefinedDStatus)0, dcm.OverdefinedStatus(info));
            // The one region holds two pieces, d then again. Index 1 returns zero pieces because
            // there is no second region.
            Assert.Equal(2, dcm.GetOverdefinedRegion(0, out var type, out var pieces));
            Assert.Equal(DCM3.OverdefinedRegionType.General, type);
            Assert.Equal(new object[] { d, again }, pieces.Select(p => p.Dim));
            Assert.Equal((p2, DCM3.DimensionTo.Exterior, p1, DCM3.DimensionTo.CentrePoint),
                         (pieces[1].Geom1, pieces[1].Geom1DimTo, pieces[1].Geom2, pieces[1].Geom2DimTo));
            // A piece's ID fetches the same list of pieces through GetPieces.
            Assert.Equal(2, dcm.GetPieces(pieces[1].ID, out var same));
            Assert.Equal(pieces, same);
            Assert.Equal(0, dcm.GetOverdefinedRegion(1, out _, out _));
        }

        [Fact]
        public void ADragHandsTheMatrixToTheApplicationAndTransformReadsItBack()
        {
            var app = new App();
            using var dcm = EvaluationTests.Model(app, out var p1, out var p2, out var d);
            dcm.Evaluate(Standard);
            // Told is cleared so that only the drag's own callbacks are compared.
            app.Told.Clear();

            // p2 starts at (3,4,0), where the undo below returns it. Translating it by (-3,1,0)
            // gives (0,5,0), and the application is told once, as "transform p2".
            var type = dcm.DynamicEvaluate(new object[] { p2 }, Translation(-3, 1, 0), out var res, DCM3.DragTransformation.Translation, Drag, Specific);

            Assert.Equal((DCM3.SolveType.Incremental, DCM3.DragResult.Succeeded), (type, res));
            Assert.Equal(new[] { "transform p2" }, app.Told);
            Assert.Equal((0.0, 5.0, 0.0), At(p2));
            Assert.Equal(DCM3.TransformStatus.NonIdentityTransformMatrix, dcm.Transform(p2, out var mat));
            Assert.Equal((-3.0, 1.0), (mat[0, 3], mat[1, 3]));
            // Undoing to Previous restores (3,4,0), after which Transform reports status zero for
            // p2.
            dcm.UndoEvaluation(DCM3.UndoMode.Previous);
            Assert.Equal((3.0, 4.0, 0.0), At(p2));
            Assert.Equal((DCM3.TransformStatus)0, dcm.Transform(p2, out _, out _, out _));
            app.Told.Clear();
            // Dragging p1 and p2 together with a General transformation fails, yet the application
            // is still told of one transform of p2. Undo to Initial then restores p2.
            dcm.DynamicEvaluate(new object[] { p1, p2 }, Translation(1, 0, 0), out res, DCM3.DragTransformation.General, Drag, Specific);
            Assert.Equal(DCM3.DragResult.Failed, res);
            Assert.Equal(new[] { "transform p2" }, app.Told.Where(l => l.StartsWith("transform")));
            dcm.UndoEvaluation(DCM3.UndoMode.Initial);
            Assert.Equal((3.0, 4.0, 0.0), At(p2));
        }

        [Fact]
        public void EachDragHandsTheApplicationTheMatrixOrValueItsTransformationSays()
        {
            var app = new App();
            using var dcm = EvaluationTests.Model(app, out var p1, out var p2, out var d);
            Shape torus = new Shape("torus", DCM3.GType.Torus), cone = new Shape("cone", DCM3.GType.Cone), axis = new Shape("axis", DCM3.GType.Line);
            var along = new Dim("along");
            foreach (var g in new[] { torus, cone, axis })
                dcm.AddG(g);
            // along is a parameter node on axis. The AlongCurve drag below moves it, which the
            // application is told as "along 0.75".
            dcm.ParameterNode(along, axis, null);
            var frustum = app.Frustum();
            // The torus has minor radius 1 and the cone a half angle of 45 degrees, since sin and
            // cos are both the square root of 0.5. So dragging them to 1.5 and 0.5 leaves offsets
            // of 0.5 and 0.5 - pi/4.
            frustum.TorusData = (object g, out DCM3.Position c, out DCM3.Vector ax, out double major, out double minor, out DCM3.TorusType t) =>
                { c = default; ax = new DCM3.Vector(0, 0, 1); major = 5; minor = 1; t = DCM3.TorusType.Whole; };
            frustum.ConeData = (object g, out DCM3.Position p, out DCM3.Vector dir, out double r, out double sin, out double cos) =>
                { p = default; dir = new DCM3.Vector(0, 0, 1); r = 0; sin = cos = Math.Sqrt(0.5); };
            frustum.SetMinorRadius = (r, g) => app.Told.Add($"minor {g} {r}");
            frustum.SetHalfAngle = (a, g) => app.Told.Add($"half angle {g} {a}");
            frustum.VariableNewValue = (v, x) => app.Told.Add($"{x} {v}");
            dcm.Frustum = frustum;
            dcm.Evaluate(Standard);
            app.Told.Clear();

            // Four overloads are used in turn. The first translates p2 up by 1, and the second
            // changes the torus and cone and translates p2 down by 1. The third drags p2 by 2.0
            // along axis, and the fourth turns p2 a quarter about axis and moves along to 0.75.
            dcm.DynamicEvaluate(new object[] { p2 }, null, new[] { Translation(0, 0, 1) }, out var res1, DCM3.DragTransformation.Translation, Drag, Specific);
            dcm.DynamicEvaluate(new object[] { torus, cone, p2 }, null, new DCM3.TransformMatrix?[] { null, null, Translation(0, 0, -1) },
                                new[] { 1.5, 0.5, 0 }, out var res2,
                                new[] { DCM3.DragTransformation.MinorRadius, DCM3.DragTransformation.HalfAngle, DCM3.DragTransformation.Translation },
                                Drag, Specific);
            dcm.DynamicEvaluate(new object[] { p2 }, new object[] { axis }, new[] { 2.0 }, new[] { DCM3.DragTransformation.Translation },
                                new[] { Specific }, out var res3, Drag);
            dcm.DynamicEvaluate(new object[] { p2, axis }, new object[] { axis, null }, new[] { Math.PI / 2, 0 }, new object[] { null, along },
                                new[] { 0, 0.75 }, new[] { DCM3.DragTransformation.AxialRotation, DCM3.DragTransformation.AlongCurve },
                                new[] { Specific, Specific }, out var res4, Drag);

            Assert.Equal(new[] { DCM3.DragResult.Succeeded }, new[] { res1, res2, res3, res4 }.Distinct());
            // Lines beginning "d " are d's status reports and are filtered out.
            Assert.Equal(new[] { "transform p2", "minor torus 1.5", "half angle cone 0.5", "transform p2", "transform p2", "transform p2",
                                 "along 0.75" }, app.Told.Where(l => !l.StartsWith("d ")));
            // The up and down moves cancel and the 2.0 along the axis leaves z at 2, while the
            // quarter turn takes (3,4) to (-4,3).
            Assert.Equal((-4.0, 3.0, 2.0), At(p2));
            Assert.Equal(DCM3.TransformStatus.NonZeroMinorRadiusOffset, dcm.Transform(torus, out _, out _, out double minorOffset));
            Assert.Equal(0.5, minorOffset, 12);
            Assert.Equal(DCM3.TransformStatus.NonZeroHalfAngleOffset, dcm.Transform(cone, out _, out double halfAngleOffset, out _));
            Assert.Equal(0.5 - Math.PI / 4, halfAngleOffset, 12);
        }

        [Fact]
        public void ARayDragMovesThePointOfTheGeometryOntoTheRay()
        {
            var app = new App();
            using var dcm = EvaluationTests.Model(app, out var p1, out var p2, out _);
            var p3 = new Shape("p3", DCM3.GType.Point, 1, 1, 1);
            dcm.AddG(p3);

            // The ray starts at (0,5,5) with direction (0,0,2). p2 lands at (0,5,0), which lies on
            // that line, and the solve is Full with d reported Satisfied.
            var type = dcm.DynamicEvaluate(p2, new DCM3.Position(0, 5, 5), new DCM3.Vector(0, 0, 2), out var res, Drag, Specific);

            Assert.Equal((DCM3.SolveType.Full, DCM3.DragResult.Succeeded), (type, res));
            Assert.Equal((0.0, 5.0, 0.0), At(p2));
            Assert.Contains("d Satisfied", app.Told);
            // Dragging p1 and p3 onto the x axis returns Failed, yet p3, created at (1,1,1), reads
            // back as (1,0,0).
            dcm.DynamicEvaluate(new object[] { p1, p3 }, new DCM3.Position(0, 0, 0), new DCM3.Vector(1, 0, 0), out res, Drag, Specific);
            Assert.Equal(DCM3.DragResult.Failed, res);
            Assert.Equal((1.0, 0.0, 0.0), At(p3));
        }

        [Fact]
        public void MoveAndEvaluateHandsOnEachChangeWithItsOutcome()
        {
            var app = new App();
            using var dcm = EvaluationTests.Model(app, out var p1, out var p2, out var d);
            // The circle starts with radius 2 and the pattern with value 10, both held in R.
            Shape circle = new Shape("circle", DCM3.GType.Circle, r: 2), pattern = new Shape("pattern", DCM3.GType.LinearPattern, r: 10);
            dcm.AddG(circle);
            dcm.AddG(pattern);
            var frustum = app.Frustum();
            // The pattern value is read from the shape's R, so the store in PatternNewValue makes
            // PatternValue report 12 afterwards.
            frustum.PatternData = (object g, out double value, out DCM3.Vector dir, out DCM3.Position p) =>
                { value = ((Shape)g).R; dir = new DCM3.Vector(2, 0, 0); p = default; };
            frustum.PatternNewValue = (v, g) => { app.Told.Add($"{g} {v}"); ((Shape)g).R = v; };
            dcm.Frustum = frustum;
            dcm.Evaluate(Standard);
            app.Told.Clear();

            // There are three changes: circle radius 3, pattern value 12, and p1 with a null
            // matrix. The first two solve exactly and p1's fails, so the overall outcome is
            // Failed.
            var outcome = dcm.MoveAndEvaluate(new object[] { circle, pattern, p1 }, new DCM3.TransformMatrix?[3], new[] { 3, 12.0, 0 },
                                              new[] { DCM3.MoveEvalChange.Radius, DCM3.MoveEvalChange.PatternValue, DCM3.MoveEvalChange.Transform },
                                              DCM3.MoveEvalMode.Standard, out var outcomes);

            Assert.Equal(DCM3.MAndEOutcome.Failed, outcome);
            Assert.Equal(new[] { DCM3.MAndEOutcome.SolvedExactly, DCM3.MAndEOutcome.SolvedExactly, DCM3.MAndEOutcome.Failed }, outcomes);
            Assert.Equal(new[] { "radius circle 3", "pattern 12" }, app.Told.Where(l => !l.Contains("Unknown")));
            // The radius offset is the new 3 minus the old 2.
            Assert.Equal(DCM3.TransformStatus.NonZeroRadiusOffset, dcm.Transform(circle, out _, out double offset, out _));
            Assert.Equal(1.0, offset);
            Assert.Equal(12.0, dcm.PatternValue(pattern));
            Assert.Equal(DCM3.TransformStatus.NonIdentityTransformMatrix, dcm.EnquirePatternTransform(pattern, new[] { 2.0 }, out var mat));
            // The pattern transform for 2.0 carries 24, the new value 12 times 2.
            Assert.Equal(24.0, mat[3]);
            // A single transform of p2 by (1,0,0) solves exactly and moves it from (3,4,0) to
            // (4,4,0).
            Assert.Equal(DCM3.MAndEOutcome.SolvedExactly, dcm.MoveAndEvaluate(new object[] { p2 }, new DCM3.TransformMatrix?[] { Translation(1, 0, 0) },
                                                                              null, new[] { DCM3.MoveEvalChange.Transform }, DCM3.MoveEvalMode.Standard));
            Assert.Equal((4.0, 4.0, 0.0), At(p2));
        }

        [Fact]
        public void CheckMeasuresADimensionOutsideTheModelAndChiralityMirrorsAPointInItsPlane()
        {
            var app = new App();
            // This model is built here, with point held at distance 2 from plane by the height
            // dimension.
            using var dcm = new DCM3();
            Shape plane = new Shape("plane", DCM3.GType.Plane), point = new Shape("point", DCM3.GType.Point, 1, 1, 2);
            dcm.AddG(plane);
            dcm.AddG(point);
            dcm.AddD(new Dim("height", DCM3.DType.Distance, 2), point, plane);
            dcm.Frustum = app.Frustum();
            dcm.Evaluate(Standard);

            // A further distance of 2 is Possible and one of 3 is NotPossible, while a radius
            // between a point and a plane gives Unknown.
            Assert.Equal(DCM3.CheckResult.Possible, dcm.Check(new Dim("two", DCM3.DType.Distance, 2), plane, point));
            Assert.Equal(DCM3.CheckResult.NotPossible, dcm.Check(new Dim("three", DCM3.DType.Distance, 3), point, plane));
            Assert.Equal(DCM3.CheckResult.Unknown, dcm.Check(new Dim("radius", DCM3.DType.Radius, 0), point, plane));
            // The point has two roots and sits on root 0. Changing chirality selects root 1 and
            // mirrors the point to (1,1,-2), whereas the plane has a single root and cannot
            // change.
            Assert.Equal(DCM3.ChiralityStatus.Changeable, dcm.EnquireChirality(point, out int roots, out int root));
            Assert.Equal((2, 0), (roots, root));
            Assert.Equal(DCM3.ChiralityStatus.Changeable, dcm.ChangeChirality(point, out roots, out root));
            Assert.Equal((2, 1), (roots, root));
            Assert.Equal((1.0, 1.0, -2.0), At(point));
            Assert.Equal(DCM3.ChiralityStatus.NotChangeable, dcm.EnquireChirality(plane, out roots, out _));
            Assert.Equal(1, roots);
        }
    }
}
