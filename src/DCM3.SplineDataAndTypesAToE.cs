using System;
using System.Linq;
using System.Runtime.InteropServices;
using DraveVia.Exceptions;
using System.Xml;
using System.Diagnostics.CodeAnalysis;

namespace DraveVia
{
    /// <summary>
    /// DCM3 object for importing and updating parts
    /// </summary>
    public partial class DCM3 : IDisposable, ILoggableProduct
    {
        /// <summary>
        /// Spline data array length consistency checker. Used to understand how to intialise the empty
        /// knot vector, e.g. Also ensures that number of flags equals actual data array length so that code
        /// will be unable to run unless data is correct length
        /// </summary>
        internal partial class InterpolationBSSplineDataArrayLengths
        {
            // Compute CPN needed with the parameters and interptypes array
            private int ComputeCPNFromInterpTypesAndInterpParameters()
            {
                // Check array lengths have not been badly chosen
                if (InterpParameters.Length != InterpNParameters)
                {
                    // Throws before the knot walk starts, because the loop below indexes
                    // InterpParameters up to InterpN. A parameter array of the wrong length would
                    // otherwise fail partway through, or silently skip trailing entries.
                    throw new InvalidBSArraySizeRALTARIOException(BSDataMask.InterpParameters, InterpParameters,
                                                             InterpNParameters);
                }
                // A null InterpTypes array is allowed and means every interpolator takes type 0
                // (BSIType.Coi) in the loop below. Only an array that is present but the wrong
                // length is rejected.
                if (InterpTypes != null && InterpTypes.Length != InterpN)
                {
                    throw new InvalidBSArraySizeRALTARIOException(BSDataMask.InterpTypes, InterpTypes, InterpN);
                }

                // put the defaults in knot vector
                CPN = 0;
                // remaining_points counts the degrees of freedom removed by the interpolators that
                // share the current parameter value. It is converted to control points only when
                // the parameter changes, or after the loop ends.
                int remaining_points = 0;
                // double.MinValue is used as a sentinel so that the first parameter always counts
                // as new. That first step adds (2 + 0) / 3 = 0 to CPN, so the sentinel contributes
                // nothing.
                double last_parameter = double.MinValue;
                // The loop runs InterpN times, so InterpParameters must be at least InterpN long.
                // The check above only compares InterpParameters.Length against InterpNParameters.
                for (int i = 0; i < InterpN; i++)
                {
                    // On a new parameter, round up into new knot, reset counters
                    if (last_parameter != InterpParameters[i])
                    {
                        // Interpolators are grouped by consecutive equal parameter values only.
                        // Equal values that are not next to each other form separate groups and
                        // are rounded separately.
                        last_parameter = InterpParameters[i];

                        // Round up to nearest multiple of 3, add to counter
                        CPN += (2 + remaining_points) / 3;
                        // Each group is rounded up on its own, so removed degrees of freedom never
                        // carry over between parameters. For example, groups removing 3, 4 and 1
                        // give 1 + 2 + 1 = 4 control points, not ceil(8 / 3) = 3.
                        remaining_points = 0;
                    }

                    // Add to remaining_points the points removed at this interpolator
                    remaining_points += SplineDOFRemoved(InterpTypes != null ? InterpTypes[i] : BSIType.Coi);
                }

                // Since we continue the "round up" logic along to the end, we want to
                //  potentially add more CPS if theres less than 3 or more than 3 DOF
                CPN += (2 + remaining_points) / 3;

                // return the result
                return CPN;
            }
        }

        /// <summary>
        /// Structure holding all data needed to manage in memory surfaces. Fields
        /// are preferably not directly accessed, but done via the copy routines.
        /// </summary>
        internal class InternalBSSurfaceData : IDisposable
        {
            // This struct needs to be embedded within the class because it is inherently tied to the disposable arrays,
            // which need to be disposed in certain cicimstances.
            public struct Marshalable
            {
                /// <summary>
                /// The field order and types in this struct must match the native surface data
                /// layout, because it is passed across the interop boundary by value.
                /// </summary>
                public BSSurfaceDataMask surface_data_mask;
                // Mask telling which data is needed / present / available

                public BSRigidity rigidity;
                /// <summary>
                /// The periodicity, rationality and rigidity enums are marshaled as their
                /// underlying int values. Their numeric values must therefore stay in step with the
                /// native side.
                /// </summary>
                public BSPeriodicity u_periodicity;
                public BSPeriodicity v_periodicity;
                public BSRationality rationality;

                public int u_degree;
                public int v_degree;

                /// <summary>
                /// The four IntPtr fields point into the unmanaged arrays owned by this object.
                /// They are valid only until Dispose releases those arrays.
                /// </summary>
                public IntPtr u_knot_vector;
                // pointer to an array of doubles
                public IntPtr v_knot_vector;
                // pointer to an array of doubles

                public int u_cp_n;
                public int v_cp_n;

                /// <summary>
                /// Control point vectors are stored flat as x, y, z triples. The expected length is
                /// u_cp_n * v_cp_n * 3; for example, a 4 x 5 grid needs 60 doubles.
                /// </summary>
                public IntPtr cp_vectors; // pointer to an array of doubles
                /// <summary>
                /// There is one weight per control point, so the expected length is u_cp_n *
                /// v_cp_n; a 4 x 5 grid needs 20 weights.
                /// </summary>
                public IntPtr cp_weights; // pointer to an array of doubles
            };
            /// <summary>
            /// This is the copy handed to native code. Its pointer fields stay in step with the
            /// arrays below only through SetMarshaledIntPtrsFromDisposableUnmanagedArrays.
            /// </summary>
            public Marshalable marshaled;

            /// <summary>
            /// Every array starts out empty rather than null, so Dispose and the pointer assignment
            /// can run even for arrays whose flag is never set.
            /// </summary>
            DisposableUnmanagedArray<double> UKnotVector = new DisposableUnmanagedArray<double>(),
                                         VKnotVector = new DisposableUnmanagedArray<double>(),
                                         CPVectors = new DisposableUnmanagedArray<double>(),
                                         CPWeights = new DisposableUnmanagedArray<double>();

            /// <summary>
            /// The default constructor requests only the two degrees and two control point counts.
            /// This is enough to learn the sizes before allocating the arrays.
            /// </summary>
            public InternalBSSurfaceData()
            {
                // No arrays are allocated here, so all four pointers still refer to the empty
                // arrays.
                SetMaskForBasicValueEnquiry();
            }

            /// <summary>
            /// The four values set in this mask are exactly the inputs that
            /// CreateDisposableUnmanagedArrays() needs to size every array.
            /// </summary>
            private void SetMaskForBasicValueEnquiry()
            {
                marshaled.surface_data_mask = BSSurfaceDataMask.UDegree | BSSurfaceDataMask.VDegree |
                                              BSSurfaceDataMask.UCPN | BSSurfaceDataMask.VCPN;
            }


            // Comparison must be made against the new surface data struct being assigned rather than
            // the object, since it may not have values set
            // Constructor makes a deep copy of the struct, protecting against the original struct being
            // cleaned up too early. Allocates the marshaled memory as needed
            public InternalBSSurfaceData(ref BSSurfaceData externalStruct)
            {
                // Select the correct data needed before marshalling, put in the right
                // arrays / values
                SetMaskTo(externalStruct.SurfaceDataMask);

                // Scalar fields are copied first. None of the array copies depend on them, because
                // the lengths come from the managed arrays themselves.
                MarshalSingleValueFields(ref externalStruct);

                // Only arrays whose flag is in the external mask are copied into unmanaged memory.
                // Any other array stays empty.
                CreateDisposableUnmanagedArrays(ref externalStruct);

                // This must run after the arrays are created. Otherwise the marshaled struct would
                // still hold pointers to the empty placeholder arrays.
                SetMarshaledIntPtrsFromDisposableUnmanagedArrays();
            }

            /// <summary>
            /// The mask is replaced, not merged, so any flags set earlier are dropped.
            /// </summary>
            private void SetMaskTo(BSSurfaceDataMask newDataMask)
            {
                // Set the mask with what's available
                marshaled.surface_data_mask = newDataMask;
            }

            /// <summary>
            /// Each field is copied only when its flag is in the current mask. Unflagged fields
            /// keep their previous or default values.
            /// </summary>
            private void MarshalSingleValueFields(ref BSSurfaceData externalStruct)
            {
                // Marshal nonarray values of the spline
                MarshalIfFlagSet(ref marshaled.rigidity, externalStruct.Rigidity,
                    BSSurfaceDataMask.Rigidity);
                // U and V periodicity are separate flags, so a surface can be closed in one
                // direction and open in the other.
                MarshalIfFlagSet(ref marshaled.u_periodicity, externalStruct.UPeriodicity,
                    BSSurfaceDataMask.UPeriodicity);
                MarshalIfFlagSet(ref marshaled.v_periodicity, externalStruct.VPeriodicity,
                    BSSurfaceDataMask.VPeriodicity);
                MarshalIfFlagSet(ref marshaled.rationality, externalStruct.Rationality,
                    BSSurfaceDataMask.Rationality);

                // Degrees and control point counts are copied under their own flags. The array
                // sizing in CreateDisposableUnmanagedArrays() relies on these values having been
                // set.
                MarshalIfFlagSet(ref marshaled.u_degree, externalStruct.UDegree,
                    BSSurfaceDataMask.UDegree);
                MarshalIfFlagSet(ref marshaled.v_degree, externalStruct.VDegree,
                    BSSurfaceDataMask.VDegree);

                // If the UCPN flag is missing, u_cp_n stays 0, and the arrays sized from it come
                // out with length 0 or only degree + 1.
                MarshalIfFlagSet(ref marshaled.u_cp_n, externalStruct.UCPN,
                    BSSurfaceDataMask.UCPN);
                MarshalIfFlagSet(ref marshaled.v_cp_n, externalStruct.VCPN,
                    BSSurfaceDataMask.VCPN);
            }

            /// <summary>
            /// The value is copied only when the flag is present in this object's mask, not in the
            /// source's mask. The two masks are the same only when SetMaskTo has just been called
            /// with the source mask.
            /// </summary>
            private void MarshalIfFlagSet<T>(ref T marshalTo, T marshalFrom, BSSurfaceDataMask flag)
            {
                // HasFlag boxes its argument on .NET Framework 4.0. That is acceptable here
                // because it runs once per field.
                if (marshaled.surface_data_mask.HasFlag(flag))
                    marshalTo = marshalFrom;
            }

            /// <summary>
            /// The lengths are taken from the managed arrays as supplied. Nothing here checks them
            /// against the control point counts or degrees.
            /// </summary>
            private void CreateDisposableUnmanagedArrays(ref BSSurfaceData externalStruct)
            {
                // A flagged array that is null is passed straight to the DisposableUnmanagedArray
                // constructor, and this code does not handle that case.
                CreateDisposableUnmanagedArrayIfFlagSet(ref UKnotVector, BSSurfaceDataMask.UKnotVector,
                    externalStruct.UKnotVector);
                CreateDisposableUnmanagedArrayIfFlagSet(ref VKnotVector, BSSurfaceDataMask.VKnotVector,
                    externalStruct.VKnotVector);
                CreateDisposableUnmanagedArrayIfFlagSet(ref CPVectors, BSSurfaceDataMask.CPVectors,
                    externalStruct.CPVectors);
                CreateDisposableUnmanagedArrayIfFlagSet(ref CPWeights, BSSurfaceDataMask.CPWeights,
                    externalStruct.CPWeights);
            }

            /// <summary>
            /// This overload sizes empty arrays from the degrees and counts already in the
            /// marshaled struct. Those must be filled in, for example by a basic value enquiry,
            /// before this is called.
            /// </summary>
            private void CreateDisposableUnmanagedArrays()
            {
                // A knot vector has control point count + degree + 1 entries. For example, 4
                // control points of degree 3 need 8 knots.
                CreateDisposableUnmanagedArrayIfFlagSet(ref UKnotVector, BSSurfaceDataMask.UKnotVector,
                    marshaled.u_cp_n + marshaled.u_degree + 1);
                // The V direction uses the same rule; 5 control points of degree 2 need 8 knots.
                CreateDisposableUnmanagedArrayIfFlagSet(ref VKnotVector, BSSurfaceDataMask.VKnotVector,
                    marshaled.v_cp_n + marshaled.v_degree + 1);
                // For a 4 x 5 grid this is 4 * 5 * 3 = 60 doubles. Very large counts could
                // overflow the int product.
                CreateDisposableUnmanagedArrayIfFlagSet(ref CPVectors, BSSurfaceDataMask.CPVectors,
                    marshaled.u_cp_n*marshaled.v_cp_n*3);
                // This is one weight per control point; a 4 x 5 grid needs 20.
                CreateDisposableUnmanagedArrayIfFlagSet(ref CPWeights, BSSurfaceDataMask.CPWeights,
                    marshaled.u_cp_n*marshaled.v_cp_n);
            }

            /// <summary>
            /// The array is replaced when its flag is set. The array it replaces is not disposed
            /// here.
            /// </summary>
            private void CreateDisposableUnmanagedArrayIfFlagSet<T>(ref DisposableUnmanagedArray<T> disposableArray,
                BSSurfaceDataMask flag, T[] managedArray)
            {
                // If the flag is not set, the existing array is kept, which is usually the empty
                // placeholder.
                if(marshaled.surface_data_mask.HasFlag(flag))
                    // Allocate the memory needed
                    disposableArray = new DisposableUnmanagedArray<T>(managedArray);
            }

            /// <summary>
            /// This overload allocates by length only, so the contents are whatever the
            /// DisposableUnmanagedArray constructor provides for that size.
            /// </summary>
            private void CreateDisposableUnmanagedArrayIfFlagSet<T>(ref DisposableUnmanagedArray<T> disposableArray,
                BSSurfaceDataMask flag, int length)
            {
                // As in the copying overload, an array replaced here is not disposed first.
                if (marshaled.surface_data_mask.HasFlag(flag))
                    // Allocate the memory needed
                    disposableArray = new DisposableUnmanagedArray<T>(length);
            }

            /// <summary>
            /// This relies on an implicit conversion from DisposableUnmanagedArray to IntPtr. Each
            /// pointer must be refreshed after any array is replaced.
            /// </summary>
            private void SetMarshaledIntPtrsFromDisposableUnmanagedArrays()
            {
                // Marshal in a pointer to the data in the new array
                marshaled.u_knot_vector = UKnotVector;
                // All four pointers are reassigned, including those for arrays whose flag is not
                // set, which then point at the empty placeholder.
                marshaled.v_knot_vector = VKnotVector;
                // CPVectors is only valid for native code if its length matches u_cp_n * v_cp_n *
                // 3.
                marshaled.cp_vectors = CPVectors;
                // CPWeights is only meaningful when the surface is rational, but the pointer is
                // set either way.
                marshaled.cp_weights = CPWeights;
            }

            // empty "preallocated" surface marshaling...
            // used for phase 1 solving access
            public void CreateEmptyMarshalableDataForAllActiveInMask(BSSurfaceDataMask mask)
            {
                // Set the mask with what's available
                SetMaskTo(mask);

                // This requires u_degree, v_degree, u_cp_n and v_cp_n to be set already. Otherwise
                // the lengths are computed from zeros.
                CreateDisposableUnmanagedArrays();

                // Native code can write into the preallocated arrays only through the pointers
                // refreshed here.
                SetMarshaledIntPtrsFromDisposableUnmanagedArrays();
            }

            // Fill in any gaps in the data array
            public void CopyMaskedFieldsToExternal(ref BSSurfaceData externalStruct)
            {
                // Scalars are copied before arrays. The array copy reads the external mask
                // independently, so the order does not affect which fields are copied.
                CopyMaskedSingleValueFieldsToExternal(ref externalStruct);

                // The arrays are copied through an implicit conversion from
                // DisposableUnmanagedArray to T[].
                CopyMaskedArraysToExternal(ref externalStruct);
            }

            /// <summary>
            /// This filters by the external struct's mask, not by this object's mask. A field is
            /// written back only if the caller asked for it, even when it was never marshaled.
            /// </summary>
            public void CopyMaskedSingleValueFieldsToExternal(ref BSSurfaceData externalStruct)
            {
                // Fill in any extra bits that were not defined already (most oftem the case)
                // Note: If this object was constructed from an external object, the mask will
                // be set to what was defined in that object. If it was allocated directly, the mask
                // must be correct or the data will not be copied.
                BSSurfaceDataMask externalMask = externalStruct.SurfaceDataMask;

                // If the caller's mask has a flag that this object never received, the default
                // value stored here is written out.
                CopyToExternalIfFlagSet(ref externalStruct.Rigidity, marshaled.rigidity,
                    externalMask, BSSurfaceDataMask.Rigidity);
                CopyToExternalIfFlagSet(ref externalStruct.UPeriodicity, marshaled.u_periodicity,
                    externalMask, BSSurfaceDataMask.UPeriodicity);
                CopyToExternalIfFlagSet(ref externalStruct.VPeriodicity, marshaled.v_periodicity,
                    externalMask, BSSurfaceDataMask.VPeriodicity);
                CopyToExternalIfFlagSet(ref externalStruct.Rationality, marshaled.rationality,
                    externalMask, BSSurfaceDataMask.Rationality);

                // Degree and control point count values written back here are what a caller would
                // use to size its own arrays before a second enquiry.
                CopyToExternalIfFlagSet(ref externalStruct.UDegree, marshaled.u_degree,
                    externalMask, BSSurfaceDataMask.UDegree);
                CopyToExternalIfFlagSet(ref externalStruct.VDegree, marshaled.v_degree,
                    externalMask, BSSurfaceDataMask.VDegree);

                // UCPN and VCPN written back here should agree with the lengths of the arrays
                // copied in CopyMaskedArraysToExternal.
                CopyToExternalIfFlagSet(ref externalStruct.UCPN, marshaled.u_cp_n,
                    externalMask, BSSurfaceDataMask.UCPN);
                CopyToExternalIfFlagSet(ref externalStruct.VCPN, marshaled.v_cp_n,
                    externalMask, BSSurfaceDataMask.VCPN);
            }

            /// <summary>
            /// The external mask is read again here, so this method filters the same way as the
            /// scalar copy.
            /// </summary>
            private void CopyMaskedArraysToExternal(ref BSSurfaceData externalStruct)
            {
                // Any flag missing from the external mask leaves that external array untouched,
                // even if it is null.
                BSSurfaceDataMask externalMask = externalStruct.SurfaceDataMask;

                // The conversion from DisposableUnmanagedArray to T[] produces the managed array
                // handed back to the caller.
                CopyToExternalIfFlagSet(ref externalStruct.UKnotVector, UKnotVector,
                    externalMask, BSSurfaceDataMask.UKnotVector);
                CopyToExternalIfFlagSet(ref externalStruct.VKnotVector, VKnotVector,
                    externalMask, BSSurfaceDataMask.VKnotVector);
                CopyToExternalIfFlagSet(ref externalStruct.CPVectors, CPVectors,
                    externalMask, BSSurfaceDataMask.CPVectors);
                CopyToExternalIfFlagSet(ref externalStruct.CPWeights, CPWeights,
                    externalMask, BSSurfaceDataMask.CPWeights);
            }

            /// <summary>
            /// This is the generic scalar copy. The value type T is copied by value.
            /// </summary>
            private void CopyToExternalIfFlagSet<T>(ref T externalField, T internalField, BSSurfaceDataMask mask, BSSurfaceDataMask flag)
            {
                // The flag test uses the mask passed in, which is the caller's external mask
                // rather than this object's mask.
                if (mask.HasFlag(flag))
                {
                    // Overwrites the caller's field only when that field's flag is set.
                    externalField = internalField;
                }
            }

            /// <summary>
            /// This overload converts the unmanaged array to a managed array through
            /// DisposableUnmanagedArray's implicit conversion.
            /// </summary>
            private void CopyToExternalIfFlagSet<T>(ref T[] externalField, DisposableUnmanagedArray<T> internalField, BSSurfaceDataMask mask, BSSurfaceDataMask flag)
            {
                // Arrays whose flag is missing are left as they are in the external struct.
                if (mask.HasFlag(flag))
                {
                    // The array is produced through the implicit conversion to T[] and assigned to
                    // the caller's field.
                    externalField = internalField;
                }
            }

            
            // Code below handles garbage collection (for surface solving routines)
            ~InternalBSSurfaceData()
            {
                // The finalizer passes false, so the unmanaged arrays are not disposed from this
                // class's finalizer. Their release is left to those objects.
                Dispose(false);
            }

            /// <summary>
            /// This flag makes repeated Dispose calls do nothing after the first.
            /// </summary>
            private bool disposed;

            /// <summary>
            /// This follows the standard dispose pattern. The disposing argument is true only when
            /// Dispose() is called directly.
            /// </summary>
            private void Dispose (bool disposing)
            {
                // A second call returns at once, so the arrays are never disposed twice through
                // this object.
                if(disposed)
                    return;

                // Other managed objects are touched only on an explicit Dispose, never from the
                // finalizer.
                if(disposing)
                {
                    // After this call, the IntPtrs in marshaled must not be passed to native code
                    // again.
                    UKnotVector             .Dispose();
                    // The V knot vector is released in the same way as the U knot vector.
                    VKnotVector             .Dispose();
                    // The control point vectors are released in the same way.
                    CPVectors               .Dispose();
                    // The weights are released in the same way.
                    CPWeights               .Dispose();
                }

                // The object is marked disposed even when called from the finalizer.
                disposed = true;
            }

            /// <summary>
            /// Call this once native code no longer holds the pointers stored in marshaled.
            /// </summary>
            public void Dispose()
            {
                // Passing true releases the unmanaged arrays now rather than waiting for the
                // garbage collector.
                Dispose(true);
                // Finalization is suppressed because Dispose has already run.
                GC.SuppressFinalize(this);
            }
        }

        /// <summary>
        /// Spline data length consistency checker - ensures arrays will be the right size. Used mainly
        /// to make sure variable arrays have the right lengths. Not guaranteed for the other two versions of
        /// the check
        /// </summary>
        internal struct BSSurfaceDataArrayLengths
        {
            /// <summary>
            /// These four values and the mask are all that is needed to work out the expected array
            /// lengths, using the same formulas as CreateDisposableUnmanagedArrays.
            /// </summary>
            public int UCPN;
            public int UDegree;
            public int VCPN;
            public int VDegree;

            /// <summary>
            /// This records which values are known. Values whose flag is absent may be zero.
            /// </summary>
            public BSSurfaceDataMask SurfaceDataMask;

            /// <summary>
            /// The arguments are stored as given, with no range checks.
            /// </summary>
            public BSSurfaceDataArrayLengths(int u_cp_n, int u_degree, int v_cp_n, int v_degree, BSSurfaceDataMask surface_data_mask)
            {
                UCPN = u_cp_n;
                UDegree = u_degree;
                
                VCPN = v_cp_n;
                VDegree = v_degree;

                SurfaceDataMask = surface_data_mask;
            }

            /// <summary>
            /// This builds the length record from a public struct, copying its counts, degrees and
            /// mask.
            /// </summary>
            public BSSurfaceDataArrayLengths(ref BSSurfaceData BSSurfaceData)
                : this(BSSurfaceData.UCPN, BSSurfaceData.UDegree, BSSurfaceData.VCPN, BSSurfaceData.VDegree, BSSurfaceData.SurfaceDataMask)
            {}

            /// <summary>
            /// This builds the length record from the native-side struct that InternalBSSurfaceData
            /// marshals.
            /// </summary>
            internal BSSurfaceDataArrayLengths(ref InternalBSSurfaceData.Marshalable marshalable)
                : this(marshalable.u_cp_n, marshalable.u_degree, marshalable.v_cp_n, marshalable.v_degree, marshalable.surface_data_mask)
            { }

            // Add the data from the new surface data struct to this one
            public void AddAndUpdateData(ref BSSurfaceData bs_surface_new_data_struct)
            {
                // The masks are OR-ed, so flags accumulate across calls and are never cleared.
                SurfaceDataMask |= bs_surface_new_data_struct.SurfaceDataMask;

                // A value is replaced only when the new data flags it. Otherwise the earlier value
                // is kept.
                if(bs_surface_new_data_struct.SurfaceDataMask.HasFlag(BSSurfaceDataMask.UCPN))
                    UCPN = bs_surface_new_data_struct.UCPN;
                if(bs_surface_new_data_struct.SurfaceDataMask.HasFlag(BSSurfaceDataMask.UDegree))
                    UDegree = bs_surface_new_data_struct.UDegree;
                if(bs_surface_new_data_struct.SurfaceDataMask.HasFlag(BSSurfaceDataMask.VCPN))
                    VCPN = bs_surface_new_data_struct.VCPN;
                if(bs_surface_new_data_struct.SurfaceDataMask.HasFlag(BSSurfaceDataMask.VDegree))
                    VDegree = bs_surface_new_data_struct.VDegree;
            }
        }

        /// <summary>
        /// Task manager for processing parts
        /// </summary>
        public class TaskManager : IMultipleTasks
        {
            // Parent class needed since the delegates need access to it
            private DCM3 parent;

            /// <summary>
            /// This is a native handle passed in by the creator. This class never frees it.
            /// </summary>
            private IntPtr dcmPointer;

            /// <summary>
            /// This is read by the owning DCM3 when it runs a task.
            /// </summary>
            internal IntPtr DCMPointer
            {
                get
                {
                    return dcmPointer;
                }
            }

            /// <summary>
            /// This stores the task count given at construction. It is not checked against the
            /// native side.
            /// </summary>
            private int n;

            /// <summary>
            /// Get the number of tasks in this object's process
            /// </summary>
            public int NumberOfTasks
            {
                get
                {
                    // Task indices passed to RunSingleTask are expected to lie below this count,
                    // although that is not checked here.
                    return n;
                }
            }

            /// <summary>
            /// Note that the parameter n shadows the field n; here it is the task index, not the
            /// task count.
            /// </summary>
            public TaskOutcome RunSingleTask(int n)
            {
                // All work is delegated to the parent, which receives this manager to reach
                // DCMPointer.
                return parent.RunSingleTask(this, n);
            }

            /// <summary>
            /// The private constructor stops instances from being created without a parent and a
            /// handle.
            /// </summary>
            private TaskManager() { }

            /// <summary>
            /// Creates a Task Manager object. Called by the CreateTasksForAdvanceuDimnPair from inside the dimension
            /// </summary>
            /// <param name="parent">Owning object giving access to the delegates</param>
            /// <param name="dcmPointer">Pointer to the process containing the method called</param>
            /// <param name="n">Number of tasks</param>
            internal TaskManager(DCM3 parent, IntPtr dcmPointer, int n)
            {
                // Set the parent object to access delegates
                this.parent = parent;

                // The handle is stored as given; a zero pointer is not rejected.
                this.dcmPointer = dcmPointer;
                // This sets the count reported by NumberOfTasks.
                this.n = n;
            }
        }

        /// <summary>
        /// Structure holding all data about a bspline or nurbs curve that can be marshaled back and forth from C
        /// </summary>
        public struct BSData : IJournible
        {
            /// <summary>
            /// Mask telling which data is needed / present / available
            /// </summary>
            public BSDataMask DataMask;
            /// <summary>
            /// BadDataMask uses the same flag layout as DataMask.
            /// </summary>
            public BSDataMask BadDataMask;

            /// <summary>
            /// These scalar enums are each governed by the DataMask bit of the same name.
            /// </summary>
            public BSRigidity Rigidity;
            public BSPeriodicity Periodicity;
            public BSRationality Rationality;
            public BSPlanarity Planarity;
            public BSDependence Dependence;
            public BSSolvingMode SolvingMode;
            public BSParameterisation Parameterisation;
            public BSKnotGeneration KnotGeneration;

            /// <summary>
            /// The degree is used together with CPN to decide the knot vector length.
            /// </summary>
            public int Degree;

            /// <summary>
            /// Set to NULL if you want the default
            /// </summary>
            public double[] KnotVector;

            /// <summary>
            /// CPN may be computed from the interpolators by
            /// ComputeCPNFromInterpTypesAndInterpParameters.
            /// </summary>
            public int CPN;
            public object[] CPGNodes;
            /// <summary>
            /// Control point vectors are stored as flat triples, as in the surface data.
            /// </summary>
            public double[] CPVectors;
            public double[] CPWeights;
            public BSCPFreedom[] CPFreedoms;

            /// <summary>
            /// InterpN is the length that InterpTypes must match, and it is the number of entries
            /// the CPN computation reads.
            /// </summary>
            public int InterpN;
            public object[] InterpGNodes;
            public double[] InterpVectors;

            /// <summary>
            /// InterpParameters must have InterpNParameters entries; that length is checked in
            /// ComputeCPNFromInterpTypesAndInterpParameters.
            /// </summary>
            public double[] InterpParameters;

            // ReSharper disable once InconsistentNaming
            public BSIType[] InterpTypes;
            /// <summary>
            /// These per-interpolator arrays are each governed by their own DataMask bit.
            /// </summary>
            public double[] InterpWeights;
            public BSIDuration[] InterpDurations;
            public BSIStatus[] InterpStatuses;

             /// <summary>
             /// InterpConBal is governed by DataMask.InterpConBal.
             /// </summary>
             public int InterpConBal;
            public DNodeStatus[] InterpDStatuses;
            public BSInterpMagnitude InterpMagnitude;

            /// <summary>
            /// Every public field is written whether or not its mask bit is set. Unflagged fields
            /// therefore appear with their default values.
            /// </summary>
            void IJournible.WriteXml(XmlWriter writer, Journaler journaler)
            {
                // GetFields does not guarantee any order, so the fields are sorted to give the
                // journal a stable element order.
                var fieldList = typeof(BSData).GetFields();
                // The sort order is whatever FieldInfoComparer defines.
                Array.Sort(fieldList, new FieldInfoComparer());

                // Each field becomes one element, named after the field, with a type attribute.
                foreach (var field in fieldList)
                {
                    // Renaming a field changes the element names in the journal.
                    writer.WriteStartElement(field.Name);
                    // The full type name is written so that the value can be interpreted when the
                    // journal is read.
                    writer.WriteAttributeString("type", field.FieldType.ToString());

                    // Array fields, including null ones, are passed to JournalArrayObject.
                    if (field.FieldType.IsArray)
                    {
                        // The boxed copy of this struct is read through reflection, so the values
                        // written are those held at the time of the call.
                        var obj = new JournalArrayObject((Array)field.GetValue(this));
                        ((IJournible)obj).WriteXml(writer, journaler);
                    }
                    else if(field.FieldType == typeof(double))
                        writer.WriteValue(((double) field.GetValue(this)).ToString("e17"));
                    else
                        writer.WriteValue(field.GetValue(this).ToString());

                    // Each field's element is closed even when it has no value.
                    writer.WriteEndElement();
                }
            }
        }

        /// <summary>
        /// Structure holding all data about a surface that can be marshaled back and forth from C
        /// </summary>
        public struct BSSurfaceData : IJournible
        {
            /// <summary>
            /// Mask telling which data is needed / present / available
            /// </summary>
            public BSSurfaceDataMask SurfaceDataMask;

            /// <summary>
            /// These map one to one onto the BSSurfaceDataMask bits.
            /// </summary>
            public BSRigidity Rigidity;
            public BSPeriodicity UPeriodicity;
            public BSPeriodicity VPeriodicity;
            public BSRationality Rationality;

            public int UDegree;
            public int VDegree;

            /// <summary>
            /// The control point counts must match the lengths of CPVectors and CPWeights, that is
            /// 3 * UCPN * VCPN and UCPN * VCPN.
            /// </summary>
            public int UCPN;
            public int VCPN;
            /// <summary>
            /// Each knot vector must have CPN + degree + 1 entries in its direction.
            /// </summary>
            public double[] UKnotVector;
            public double[] VKnotVector;

            public double[] CPVectors;
            public double[] CPWeights;

            void IJournible.WriteXml(XmlWriter writer, Journaler journaler)
            {
                // The fields are sorted for a stable order, as in BSData.
                var fieldList = typeof(BSSurfaceData).GetFields();
                Array.Sort(fieldList, new FieldInfoComparer());

                foreach (var field in fieldList)
                {
                    // The element name is taken from the field name.
                    writer.WriteStartElement(field.Name);
                    writer.WriteAttributeString("type", field.FieldType.ToString());

                    // Arrays are journaled through JournalArrayObject.
                    if(field.FieldType.IsArray)
                    {
                        // This uses the same handling as BSData.
                        var obj = new JournalArrayObject((Array) field.GetValue(this));
                        ((IJournible) obj).WriteXml(writer, journaler);
                    }
                    else if(field.FieldType == typeof(double))
                        writer.WriteValue(((double) field.GetValue(this)).ToString("e17"));
                    else
                        writer.WriteValue(field.GetValue(this).ToString());

                    // The element is closed for every field.
                    writer.WriteEndElement();
                }
            }
        }

        /// <summary>
        /// Method showing actions that oould be taken during the abort callback
        /// </summary>
        public enum AbortCode
        {
            /// <summary>
            /// We are starting the solve 
            /// </summary>
            StartingNumericalSolving,
            /// <summary>
            /// The number of unknowns are too great
            /// </summary>
            AbortNumericalSize,
            /// <summary>
            /// Overdefined - but not just a region
            /// </summary>
            AbortOverdefinedAny,
            /// <summary>
            /// Overdefined just with a region
            /// </summary>
            AbortOverdefinedRegions,
            /// <summary>
            /// An unspecified error
            /// </summary>
            Abort,
            /// <summary>
            /// Solve size is big
            /// </summary>
            AbortSolveSize,
            /// <summary>
            /// Abort status calculation size
            /// </summary>
            AbortStatusCalcSize,
        }

        /// <summary>
        /// C and C++ pointer to the abort continue function
        /// </summary>
        /// <param name="ap">Handle to abort process, </param>
        /// <param name="rs">Enum telling what it is we are aborting</param>
        /// <returns>Response on what to do</returns>
        public delegate AbortResponse AbortContinueDelegate(DCM3 ap, AbortCode rs);


        /// <summary>
        /// C and C++ pointer to the abort stop function
        /// </summary>
        /// <param name="ap">Handle to abort process, </param>
        /// <param name="rs">Enum telling what it is we are aborting</param>
        /// <returns>Response on what to do</returns>
        public delegate AbortResponse AbortStopDelegate(DCM3 ap, AbortCode rs);

        /// <summary>
        /// AbortResponse is returned across the Cdecl callback boundary as an int, so the order of
        /// its values matters to native code.
        /// </summary>
        public enum AbortResponse
        {
            /// <summary>
            /// Immediate Stop is requested stop
            /// </summary>
            Now,
            /// <summary>
            /// Allow on goingcalculation
            /// </summary>
            Later
        }

        /// <summary>
        /// Specific type of alignment
        /// </summary>
        public enum Alignment
        {
            /// <summary>
            /// Alignment is not relevant
            /// </summary>
            NotSpecified,
            /// <summary>
            /// Alignment in the same sense
            /// </summary>
            Align,
            /// <summary>
            /// Alignment in the opposite sense
            /// </summary>
            AntiAlign
        }
        /// <summary>
        /// Status of variable cp-curvature
        /// </summary>
        public enum BSCPFreedom
        {
            /// <summary>
            /// Control point vector is free to move
            /// </summary>
            Free,
            /// <summary>
            /// Control vector is fixed - can still scale
            /// </summary>
            Fixed
        }

        /// <summary>
        /// Flags telling which fields of a bspline data are present - the naming is approximately
        /// the same as the naming in the react-book - Often this struct will need to be constructed
        /// so that DataMask == BSDataMask.Rigidity | BSDataMask.Periodicity for instance
        /// </summary>
        [Flags]
        public enum BSDataMask
        {
            /// <summary>
            /// Each bit position is part of the native interface, so values must not be renumbered.
            /// </summary>
            Rigidity = (1 << 0),
            Periodicity = (1 << 1),
            Rationality = (1 << 2),
            Planarity = (1 << 3),
            Dependence = (1 << 4),
            SolvingMode = (1 << 5),
            Parameterisation = (1 << 6),
            KnotGeneration = (1 << 7),
            Degree = (1 << 8),
            KnotVector = (1 << 9),
            CPN = (1 << 10),
            CPGNodes = (1 << 11),
            CPVectors = (1 << 12),
            CPWeights = (1 << 13),
            CPFreedoms = (1 << 14),
            InterpN = (1 << 15),
            InterpGNodes = (1 << 16),
            InterpVectors = (1 << 17),
            InterpParameters = (1 << 18),
            InterpTypes = (1 << 19),
            InterpWeights = (1 << 20),
            InterpDurations = (1 << 21),
            InterpStatuses = (1 << 22),
            InterpConBal = (1 << 23),
            InterpDStatuses = (1 << 24),
            InterpMagnitude = (1 << 25),
            // don't forget to update the validation routines for checking structure underuse

        }
        /// <summary>
        /// Specific type for the coupling of a dimension
        /// </summary>
        public enum BSDependence
        {
            /// <summary>
            /// Lock to control points
            /// </summary>
            CP,
            /// <summary>
            /// Lock onto interpolator
            /// </summary>
            Interp,
        }
        /// <summary>
        /// Type of duration
        /// </summary>
        public enum BSIDuration
        {
            /// <summary>
            /// Refresh only
            /// </summary>
            RefreshOnly,
            /// <summary>
            /// Always available
            /// </summary>
            Always,
            /// <summary>
            /// Only available when the status was created
            /// </summary>
            CreationOnly,

        }
        /// <summary>
        /// Status of summary at a specific interpolator
        /// </summary>
        public enum BSIStatus
        {
            Solved,
            Removed,
            OverDefined,
            NotSolved,
        }

        /// <summary>
        /// Specific type of bs interpolator
        /// </summary>
        // ReSharper disable once InconsistentNaming
        public enum BSIType
        {
            /// <summary>
            /// Centre of interpolators
            /// </summary>
            Coi,
            /// <summary>
            /// Generalized point centre of interpolator
            /// </summary>
            GCoi,
            /// <summary>
            /// First derivative 
            /// </summary>
            Deriv1,
            /// <summary>
            /// Second derivative
            /// </summary>
            Deriv2,
            /// <summary>
            /// Unit first derivative direction
            /// </summary>
            Unit,
            /// <summary>
            /// First derivative direction
            /// </summary>
            Deriv1Dir = 5,
            /// <summary>
            /// First derivative length
            /// </summary>
            Deriv1Len = 6,
            /// <summary>
            /// No interpolation condition
            /// </summary>
            NONE
        }

        /// <summary>
        /// Switch for whether we allow magnitude variability in the interpolators
        /// from update to update
        /// </summary>
        public enum BSInterpMagnitude
        {
            /// <summary>
            /// No variability
            /// </summary>
            Fixed,
            /// <summary>
            /// Variability
            /// </summary>
            Variable
        }
        /// <summary>
        /// Specific style of knot generation
        /// </summary>
        public enum BSKnotGeneration
        {
            /// <summary>
            /// Knot generation from Multiple interpolators
            /// </summary>
            Mode1,
            /// <summary>
            /// Knot generation from single interpolators
            /// </summary>
            Mode2
        }

        /// <summary>
        /// Specific way of generating interpolators
        /// </summary>
        public enum BSParameterisation
        {
            /// <summary>
            /// Fixed size input (sum is fixed to 1)
            /// </summary>
            Fixed,
            /// <summary>
            /// Free size input
            /// </summary>
            Variable,
            /// <summary>
            /// Fixed sum based on chord length
            /// </summary>
            ChordLength,
            /// <summary>
            /// Fixed sum based on centripetal datas
            /// </summary>
            Centripetal,
            /// <summary>
            /// Fixed sum based on chord length and 5/2 power law
            /// </summary>
            ChordLength52,
        }
        /// <summary>
        /// Specific type of Variable
        /// </summary>
        public enum BSPeriodicity
        {
            /// <summary>
            /// Spline is not a closed curve
            /// </summary>
            NonPer,
            /// <summary>
            /// Spline is a closed curve
            /// </summary>
            Per
        }

        /// <summary>
        /// Status of planarity of a spline
        /// </summary>
        public enum BSPlanarity
        {
            /// <summary>
            /// Non planar
            /// </summary>
            NonPla,
            /// <summary>
            /// Planar
            /// </summary>
            Pla,
        }

        /// <summary>
        /// Status of rational spline
        /// </summary>
        public enum BSRationality
        {
            /// <summary>
            /// Spline is not rational
            /// </summary>
            NonRat,
            /// <summary>
            /// Spline is rational
            /// </summary>
            Rat
        }

        /// <summary>
        /// Specific Value of Rigidity
        /// </summary>
        public enum BSRigidity
        {
            /// <summary>
            /// Spline is rigid in size and shape
            /// </summary>
            Rigid,
            /// <summary>
            /// Spline is only rigid in shape
            /// </summary>
            Scalable,
            /// <summary>
            /// Spline is neither rigid in shape or size
            /// </summary>
            Flexible
        } 

        /// <summary>
        /// Status of how we wish to solve the spline
        /// </summary>
        public enum BSSolvingMode
        {
            /// <summary>
            /// Standard - uses all component parts
            /// </summary>
            Standard,
            /// <summary>
            /// Local section may  simply be solved
            /// </summary>
            Local
        }

        /// <summary>
        /// General status flag for a b spline curve or a nurbs curve
        /// </summary>
        public enum BSStatus
        {
            /// <summary>
            /// All Q1D locked data agrees with Q0D data
            /// </summary>
            OK,
            /// <summary>
            /// Data is not stored in the designed locks
            /// </summary>
            NotASpline,
            /// <summary>
            /// Data is stored in the design locks but fails the validity tests
            /// </summary>
            BadData,
            /// <summary>
            /// Curve is overdefined
            /// </summary>
            OverDefined,
            /// <summary>
            /// Curve is under defined
            /// </summary>
            NotSolved
        }


        /// <summary>
        /// Type telling which items in the spline data are fillable
        /// </summary>
        [Flags]
        public enum BSSurfaceDataMask
        {
            /// <summary>
            /// These bit positions must match the native surface data mask.
            /// </summary>
            Rigidity = (1 << 0),
            UPeriodicity = (1 << 1),
            VPeriodicity = (1 << 2),
            Rationality = (1 << 3),
            UDegree = (1 << 4),
            VDegree = (1 << 5),
            UKnotVector = (1 << 6),
            VKnotVector = (1 << 7),
            UCPN = (1 << 8),
            VCPN = (1 << 9),
            CPVectors = (1 << 10),
            CPWeights = (1 << 11),
            // don't forget to update the validation routines for checking structure underuse
        }

        /// <summary>
        /// Type of bias to be applied
        /// </summary>
        [Flags]
        public enum Bias
        {
            /// <summary>
            /// Strong bias favouring the primary dimension
            /// </summary>
            Strong = (1 << 0),
            /// <summary>
            /// Weak bias favouring the primary dimension
            /// </summary>
            Weak = (1 << 1),
        }
        /// <summary>
        /// Specific component of the bias
        /// </summary>
        public enum BiasComponent
        {
            /// <summary>
            /// Centre point of a circle in Q3D solved
            /// </summary>
            Whole = 0,
            /// <summary>
            /// Centre point only in a solving
            /// </summary>
            CentrePoint,
            /// <summary>
            /// Axis direction of a circle in Q3D solved
            /// </summary>
            Axis,
            /// <summary>
            /// Direction of a point on a circle  only solved
            /// </summary>
            Direction,
            /// <summary>
            /// Internal freedom of a spline in Q3D
            /// </summary>
            InternalFreedom1,
            /// <summary>
            /// Internal freedom of a spline in Q3D
            /// </summary>
            InternalFreedom2

        }

        /// <summary>
        /// General result of the enquiry as to the likelihood that the command will process
        /// </summary>
        public enum CheckResult
        {
            /// <summary>
            /// Result is possible though some things may fail
            /// </summary>
            Possible,
            /// <summary>
            /// Result cannot be determined
            /// </summary>
            Unknown,
            /// <summary>
            /// This or part of this is not possible
            /// </summary>
            NotPossible,
            /// <summary>
            /// This dimension was not evaluated
            /// </summary>
            NotEvaluated
        }

        /// <summary>
        /// Status of change of chirality
        /// </summary>
        public enum ChiralityStatus
        {
            /// <summary>
            /// Not used
            /// </summary>
            NotEvaluated,
            /// <summary>
            /// Not possible
            /// </summary>
            NotChangeable,
            /// <summary>
            /// Possible
            /// </summary>
            Changeable
        }

        /// <summary>
        /// C and C++ callback address for the circle querying
        /// </summary>
        /// <param name="axis">The axis of the circle</param>
        /// <param name="obj">The current circle</param>
        public delegate void CircleAxisDelegate(out Vector axis, object obj);

        /// <summary>
        /// C and C++ callback address for the circle querying
        /// </summary>
        /// <param name="pt">The centre point of the circle</param>
        /// <param name="obj">The current circle</param>
        public delegate void CircleCenterDelegate(out Position pt, object obj);

        /// <summary>
        /// C and C++ callback address for the circle querying
        /// </summary>
        /// <param name="obj">The current circle</param>
        public delegate double CircleRadiusDelegate(object obj);

        /// <summary>
        /// C and C++ callback address for the cone querying
        /// </summary>
        /// <param name="obj"></param>
        /// <param name="point"></param>
        /// <param name="dir"></param>
        /// <param name="r"></param>
        /// <param name="s"></param>
        /// <param name="c"></param>
        public delegate void ConeDataDelegate(object obj, out Position point, out Vector dir, out double r,
            out double s, out double c);

        /// <summary>
        /// Status of completeness of ConsBal on an interpolator spline
        /// </summary>
        public enum ConsbalStatus
        {
            /// <summary>
            /// Data Complete
            /// </summary>
            Completed,
            /// <summary>
            /// Data Incomplete
            /// </summary>
            Incomplete,
            /// <summary>
            /// Task not evaluated
            /// </summary>
            NotEvaluated
        }

        /// <summary>
        /// C and C++ callback address for the cylinder querying
        /// </summary>
        /// <param name="axis">The axis of the cylinder</param>
        /// <param name="obj">The current cylinder</param>
        public delegate void CylinderAxisDelegate(out Vector axis, object obj);

        /// <summary>
        /// C and C++ callback address for the cylinder querying
        /// </summary>
        /// <param name="pt">The axis point of the cylinder</param>
        /// <param name="obj">The current cylinder</param>
        public delegate void CylinderCenterDelegate(out Position pt, object obj);

        /// <summary>
        /// C and C++ callback address for the cylinder querying
        /// </summary>
        /// <param name="obj">The current cylinder</param>
        public delegate double CylinderRadiusDelegate(object obj);

        #region Unmanaged Internal Callbacks

        // If these unmanaged delegates are declared StdCalls, rather than CDecls, then the DLL will crash during garbage collection. However,
        // consequentially these need *_internal_ prototypes
        #region Callback Prototypes


        [UnmanagedFunctionPointer(CallingConvention.Cdecl)]
        internal delegate AbortResponse DCM3_abort_continue_internal_delegate(IntPtr ap, AbortCode rs);

        /// <summary>
        /// Cdecl matches the convention used by the other internal callbacks below.
        /// </summary>
        [UnmanagedFunctionPointer(CallingConvention.Cdecl)]
        internal delegate AbortResponse DCM3_abort_stop_internal_delegate(IntPtr ap, AbortCode rs);

        /// <summary>
        /// The axis is written by the callee into an array of exactly three doubles.
        /// </summary>
        [UnmanagedFunctionPointer(CallingConvention.Cdecl)]
        internal delegate void DCM3_circle_axis_internal_delegate([Out] [MarshalAs(UnmanagedType.LPArray, SizeConst = 3)] double[] pt, IntPtr uid);

        /// <summary>
        /// The centre is written by the callee into three doubles.
        /// </summary>
        [UnmanagedFunctionPointer(CallingConvention.Cdecl)]
        internal delegate void DCM3_circle_center_internal_delegate([Out] [MarshalAs(UnmanagedType.LPArray, SizeConst = 3)] double[] pt, IntPtr uid);

        /// <summary>
        /// The uid identifies the application's circle and is passed back unchanged.
        /// </summary>
        [UnmanagedFunctionPointer(CallingConvention.Cdecl)]
        internal delegate double DCM3_circle_radius_internal_delegate(IntPtr uid);

        /// <summary>
        /// point and dir each take three doubles; r, s and c are scalar outputs.
        /// </summary>
        [UnmanagedFunctionPointer(CallingConvention.Cdecl)]
        internal delegate void DCM3_cone_data_internal_delegate(IntPtr uid, [Out] [MarshalAs(UnmanagedType.LPArray, SizeConst = 3)] double[] point, [Out] [MarshalAs(UnmanagedType.LPArray, SizeConst = 3)] double[] dir, out double r, out double s, out double c);

        /// <summary>
        /// Same layout as the circle axis callback.
        /// </summary>
        [UnmanagedFunctionPointer(CallingConvention.Cdecl)]
        internal delegate void DCM3_cylinder_axis_internal_delegate([Out] [MarshalAs(UnmanagedType.LPArray, SizeConst = 3)] double[] pt, IntPtr uid);

        /// <summary>
        /// Same layout as the circle centre callback.
        /// </summary>
        [UnmanagedFunctionPointer(CallingConvention.Cdecl)]
        internal delegate void DCM3_cylinder_center_internal_delegate([Out] [MarshalAs(UnmanagedType.LPArray, SizeConst = 3)] double[] pt, IntPtr uid);

        /// <summary>
        /// Same layout as the circle radius callback.
        /// </summary>
        [UnmanagedFunctionPointer(CallingConvention.Cdecl)]
        internal delegate double DCM3_cylinder_radius_internal_delegate(IntPtr uid);

        /// <summary>
        /// ad identifies the dimension whose status is being reported.
        /// </summary>
        [UnmanagedFunctionPointer(CallingConvention.Cdecl)]
        internal delegate void DCM3_d_satisfied_status_internal_delegate(SatisfiedStatus status, IntPtr ad);

        /// <summary>
        /// Both the old and the new status are passed so that the change can be seen.
        /// </summary>
        [UnmanagedFunctionPointer(CallingConvention.Cdecl)]
        internal delegate void DCM3_d_status_internal_delegate(DNodeStatus old_status, DNodeStatus new_status, IntPtr ag);

        /// <summary>
        /// The return value is an Alignment, marshaled as an int.
        /// </summary>
        [UnmanagedFunctionPointer(CallingConvention.Cdecl)]
        internal delegate Alignment DCM3_dimension_align_internal_delegate(IntPtr uid);

        /// <summary>
        /// All four outputs are raw pointers that the callee writes through.
        /// </summary>
        [UnmanagedFunctionPointer(CallingConvention.Cdecl)]
        internal delegate void DCM3_dimension_bounds_internal_delegate(IntPtr ad, IntPtr has_min, IntPtr min, IntPtr has_max, IntPtr max);

        /// <summary>
        /// The return value is a HalfSpace, marshaled as an int.
        /// </summary>
        [UnmanagedFunctionPointer(CallingConvention.Cdecl)]
        internal delegate HalfSpace DCM3_dimension_half_space_internal_delegate(IntPtr ad, IntPtr ag);

        /// <summary>
        /// Returns the help parameter for the pair identified by ad and ag.
        /// </summary>
        [UnmanagedFunctionPointer(CallingConvention.Cdecl)]
        internal delegate double DCM3_dimension_parameter_internal_delegate(IntPtr ad, IntPtr ag);

        /// <summary>
        /// hpar is the updated parameter value supplied by the solver.
        /// </summary>
        [UnmanagedFunctionPointer(CallingConvention.Cdecl)]
        internal delegate void DCM3_dimension_parameter_update_internal_delegate(double hpar, IntPtr ad, IntPtr ag);

        /// <summary>
        /// The u and v outputs are passed by reference as out parameters.
        /// </summary>
        [UnmanagedFunctionPointer(CallingConvention.Cdecl)]
        internal delegate void DCM3_dimension_parameters_internal_delegate(out double u, out double v, IntPtr ad, IntPtr ag);

        /// <summary>
        /// This is the update counterpart of the parameters query.
        /// </summary>
        [UnmanagedFunctionPointer(CallingConvention.Cdecl)]
        internal delegate void DCM3_dimension_parameters_update_internal_delegate(double u, double v, IntPtr ad, IntPtr ag);

        /// <summary>
        /// hpt is an output of three doubles.
        /// </summary>
        [UnmanagedFunctionPointer(CallingConvention.Cdecl)]
        internal delegate HelpPoints DCM3_dimension_point_internal_delegate([Out] [MarshalAs(UnmanagedType.LPArray, SizeConst = 3)] double[] hpt, IntPtr ad, IntPtr ag);

        /// <summary>
        /// hpt is marshaled as an input of three doubles.
        /// </summary>
        [UnmanagedFunctionPointer(CallingConvention.Cdecl)]
        internal delegate void DCM3_dimension_point_update_internal_delegate([MarshalAs(UnmanagedType.LPArray, SizeConst = 3)] double[] hpt, IntPtr ad, IntPtr ag);

        /// <summary>
        /// The return value is a DRigidity, marshaled as an int.
        /// </summary>
        [UnmanagedFunctionPointer(CallingConvention.Cdecl)]
        internal delegate DRigidity DCM3_dimension_rigid_internal_delegate(IntPtr ad);

        /// <summary>
        /// The return value is a SurfaceOrientation, marshaled as an int.
        /// </summary>
        [UnmanagedFunctionPointer(CallingConvention.Cdecl)]
        internal delegate SurfaceOrientation DCM3_dimension_surface_orientation_internal_delegate(IntPtr ad);

        /// <summary>
        /// The return value is a DimensionTo, marshaled as an int.
        /// </summary>
        [UnmanagedFunctionPointer(CallingConvention.Cdecl)]
        internal delegate DimensionTo DCM3_dimension_to_component_internal_delegate(IntPtr ad, IntPtr ag);

        /// <summary>
        /// The return value is a DType, marshaled as an int.
        /// </summary>
        [UnmanagedFunctionPointer(CallingConvention.Cdecl)]
        internal delegate DType DCM3_dimension_type_internal_delegate(IntPtr uid);

        /// <summary>
        /// Returns the value of the dimension identified by uid.
        /// </summary>
        [UnmanagedFunctionPointer(CallingConvention.Cdecl)]
        internal delegate double DCM3_dimension_value_internal_delegate(IntPtr uid);

        /// <summary>
        /// dir takes three doubles, and gn receives a native pointer.
        /// </summary>
        [UnmanagedFunctionPointer(CallingConvention.Cdecl)]
        internal delegate DirectedType DCM3_directed_distance_internal_delegate(IntPtr ad, [Out] [MarshalAs(UnmanagedType.LPArray, SizeConst = 3)] double[] dir, out IntPtr gn);

        /// <summary>
        /// The return value is a DOF, marshaled as an int.
        /// </summary>
        [UnmanagedFunctionPointer(CallingConvention.Cdecl)]
        internal delegate DOF DCM3_dof_of_set_internal_delegate(IntPtr uid);

        /// <summary>
        /// ae identifies the item whose satisfied status is being reported.
        /// </summary>
        [UnmanagedFunctionPointer(CallingConvention.Cdecl)]
        internal delegate void DCM3_e_satisfied_status_internal_delegate(SatisfiedStatus status, IntPtr ae);

        /// <summary>
        /// Same shape as the dimension status callback.
        /// </summary>
        [UnmanagedFunctionPointer(CallingConvention.Cdecl)]
        internal delegate void DCM3_e_status_internal_delegate(DNodeStatus old_status, DNodeStatus new_status, IntPtr ae);


        #endregion
        #endregion

    }
}
