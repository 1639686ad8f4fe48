/*
 * Checks DCM3's spline curve, spline surface and generated surface calls against values worked out
 * by hand from one cubic and one bicubic defined here. Each test builds a fresh DCM3 and adds
 * geometry from BSData, BSSurfaceData or GeneratedSurfaceData, whose masks say which fields are
 * set; it then enquires, updates, transforms or evaluates that geometry. FrustumDelegates hooks
 * record callbacks, or supply positions and curve data when control points or a generator are
 * given as other nodes. The theories send one array of the wrong length and expect an exception
 * before anything is added. Fields of the right size but wrong value come back through the
 * bad-data masks instead.
 */
using System;
using System.Collections.Generic;
using DraveVia.Exceptions;
using Xunit;
using static DraveVia.DCM3;

namespace DraveVia.Tests
{
    /// <summary>
    /// Spline curves, spline surfaces and generated surfaces handed to a DCM3 on the solver
    /// stand-in: what is added comes back from enquiries, and evaluates as worked out by hand.
    /// </summary>
    public class SplineTests
    {
        /// <summary>
        /// The name is returned by ToString, so callback strings such as "changed c" show which
        /// node they concern.
        /// </summary>
        private sealed class Node
        {
            public readonly string Name;
            public Node(string name) { Name = name; }
            public override string ToString() => Name;
        }

        // A cubic over [0, 2] with one interior knot: at t = 1 its point is (P1 + 2 P2 + P3) / 4
        // = (3, 3, 0.5) and its first derivative 3 (P3 - P1) / 4 = (3, 0, 0).
        private static readonly double[] Knots = { 0, 0, 0, 0, 1, 2, 2, 2, 2 };
        /// <summary>
        /// Five control points stored as x, y, z in sequence, 15 values; with degree 3 the 9 knots
        /// match CPN + degree + 1 = 5 + 3 + 1.
        /// </summary>
        private static readonly double[] Points = { 0, 0, 0, 1, 2, 0, 3, 4, 1, 5, 2, 0, 6, 0, 0 };
        /// <summary>
        /// Knot vector of a single cubic Bezier piece over [0, 1], with four control points and no
        /// interior knot; the bicubic uses it in v.
        /// </summary>
        private static readonly double[] Bezier = { 0, 0, 0, 0, 1, 1, 1, 1 };

        /// <summary>
        /// The mask lists only the fields set here and leaves all interpolation fields out.
        /// </summary>
        private static BSData Cubic() => new BSData
        {
            DataMask = BSDataMask.Degree | BSDataMask.CPN | BSDataMask.KnotVector | BSDataMask.CPVectors,
            Degree = 3, CPN = 5, KnotVector = Knots, CPVectors = Points
        };

        // Control point (i, j) is (g[i], j, g[i] j) with g three times the Greville abscissae of
        // Knots, so the surface is (3u, 3v, 9uv): at (1, 0.5) the point is (3, 1.5, 4.5), the
        // derivative in u (3, 0, 4.5) and in v (0, 3, 9).
        private static double[] Grid()
        {
            // Greville abscissae of Knots for a cubic are the averages of three consecutive knots
            // from the second on: 0, 1/3, 1, 5/3, 2. Tripled, they give 0, 1, 3, 5, 6, and with
            // these as x the spline reproduces x = 3u exactly.
            double[] g = { 0, 1, 3, 5, 6 };
            var cps = new double[60];
            for (int i = 0; i < 5; i++)
                for (int j = 0; j < 4; j++)
                {
                    // Points are stored with the u index i outer and the v index j inner, three
                    // values each. For example, point (2, 1) starts at (2 * 4 + 1) * 3 = 27.
                    int k = (i * 4 + j) * 3;
                    (cps[k], cps[k + 1], cps[k + 2]) = (g[i], j, g[i] * j);
                }
            return cps;
        }

        /// <summary>
        /// UCPN 5 matches Knots (5 + 3 + 1 = 9), VCPN 4 matches Bezier (4 + 3 + 1 = 8), and
        /// CPVectors holds 5 * 4 * 3 = 60 values.
        /// </summary>
        private static BSSurfaceData Bicubic() => new BSSurfaceData
        {
            SurfaceDataMask = BSSurfaceDataMask.UDegree | BSSurfaceDataMask.VDegree | BSSurfaceDataMask.UCPN
                | BSSurfaceDataMask.VCPN | BSSurfaceDataMask.UKnotVector | BSSurfaceDataMask.VKnotVector
                | BSSurfaceDataMask.CPVectors,
            UDegree = 3, VDegree = 3, UCPN = 5, VCPN = 4, UKnotVector = Knots, VKnotVector = Bezier, CPVectors = Grid()
        };

        /// <summary>
        /// Compares element by element to 9 decimal places, so irrational results such as those of
        /// the arc can be checked.
        /// </summary>
        private static void Near(double[] expected, double[] actual)
        {
            Assert.Equal(expected.Length, actual.Length);
            for (int i = 0; i < expected.Length; i++)
                Assert.Equal(expected[i], actual[i], 9);
        }

        private static object AddCubic(DCM3 dcm)
        {
            var c = new Node("c");
            var data = Cubic();
            Assert.True(dcm.AddSplineG(c, ref data, out BSStatus status));
            Assert.Equal(BSStatus.OK, status);
            return c;
        }

        [Fact]
        public void AddedSplineIsEnquiredBack()
        {
            using var dcm = new DCM3();
            object c = AddCubic(dcm);
            // Enquiry fills only the fields named in the mask. InterpN comes back 0 because the
            // spline was added without interpolation data.
            var asked = new BSData
            {
                DataMask = BSDataMask.Degree | BSDataMask.CPN | BSDataMask.InterpN | BSDataMask.KnotVector
                    | BSDataMask.CPVectors
            };
            Assert.Equal(BSStatus.OK, dcm.EnquireSpline(c, ref asked));
            Assert.Equal((3, 5, 0), (asked.Degree, asked.CPN, asked.InterpN));
            Assert.Equal(Knots, asked.KnotVector);
            Assert.Equal(Points, asked.CPVectors);
        }

        [Fact]
        public void UpdateMergesIntoTheSplineAndTellsTheApplication()
        {
            using var dcm = new DCM3();
            var heard = new List<string>();
            // The three callbacks record the order in which they fire; each receives the node,
            // whose name ends up in the string.
            dcm.Frustum = new FrustumDelegates
            {
                SplineChanged = ag => heard.Add("changed " + ag),
                SplineStatus = ag => heard.Add("status " + ag),
                SplineUpdate = (ag, m) => heard.Add("update " + ag + " " + m)
            };
            object c = AddCubic(dcm);
            // Index 7 is the y of control point 2 (3 * 2 + 1), moved from 4 to 5; the update sends
            // only CPVectors.
            var moved = (double[])Points.Clone();
            moved[7] = 5;
            var update = new BSData { DataMask = BSDataMask.CPVectors, CPVectors = moved };

            Assert.Equal(BSStatus.OK, dcm.UpdateSpline(c, ref update));
            // One update is expected to raise changed, status and update in that order, with the
            // mask CPVectors passed to the update callback.
            Assert.Equal(new[] { "changed c", "status c", "update c CPVectors" }, heard);
            var asked = new BSData { DataMask = BSDataMask.KnotVector | BSDataMask.CPVectors };
            dcm.EnquireSpline(c, ref asked);
            // Fields left out of the update mask keep their held values: the knots are unchanged
            // while the control points are the moved ones.
            Assert.Equal(Knots, asked.KnotVector);
            Assert.Equal(moved, asked.CPVectors);

            // Sending the same control points again returns OK but raises no callback, so the
            // count stays at 3.
            Assert.Equal(BSStatus.OK, dcm.UpdateSpline(c, ref update));
            Assert.Equal(3, heard.Count);
        }

        [Fact]
        public void TransformMovesTheControlPoints()
        {
            using var dcm = new DCM3();
            object c = AddCubic(dcm);
            // a quarter turn about z, then one along x: (x, y, z) goes to (1 - y, x, z)
            var turn = new TransformMatrix(0, -1, 0, 1, 1, 0, 0, 0, 0, 0, 1, 0);
            Assert.Equal(BSStatus.OK, dcm.TransformSpline(c, turn));
            var asked = new BSData { DataMask = BSDataMask.CPVectors };
            dcm.EnquireSpline(c, ref asked);
            // Each control point maps to (1 - y, x, z): (3, 4, 1) goes to (-3, 3, 1), and (5, 2,
            // 0) goes to (-1, 5, 0).
            Near(new double[] { 1, 0, 0, -1, 1, 0, -3, 3, 1, -1, 5, 0, 1, 6, 0 }, asked.CPVectors);
            // Because the transform is affine and applied to the control points, every curve point
            // moves with them: (3, 3, 0.5) becomes (1 - 3, 3, 0.5) = (-2, 3, 0.5).
            dcm.SplineEvaluator(c, 1, 0, DiscontinuitySide.Upper, out double[] p);
            Near(new double[] { -2, 3, 0.5 }, p);
        }

        [Fact]
        public void EvaluatorGivesThePointAndDerivatives()
        {
            using var dcm = new DCM3();
            object c = AddCubic(dcm);
            // Derivative order 1 returns six values, the point followed by the first derivative,
            // as worked out beside Knots.
            Assert.Equal(BSStatus.OK, dcm.SplineEvaluator(c, 1, 1, DiscontinuitySide.Upper, out double[] p));
            Near(new double[] { 3, 3, 0.5, 3, 0, 0 }, p);

            // a weighted quadratic: the quarter of the unit circle, at t = 0.5 on its middle with
            // the derivative (-1, 1, 0) 2 / (1 + w)
            double w = Math.Sqrt(0.5), d = 2 / (1 + w);
            // The middle weight w = sqrt(0.5), the cosine of 45 degrees, makes the quadratic an
            // exact circular arc from (1, 0, 0) to (0, 1, 0).
            var arc = new BSData
            {
                DataMask = BSDataMask.Degree | BSDataMask.CPN | BSDataMask.KnotVector | BSDataMask.CPVectors
                    | BSDataMask.CPWeights,
                Degree = 2, CPN = 3, KnotVector = new double[] { 0, 0, 0, 1, 1, 1 },
                CPVectors = new double[] { 1, 0, 0, 1, 1, 0, 0, 1, 0 }, CPWeights = new[] { 1, w, 1 }
            };
            var a = new Node("arc");
            Assert.True(dcm.AddSplineG(a, ref arc, out _));
            // At t = 0.5 the basis values are 0.25, 0.5 and 0.25, so x = (0.25 + 0.5 w) / (0.5 +
            // 0.5 w) = (0.5 + w) / (1 + w). This equals w because w squared is 0.5, and y matches
            // by symmetry.
            Assert.Equal(BSStatus.OK, dcm.SplineEvaluator(a, 0.5, 1, DiscontinuitySide.Upper, out p));
            Near(new[] { w, w, 0, -d, d, 0 }, p);
        }

        [Fact]
        public void LimitsAndDiscontinuitiesComeFromTheKnots()
        {
            using var dcm = new DCM3();
            object c = AddCubic(dcm);
            // The limits are the first and last knot values, 0 and 2.
            Assert.Equal(BSStatus.OK, dcm.SplineParameterLimits(c, out double min, out double max));
            Assert.Equal((0.0, 2.0), (min, max));
            // a single interior knot leaves a cubic twice differentiable there
            Assert.Equal(BSStatus.OK, dcm.SplineDiscontinuities(c, 3, out double[] discons));
            Assert.Equal(new double[] { 1 }, discons);
            // The order argument sets which derivative must break for a knot to count: order 3
            // reports knot 1, and order 2 reports nothing.
            dcm.SplineDiscontinuities(c, 2, out discons);
            Assert.Empty(discons);
        }

        [Fact]
        public void ControlPointsGivenAsGeometryAreReadThroughPointPoint()
        {
            using var dcm = new DCM3();
            var points = new Dictionary<object, Position>();
            // PointPoint is asked for a node's position at evaluation time, so changing the
            // dictionary later moves the curve without any update call.
            dcm.Frustum = new FrustumDelegates { PointPoint = (out Position pt, object obj) => pt = points[obj] };
            var nodes = new object[5];
            for (int i = 0; i < 5; i++)
            {
                nodes[i] = new Node("p" + i);
                dcm.AddG(nodes[i]);
                // Each node sits at the matching triple of Points, so the curve starts out
                // identical to Cubic.
                points[nodes[i]] = new Position(Points[3 * i], Points[3 * i + 1], Points[3 * i + 2]);
            }
            var data = new BSData
            {
                DataMask = BSDataMask.Degree | BSDataMask.CPN | BSDataMask.KnotVector | BSDataMask.CPGNodes,
                Degree = 3, CPN = 5, KnotVector = Knots, CPGNodes = nodes
            };
            var c = new Node("c");
            Assert.True(dcm.AddSplineG(c, ref data, out _));

            dcm.SplineEvaluator(c, 1, 0, DiscontinuitySide.Upper, out double[] p);
            Near(new double[] { 3, 3, 0.5 }, p);
            // Node 2 has basis weight 2 / 4 at t = 1, so moving its y from 4 to 8 shifts the
            // point's y by 4 * 2 / 4 = 2, from 3 to 5.
            points[nodes[2]] = new Position(3, 8, 1);
            dcm.SplineEvaluator(c, 1, 0, DiscontinuitySide.Upper, out p);
            Near(new double[] { 3, 5, 0.5 }, p);
            var asked = new BSData { DataMask = BSDataMask.CPGNodes };
            dcm.EnquireSpline(c, ref asked);
            // Enquiry returns the node objects themselves, in their original order.
            Assert.Equal(nodes, asked.CPGNodes);
        }

        [Fact]
        public void AddedSurfaceIsEnquiredBackAndUpdated()
        {
            using var dcm = new DCM3();
            var s = new Node("s");
            var data = Bicubic();
            Assert.True(dcm.AddSplineSurfaceG(s, ref data, out BSStatus status));
            Assert.Equal(BSStatus.OK, status);
            // Reusing the add mask asks back every field that was set.
            var asked = new BSSurfaceData { SurfaceDataMask = data.SurfaceDataMask };
            Assert.Equal(BSStatus.OK, dcm.EnquireSplineSurface(s, ref asked));
            Assert.Equal((3, 3, 5, 4), (asked.UDegree, asked.VDegree, asked.UCPN, asked.VCPN));
            Assert.Equal(Knots, asked.UKnotVector);
            Assert.Equal(Bezier, asked.VKnotVector);
            Assert.Equal(Grid(), asked.CPVectors);

            // the control points alone: their length follows the counts held
            var moved = Grid();
            // Index 2 is the z of control point (0, 0), raised from 0 to 7. No count field is
            // sent, and UCPN is expected to stay 5.
            moved[2] = 7;
            var update = new BSSurfaceData { SurfaceDataMask = BSSurfaceDataMask.CPVectors, CPVectors = moved };
            Assert.Equal(BSStatus.OK, dcm.UpdateSplineSurface(s, ref update));
            dcm.EnquireSplineSurface(s, ref asked);
            Assert.Equal(moved, asked.CPVectors);
            Assert.Equal(5, asked.UCPN);
        }

        [Fact]
        public void SurfaceEvaluatesWithItsLimitsDiscontinuitiesAndTransform()
        {
            using var dcm = new DCM3();
            var s = new Node("s");
            var data = Bicubic();
            dcm.AddSplineSurfaceG(s, ref data, out _);
            Assert.Equal(BSStatus.OK, dcm.SplineSurfaceEvaluator(s, 1, 0.5, 1, DiscontinuitySide.Upper,
                                                                  DiscontinuitySide.Upper, out double[] p));
            // A surface at order 1 gives nine values: the point, then the u derivative, then the v
            // derivative of (3u, 3v, 9uv) at (1, 0.5).
            Near(new double[] { 3, 1.5, 4.5, 3, 0, 4.5, 0, 3, 9 }, p);
            dcm.SplineSurfaceParameterLimits(s, out double umin, out double umax, out double vmin, out double vmax);
            // The u limits come from Knots and the v limits from Bezier; Bezier has no interior
            // knot, so v reports no discontinuity.
            Assert.Equal((0.0, 2.0, 0.0, 1.0), (umin, umax, vmin, vmax));
            Assert.Equal(BSStatus.OK, dcm.SplineSurfaceDiscontinuities(s, 3, 3, out double[] u, out double[] v));
            Assert.Equal(new double[] { 1 }, u);
            Assert.Empty(v);

            // TransformSpline also accepts the surface node. This matrix only translates by 1 in
            // z, taking the point at (1, 0.5) from z 4.5 to 5.5.
            Assert.Equal(BSStatus.OK, dcm.TransformSpline(s, new TransformMatrix(1, 0, 0, 0, 0, 1, 0, 0, 0, 0, 1, 1)));
            dcm.SplineSurfaceEvaluator(s, 1, 0.5, 0, DiscontinuitySide.Upper, DiscontinuitySide.Upper, out p);
            Near(new double[] { 3, 1.5, 5.5 }, p);
        }

        [Fact]
        public void SweepSurfaceIsItsGeneratorMovedAlongTheDirection()
        {
            using var dcm = new DCM3();
            var sweep = new Node("sweep");
            var gen = new GeneratedSurfaceData
            {
                GenSurfDataMask = GeneratedSurfaceDataMask.Type | GeneratedSurfaceDataMask.GeneratorBS
                    | GeneratedSurfaceDataMask.Direction,
                Type = GType.SweepSurface, GeneratorBS = Cubic(), Direction = new Vector(0, 0, 2)
            };
            Assert.True(dcm.AddGeneratedSurfaceG(sweep, ref gen, out GeneratedSurfaceStatus status));
            Assert.Equal(GeneratedSurfaceStatus.Ok, status);
            var asked = new GeneratedSurfaceData
            {
                GenSurfDataMask = GeneratedSurfaceDataMask.Type | GeneratedSurfaceDataMask.GeneratorBS
                    | GeneratedSurfaceDataMask.Direction,
                GeneratorBS = new BSData { DataMask = BSDataMask.CPN | BSDataMask.CPVectors }
            };
            // The query's GeneratorBS is itself a mask-driven request, so only the generator's CPN
            // and CPVectors are asked back.
            Assert.Equal(GeneratedSurfaceStatus.Ok, dcm.EnquireGeneratedSurface(sweep, ref asked));
            Assert.Equal(GType.SweepSurface, asked.Type);
            Assert.Equal(2, asked.Direction.Z);
            Assert.Equal(5, asked.GeneratorBS.Value.CPN);
            Assert.Equal(Points, asked.GeneratorBS.Value.CPVectors);

            dcm.GeneratedSurfaceParameterLimits(sweep, out double min, out double max);
            Assert.Equal((0.0, 2.0), (min, max));
            // The expected values show the direction used at unit length: v = 0.5 moves (3, 3,
            // 0.5) by 0.5 along z to (3, 3, 1), and the v derivative is (0, 0, 1) rather than (0,
            // 0, 2).
            Assert.Equal(GeneratedSurfaceStatus.Ok,
                         dcm.GeneratedSurfaceEvaluator(sweep, 1, 0.5, 1, DiscontinuitySide.Upper, out double[] p));
            Near(new double[] { 3, 3, 1, 3, 0, 0, 0, 0, 1 }, p);
            dcm.GeneratedSurfaceDiscontinuities(sweep, 3, out double[] discons);
            Assert.Equal(new double[] { 1 }, discons);

            // Updating only Direction keeps the generator, so at (1, 0.5) the point becomes (3, 3
            // + 0.5, 0.5).
            var update = new GeneratedSurfaceData { GenSurfDataMask = GeneratedSurfaceDataMask.Direction, Direction = new Vector(0, 1, 0) };
            Assert.Equal(GeneratedSurfaceStatus.Ok, dcm.UpdateGeneratedSurface(sweep, ref update));
            dcm.GeneratedSurfaceEvaluator(sweep, 1, 0.5, 0, DiscontinuitySide.Upper, out p);
            Near(new double[] { 3, 3.5, 0.5 }, p);

            // A generator that holds interpolation data and is made dependent on it: its five
            // control points are those the interpolation types fix, not one a condition.
            var held = Cubic();
            held.DataMask |= BSDataMask.Dependence | BSDataMask.InterpN | BSDataMask.InterpTypes | BSDataMask.InterpParameters;
            held.Dependence = BSDependence.CP;
            // The six conditions group by parameter. At 0, a point, a unit direction and a length
            // remove 3 + 2 + 1 = 6 freedoms, which is two control points; the points at 1, 1.5 and
            // 2 add one each, five in all.
            held.InterpN = 6;
            held.InterpTypes = new[] { BSIType.Coi, BSIType.Unit, BSIType.Deriv1Len, BSIType.Coi, BSIType.Coi, BSIType.Coi };
            held.InterpParameters = new double[] { 0, 0, 0, 1, 1.5, 2 };
            var interpolated = new Node("interpolated");
            gen.GeneratorBS = held;
            Assert.True(dcm.AddGeneratedSurfaceG(interpolated, ref gen, out status));
            // Switching the generator's dependence to Interp sends Points as the control points,
            // 15 values for those five.
            var dependent = new GeneratedSurfaceData
            {
                GenSurfDataMask = GeneratedSurfaceDataMask.GeneratorBS,
                GeneratorBS = new BSData { DataMask = BSDataMask.Dependence | BSDataMask.CPVectors, Dependence = BSDependence.Interp, CPVectors = Points }
            };
            dcm.UpdateGeneratedSurface(interpolated, ref dependent);
        }

        [Fact]
        public void SpinSurfaceIsItsGeneratorTurnedAboutTheAxis()
        {
            using var dcm = new DCM3();
            var spin = new Node("spin");
            var gen = new GeneratedSurfaceData
            {
                GenSurfDataMask = GeneratedSurfaceDataMask.Type | GeneratedSurfaceDataMask.GeneratorBS
                    | GeneratedSurfaceDataMask.Direction | GeneratedSurfaceDataMask.Basepoint,
                Type = GType.SpinSurface, GeneratorBS = Cubic(), Direction = new Vector(1, 0, 0),
                Basepoint = new Vector(5, 0, 0)
            };
            Assert.True(dcm.AddGeneratedSurfaceG(spin, ref gen, out _));
            // a quarter turn about x takes (3, 3, 0.5) to (3, -0.5, 3); turning on moves it along
            // x cross (3, -0.5, 3)
            Assert.Equal(GeneratedSurfaceStatus.Ok,
                         dcm.GeneratedSurfaceEvaluator(spin, 1, Math.PI / 2, 1, DiscontinuitySide.Upper,
                                                       out double[] p));
            // The u derivative (3, 0, 0) lies along the axis, so the turn leaves it unchanged. The
            // v derivative is (1, 0, 0) cross (3, -0.5, 3) = (0, -3, -0.5).
            Near(new double[] { 3, -0.5, 3, 3, 0, 0, 0, -3, -0.5 }, p);
            // The basepoint (5, 0, 0) lies on the x axis, so the axis is the x axis itself and the
            // basepoint does not shift the expected values.
            var asked = new GeneratedSurfaceData { GenSurfDataMask = GeneratedSurfaceDataMask.Basepoint };
            dcm.EnquireGeneratedSurface(spin, ref asked);
            Assert.Equal(5, asked.Basepoint.X);
        }

        [Fact]
        public void GeneratorGivenAsGeometryIsReadThroughItsCallbacks()
        {
            using var dcm = new DCM3();
            var line = new Node("line");
            dcm.Frustum = new FrustumDelegates
            {
                ParametricCurveLimits = (out double low, out double up, object ag) => { low = 0; up = 4; return default; },
                ParametricCurveEvaluator = (out Position pt, out Vector p1, out Vector p2, object ag, double t) =>
                { pt = new Position(t, 0, 0); p1 = new Vector(1, 0, 0); p2 = new Vector(0, 0, 0); },
                PCurveNDiscons = ag => 1,
                PCurveDisconValues = (object ag, out double[] values) => values = new double[] { 2 }
            };
            dcm.AddG(line);
            var sweep = new Node("sweep");
            var gen = new GeneratedSurfaceData
            {
                GenSurfDataMask = GeneratedSurfaceDataMask.Type | GeneratedSurfaceDataMask.GeneratorGNode
                    | GeneratedSurfaceDataMask.Direction,
                Type = GType.SweepSurface, GeneratorGNode = line, Direction = new Vector(0, 1, 0)
            };
            Assert.True(dcm.AddGeneratedSurfaceG(sweep, ref gen, out _));

            dcm.GeneratedSurfaceParameterLimits(sweep, out double min, out double max);
            Assert.Equal((0.0, 4.0), (min, max));
            // u = 1 gives (1, 0, 0) on the line, and v = 2 along the unit y direction adds (0, 2,
            // 0), giving (1, 2, 0), with derivatives (1, 0, 0) and (0, 1, 0).
            dcm.GeneratedSurfaceEvaluator(sweep, 1, 2, 1, DiscontinuitySide.Upper, out double[] p);
            Near(new double[] { 1, 2, 0, 1, 0, 0, 0, 1, 0 }, p);
            // The discontinuities come from PCurveDisconValues, here {2}.
            dcm.GeneratedSurfaceDiscontinuities(sweep, 1, out double[] discons);
            Assert.Equal(new double[] { 2 }, discons);
            var asked = new GeneratedSurfaceData { GenSurfDataMask = GeneratedSurfaceDataMask.GeneratorGNode };
            dcm.EnquireGeneratedSurface(sweep, ref asked);
            Assert.Same(line, asked.GeneratorGNode);
        }

        [Theory]
        [InlineData(BSDataMask.KnotVector)]
        [InlineData(BSDataMask.CPGNodes)]
        [InlineData(BSDataMask.CPVectors)]
        [InlineData(BSDataMask.CPWeights)]
        [InlineData(BSDataMask.CPFreedoms)]
        [InlineData(BSDataMask.InterpGNodes)]
        [InlineData(BSDataMask.InterpVectors)]
        [InlineData(BSDataMask.InterpParameters)]
        [InlineData(BSDataMask.InterpTypes)]
        [InlineData(BSDataMask.InterpWeights)]
        [InlineData(BSDataMask.InterpDurations)]
        [InlineData(BSDataMask.InterpStatuses)]
        [InlineData(BSDataMask.InterpDStatuses)]
        public void SplineArrayOfTheWrongLengthThrowsBeforeTheSolver(BSDataMask field)
        {
            using var dcm = new DCM3();
            // N returns the right length for every field except the one under test, which gets one
            // element more, so exactly one array is wrong in each case.
            int N(BSDataMask f, int n) => f == field ? n + 1 : n;
            // Right lengths here: knots CPN + Degree + 1 = 9; node, weight and freedom arrays CPN
            // = 5 and coordinates 3 * 5; interpolation arrays InterpN = 2, with vectors 3 * 2.
            var data = new BSData
            {
                DataMask = BSDataMask.Degree | BSDataMask.CPN | BSDataMask.InterpN | BSDataMask.KnotVector
                    | BSDataMask.CPGNodes | BSDataMask.CPVectors | BSDataMask.CPWeights | BSDataMask.CPFreedoms
                    | BSDataMask.InterpGNodes | BSDataMask.InterpVectors | BSDataMask.InterpParameters
                    | BSDataMask.InterpTypes | BSDataMask.InterpWeights | BSDataMask.InterpDurations
                    | BSDataMask.InterpStatuses | BSDataMask.InterpDStatuses,
                Degree = 3, CPN = 5, InterpN = 2,
                KnotVector = new double[N(BSDataMask.KnotVector, 9)],
                CPGNodes = new object[N(BSDataMask.CPGNodes, 5)],
                CPVectors = new double[N(BSDataMask.CPVectors, 15)],
                CPWeights = new double[N(BSDataMask.CPWeights, 5)],
                CPFreedoms = new BSCPFreedom[N(BSDataMask.CPFreedoms, 5)],
                InterpGNodes = new object[N(BSDataMask.InterpGNodes, 2)],
                InterpVectors = new double[N(BSDataMask.InterpVectors, 6)],
                InterpParameters = new double[N(BSDataMask.InterpParameters, 2)],
                InterpTypes = new BSIType[N(BSDataMask.InterpTypes, 2)],
                InterpWeights = new double[N(BSDataMask.InterpWeights, 2)],
                InterpDurations = new BSIDuration[N(BSDataMask.InterpDurations, 2)],
                InterpStatuses = new BSIStatus[N(BSDataMask.InterpStatuses, 2)],
                InterpDStatuses = new DNodeStatus[N(BSDataMask.InterpDStatuses, 2)]
            };
            // The exception names the offending field, and nothing is added, so no node is listed
            // afterwards.
            var e = Assert.Throws<InvalidBSArraySizeRALTARIOException>(
                () => dcm.AddSplineG(new Node("c"), ref data, out _));
            Assert.Equal(field, e.Field);
            Assert.Equal(0, dcm.ListGNodes(out _));
        }

        [Theory]
        [InlineData(BSSurfaceDataMask.UKnotVector, 9)]
        [InlineData(BSSurfaceDataMask.VKnotVector, 8)]
        [InlineData(BSSurfaceDataMask.CPVectors, 60)]
        [InlineData(BSSurfaceDataMask.CPWeights, 20)]
        public void SurfaceArrayOfTheWrongLengthThrowsBeforeTheSolver(BSSurfaceDataMask field, int needed)
        {
            using var dcm = new DCM3();
            var data = Bicubic();
            // Weights are switched on at their right length of 20, so that the CPWeights case has
            // a set field to lengthen.
            data.SurfaceDataMask |= BSSurfaceDataMask.CPWeights;
            data.CPWeights = new double[20];
            // One element more than needed: 9 = 5 + 3 + 1 u knots, 8 = 4 + 3 + 1 v knots, 60 = 5 *
            // 4 * 3 coordinates, 20 = 5 * 4 weights.
            var longer = new double[needed + 1];
            if (field == BSSurfaceDataMask.UKnotVector) data.UKnotVector = longer;
            if (field == BSSurfaceDataMask.VKnotVector) data.VKnotVector = longer;
            if (field == BSSurfaceDataMask.CPVectors) data.CPVectors = longer;
            if (field == BSSurfaceDataMask.CPWeights) data.CPWeights = longer;
            var e = Assert.Throws<InvalidArraySizeRALTARIOException>(
                () => dcm.AddSplineSurfaceG(new Node("s"), ref data, out _));
            Assert.Contains("where " + needed + " is needed", e.Message);
            Assert.Equal(0, dcm.ListGNodes(out _));
        }

        [Fact]
        public void UpdateIsCheckedAgainstTheCountsHeld()
        {
            using var dcm = new DCM3();
            int updates = 0;
            dcm.Frustum = new FrustumDelegates { SplineUpdate = (ag, m) => updates++ };
            object c = AddCubic(dcm);
            // 18 values mean six control points against the five held, so the check uses the held
            // CPN and throws before SplineUpdate is raised.
            var update = new BSData { DataMask = BSDataMask.CPVectors, CPVectors = new double[18] };
            var e = Assert.Throws<InvalidBSArraySizeRALTARIOException>(() => dcm.UpdateSpline(c, ref update));
            Assert.Equal(BSDataMask.CPVectors, e.Field);
            Assert.Equal(0, updates);

            var s = new Node("s");
            var data = Bicubic();
            dcm.AddSplineSurfaceG(s, ref data, out _);
            // 63 values against the 60 that the held 5 by 4 grid needs.
            var surfaceUpdate = new BSSurfaceData { SurfaceDataMask = BSSurfaceDataMask.CPVectors, CPVectors = new double[63] };
            Assert.Throws<InvalidArraySizeRALTARIOException>(() => dcm.UpdateSplineSurface(s, ref surfaceUpdate));
        }

        // Each run of interpolators at one parameter removes 3 freedoms a point or derivative, 2 a
        // unit direction and 1 a length, rounded up to whole control points; a periodic spline
        // repeats degree of them.
        [Theory]
        [InlineData(new[] { BSIType.Coi, BSIType.Unit, BSIType.Deriv1Len, BSIType.Coi }, new[] { 0.0, 0, 0, 1 },
                    BSPeriodicity.NonPer, 3)]
        [InlineData(new[] { BSIType.Coi, BSIType.Coi, BSIType.Coi, BSIType.Coi }, new[] { 0.0, 1, 2, 3, 4 },
                    BSPeriodicity.Per, 7)]
        public void ControlPointCountFollowsTheInterpolationData(BSIType[] types, double[] parameters,
                                                                 BSPeriodicity periodicity, int cpn)
        {
            // First case: at 0 a point, a unit and a length remove 6 freedoms (two control
            // points), and the point at 1 adds one, 3 in all. Second case: four coincidences at
            // distinct parameters give 4, and periodicity repeats degree 3 of them, 7.
            using var dcm = new DCM3();
            BSData Interpolated(int points) => new BSData
            {
                DataMask = BSDataMask.Degree | BSDataMask.Dependence | BSDataMask.Periodicity | BSDataMask.InterpN
                    | BSDataMask.InterpTypes | BSDataMask.InterpParameters | BSDataMask.CPVectors,
                Degree = 3, Dependence = BSDependence.Interp, Periodicity = periodicity, InterpN = types.Length,
                InterpTypes = types, InterpParameters = parameters, CPVectors = new double[3 * points]
            };
            // No CPN is given, so the refusal of one control point too many shows the count is
            // derived from the interpolation data.
            var wrong = Interpolated(cpn + 1);
            var e = Assert.Throws<InvalidBSArraySizeRALTARIOException>(
                () => dcm.AddSplineG(new Node("x"), ref wrong, out _));
            Assert.Equal(BSDataMask.CPVectors, e.Field);

            var right = Interpolated(cpn);
            Assert.True(dcm.AddSplineG(new Node("c"), ref right, out BSStatus status));
            // The right count is accepted, and a spline dependent on interpolation data starts
            // NotSolved.
            Assert.Equal(BSStatus.NotSolved, status);
        }

        [Fact]
        public void FieldsThatDoNotFitComeBackInTheBadDataMask()
        {
            using var dcm = new DCM3();
            var data = Cubic();
            // The knot 2 placed before 1 breaks non-decreasing order. Since every length is right,
            // the add returns false with BadData instead of throwing, and BadDataMask names the
            // field.
            data.KnotVector = new double[] { 0, 0, 0, 0, 2, 1, 2, 2, 2 };
            Assert.False(dcm.AddSplineG(new Node("bad"), ref data, out BSStatus status));
            Assert.Equal(BSStatus.BadData, status);
            Assert.Equal(BSDataMask.KnotVector, data.BadDataMask);
            Assert.Equal(0, dcm.ListGNodes(out _));

            // one control point more, and the knots held one short for it
            object c = AddCubic(dcm);
            // CPN 6 with 18 values passes the size check on CPVectors, but the 9 held knots fall
            // short of 6 + 3 + 1 = 10. The refused update leaves CPN at 5.
            var update = new BSData { DataMask = BSDataMask.CPN | BSDataMask.CPVectors, CPN = 6, CPVectors = new double[18] };
            Assert.Equal(BSStatus.BadData, dcm.UpdateSpline(c, ref update));
            Assert.Equal(BSDataMask.KnotVector, update.BadDataMask);
            var asked = new BSData { DataMask = BSDataMask.CPN };
            dcm.EnquireSpline(c, ref asked);
            Assert.Equal(5, asked.CPN);

            // Direction is named in the mask but never set, and the add is refused with
            // SweepDirectionIncorrect and Direction in BadGenSurfDataMask.
            var sweep = new GeneratedSurfaceData
            {
                GenSurfDataMask = GeneratedSurfaceDataMask.Type | GeneratedSurfaceDataMask.GeneratorBS
                    | GeneratedSurfaceDataMask.Direction,
                Type = GType.SweepSurface, GeneratorBS = Cubic()
            };
            Assert.False(dcm.AddGeneratedSurfaceG(new Node("sweep"), ref sweep, out GeneratedSurfaceStatus gs));
            Assert.Equal(GeneratedSurfaceStatus.SweepDirectionIncorrect, gs);
            Assert.Equal(GeneratedSurfaceDataMask.Direction, sweep.BadGenSurfDataMask);
        }
    }
}
