using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.IO;
using System.Reflection;
using System.Runtime.CompilerServices;
using System.Runtime.InteropServices;
using System.Xml;

namespace DraveVia
{
    /// <summary>
    /// This class eases the use of dCubed in .net. It takes all of the objects returned by dCubed, and converts them
    /// into .net style objects. This also allows all of the methods to it to be called like they are a normal function, as
    /// .net supports returning multiple values via tuples. It also supports journaling errors using standard .net exceptions.
    /// </summary>
    public partial class DCM3 : IDisposable, ILoggableProduct
    {
        #region Structs and Classes

        // General structs/classes

        /// <summary>
        /// This is a struct created to abstract away the dCubed Position 3-tuple.
        /// </summary>
        public struct Position : IJournible
        {
            /// <summary>
            /// The x-component of this position
            /// </summary>
            public double X;

            /// <summary>
            /// The y-component of this position
            /// </summary>
            public double Y;

            /// <summary>
            /// The z-component of this position
            /// </summary>
            public double Z;

            /// <summary>
            /// Constructor that sets the x-, y-, and z-components individually
            /// </summary>
            /// <param name="x">The x-component of this position</param>
            /// <param name="y">The y-component of this position</param>
            /// <param name="z">The z-component of this position</param>
            public Position(double x, double y, double z)
            {
                // No range check is done here; any double, including NaN or infinity, is stored as
                // given.
                X = x;
                Y = y;
                Z = z;
            }

            /// <summary>
            /// The input array must hold at least three elements or indexing throws; elements past
            /// index 2 are ignored.
            /// </summary>
            internal Position(double[] inputArray)
            {
                X = inputArray[0];
                Y = inputArray[1];
                Z = inputArray[2];
            }

            /// <summary>
            /// Convert the Position object to an array of size three.
            /// </summary>
            /// <returns>Array of doubles with X, Y, Z values</returns>
            /// <example>
            /// <code language="C#">
            /// DCM3.Position pos = new DCM3.Position(1.0, 2.0, 3.0);
            /// double[] posArray = pos.ToArray();
            /// Debug.Assert(posArray[0] == 1.0);
            /// Debug.Assert(posArray[1] == 2.0);
            /// Debug.Assert(posArray[2] == 3.0);
            /// </code>
            /// </example>
            public double[] ToArray()
            {
                // A fresh array is built on each call, so changing the result never changes this
                // position.
                return new[] { X, Y, Z };
            }

            /// <summary>
            /// Reflection does not guarantee the order GetFields returns fields in, so they are
            /// sorted before writing to keep the journal output stable between runs.
            /// </summary>
            void IJournible.WriteXml(XmlWriter writer, Journaler journaler)
            {
                // Get the fields so that we can journal them
                FieldInfo[] finfo =
                    typeof (Position).GetFields();

                // Sort this so the ordering is predicatable
                Array.Sort(finfo, new FieldInfoComparer());

                // Put the components of this struct in
                foreach (FieldInfo fi in finfo)
                {
                    writer.WriteStartElement(fi.Name);
                    // GetValue reads from a boxed copy of this struct, so the values written are
                    // the ones held at the moment of the call.
                    writer.WriteValue(fi.GetValue(this));
                    writer.WriteEndElement();
                }
            }
        }

        /// <summary>
        /// This is a struct created to abstract away the dCubed Vector 3-tuple.
        /// </summary>
        public struct Vector : IJournible
        {
            /// <summary>
            /// The x-component of this vector
            /// </summary>
            public double X;

            /// <summary>
            /// The y-component of this vector
            /// </summary>
            public double Y;

            /// <summary>
            /// The z-component of this vector
            /// </summary>
            public double Z;

            /// <summary>
            /// Constructor that sets the x-, y-, and z-components individually
            /// </summary>
            /// <param name="x">The x-component of this vector</param>
            /// <param name="y">The y-component of this vector</param>
            /// <param name="z">The z-component of this vector</param>
            public Vector(double x, double y, double z)
            {
                X = x;
                Y = y;
                Z = z;
            }

            /// <summary>
            /// The input array needs at least three elements; any beyond the third are ignored.
            /// </summary>
            internal Vector(double[] inputArray)
            {
                X = inputArray[0];
                Y = inputArray[1];
                Z = inputArray[2];
            }

            /// <summary>
            /// Convert the Vector object to an array of size three.
            /// </summary>
            /// <returns>Array of doubles with X, Y, Z values</returns>
            /// <example>
            /// <code language="C#">
            /// DCM3.Vector vec = new DCM3.Vector(1.0, 2.0, 3.0);
            /// double[] vecArray = vec.ToArray();
            /// Debug.Assert(vecArray[0] == 1.0);
            /// Debug.Assert(vecArray[1] == 2.0);
            /// Debug.Assert(vecArray[2] == 3.0);
            /// </code>
            /// </example>
            public double[] ToArray()
            {
                // Each call allocates a new array, so callers may change it without touching this
                // vector.
                return new[] { X, Y, Z };
            }

            /// <summary>
            /// Fields are sorted because reflection order is not guaranteed, which keeps the
            /// journal output identical between runs.
            /// </summary>
            void IJournible.WriteXml(XmlWriter writer, Journaler journaler)
            {
                // Get the fields so that we can journal them
                FieldInfo[] finfo =
                    typeof (Vector).GetFields();

                // Sort this so the ordering is predicatable
                Array.Sort(finfo, new FieldInfoComparer());

                // Put the components of this struct in
                foreach (FieldInfo fi in finfo)
                {
                    writer.WriteStartElement(fi.Name);
                    writer.WriteValue(fi.GetValue(this));
                    writer.WriteEndElement();
                }
            }
        }

        /// <summary>
        /// This is a struct created to abstract away the dCubed PatternMultiplier 3-tuple.
        /// </summary>
        public struct PatternMultipliers : IJournible
        {
            /// <summary>
            /// The first component of this pattern multiplier, normally used as a default.
            /// </summary>
            public double First;

            /// <summary>
            /// The second component of this pattern multiplier, 0.0 defaults to First.
            /// </summary>
            public double Second;

            /// <summary>
            /// The third component of this pattern multiplier, 0.0 defaults to First.
            /// </summary>
            public double Third;

            /// <summary>
            /// This constructor also initializes the second and third values to 0.0, which defaults
            /// them to First
            /// </summary>
            /// <param name="first">Initializes the First value</param>
            public PatternMultipliers(double first) : this(first, 0)
            {
            }

            /// <summary>
            /// A constructor that initializes the first and second values and leaves the third at 0.0,
            /// which defaults it to First
            /// </summary>
            /// <param name="first">Initializes the First value</param>
            /// <param name="second">Initializes the Second value. A second value of 0.0 defaults it to First</param>
            public PatternMultipliers(double first, double second) : this(first, second, 0)
            {
            }

            /// <summary>
            /// A constructor that initializes all three components
            /// </summary>
            /// <param name="first">Initializes the First value</param>
            /// <param name="second">Initializes the Second value. A second value of 0.0 defaults it to First</param>
            /// <param name="third">Initializes the Third value. A third value of 0.0 defaults it to First</param>
            public PatternMultipliers(double first, double second, double third)
            {
                // A stored 0.0 in Second or Third means "use First", so new
                // PatternMultipliers(2.0) holds {2.0, 0.0, 0.0} and stands for 2.0 on all three.
                First = first;
                Second = second;
                Third = third;
            }

            /// <summary>
            /// Converts the PatternMultipliers simple object to an array of size three.
            /// </summary>
            /// <returns>An array with the PatternMultiplier values of First, Second, and Third</returns>
            /// <example>
            /// <code language="C#">
            /// DCM3.PatternMultipliers pm = new DCM3.PatternMultipliers(1.0, 2.0, 3.0);
            /// double[] pmArray = pm.ToArray();
            /// Debug.Assert(pmArray[0] == 1.0);
            /// Debug.Assert(pmArray[1] == 2.0);
            /// Debug.Assert(pmArray[2] == 3.0);
            /// </code>
            /// </example>
            public double[] ToArray()
            {
                // The raw stored values are returned, zeros included; zeros are not replaced by
                // First here.
                return new[] { First, Second, Third };
            }

            /// <summary>
            /// The sorted field order keeps the First, Second and Third elements in the same place
            /// in every journal.
            /// </summary>
            void IJournible.WriteXml(XmlWriter writer, Journaler journaler)
            {
                // Get the fields so that we can journal them
                FieldInfo[] finfo =
                    typeof (PatternMultipliers).GetFields();

                // Sort this so the ordering is predicatable
                Array.Sort(finfo, new FieldInfoComparer());

                // Put the components of this struct in
                foreach (FieldInfo fi in finfo)
                {
                    writer.WriteStartElement(fi.Name);
                    writer.WriteValue(fi.GetValue(this));
                    writer.WriteEndElement();
                }
            }
        }

        /// <summary>
        /// This struct is designed to easily convert a dCubed transform matrix into,
        /// optionally, a managed array of {R00, R01, R02, dx, R10, R11, R12, dy, R20,
        /// R21, R22, dz}. A convert to and from this type and the dCubed type exists for
        /// methods that use TransformMatrix.
        /// </summary>
        /// <remarks>
        /// <para>
        /// This struct has an indexing method that allows a matrix with R indice of i, j to be accessed as
        /// TransformMatrix[i, j]. It should be noted that the displacements, as defined in the
        /// dCubed manuals, are accessed with the following gets and sets:
        /// <code>
        /// transformMat[0, 3] = dx;
        /// transformMat[1, 3] = dy;
        /// transformMat[2, 3] = dz;
        /// </code>
        /// </para>
        /// </remarks>
        public struct TransformMatrix : IJournible
        {
            private double[] matrix;

            /// <summary>
            /// Construct a TransformMatrix from an expanded list of components
            /// </summary>
            /// <param name="R00">The R component of the transform matrix, R[0][0]</param>
            /// <param name="R01">The R component of the transform matrix, R[0][1]</param>
            /// <param name="R02">The R component of the transform matrix, R[0][2]</param>
            /// <param name="dx">The displacement component of the transform matrix in the x direction, d.X</param>
            /// <param name="R10">The R component of the transform matrix, R[1][0]</param>
            /// <param name="R11">The R component of the transform matrix, R[1][1]</param>
            /// <param name="R12">The R component of the transform matrix, R[1][2]</param>
            /// <param name="dy">The displacement component of the transform matrix in the y direction, d.Y</param>
            /// <param name="R20">The R component of the transform matrix, R[2][0]</param>
            /// <param name="R21">The R component of the transform matrix, R[2][1]</param>
            /// <param name="R22">The R component of the transform matrix, R[2][2]</param>
            /// <param name="dz">The displacement component of the transform matrix in the z direction, d.Z</param>
            public TransformMatrix(
                double R00,
                double R01,
                double R02,
                double dx,
                double R10,
                double R11,
                double R12,
                double dy,
                double R20,
                double R21,
                double R22,
                double dz)
            {
                // Storage is sixteen doubles laid out row by row, four per row, so R[i][j] sits at
                // index i * 4 + j and the displacements sit in column 3.
                matrix = new double[16];

                matrix[0] = R00;
                matrix[1] = R01;
                matrix[2] = R02;
                matrix[3] = dx;
                matrix[4] = R10;
                matrix[5] = R11;
                matrix[6] = R12;
                matrix[7] = dy;
                matrix[8] = R20;
                matrix[9] = R21;
                matrix[10] = R22;
                matrix[11] = dz;

                // Indices 12 to 14 keep their zero default and index 15 is set to 1.0, so the
                // bottom row reads 0, 0, 0, 1 as in a homogeneous transform.
                matrix[15] = 1.0;
            }

            internal TransformMatrix(double[] inputArray)
            {
                // The input array must hold at least sixteen elements or Array.Copy throws; the
                // values are copied, so later changes to the input do not reach this matrix.
                matrix = new double[16];Array.Copy(inputArray, matrix, 16);
            }

            /// <summary>
            /// TransformMatrix object index operator[i,j] for i, j
            /// on range [(0, 0), (3, 3)].
            /// The matrix values are zero-initialized if the matrix has not been set yet.
            /// </summary>
            /// <param name="i">The row index</param>
            /// <param name="j">The column index</param>
            /// <returns>The value of the row/column index in the matrix</returns>
            public double this[int i, int j]
            {
                get
                {
                    // A default TransformMatrix has a null array, so it is allocated here on first
                    // use and reads as all zeros, bottom row included.
                    if (matrix == null)
                    {
                        matrix = new double[16];
                    }

                    // Row i and column j map to index i * 4 + j; for example [1, 3] gives 7, which
                    // holds dy, and [2, 2] gives 10, which holds R22.
                    return matrix[i * 4 + j];
                }
                set
                {
                    // Because this is a struct, allocating here on a copy leaves the original's
                    // array null; only the instance the setter is called on gets the new storage.
                    if (matrix == null)
                    {
                        matrix = new double[16];
                    }

                    // Index i * 4 + j is not checked per axis, so a column of 4 runs into the next
                    // row, and only a total past 15 throws.
                    matrix[i * 4 + j] = value;
                }
            }

            /// <summary>
            /// Converts a TransformMatrix object to an array
            /// </summary>
            /// <returns>ManagedArray with values
            /// {R00, R01, R02, dx, R10, R11, R12, dy, R20, R21, R22, dz, 0.0, 0.0, 0.0, 1.0}</returns>
            public double[] ToArray()
            {
                // The backing array itself is returned, not a copy, so writes into the result
                // change this matrix; a default-constructed matrix returns null until the indexer
                // has been used.
                return matrix;
            }

            void IJournible.WriteXml(XmlWriter writer, Journaler journaler)
            {
                // Get the fields so that we can journal them
                FieldInfo[] finfo =
                    typeof (TransformMatrix).GetFields(BindingFlags.Instance | BindingFlags.NonPublic);

                // Sort this so the ordering is predicatable
                Array.Sort(finfo, new FieldInfoComparer());

                // Put the matrix in
                foreach (FieldInfo fi in finfo)
                {
                    writer.WriteStartElement(fi.Name);

                    ((IJournible) new JournalArrayObject((Array) fi.GetValue(this))).WriteXml(writer, journaler);

                    writer.WriteEndElement();
                }
            }
        }

        /// <summary>
        /// This struct is designed to convert from a fwrite style C function to a fwrite style dCubed function.
        /// </summary>
        [StructLayout(LayoutKind.Sequential)]
        private struct File
        {
            internal IntPtr file_internal;
            internal IntPtr fwrite_function_internal;
            internal IntPtr fflush_function_internal;

            /// <summary>
            /// The delegates are held as fields because a function pointer from
            /// GetFunctionPointerForDelegate does not keep its delegate alive; while this struct is
            /// reachable the pointers stay callable.
            /// </summary>
            internal DCM3_fwrite_function_internal_delegate fwrite_delegate;
            internal DCM3_fflush_function_internal_delegate fflush_delegate;

            public File(DCM3_fwrite_function_internal_delegate fwrite, DCM3_fflush_function_internal_delegate fflush)
            {
                fwrite_delegate = fwrite;
                fflush_delegate = fflush;

                // The pointers are taken from the stored delegate fields, so the objects the
                // native side calls are the ones this struct keeps alive.
                fwrite_function_internal = Marshal.GetFunctionPointerForDelegate(fwrite_delegate);
                fflush_function_internal = Marshal.GetFunctionPointerForDelegate(fflush_delegate);

                file_internal = 1;
            }
        }

        /// <summary>
        /// This struct of information is used internally by dCubed
        /// </summary>
        public struct PieceData : IJournible
        {
            /// <summary>
            /// dCubed Group dim
            /// </summary>
            public object Dim;

            /// <summary>
            /// dCubed INode geom1
            /// </summary>
            public object Geom1;

            /// <summary>
            /// dCubed Dimension geom1_dim_to
            /// </summary>
            public DimensionTo Geom1DimTo;

            /// <summary>
            /// dCubed INode geom2, circle 1, plane, sphere, cylinder_end, torus_end,
            /// surface_start, surface_end,
            /// curve_start, curve_end
            /// </summary>
            public object Geom2;

            /// <summary>
            /// dCubed Dimension geom2_dim_to
            /// </summary>
            public DimensionTo Geom2DimTo;

            /// <summary>
            /// dCubed INode geom3, circle 2
            /// void*
            /// </summary>
            public object Geom3;

            /// <summary>
            /// dCubed Dimension geom3_dim_to
            /// </summary>
            public DimensionTo Geom3DimTo;

            /// <summary>
            /// dCubed PieceType type
            /// </summary>
            public PieceType Type;

            /// <summary>
            /// dCubed SchemeID id
            /// </summary>
            public object ID;

            /// <summary>
            /// Each node field is mapped from its native handle through the container, while the
            /// dimension-to values, type and ID are copied across as they are.
            /// </summary>
            internal PieceData(NodesContainer objects, DCM3_piece_data piece)
            {
                Dim = objects.ObjectOf(piece.dim);
                Geom1 = objects.ObjectOf(piece.geom1);
                Geom2 = objects.ObjectOf(piece.geom2);
                Geom3 = objects.ObjectOf(piece.geom3);
                Geom1DimTo = piece.geom1_dim_to;
                Geom2DimTo = piece.geom2_dim_to;
                Geom3DimTo = piece.geom3_dim_to;
                Type = piece.type;
                ID = piece.id;
            }

            void IJournible.WriteXml(XmlWriter writer, Journaler journaler)
            {
                // Get the fields so that we can journal them
                FieldInfo[] finfo =
                    typeof (PieceData).GetFields();

                // Sort this so the ordering is predicatable
                Array.Sort(finfo, new FieldInfoComparer());

                // Put the components of this struct in
                foreach (FieldInfo fi in finfo)
                {
                    Object obj = fi.GetValue(this);

                    // Null fields are left out of the journal entirely, so a missing element means
                    // the field was null rather than empty.
                    if (null != obj)
                    {
                        writer.WriteStartElement(fi.Name);
                        // The type attribute records the declared field type, so for the
                        // object-typed fields it is written as System.Object whatever the runtime
                        // value is.
                        writer.WriteAttributeString("type", fi.FieldType.ToString());

                        if (fi.Name == "ID")
                        {
                            // The ID is removed from UIDHash before a new JournalObject is made
                            // for it, so it is never resolved through GetJournalObjectFromHash
                            // like the other fields.
                            journaler.UIDHash.Remove(obj);
                            writer.WriteValue(new JournalObject(journaler, writer, obj, "PieceData").ToString());
                        }
                        else
                        {
                            // Objects already known to the journaler are written as their journal
                            // reference; anything else falls back to its ToString text.
                            if (journaler.UIDHash.ContainsKey(obj))
                                writer.WriteValue(journaler.GetJournalObjectFromHash(obj, writer).ToString());
                            else
                                writer.WriteValue(obj.ToString());
                        }

                        writer.WriteEndElement();
                    }
                }
            }
        }

        /// <summary>
        /// This is used by dCubed to request information about the underlying version used.
        /// </summary>
        public struct VersionInfo : IJournible
        {
            /// <summary>
            /// The Major version of dCubedNET
            /// </summary>
            public int Major;

            /// <summary>
            /// The Minor version of dCubedNET
            /// </summary>
            public int Minor;

            /// <summary>
            /// The Patch version of dCubedNET
            /// </summary>
            public int Patch;

            /// <summary>
            /// Converts the object to a string, in non .net verbage, that's dotted.
            /// </summary>
            /// <returns>The string representation</returns>
            public override string ToString()
            {
                // The parts are joined with dots, so Major 3, Minor 1, Patch 0 gives "3.1.0".
                return Major + "." + Minor + "." + Patch;
            }

            /// <summary>
            /// Sorting keeps Major, Minor and Patch in a stable order in the journal.
            /// </summary>
            void IJournible.WriteXml(XmlWriter writer, Journaler journaler)
            {
                // Get the fields so that we can journal them
                FieldInfo[] finfo =
                    typeof (VersionInfo).GetFields();

                // Sort this so the ordering is predicatable
                Array.Sort(finfo, new FieldInfoComparer());

                // Put the components of this struct in
                foreach (FieldInfo fi in finfo)
                {
                    writer.WriteStartElement(fi.Name);
                    writer.WriteValue(fi.GetValue(this));
                    writer.WriteEndElement();
                }
            }
        }

        // Frustum objects

        /// <summary>
        /// This structure contains the callback routines by dCubed to the Frustum.
        /// </summary>
        public partial struct FrustumDelegates : IJournible
        {
            /// <summary>
            /// The journal that ReadXml replays answers from, for the replay helpers in
            /// DCM3.FrustumRequests.cs.
            /// Not public, because the journal walks the public fields.
            /// </summary>
            internal JournalXmlReader reader;

            #region Generic entity delegates

            /// <summary>
            /// dCubed generic entity identification delegate
            /// </summary>
            public GIdentifyDelegate GIdentify;

            #endregion

            #region Geometry delegates

            /// <summary>
            /// dCubed point definition delegate
            /// </summary>
            public PointPointDelegate PointPoint;

            /// <summary>
            /// dCubed line position definition delegate
            /// </summary>
            public LinePointDelegate LinePoint;

            /// <summary>
            /// dCubed line direction definition delegate
            /// </summary>
            public LineDirectionDelegate LineDirection;

            /// <summary>
            /// dCubed circle center definition delegate
            /// </summary>
            public CircleCenterDelegate CircleCenter;

            /// <summary>
            /// dCubed circle orientation delegate
            /// </summary>
            public CircleAxisDelegate CircleAxis;

            /// <summary>
            /// dCubed circle radius delegate
            /// </summary>
            public CircleRadiusDelegate CircleRadius;

            /// <summary>
            /// dCubed plane orientation delegate
            /// </summary>
            public PlaneNormalDelegate PlaneNormal;

            /// <summary>
            /// dCubed plane definition delegate
            /// </summary>
            public PlanePointDelegate PlanePoint;

            /// <summary>
            /// dCubed cylinder center definition delegate
            /// </summary>
            public CylinderCenterDelegate CylinderCenter;

            /// <summary>
            /// dCubed cylinder orientation delegate
            /// </summary>
            public CylinderAxisDelegate CylinderAxis;

            /// <summary>
            /// dCubed cylinder radius delegate
            /// </summary>
            public CylinderRadiusDelegate CylinderRadius;

            /// <summary>
            /// dCubed sphere center definition delegate
            /// </summary>
            public SphereCenterDelegate SphereCenter;

            /// <summary>
            /// dCubed sphere radius delegate
            /// </summary>
            public SphereRadiusDelegate SphereRadius;

            /// <summary>
            /// dCubed cone definition delegate
            /// </summary>
            public ConeDataDelegate ConeData;

            /// <summary>
            /// dCubed torus definition delegate
            /// </summary>
            public TorusDataDelegate TorusData;

            /// <summary>
            /// dCubed ellipse definition delegate
            /// </summary>
            public EllipseDataDelegate EllipseData;

            /// <summary>
            /// dCubed pattern definition delegate
            /// </summary>
            public PatternDataDelegate PatternData;

            #endregion

            #region Dimension and constraint delegates

            /// <summary>
            /// dCubed degree-of-freedom of set query delegate
            /// </summary>
            public DOFOfSetDelegate DOFOfSet;

            /// <summary>
            /// dCubed dimension specification delegate
            /// </summary>
            public DimensionTypeDelegate DimensionType;

            /// <summary>
            /// dCubed dimension value update delegate
            /// </summary>
            public DimensionValueDelegate DimensionValue;

            /// <summary>
            /// dCubed pattern dimension update delegate
            /// </summary>
            public PatternNewValueDelegate PatternNewValue;

            /// <summary>
            /// dCubed real dimension bounds delegate
            /// </summary>
            public DimensionBoundsDelegate DimensionBounds;

            /// <summary>
            /// dCubed dimension alignment specification delegate
            /// </summary>
            public DimensionAlignDelegate DimensionAlign;

            /// <summary>
            /// dCubed tangency alignment specification delegate
            /// </summary>
            public TangentAlignmentDelegate TangentAlignment;

            /// <summary>
            /// dCubed half space dimension specification delegate
            /// </summary>
            public DimensionHalfSpaceDelegate DimensionHalfSpace;

            /// <summary>
            /// dCubed directed distance orientation specification delegate
            /// </summary>
            public DimensionSurfaceOrientationDelegate DimensionSurfaceOrientation;

            /// <summary>
            /// dCubed equal radius specification delegate
            /// </summary>
            public EqualRadiusTypeDelegate EqualRadiusType;

            /// <summary>
            /// dCubed dimension status delegate
            /// </summary>
            public DStatusDelegate DStatus;

            /// <summary>
            /// dCubed dimension component delegate
            /// </summary>
            public DimensionToComponentDelegate DimensionToComponent;

            /// <summary>
            /// dCubed point-valued dimension specification delegate
            /// </summary>
            public DimensionPointDelegate DimensionPoint;

            /// <summary>
            /// dCubed point-valued dimension update delegate
            /// </summary>
            public DimensionPointUpdateDelegate DimensionPointUpdate;

            /// <summary>
            /// dCubed real-valued dimension specification delegate
            /// </summary>
            public DimensionParameterDelegate DimensionParameter;

            /// <summary>
            /// dCubed real-valued dimension update delegate
            /// </summary>
            public DimensionParameterUpdateDelegate DimensionParameterUpdate;

            /// <summary>
            /// dCubed multiple dimension parameter specifications delegate (obsolete)
            /// </summary>
            public DimensionParametersDelegate DimensionParameters;

            /// <summary>
            /// dCubed multiple dimension parameter updates delegate (obsolete)
            /// </summary>
            public DimensionParametersUpdateDelegate DimensionParametersUpdate;

            /// <summary>
            /// dCubed ellipse multiplier dimension specification delegate
            /// </summary>
            public EllipseDimensionParameterDelegate EllipseDimensionParameter;

            /// <summary>
            /// dCubed PatternMultipliers definition delegate
            /// </summary>
            public PatternMultipliersDelegate PatternMultipliers;

            /// <summary>
            /// dCubed rigid dimension delegate
            /// </summary>
            public DimensionRigidDelegate DimensionRigid;

            #endregion

            #region Dimension state delegates

            /// <summary>
            /// dCubed directed distance value query delegate
            /// </summary>
            public DirectedDistanceDelegate DirectedDistance;

            /// <summary>
            /// dCubed dimension satisfied status query delegate
            /// </summary>
            public DSatisfiedStatusDelegate DSatisfiedStatus;

            /// <summary>
            /// dCubed equal distance satisfied status query delegate
            /// </summary>
            public ESatisfiedStatusDelegate ESatisfiedStatus;

            /// <summary>
            /// dCubed equal radius satisfied status query delegate
            /// </summary>
            public RSatisfiedStatusDelegate RSatisfiedStatus;

            #endregion

            #region Geometry state delegates

            /// <summary>
            /// dCubed transform query delegate
            /// </summary>
            public TransformDelegate Transform;

            /// <summary>
            /// dCubed circle radius update delegate
            /// </summary>
            public SetRadiusDelegate SetRadius;

            /// <summary>
            /// dCubed torus radius update delegate
            /// </summary>
            public SetMinorRadiusDelegate SetMinorRadius;

            /// <summary>
            /// dCubed cone half-angle update delegate
            /// </summary>
            public SetHalfAngleDelegate SetHalfAngle;

            /// <summary>
            /// dCubed definition state query delegate
            /// </summary>
            public GStatusDelegate GStatus;

            /// <summary>
            /// dCubed pattern state query delegate
            /// </summary>
            public PStatusDelegate PStatus;

            /// <summary>
            /// dCubed new underdefined status set delegate
            /// </summary>
            public NewUnderdefinedStatusDelegate NewUnderdefinedStatus;

            #endregion

            #region Spline object delegates

            /// <summary>
            /// dCubed sweep domain of definition query delegate
            /// </summary>
            public SweepLimitsDelegate SweepLimits;

            /// <summary>
            /// dCubed sweep evaluation delegate
            /// </summary>
            public SweepEvaluatorDelegate SweepEvaluator;

            /// <summary>
            /// dCubed sweep directional derivative evaluator
            /// </summary>
            public SweepDirectionDelegate SweepDirection;

            /// <summary>
            /// dCubed sweep discontinuity count query
            /// </summary>
            public SweepNDisconsDelegate SweepNDiscons;

            /// <summary>
            /// dCubed sweep discontinuity value query
            /// </summary>
            public SweepDisconValuesDelegate SweepDisconValues;

            /// <summary>
            /// dCubed sweep discontinuity data query (two sided)
            /// </summary>
            public SweepDisconDataDelegate SweepDisconData;

            /// <summary>
            /// Spin Limits
            /// </summary>
            public SpinLimitsDelegate SpinLimits;

            /// <summary>
            /// Spin Evaluator
            /// </summary>
            public SpinEvaluatorDelegate SpinEvaluator;

            /// <summary>
            /// Spin Axis
            /// </summary>
            public SpinAxisDelegate SpinAxis;

            /// <summary>
            /// Parametric Curve Limits
            /// </summary>
            public ParametricCurveLimitsDelegate ParametricCurveLimits;

            /// <summary>
            /// Parametric Curve Evaluator
            /// </summary>
            public ParametricCurveEvaluatorDelegate ParametricCurveEvaluator;

            /// <summary>
            /// Parametric Curve Discontinuitiy Count Query
            /// </summary>
            public PCurveNDisconsDelegate PCurveNDiscons;

            /// <summary>
            /// Parametric Curve Discontinuitiy Value Query
            /// </summary>
            public PCurveDisconValuesDelegate PCurveDisconValues;

            /// <summary>
            /// Parametric Curve Discontinuitiy Data Query (two sided)
            /// </summary>
            public PCurveDisconDataDelegate PCurveDisconData;

            /// <summary>
            /// Parametric Curve Planar Query
            /// </summary>
            public ParametricCurvePlanarDelegate ParametricCurvePlanar;

            /// <summary>
            /// Parametric Surface Limits
            /// </summary>
            public ParametricSurfaceLimitsDelegate ParametricSurfaceLimits;

            /// <summary>
            /// Parametric Surface Evaluator
            /// </summary>
            public ParametricSurfaceEvaluatorDelegate ParametricSurfaceEvaluator;

            /// <summary>
            /// Parametric Surface Discontinuity Count Query
            /// </summary>
            public PSurfNDisconsDelegate PSurfNDiscons;

            /// <summary>
            /// Parametric Surface Discontinuity Value Query
            /// </summary>
            public PSurfDisconValuesDelegate PSurfDisconValues;

            /// <summary>
            /// Parametric Surface Discontinuity Data Query (two sided)
            /// </summary>
            public PSurfDisconDataDelegate PSurfDisconData;

            /// <summary>
            /// dCubed spline changed delegate
            /// </summary>
            public SplineChangedDelegate SplineChanged;

            /// <summary>
            /// dCubed spline status query delegate
            /// </summary>
            public SplineStatusDelegate SplineStatus;

            /// <summary>
            /// dCubed spline update delegate
            /// </summary>
            public SplineUpdateDelegate SplineUpdate;

            #endregion

            #region Equation delegates

            /// <summary>
            /// dCubed equation constant value query delegate
            /// </summary>
            public EquationConstantValueDelegate EquationConstantValue;

            /// <summary>
            /// dCubed equation coefficient value query delegate
            /// </summary>
            public EquationCoefficientValueDelegate EquationCoefficientValue;

            /// <summary>
            /// dCubed variable start value query delegate
            /// </summary>
            public VariableStartValueDelegate VariableStartValue;

            /// <summary>
            /// dCubed variable update delegate
            /// </summary>
            public VariableNewValueDelegate VariableNewValue;

            /// <summary>
            /// dCubed variable angle query delegate
            /// </summary>
            public VariableAngleValueDelegate VariableAngleValue;

            /// <summary>
            /// dCubed equation state query delegate
            /// </summary>
            public EStatusDelegate EStatus;

            /// <summary>
            /// dCubed variable state query delegate
            /// </summary>
            public VStatusDelegate VStatus;

            /// <summary>
            /// dCubed semi-symbolic equation operation query delegate
            /// </summary>
            public EquationTypeDelegate EquationType;

            /// <summary>
            /// dCubed equation derivative evaluation delegate
            /// </summary>
            public EquationDerivativeValueDelegate EquationDerivativeValue;

            /// <summary>
            /// dCubed equation residual value query delegate
            /// </summary>
            public EquationResidualDelegate EquationResidual;

            /// <summary>
            /// dCubed erased node notification delegate
            /// </summary>
            public ErasedNodeDelegate ErasedNode;

            #endregion

            #region Integration delegates

            /// <summary>
            /// dCubed event abort and continue delegate
            /// </summary>
            public AbortContinueDelegate AbortContinue;

            /// <summary>
            /// dCubed event abort and stop delegate
            /// </summary>
            public AbortStopDelegate AbortStop;

            /// <summary>
            /// dCubed splines regenerate parameterization delegate
            /// </summary>
            public ParametricRegenerateDelegate ParametricRegenerate;

            /// <summary>
            /// dCubed integration debug message capture
            /// </summary>
            public IntegrationDebugMessageDelegate IntegrationDebugMessage;

            /// <summary>
            /// dCubed multiple Frustum request delegate
            /// </summary>
            public RunMultipleTasksDelegate RunMultipleTasks;

            #endregion

            /// <summary>
            /// A constructor that builds a Delegate suite out of another Delegate suite.
            /// </summary>
            /// <param name="arg">A filled out Delegate suite</param>
            public FrustumDelegates(FrustumDelegates arg)
            {
                // This is a shallow copy: both suites end up pointing at the same delegate
                // instances. A field added to the struct must also be copied here, though the
                // journal method picks it up by reflection without change.
                GIdentify = arg.GIdentify;
                PointPoint = arg.PointPoint;
                LinePoint = arg.LinePoint;
                LineDirection = arg.LineDirection;
                CircleCenter = arg.CircleCenter;
                CircleAxis = arg.CircleAxis;
                CircleRadius = arg.CircleRadius;
                PlaneNormal = arg.PlaneNormal;
                PlanePoint = arg.PlanePoint;
                CylinderCenter = arg.CylinderCenter;
                CylinderAxis = arg.CylinderAxis;
                CylinderRadius = arg.CylinderRadius;
                SphereRadius = arg.SphereRadius;
                SphereCenter = arg.SphereCenter;
                ConeData = arg.ConeData;
                TorusData = arg.TorusData;
                EllipseData = arg.EllipseData;
                PatternData = arg.PatternData;

                DOFOfSet = arg.DOFOfSet;
                DimensionType = arg.DimensionType;
                DimensionValue = arg.DimensionValue;
                PatternNewValue = arg.PatternNewValue;
                DimensionBounds = arg.DimensionBounds;
                DimensionAlign = arg.DimensionAlign;
                TangentAlignment = arg.TangentAlignment;
                DimensionHalfSpace = arg.DimensionHalfSpace;
                DimensionSurfaceOrientation = arg.DimensionSurfaceOrientation;
                EqualRadiusType = arg.EqualRadiusType;
                DStatus = arg.DStatus;
                DimensionToComponent = arg.DimensionToComponent;
                DimensionPoint = arg.DimensionPoint;
                DimensionPointUpdate = arg.DimensionPointUpdate;
                DimensionParameter = arg.DimensionParameter;
                DimensionParameterUpdate = arg.DimensionParameterUpdate;
                DimensionParameters = arg.DimensionParameters;
                DimensionParametersUpdate = arg.DimensionParametersUpdate;
                EllipseDimensionParameter = arg.EllipseDimensionParameter;
                PatternMultipliers = arg.PatternMultipliers;
                DimensionRigid = arg.DimensionRigid;

                DirectedDistance = arg.DirectedDistance;
                DSatisfiedStatus = arg.DSatisfiedStatus;
                ESatisfiedStatus = arg.ESatisfiedStatus;
                RSatisfiedStatus = arg.RSatisfiedStatus;

                Transform = arg.Transform;
                SetRadius = arg.SetRadius;
                SetMinorRadius = arg.SetMinorRadius;
                SetHalfAngle = arg.SetHalfAngle;
                GStatus = arg.GStatus;
                PStatus = arg.PStatus;
                NewUnderdefinedStatus = arg.NewUnderdefinedStatus;

                SweepLimits = arg.SweepLimits;
                SweepEvaluator = arg.SweepEvaluator;
                SweepDirection = arg.SweepDirection;
                SweepNDiscons = arg.SweepNDiscons;
                SweepDisconValues = arg.SweepDisconValues;
                SweepDisconData = arg.SweepDisconData;
                SpinLimits = arg.SpinLimits;
                SpinEvaluator = arg.SpinEvaluator;
                SpinAxis = arg.SpinAxis;
                ParametricCurveLimits = arg.ParametricCurveLimits;
                ParametricCurveEvaluator = arg.ParametricCurveEvaluator;
                PCurveNDiscons = arg.PCurveNDiscons;
                PCurveDisconValues = arg.PCurveDisconValues;
                PCurveDisconData = arg.PCurveDisconData;
                ParametricCurvePlanar = arg.ParametricCurvePlanar;
                ParametricSurfaceLimits = arg.ParametricSurfaceLimits;
                ParametricSurfaceEvaluator = arg.ParametricSurfaceEvaluator;
                PSurfNDiscons = arg.PSurfNDiscons;
                PSurfDisconValues = arg.PSurfDisconValues;
                PSurfDisconData = arg.PSurfDisconData;
                SplineChanged = arg.SplineChanged;
                SplineStatus = arg.SplineStatus;
                SplineUpdate = arg.SplineUpdate;

                EquationConstantValue = arg.EquationConstantValue;
                EquationCoefficientValue = arg.EquationCoefficientValue;
                VariableStartValue = arg.VariableStartValue;
                VariableNewValue = arg.VariableNewValue;
                VariableAngleValue = arg.VariableAngleValue;
                EStatus = arg.EStatus;
                VStatus = arg.VStatus;
                EquationType = arg.EquationType;
                EquationDerivativeValue = arg.EquationDerivativeValue;
                EquationResidual = arg.EquationResidual;
                ErasedNode = arg.ErasedNode;

                AbortContinue = arg.AbortContinue;
                AbortStop = arg.AbortStop;
                ParametricRegenerate = arg.ParametricRegenerate;
                IntegrationDebugMessage = arg.IntegrationDebugMessage;
                RunMultipleTasks = arg.RunMultipleTasks;
            }

            /// <summary>
            /// Every public field is journaled by reflection, so each delegate added to the struct
            /// appears in the journal without further code.
            /// </summary>
            void IJournible.WriteXml(XmlWriter writer, Journaler journaler)
            {
                // Get the fields so that we can journal them
                FieldInfo[] finfo =
                    typeof (FrustumDelegates).GetFields();

                // Sort this so the ordering is predicatable
                Array.Sort(finfo, new FieldInfoComparer());

                // Put the components of this struct in
                foreach (FieldInfo fi in finfo)
                {
                    writer.WriteStartElement(fi.Name);
                    // Only whether each callback is set is recorded, as "true" or "false"; the
                    // target method is never written.
                    writer.WriteValue((null != fi.GetValue(this)) ? "true" : "false");
                    writer.WriteEndElement();
                }
            }
        }

        #endregion
    }
}
