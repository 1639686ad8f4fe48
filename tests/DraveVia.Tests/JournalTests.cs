/*
 * Checks that a DCM3 built with a Journaler writes to an XML file each call made on it as Enter
 * and Leave elements, each callback answer as an Answer element, and each node under one id
 * labelled by its type. Record runs Session on a journaling DCM3 and disposes it, which closes the
 * document. The tests then load the file with XDocument and delete it in a finally block. The
 * replay test reads the journaled FrustumDelegates back through JournalXmlReader onto a second
 * DCM3, whose nodes carry only names, and compares its statuses and measures with the recorded
 * ones.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Xml;
using System.Xml.Linq;
using DraveVia;
using Xunit;

namespace DraveVia.Tests
{
    /// <summary>
    /// A session journaled to XML through a Journaler, and the callback answers of the journal
    /// replayed on another DCM3.
    /// </summary>
    public class JournalTests
    {
        /// <summary>
        /// Holds every answer for one node, geometry or dimension alike; the fields are read only
        /// by the delegates in Answers.
        /// </summary>
        private sealed class Node
        {
            public readonly string Name;
            public DCM3.GType Type;
            public DCM3.Position P;
            public DCM3.Vector N;
            public double Value;
            public Node(string name) { Name = name; }
            public override string ToString() => Name;
        }

        /// <summary>
        /// A record compares by value, so two Twin("t") are equal but distinct instances.
        /// </summary>
        private sealed record Twin(string Name);

        /// <summary>Two points, a plane 2 below the second, and the two distances between them.</summary>
        private static Node[] Model()
        {
            // d1 joins p1 and p2, 5 apart, matching its value. d2 joins p2 and the plane z = −2, 2
            // apart against a value of 3, which gives the recorded "NotSolved Measured 2".
            return new[]
            {
                new Node("p1") { Type = DCM3.GType.Point, P = new DCM3.Position(0, 0, 0) },
                new Node("p2") { Type = DCM3.GType.Point, P = new DCM3.Position(3, 4, 0) },
                new Node("plane") { Type = DCM3.GType.Plane, P = new DCM3.Position(0, 0, -2), N = new DCM3.Vector(0, 0, 1) },
                new Node("d1") { Value = 5 },
                new Node("d2") { Value = 3 },
            };
        }

        /// <summary>The application's answers; d2 is directed along the plane.</summary>
        private static DCM3.FrustumDelegates Answers(Node plane)
        {
            // DimensionType answers Distance for every dimension, and DStatus accepts status
            // reports and drops them.
            return new DCM3.FrustumDelegates
            {
                GIdentify = g => ((Node)g).Type,
                PointPoint = (out DCM3.Position p, object g) => p = ((Node)g).P,
                PlanePoint = (out DCM3.Position p, object g) => p = ((Node)g).P,
                PlaneNormal = (out DCM3.Vector n, object g) => n = ((Node)g).N,
                DimensionType = d => DCM3.DType.Distance,
                DimensionValue = d => ((Node)d).Value,
                DirectedDistance = (object d, ref DCM3.Vector dir, ref object g) =>
                {
                    // Only d2 names the plane as the geometry it runs parallel to; any other
                    // distance gets null and is not directed. dir is left as passed.
                    g = ((Node)d).Name == "d2" ? plane : null;
                    return g == null ? DCM3.DirectedType.NotDirected : DCM3.DirectedType.ParallelToGeom;
                },
                DStatus = (o, n, d) => { },
            };
        }

        /// <summary>Adds the model, evaluates and tells each distance's status and measure.</summary>
        private static string[] Session(DCM3 dcm, Node[] n)
        {
            // The first three nodes are geometry and the last two are distances; Session relies on
            // this order from Model.
            foreach (var g in n.Take(3))
                dcm.AddG(g);
            dcm.AddD(n[3], n[0], n[1]);
            dcm.AddD(n[4], n[1], n[2]);
            dcm.Evaluate(DCM3.EvaluateMode.Standard);
            // For each distance, StatusD then MeasuredValue, the order in which the journal shows
            // these calls.
            return n.Skip(3).Select(d => $"{dcm.StatusD(d)} {dcm.MeasuredValue(d, out double m)} {m}").ToArray();
        }

        /// <summary>
        /// The session on a DCM3 that journals through journaler, disposed at the end; with tasks,
        /// the geometry is read inside RunMultipleTasks, task by task.
        /// </summary>
        private static string[] Record(Journaler journaler, bool tasks = false)
        {
            // The journaler is the constructor's third argument; leaving the using scope disposes
            // the DCM3, which is journaled as DCM3.Dispose.
            using var dcm = new DCM3(1e-8, 1000, journaler);
            var n = Model();
            var frustum = Answers(n[2]);
            if (tasks)
                frustum.RunMultipleTasks = (x, m) =>
                {
                    for (int i = 0; i < m.NumberOfTasks; i++)
                        m.RunSingleTask(i);
                    return DCM3.FOutcome.OK;
                };
            dcm.Frustum = frustum;
            string[] results = Session(dcm, n);
            // Called after Session so that the journal holds a call with an array out argument.
            dcm.GetDOfG(n[1], out _);
            return results;
        }

        [Fact]
        public void ASessionIsJournaledWithItsCallsCallbackAnswersAndNodes()
        {
            // A temporary file for the journal, deleted in the finally block whatever the
            // assertions do.
            string file = Path.GetTempFileName();
            try
            {
                using var journaler = new Journaler(file);
                Record(journaler);

                // Disposing the DCM3 has closed the document.
                XElement journal = XDocument.Load(file).Root;
                // Each call made in Record appears once, in order, as an Enter named by declaring
                // type, method and parameter types; out parameters end in & and nested types use
                // +.
                Assert.Equal(new[]
                {
                    "DCM3..ctor(System.Double, System.Double, DraveVia.Journaler)",
                    "DCM3.set_Frustum(DraveVia.DCM3+FrustumDelegates)",
                    "DCM3.AddG(System.Object)", "DCM3.AddG(System.Object)", "DCM3.AddG(System.Object)",
                    "DCM3.AddD(System.Object, System.Object, System.Object)",
                    "DCM3.AddD(System.Object, System.Object, System.Object)",
                    "DCM3.Evaluate(DraveVia.DCM3+EvaluateMode)",
                    "DCM3.StatusD(System.Object)", "DCM3.MeasuredValue(System.Object, System.Double&)",
                    "DCM3.StatusD(System.Object)", "DCM3.MeasuredValue(System.Object, System.Double&)",
                    "DCM3.GetDOfG(System.Object, System.Object[]&)", "DCM3.Dispose()",
                }, journal.Elements("Enter").Select(e => (string)e.Attribute("method")));
                // The first Leave belongs to the constructor: its Return is labelled DCM3 and its
                // last argument Journaler.
                XElement created = journal.Elements("Leave").First();
                Assert.Equal("DCM3", (string)created.Element("Return").Attribute("label"));
                Assert.Equal("Journaler", (string)created.Elements("Arg").Last().Attribute("label"));

                // Each node has one id; its label is its type once the application has told it.
                string[] ids = journal.Elements("Enter").Skip(2).Take(5).Select(e => (string)e.Element("Arg").Attribute("id")).ToArray();
                Assert.Equal(5, ids.Distinct().Count());
                XElement[] answers = journal.Descendants("Answer").ToArray();
                // Nodes go in the order p1, p2, plane, d1, d2, so each label sits at the same
                // index as its node's id.
                string[] labels = { "Point", "Point", "Plane", "Distance", "Distance" };
                // Every node argument of an answer, found by its id, carries the type the
                // application gave that node.
                foreach (XElement a in answers.Elements("Arg").Where(a => a.Attribute("id") != null))
                    Assert.Equal(labels[Array.IndexOf(ids, (string)a.Attribute("id"))], (string)a.Attribute("label"));
                XElement plane = answers.First(a => (string)a.Parent.Attribute("method") == "PlaneNormalDelegate.Invoke(DraveVia.DCM3+Vector&, System.Object)");
                // The out normal is journaled as by reference, and the node argument is not.
                Assert.Equal(new[] { "true", null }, plane.Elements("Arg").Select(a => (string)a.Attribute("byref")));
                // The plane's normal (0, 0, 1) is written with its Z component as 1.
                Assert.Equal("1", plane.Element("Arg").Element("Z").Value);
                XElement directed = answers.Last(a => (string)a.Parent.Attribute("method") == "DirectedDistanceDelegate.Invoke(System.Object, DraveVia.DCM3+Vector&, System.Object&)");
                Assert.Equal("ParallelToGeom", directed.Element("Return").Value);
                // The ref geometry that d2's answer returns is the plane node, ids[2].
                Assert.Equal(ids[2], (string)directed.Elements("Arg").Last().Attribute("id"));
                // An array is written item by item.
                XElement dOfP2 = journal.Elements("Leave").Last(e => ((string)e.Attribute("method")).StartsWith("DCM3.GetDOfG"));
                // p2's distances d1 and d2 are written as two Item elements holding their ids.
                Assert.Equal(new[] { ids[3], ids[4] }, dOfP2.Elements("Arg").Last().Elements("Item").Select(i => (string)i.Attribute("id")));
            }
            finally
            {
                File.Delete(file);
            }
        }

        [Theory]
        [InlineData(false)]
        [InlineData(true)]
        public void ReplayedAnswersGiveTheRecordedStatusesAndMeasures(bool tasks)
        {
            string file = Path.GetTempFileName();
            try
            {
                string[] recorded;
                using (var journaler = new Journaler(file))
                    recorded = Record(journaler, tasks);
                // A DCM3 without a journaler, onto which the recorded answers are replayed.
                using var dcm = new DCM3();
                var xml = XmlReader.Create(file);
                using var reader = new JournalXmlReader(xml, dcm);
                // The loop body is empty: the condition skips Arg elements up to the first of type
                // FrustumDelegates, the one journaled for set_Frustum.
                while (xml.ReadToFollowing("Arg") && xml.GetAttribute("type") != typeof(DCM3.FrustumDelegates).ToString())
                {
                }
                // Steps onto the element's first child, where ReadXml starts, as in Read below.
                xml.Read();
                IJournible read = new DCM3.FrustumDelegates();
                // ReadXml fills the delegates with answers from the journal, through a reader that
                // knows dcm.
                read.ReadXml(reader, null);
                var frustum = (DCM3.FrustumDelegates)read;
                var directedTo = new List<object>();
                var replayed = frustum.DirectedDistance;
                // Wraps the replayed answer to record which geometry it hands back through g.
                frustum.DirectedDistance = (object d, ref DCM3.Vector dir, ref object g) =>
                {
                    var type = replayed(d, ref dir, ref g);
                    directedTo.Add(g);
                    return type;
                };
                dcm.Frustum = frustum;
                // Nodes with nothing of their own: every answer comes from the journal.
                Node[] bare = Model().Select(x => new Node(x.Name)).ToArray();

                // The replay gives the same statuses and measures, though the nodes carry no data
                // of their own.
                Assert.Equal(recorded, Session(dcm, bare));
                Assert.Equal(new[] { "Solved Measured 5", "NotSolved Measured 2" }, recorded);
                // d1's answer gives null, and d2's gives the replay's own plane node, not the one
                // recorded.
                Assert.Equal(new object[] { null, bare[2] }, directedTo);
            }
            finally
            {
                File.Delete(file);
            }
        }

        [Fact]
        public void StructArgumentsAreJournaledWithTheirValues()
        {
            string file = Path.GetTempFileName();
            try
            {
                using (var journaler = new Journaler(file))
                using (var dcm = new DCM3(1e-8, 1000, journaler))
                {
                    // A plain object is accepted as a node.
                    object g = new object();
                    dcm.AddG(g);
                    dcm.AddG(new Twin("t"));
                    // An equal Twin is added as a second node.
                    dcm.AddG(new Twin("t"));
                    // A transform whose fourth constructor argument is 7.
                    dcm.TransformSpline(g, new DCM3.TransformMatrix(1, 0, 0, 7, 0, 1, 0, 0, 0, 0, 1, 0));
                    var surface = new DCM3.GeneratedSurfaceData { Type = DCM3.GType.SweepSurface };
                    // A generated surface passed by reference, with its out result discarded.
                    dcm.AddGeneratedSurfaceG(new object(), ref surface, out _);
                }
                XElement journal = XDocument.Load(file).Root;
                // Nodes equal by value are two nodes, with two ids.
                Assert.Equal(2, journal.Elements("Enter").Elements("Arg")
                    .Where(a => (string)a.Attribute("type") == typeof(Twin).ToString())
                    .Select(a => (string)a.Attribute("id")).Distinct().Count());
                XElement transform = journal.Elements("Enter").Single(e => ((string)e.Attribute("method")).StartsWith("DCM3.TransformSpline"));
                // The matrix is written item by item, and its fourth item holds the 7.
                Assert.Equal("7", transform.Elements("Arg").Last().Descendants("Item").ElementAt(3).Value);
                Assert.Contains(journal.Elements("Enter"), e => ((string)e.Attribute("method")).StartsWith("DCM3.AddGeneratedSurfaceG"));
            }
            finally
            {
                File.Delete(file);
            }
        }

        [Fact]
        public void ReadXmlRefusesAMalformedElementAndAReaderWithoutADCM()
        {
            using var dcm = new DCM3();
            // An empty PointPoint element after GIdentify is refused.
            Assert.Throws<InvalidDataException>(() => Read("<Arg><GIdentify>true</GIdentify><PointPoint/></Arg>", dcm));
            // A well-formed element is still refused when the reader has no DCM3.
            Assert.Throws<InvalidDataException>(() => Read("<Arg><GIdentify>true</GIdentify></Arg>", null));
        }

        private static void Read(string journal, DCM3 dcm)
        {
            using var xml = XmlReader.Create(new StringReader(journal));
            // The first Read lands on Arg and the second on its first child, GIdentify, where
            // ReadXml starts.
            xml.Read();
            xml.Read();
            IJournible frustum = new DCM3.FrustumDelegates();
            frustum.ReadXml(new JournalXmlReader(xml, dcm), null);
        }
    }
}
