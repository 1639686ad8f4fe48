/*
 * Builds a small part from host-side points, a plane and distances, and hands only the host
 * objects to a DCM3. The Frustum delegates answer the solver's questions by casting each object
 * back to its host class. Geometry is added before the dimensions that use it, then one evaluation
 * runs, and each dimension's status and measured value print beside its wanted value.
 */
using System;
using DraveVia;

namespace Example
{
    /// <summary>
    /// A host's part: its own geometry and dimensions, handed to a DCM3, the solver's questions
    /// answered from them, an evaluation, and each dimension's status and measured value.
    /// </summary>
    internal static class Program
    {
        private sealed class Point
        {
            public string Name;
            public DCM3.Position Location;
        }

        private sealed class Plane
        {
            public string Name;
            public DCM3.Position Origin;
            public DCM3.Vector Normal;
        }

        private sealed class Distance
        {
            public string Name;
            public double Value;
        }

        private static void Main()
        {
            var a = new Point { Name = "A", Location = new DCM3.Position(0, 0, 0) };
            // A at the origin and B at (3, 4, 0) start exactly 5 apart, since sqrt(9 + 16) = 5, so
            // the first dimension already matches its value.
            var b = new Point { Name = "B", Location = new DCM3.Position(3, 4, 0) };
            var floor = new Plane { Name = "floor", Origin = new DCM3.Position(0, 0, -2), Normal = new DCM3.Vector(0, 0, 1) };
            var ab = new Distance { Name = "A to B", Value = 5.0 };
            // B sits at z = 0 and the floor at z = -2, so B starts 2 above it while 3 is wanted.
            var height = new Distance { Name = "B above floor", Value = 3.0 };

            using var dcm = new DCM3(1e-8, 1000.0);
            // GIdentify reports any non-Plane object as a Point, and DimensionType reports every
            // dimension as a distance, so these callbacks handle only the host classes above.
            dcm.Frustum = new DCM3.FrustumDelegates
            {
                GIdentify = g => g is Plane ? DCM3.GType.Plane : DCM3.GType.Point,
                PointPoint = (out DCM3.Position pt, object g) => pt = ((Point)g).Location,
                PlanePoint = (out DCM3.Position pt, object g) => pt = ((Plane)g).Origin,
                PlaneNormal = (out DCM3.Vector dir, object g) => dir = ((Plane)g).Normal,
                DimensionType = d => DCM3.DType.Distance,
                DimensionValue = d => ((Distance)d).Value,
            };

            dcm.AddG(a);
            dcm.AddG(b);
            dcm.AddG(floor);
            dcm.Fix(floor);
            dcm.AddD(ab, a, b);
            dcm.AddD(height, b, floor);

            dcm.Evaluate(DCM3.EvaluateMode.Standard);

            foreach (var d in new[] { ab, height })
            {
                dcm.MeasuredValue(d, out double measured);
                Console.WriteLine($"{d.Name}: {dcm.StatusD(d)}, measured {measured}, wanted {d.Value}");
            }
        }
    }
}
