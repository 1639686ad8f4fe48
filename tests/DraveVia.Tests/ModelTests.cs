/*
 * Checks the node bookkeeping of a DCM3. Objects added as geometry, dimensions, radii, parameters,
 * variables, equations and sets come back from the list and relation queries as the same
 * instances, in the order added. Erasing a geometry takes its dependent nodes with it and reports
 * each through ErasedNode. Queries on the wrong kind of node or on unknown objects throw
 * InvalidArgumentRALTARIOException, and a failed add leaves nothing behind. Only a few tests set
 * callbacks, so the model structure is what gets exercised.
 */
using System;
using System.Collections.Generic;
using System.IO;
using DraveVia;
using DraveVia.Exceptions;
using Xunit;

namespace DraveVia.Tests
{
    /// <summary>
    /// The model a caller builds in a DCM3, on the solver stand-in: what is added comes back from
    /// the lists and relations as the very objects added.
    /// </summary>
    public class ModelTests
    {
        /// <summary>
        /// Carries only a name and keeps reference equality, so the lists must return the exact
        /// instances added.
        /// </summary>
        private sealed class Node
        {
            public readonly string Name;
            public Node(string name) { Name = name; }
            public override string ToString() => Name;
        }

        [Fact]
        public void CreatesAndDisposesASystemWithItsResolution()
        {
            // The resolution pair given to the constructor comes back unchanged, and a native
            // system exists while the DCM3 is not disposed.
            using (var dcm = new DCM3(1e-6, 250.0))
            {
                dcm.GetResolution(out double resLinear, out double size);
                Assert.Equal(1e-6, resLinear);
                Assert.Equal(250.0, size);
                Assert.NotEqual(IntPtr.Zero, dcm.NativePointer());
            }
            using (var dcm = new DCM3())
            {
                // Without arguments, the defaults need only be positive.
                dcm.GetResolution(out double resLinear, out double size);
                Assert.True(resLinear > 0 && size > 0);
            }
        }

        [Fact]
        public void AddedNodesComeBackFromListsAndRelations()
        {
            using var dcm = new DCM3();
            Node p1 = new Node("p1"), p2 = new Node("p2"), p3 = new Node("p3"), plane = new Node("plane");
            Node circle = new Node("circle"), set = new Node("set");
            Node dist = new Node("dist"), rad3 = new Node("rad3"), rad = new Node("rad");
            Node bounded = new Node("bounded"), info = new Node("info"), param = new Node("param");
            Node v = new Node("v"), vd = new Node("vd"), e = new Node("e"), coefficient = new Node("c");
            // set is added as an ordinary geometry and becomes a set once p3 is moved into it.
            foreach (var g in new[] { p1, p2, p3, plane, circle, set })
                Assert.True(dcm.AddG(g));
            Assert.True(dcm.AddD(dist, p1, plane));
            // A dimension on three geometries, which appears in each of their relation lists.
            Assert.True(dcm.AddD(rad3, p1, p2, p3));
            Assert.True(dcm.AddR(rad, circle));
            Assert.True(dcm.AddBoundedD(bounded, p1, p2));
            Assert.True(dcm.AddInfoD(info, p2, p3));
            Assert.True(dcm.MoveToSet(p3, set));
            // A parameter on circle, with null as the third argument.
            Assert.True(dcm.ParameterNode(param, circle, null));
            Assert.True(dcm.AddV(v));
            Assert.True(dcm.AddV(vd, dist));
            // An equation with the constant 2.
            Assert.True(dcm.AddE(e, 2.0));
            // An object as the coefficient for v, then a plain number for vd.
            Assert.True(dcm.AddVToE(coefficient, e, v));
            Assert.True(dcm.AddVToE(3.0, e, vd));

            // List calls return the count and fill the array in the order the nodes were added.
            Assert.Equal(6, dcm.ListGNodes(out object[] gna));
            Assert.Equal(new object[] { p1, p2, p3, plane, circle, set }, gna);
            // Radius and parameter nodes are not counted among the dimensions.
            Assert.Equal(4, dcm.ListDNodes(out object[] dna));
            Assert.Equal(new object[] { dist, rad3, bounded, info }, dna);
            dcm.ListRNodes(out object[] rna);
            Assert.Equal(new object[] { rad }, rna);
            dcm.ListPNodes(out object[] pna);
            Assert.Equal(new object[] { param }, pna);
            dcm.ListVNodes(out object[] vna);
            Assert.Equal(new object[] { v, vd }, vna);
            dcm.ListENodes(out object[] ena);
            Assert.Equal(new object[] { e }, ena);

            dcm.GetDOfG(p1, out object[] dOfP1);
            // info joins p2 and p3, so p1's dimensions are the other three, in the order added.
            Assert.Equal(new object[] { dist, rad3, bounded }, dOfP1);
            dcm.GetGOfD(rad3, out object[] gOfRad3);
            Assert.Equal(new object[] { p1, p2, p3 }, gOfRad3);
            dcm.GetROfG(circle, out object[] rOfCircle);
            Assert.Equal(new object[] { rad }, rOfCircle);
            Assert.Equal(1, dcm.GetGOfR(rad, out object[] gOfRad));
            Assert.Same(circle, gOfRad[0]);
            // p3 belongs to set, and set's only member is p3.
            Assert.Equal(1, dcm.GetSOfG(p3, out object[] sOfP3));
            Assert.Same(set, sOfP3[0]);
            dcm.GetGOfG(set, out object[] gOfSet);
            Assert.Equal(new object[] { p3 }, gOfSet);
            dcm.GetPOfG(circle, out object[] pOfCircle);
            Assert.Equal(new object[] { param }, pOfCircle);
            Assert.Equal(1, dcm.GetGOfP(param, out object[] gOfParam));
            Assert.Same(circle, gOfParam[0]);
            // vd and dist find each other in both directions.
            Assert.Equal(1, dcm.GetVOfD(dist, out object[] vOfDist));
            Assert.Same(vd, vOfDist[0]);
            Assert.Equal(1, dcm.GetDOfV(vd, out object[] dOfVd));
            Assert.Same(dist, dOfVd[0]);
            dcm.GetVOfE(e, out object[] vOfE);
            Assert.Equal(new object[] { v, vd }, vOfE);
            dcm.GetEOfV(v, out object[] eOfV);
            Assert.Equal(new object[] { e }, eOfV);
            // A radius with no variable gives a count of 0.
            Assert.Equal(0, dcm.GetVOfR(rad, out _));
        }

        [Fact]
        public void ErasingAGeometryErasesWhatHangsOnItAndTellsTheApplication()
        {
            using var dcm = new DCM3();
            Node p1 = new Node("p1"), p2 = new Node("p2"), d = new Node("d"), v = new Node("v");
            var erased = new List<(DCM3.NodeType, object)>();
            // ErasedNode reports the kind and object of every node erased.
            dcm.Frustum = new DCM3.FrustumDelegates { ErasedNode = (type, obj) => erased.Add((type, obj)) };
            dcm.AddG(p1);
            dcm.AddG(p2);
            dcm.AddD(d, p1, p2);
            dcm.AddV(v, d);

            // Erasing p1 also erases the dimension on it and the variable on that dimension.
            dcm.Erase(p1);

            // Dependents are reported first: the variable, then the dimension, then the geometry.
            Assert.Equal(new[] { (DCM3.NodeType.V, (object)v), (DCM3.NodeType.D, d), (DCM3.NodeType.G, p1) }, erased);
            dcm.ListGNodes(out object[] gna);
            // p2 stays, having only lost its dimension.
            Assert.Equal(new object[] { p2 }, gna);
            Assert.Equal(0, dcm.ListDNodes(out _));
            Assert.Equal(0, dcm.ListVNodes(out _));
            // The erased object no longer maps to a native node.
            Assert.Equal(IntPtr.Zero, dcm.NativePointerOf(p1));
        }

        [Fact]
        public void FixedGeometryIsNoLongerPassive()
        {
            using var dcm = new DCM3();
            Node p1 = new Node("p1"), p2 = new Node("p2");
            dcm.AddG(p1);
            dcm.AddG(p2);
            // After Fix, p1 leaves the passive list and only p2 remains.
            dcm.Fix(p1);
            dcm.ListPassiveGNodes(out object[] passive);
            Assert.Equal(new object[] { p2 }, passive);
        }

        [Fact]
        public void LabelsReachTheSolver()
        {
            using var dcm = new DCM3();
            Node p1 = new Node("p1");
            dcm.AddG(p1);
            // DebugXmit writes the solver's model to the file, and the label appears there in
            // quotes.
            dcm.SetLabel(p1, "corner");
            string file = Path.GetTempFileName();
            try
            {
                Assert.True(dcm.DebugXmit(file, 10));
                Assert.Contains("label \"corner\"", System.IO.File.ReadAllText(file));
            }
            finally
            {
                System.IO.File.Delete(file);
            }
        }

        [Fact]
        public void ChangeObjectHandsTheNodeToTheNewObject()
        {
            using var dcm = new DCM3();
            Node oldPoint = new Node("old"), newPoint = new Node("new");
            dcm.AddG(oldPoint);
            // The native node behind the old object, which the change keeps.
            IntPtr pointer = dcm.NativePointerOf(oldPoint);

            dcm.ChangeObject(oldPoint, newPoint);

            Assert.NotEqual(IntPtr.Zero, pointer);
            // The same native node now maps to the new object in both directions, and the lists
            // give the new object.
            Assert.Equal(pointer, dcm.NativePointerOf(newPoint));
            Assert.Same(newPoint, dcm.ManagedObjectOf(pointer));
            dcm.ListGNodes(out object[] gna);
            Assert.Equal(new object[] { newPoint }, gna);
        }

        [Fact]
        public void IdentifyAsksTheApplication()
        {
            using var dcm = new DCM3();
            Node plane = new Node("plane");
            dcm.AddG(plane);
            // Set after AddG; Identify answers through GIdentify.
            dcm.Frustum = new DCM3.FrustumDelegates { GIdentify = g => g == plane ? DCM3.GType.Plane : DCM3.GType.Point };

            Assert.Equal(DCM3.Outcome.Succeeded, dcm.Identify(plane, out DCM3.GType type));
            Assert.Equal(DCM3.GType.Plane, type);
        }

        [Fact]
        public void EachNodeCheckRejectsTheWrongKindOfNode()
        {
            using var dcm = new DCM3();
            Node g = new Node("g"), g2 = new Node("g2"), d = new Node("d"), stranger = new Node("stranger");
            dcm.AddG(g);
            dcm.AddG(g2);
            dcm.AddD(d, g, g2);

            // Each query takes only its own kind of node and throws for any other.
            Assert.Throws<InvalidArgumentRALTARIOException>(() => dcm.StatusG(d));
            Assert.Throws<InvalidArgumentRALTARIOException>(() => dcm.StatusD(g));
            Assert.Throws<InvalidArgumentRALTARIOException>(() => dcm.StatusR(d));
            Assert.Throws<InvalidArgumentRALTARIOException>(() => dcm.StatusV(g));
            Assert.Throws<InvalidArgumentRALTARIOException>(() => dcm.StatusE(g));
            Assert.Throws<InvalidArgumentRALTARIOException>(() => dcm.StatusP(g));
            Assert.Throws<InvalidArgumentRALTARIOException>(() => dcm.Fix(d));
            Assert.Throws<InvalidArgumentRALTARIOException>(() => dcm.AddV(new Node("v"), g));
            Assert.Throws<InvalidArgumentRALTARIOException>(() => dcm.Satisfied(g, 1e-8, 1000));
            // Erasing or changing an object never added throws, and so does changing a node to
            // null.
            Assert.Throws<InvalidArgumentRALTARIOException>(() => dcm.Erase(stranger));
            Assert.Throws<InvalidArgumentRALTARIOException>(() => dcm.ChangeObject(stranger, new Node("x")));
            Assert.Throws<InvalidArgumentRALTARIOException>(() => dcm.ChangeObject(g, null));
            // A pattern array takes only geometry, so including a dimension throws.
            Assert.Throws<InvalidArgumentRALTARIOException>(() => dcm.AddPatternArrayG(new Node("pattern"), new object[] { g, d }));
        }

        [Fact]
        public void AddDRefusesAGeometryPairedWithAParameter()
        {
            using var dcm = new DCM3();
            Node g = new Node("g"), p = new Node("p");
            dcm.AddG(g);
            // p becomes a parameter node on g.
            dcm.ParameterNode(p, g, null);

            // A dimension cannot join a geometry to its parameter node.
            Assert.Throws<InvalidNodeCombinationRALTARIOException>(() => dcm.AddD(new Node("d"), g, p));
        }

        [Fact]
        public void AddVToERefusesAnExistingNodeAsCoefficient()
        {
            using var dcm = new DCM3();
            Node v = new Node("v"), e = new Node("e");
            dcm.AddV(v);
            dcm.AddE(e);

            // v is already a variable node, so it cannot also serve as the coefficient.
            Assert.Throws<InvalidArgumentRALTARIOException>(() => dcm.AddVToE(v, e, v));
        }

        [Fact]
        public void AFailedAddLeavesNoNodeBehind()
        {
            using var dcm = new DCM3();
            Node g = new Node("g"), d = new Node("d"), coefficient = new Node("c"), e = new Node("e");
            dcm.AddG(g);
            dcm.AddE(e);

            // With the second geometry or variable null, the add returns false rather than
            // throwing.
            Assert.False(dcm.AddD(d, g, null));
            Assert.False(dcm.AddVToE(coefficient, e, null));

            // The failed dimension leaves no native node and no list entry, and StatusD does not
            // know it.
            Assert.Equal(IntPtr.Zero, dcm.NativePointerOf(d));
            Assert.Equal(0, dcm.ListDNodes(out _));
            Assert.Throws<InvalidArgumentRALTARIOException>(() => dcm.StatusD(d));
            // The coefficient of the failed term is forgotten, so it can be used again.
            Node v = new Node("v");
            dcm.AddV(v);
            Assert.True(dcm.AddVToE(coefficient, e, v));
        }
    }
}
