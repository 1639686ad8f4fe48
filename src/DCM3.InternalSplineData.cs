/*
 * Converts B-spline and generated-surface descriptions between the caller-facing BSData and
 * GeneratedSurfaceData structs and sequential-layout Marshalable structs whose array members are
 * addresses of unmanaged buffers. InternalBSData is filled either from a caller's BSData or as
 * empty buffers sized from counts already in its marshaled struct. It then points marshaled at
 * those buffers and copies back only the fields flagged in the caller's mask.
 * InternalGeneratedSurfaceData wraps an InternalBSData's marshaled struct in a separate unmanaged
 * copy held by BSGen, so that copy must be read back with UpdateBSFromMarshaled and rebuilt
 * whenever the inner buffers change. Both classes release what they own in Dispose, and two small
 * helpers compute array lengths from control-point and interpolation counts, merging new BSData
 * with data retrieved through a DCM3 instance.
 */
using System;
using System.Linq;
using System.Runtime.InteropServices;

namespace DraveVia
{
    /// <summary>
    /// Provides access to a substantial set of DraveVia functionality.
    /// </summary>
    public partial class DCM3 : IDisposable, ILoggableProduct
    {
        #region Disposables' inners

        /// <summary>
        /// Marshaling container for surface generator data contained in a model.
        /// </summary>
        /// <remarks><b>DO NOT LINK LONGER THAN A LEXICAL SCOPE\-WIDE REFERENCE TO THESE OBJECTS</b></remarks>
        ///
        internal partial class InternalGeneratedSurfaceData : IDisposable
        {
            #region Helper Classes

            /// <summary>
            /// The type declared in this struct (InternalGeneratedSurfaceData.Marshalable) matches exactly
            /// the code-facing interface struct (DCM3.GeneratedSurfaceData), with a few marshaling-related differences:
            ///
            /// 1. The ITranslator (.GeneratorGNode), nullable BSData structure, and other interface-specific
            /// types are replaced with native-compatible explicit type equivalents (IntPtr for managed
            /// variables and double[3] for basepoint and direction), reducing managed-code overhead at interface/marshal
            /// time;
            /// 2. This is the native struct passed to native code callable functions and is marked as such
            /// and annotated to that effect.
            ///
            /// </summary>
            [StructLayout(LayoutKind.Sequential)]
            public struct Marshalable
            {
                /// <summary>
                /// Selects which members of this struct carry data; MarshalIfFlagSet and
                /// CreateDisposableUnmanagedArrayIfFlagSet in this class act only on flags set
                /// here, so it has to be filled before they run.
                /// </summary>
                public GeneratedSurfaceDataMask gen_surf_datamask;
                /// <summary>
                /// Copied as-is to the caller's BadGenSurfDataMask by SetExternalBadDataMask;
                /// nothing in this class writes it.
                /// </summary>
                public GeneratedSurfaceDataMask gen_surf_bad_data_mask;
                public GType type;
                /// <summary>
                /// Address of the unmanaged InternalBSData.Marshalable held by BSGen; it is
                /// reassigned whenever BSGen is rebuilt, because the old address is released
                /// together with the old BSGen.
                /// </summary>
                public IntPtr generator_bs;
                /// <summary>
                /// Opaque node pointer taken from Generator; CopyMaskedFieldsToExternal turns it
                /// back into an object only through an ITranslator.
                /// </summary>
                public IntPtr generator_gnode;

                /// <summary>
                /// ByValArray with SizeConst 3 embeds three doubles inline in the native layout
                /// instead of a pointer, so the managed array stored here is expected to have three
                /// elements, which CopyMaskedFieldsToExternal reads back by index as X, Y and Z.
                /// </summary>
                [MarshalAs(UnmanagedType.ByValArray, SizeConst = 3)]
                public double[] direction;

                [MarshalAs(UnmanagedType.ByValArray, SizeConst = 3)]
                public double[] basepoint;
            };

            #endregion

            #region Disposable Utilities

            /// <summary>
            /// Builds unmanaged copies of the caller's direction and basepoint, each only when its
            /// flag is set in marshaled.gen_surf_datamask; both ToArray calls are arguments, so
            /// they run before that check. SetMarshaledIntPtrsFromDisposableUnmanagedData reads
            /// these arrays, so this has to run first.
            /// </summary>
            private void CreateDisposableUnmanagedArrays(
                                                ref GeneratedSurfaceData externalStruct
                                                        )
            {
                CreateDisposableUnmanagedArrayIfFlagSet<double>(
                  ref Direction,
                  GeneratedSurfaceDataMask.Direction,
                  externalStruct.Direction.ToArray()
                );

                CreateDisposableUnmanagedArrayIfFlagSet<double>(
                  ref Basepoint,
                  GeneratedSurfaceDataMask.Basepoint,
                  externalStruct.Basepoint.ToArray()
                );
            }

            /// <summary>
            /// Assigns marshalFrom to marshalTo only when flag is set in the internal mask; with
            /// the flag clear the destination keeps what it held, zero for a freshly created
            /// struct.
            /// </summary>
            private void MarshalIfFlagSet<T>(ref T marshalTo,
                                             T marshalFrom,
                                             GeneratedSurfaceDataMask flag
                                            )
            {
                if (marshaled.gen_surf_datamask.HasFlag(flag))
                {
                    marshalTo = marshalFrom;
                }
            }

            /// <summary>
            /// Replaces disposableArray with a new unmanaged copy of managedArray only when flag is
            /// set in the internal mask; with the flag clear the existing array object stays in
            /// place.
            /// </summary>
            private void CreateDisposableUnmanagedArrayIfFlagSet<T>(
                                  ref DisposableUnmanagedArray<T> disposableArray,
                                  GeneratedSurfaceDataMask flag,
                                  T[] managedArray
                                                                 )
            {
                if (marshaled.gen_surf_datamask.HasFlag(flag))
                {
                    disposableArray = new DisposableUnmanagedArray<T>(managedArray);
                }
            }

            /// <summary>
            /// Direction and basepoint come back as managed arrays, which the ByValArray layout
            /// copies by value, while the BS struct and generator node travel as addresses.
            /// Direction, Basepoint and BSGen must already exist when this runs.
            /// </summary>
            private void SetMarshaledIntPtrsFromDisposableUnmanagedData()
            {
                marshaled.direction = (double[])Direction;
                marshaled.basepoint = (double[])Basepoint;

                marshaled.generator_bs = (IntPtr)BSGen;
                marshaled.generator_gnode = Generator;
            }

            /// <summary>
            /// Reports the bad-data mask as held in the marshaled struct, whatever the caller's own
            /// mask selects.
            /// </summary>
            public void SetExternalBadDataMask(ref GeneratedSurfaceData externalStruct)
            {
                externalStruct.BadGenSurfDataMask = marshaled.gen_surf_bad_data_mask;
            }

            /// <summary>
            /// Starts a fresh InternalBSData carrying its basic scalar mask and wraps its marshaled
            /// struct in an unmanaged copy; after this, BSGen and internalBSData describe the same
            /// data until either side changes.
            /// </summary>
            internal void SetBasicInternalBSData()
            {
                internalBSData = new InternalBSData();
                BSGen = new DisposableUnmanagedStruct<InternalBSData.Marshalable>(internalBSData.marshaled);
            }

            /// <summary>
            /// Copies the unmanaged struct behind BSGen back into internalBSData.marshaled; changes
            /// made to the unmanaged copy stay invisible to managed code until this runs, so call
            /// it before reading counts or externalizing.
            /// </summary>
            internal void UpdateBSFromMarshaled()
            {
                internalBSData.marshaled = (InternalBSData.Marshalable)BSGen;
            }

            /// <summary>
            /// Allocates empty unmanaged arrays for every array flag in dataMask, sized from the
            /// counts already in internalBSData.marshaled, so those counts must be in that struct
            /// beforehand, for example read back through UpdateBSFromMarshaled. The inner struct
            /// then holds new array pointers, which leaves the copy in BSGen stale.
            /// </summary>
            internal void CreateEmptyMarshalableBSDataForAllActiveInMask(
                                                                   BSDataMask dataMask,
                                                                   ITranslator translator
                                                                        )
            {
                internalBSData.CreateEmptyMarshalableDataForAllActiveInMask(
                    dataMask,
                    translator
                                                                          );

                // reset the marshalable!
                BSGen.Dispose();
                // A new unmanaged copy is made from the updated marshaled struct, which now
                // carries the fresh array pointers.
                BSGen = new DisposableUnmanagedStruct<InternalBSData.Marshalable>(
                                                                  internalBSData.marshaled
                                                                                 );
                // The previous address went away with the disposed BSGen, so the outer struct is
                // pointed at the new copy here.
                marshaled.generator_bs = BSGen;
            }
            #endregion

            #region Externalizers

            /// <summary>
            /// Copies results to the caller's struct under the caller's own GenSurfDataMask rather
            /// than the internal mask, so a field flagged by the caller comes back with whatever
            /// the marshaled struct holds for it. translator is used only for the generator node.
            /// </summary>
            internal void CopyMaskedFieldsToExternal(
                                              ref GeneratedSurfaceData gensurf_data,
                                              ITranslator translator = null
                                                    )
            {
                // The bad-data mask is copied first and regardless of any flag.
                SetExternalBadDataMask(ref gensurf_data);

                if (gensurf_data.GenSurfDataMask.HasFlag(GeneratedSurfaceDataMask.Type))
                {
                    gensurf_data.Type = marshaled.type;
                }
                if (gensurf_data.GenSurfDataMask.HasFlag(GeneratedSurfaceDataMask.Direction))
                {
                    // dir refers to marshaled.direction itself, so it must hold three elements.
                    var dir = marshaled.direction;

                    // Components are written one by one into the caller's existing Direction
                    // rather than replacing it.
                    gensurf_data.Direction.X = dir[0];
                    gensurf_data.Direction.Y = dir[1];
                    gensurf_data.Direction.Z = dir[2];
                }
                if (gensurf_data.GenSurfDataMask.HasFlag(GeneratedSurfaceDataMask.Basepoint))
                {
                    // Basepoint, by contrast, is replaced with a new Vector built from the three
                    // marshaled doubles.
                    gensurf_data.Basepoint = new Vector(marshaled.basepoint);
                }
                if (gensurf_data.GenSurfDataMask.HasFlag(GeneratedSurfaceDataMask.GeneratorBS))
                {
                    // make sure the BS is external-up-to-date!
                    UpdateBSFromMarshaled();
                    // The explicit cast of the nullable GeneratorBS requires it to hold a value
                    // when the GeneratorBS flag is set; the struct is copied, filled, then stored
                    // back, because a nullable struct's value cannot be modified in place.
                    var bs_data = (BSData)gensurf_data.GeneratorBS;
                    internalBSData.CopyMaskedFieldsToExternal(ref bs_data);
                    gensurf_data.GeneratorBS = bs_data;
                }
                // Both the flag and a translator are required; with no translator the caller's
                // GeneratorGNode is left untouched even when flagged.
                if (gensurf_data.GenSurfDataMask.HasFlag(
                                          GeneratedSurfaceDataMask.GeneratorGNode) &&
                    translator != null)
                {
                    gensurf_data.GeneratorGNode = translator.ObjectOf(
                                                              marshaled.generator_gnode
                                                                     );
                }
            }
            #endregion

            #region Other Utilities

            /// <summary>
            /// Validates the caller's generator BSData for creation only when the internal mask has
            /// the GeneratorBS flag and the caller supplied a value; in every other case it returns
            /// without any check.
            /// </summary>
            internal void ThrowIfInvalidBSDataForCreation(
                  ref GeneratedSurfaceData externalStruct,
                  ITypeEnquiry node_types
                                                         )
            {
                if (marshaled.gen_surf_datamask.HasFlag(
                               GeneratedSurfaceDataMask.GeneratorBS
                                                       ) &&
                    externalStruct.GeneratorBS != null)
                {
                    // if this passes, it's safe to cast
                    BSData in_bs_data = externalStruct.GeneratorBS.Value;
                    // The validator receives a local copy by ref, so anything it changes does not
                    // reach the caller's struct.
                    ThrowIfNot.ValidCreationBSDataStruct(
                                                ref in_bs_data,
                                                node_types
                                                        );
                }
            }
            #endregion

            #region Disposing

            // Implement IDisposable.
            private void Dispose(bool disposing)
            {
                // The flag makes a second Dispose call, or the finalizer after Dispose, do
                // nothing.
                if (disposed == false)
                {
                    // Other disposable objects are touched only on the explicit path; when called
                    // from the finalizer they may already have been finalized, so only the flag is
                    // set.
                    if (disposing)
                    {
                        // Dispose all
                        Direction.Dispose();
                        Basepoint.Dispose();

                        // BSGen holds the native struct; the InternalBSData arrays it points to
                        // go with internalBSData.
                        BSGen.Dispose();
                        // The null-conditional lets Dispose complete on an instance whose
                        // internalBSData was never assigned.
                        internalBSData?.Dispose();
                    }

                    // Call the appropriate methods to clean up 
                    // unmanaged resources here. 
                    // If disposing is false, 
                    // only the following code is executed.

                    // Note disposing has been done.
                    disposed = true;
                }
            }

            // Use C# destructor syntax for finalization code.
            ~InternalGeneratedSurfaceData()
            {
                // Do not re-create Dispose clean-up code here. 
                // Calling Dispose(false) is optimal in terms of 
                // readability and maintainability.
                Dispose(false);
            }

            public void Dispose()
            {
                // Runs the full release, then stops the finalizer, which would find the disposed
                // flag set and do nothing.
                Dispose(true);

                // Prevent the garbage collector from calling the finalizer
                GC.SuppressFinalize(this);
            }
            #endregion
        }
        #endregion

        #region BSplineData Disposabled

        /// <summary>
        /// Marshaling container for BSpline data contained in a surface.
        /// </summary>
        /// <remarks><b>DO NOT LINK LONGER THAN A LEXICAL SCOPE\-WIDE REFERENCE TO THESE OBJECTS</b></remarks>
        internal class InternalBSData : IDisposable
        {
            /// <summary>
            /// Native-callable struct with basic marshaling semantics.  This is how you should access all
            /// basic-semantic members of an InternalBSData instance.
            /// </summary>
            public Marshalable marshaled;

            #region Helper Classes

            /// <summary>
            /// The type declared in this struct (InternalBSData.Marshalable) matches exactly
            /// the code-facing interface struct (DCM3.BSData), with a few marshaling-related differences:
            ///
            /// 1. The .data_mask field has been moved to the top of the struct (that is, its
            /// "first-declared");
            /// 2. The ITranslator and other interface-specific
            /// types are replaced with native-compatible explicit type equivalents (IntPtr for managed
            /// variables), reducing managed-code overhead at interface/marshal
            /// time;
            /// 3. This is the native struct passed to native code callable functions and is marked as such
            /// and annotated to that effect.
            ///
            /// Please note that unlike other types in this wrapper layer, this type has no safer, more exterior
            /// analogue.  You will not see equivalents in the inner API.
            /// </summary>
            [StructLayout(LayoutKind.Sequential)]
            public struct Marshalable
            {
                // Data Descriptors.
                public BSDataMask data_mask;
                /// <summary>
                /// Copied out unchanged by SetExternalBadDataMask; nothing in this class writes it.
                /// </summary>
                public BSDataMask bad_data_mask;

                // Basis descriptors.
                public BSRigidity rigidity;
                /// <summary>
                /// These scalar settings, like rigidity above, move in either direction only under
                /// their own mask flags; periodicity also decides how long interp_parameters is
                /// when allocated empty.
                /// </summary>
                public BSPeriodicity periodicity;
                public BSRationality rationality;
                public BSPlanarity planarity;
                public BSDependence dependence;
                public BSSolvingMode solving_mode;
                public BSParameterisation parameterisation;
                public BSKnotGeneration knot_generation;

                // Underlying basis data.
                public Int32 degree;
                /// <summary>
                /// Address of a double buffer; when allocated empty it holds cp_n + degree + 1
                /// entries.
                /// </summary>
                public IntPtr knot_vector;

                /// <summary>
                /// Control-point count; the empty-buffer path sizes cp_g_nodes, cp_weights and
                /// cp_freedoms from it, cp_vectors at three per point and knot_vector with degree
                /// plus one added.
                /// </summary>
                public Int32 cp_n;
                public IntPtr cp_g_nodes;
                public IntPtr cp_vectors;
                public IntPtr cp_weights;
                public IntPtr cp_freedoms;

                /// <summary>
                /// Interpolation count; the empty-buffer path sizes every interp_ pointer array
                /// from it, with interp_vectors at three per point and interp_parameters one longer
                /// unless periodicity is NonPer.
                /// </summary>
                public Int32 interp_n;
                public IntPtr interp_g_nodes;
                public IntPtr interp_vectors;
                public IntPtr interp_parameters;
                public IntPtr interp_types;
                public IntPtr interp_weights;
                public IntPtr interp_durations;
                public IntPtr interp_statuses;
                public Int32 interp_con_bal;

                public IntPtr interp_d_statuses;
                public BSInterpMagnitude interp_magnitude;
            }
            #endregion

            #region Disposables

            /// <summary>
            /// Disposable, unmanaged array of the parent (managed-code) type's knot_vector array element.
            /// </summary>
            private DisposableUnmanagedArray<double> KnotVector
                                                = new DisposableUnmanagedArray<double>();

            /// <summary>
            /// Disposable, unmanaged array of the parent (managed-code) type's cp_g_nodes array element.
            /// </summary>
            private DisposableUnmanagedArray<object> CPGNodes
                                             = new DisposableUnmanagedArray<object>();

            /// <summary>
            /// Disposable, unmanaged array of the parent (managed-code) type's cp_vectors array element.
            /// </summary>
            private DisposableUnmanagedArray<double> CPVectors
                                                = new DisposableUnmanagedArray<double>();

            /// <summary>
            /// Disposable, unmanaged array of the parent (managed-code) type's cp_weights array element.
            /// </summary>
            private DisposableUnmanagedArray<double> CPWeights
                                                = new DisposableUnmanagedArray<double>();

            /// <summary>
            /// Disposable, unmanaged array of the parent (managed-code) type's cp_freedoms array element.
            /// </summary>
            private DisposableUnmanagedArray<BSCPFreedom> CPFreedoms
                                                         = new DisposableUnmanagedArray<BSCPFreedom>();

            /// <summary>
            /// Disposable, unmanaged array of the parent (managed-code) type's interp_g_nodes array element.
            /// </summary>
            private DisposableUnmanagedArray<object> InterpGNodes
                                                 = new DisposableUnmanagedArray<object>();

            /// <summary>
            /// Disposable, unmanaged array of the parent (managed-code) type's interp_vectors array element.
            /// </summary>
            private DisposableUnmanagedArray<double> InterpVectors
                                                    = new DisposableUnmanagedArray<double>();

            /// <summary>
            /// Disposable, unmanaged array of the parent (managed-code) type's interp_parameters array element.
            /// </summary>
            private DisposableUnmanagedArray<double> InterpParameters
                                                    = new DisposableUnmanagedArray<double>();

            /// <summary>
            /// Disposable, unmanaged array of the parent (managed-code) type's interp_types array element.
            /// </summary>
            private DisposableUnmanagedArray<BSIType> InterpTypes
                                                     = new DisposableUnmanagedArray<BSIType>();

            /// <summary>
            /// Disposable, unmanaged array of the parent (managed-code) type's interp_weights array element.
            /// </summary>
            private DisposableUnmanagedArray<double> InterpWeights
                                                    = new DisposableUnmanagedArray<double>();

            /// <summary>
            /// Disposable, unmanaged array of the parent (managed-code) type's interp_durations array element.
            /// </summary>
            private DisposableUnmanagedArray<BSIDuration> InterpDurations
                                                     = new DisposableUnmanagedArray<BSIDuration>();

            /// <summary>
            /// Disposable, unmanaged array of the parent (managed-code) type's interp_statuses array element.
            /// </summary>
            private DisposableUnmanagedArray<BSIStatus> InterpStatuses
                                                   = new DisposableUnmanagedArray<BSIStatus>();

            /// <summary>
            /// Disposable, unmanaged array of the parent (managed-code) type's interp_d_statuses array element.
            /// </summary>
            private DisposableUnmanagedArray<DNodeStatus> InterpDStatuses
                                                     = new DisposableUnmanagedArray<DNodeStatus>();
            #endregion

            #region Constructors

            /// <summary>
            /// Creates an empty internal struct, useful for getting numeric or
            /// enumerative fields from boundary surfaces or generator surfaces.
            /// </summary>
            public InternalBSData()
            {
                // The default mask holds only basic scalar flags, so this instance has no array
                // buffers of its own until a mask with array flags is applied.
                SetMaskForBasicValueEnquiry();
            }

            /// <summary>
            /// Replaces the mask with periodicity, dependence, parameterisation, degree and both
            /// counts; periodicity, degree, cp_n and interp_n are exactly the values
            /// CreateDisposableUnmanagedArrays(ITranslator) reads to size buffers.
            /// </summary>
            private void SetMaskForBasicValueEnquiry()
            {
                marshaled.data_mask = BSDataMask.Periodicity |
                               BSDataMask.Dependence |
                               BSDataMask.Parameterisation |
                               BSDataMask.Degree |
                               BSDataMask.CPN |
                               BSDataMask.InterpN;
            }

            /// <summary>
            /// <b>(parameterised constructor)</b> Creates and populates an internal struct from an external one.
            /// </summary>
            /// <param name="externalStruct">An external BSData struct.</param>
            /// <param name="translator">An NX Open/C API ITranslator object used to carry __GNode pointers around.</param>
            public InternalBSData(ref BSData externalStruct, ITranslator translator)
            {
                // The mask goes in first because every later step checks it; pointers are set last
                // because they come from the arrays built just before.
                SetMaskTo(externalStruct.DataMask);
                MarshalSingleValueFields(ref externalStruct);
                CreateDisposableUnmanagedArrays(ref externalStruct, translator);
                SetMarshaledIntPtrsFromDisposableUnmanagedArrays();
            }


            /// <summary>
            /// Overwrites the whole mask; flags from an earlier mask are not kept.
            /// </summary>
            private void SetMaskTo(BSDataMask newDataMask)
            {
                marshaled.data_mask = newDataMask;
            }

            /// <summary>
            /// Copies each scalar field from the caller only if its flag is in the mask just taken
            /// from that caller, leaving the rest at their current values.
            /// </summary>
            private void MarshalSingleValueFields(ref BSData externalStruct)
            {
                MarshalIfFlagSet<BSRigidity>(
                                      ref marshaled.rigidity,
                                      externalStruct.Rigidity,
                                      BSDataMask.Rigidity
                                            );

                MarshalIfFlagSet<BSPeriodicity>(
                                      ref marshaled.periodicity,
                                      externalStruct.Periodicity,
                                      BSDataMask.Periodicity
                                               );

                MarshalIfFlagSet<BSRationality>(
                                      ref marshaled.rationality,
                                      externalStruct.Rationality,
                                      BSDataMask.Rationality
                                               );

                MarshalIfFlagSet<BSPlanarity>(
                                      ref marshaled.planarity,
                                      externalStruct.Planarity,
                                      BSDataMask.Planarity
                                               );

                MarshalIfFlagSet<BSDependence>(
                                      ref marshaled.dependence,
                                      externalStruct.Dependence,
                                      BSDataMask.Dependence
                                              );

                MarshalIfFlagSet<BSSolvingMode>(
                                      ref marshaled.solving_mode,
                                      externalStruct.SolvingMode,
                                      BSDataMask.SolvingMode
                                               );

                MarshalIfFlagSet<BSParameterisation>(
                                      ref marshaled.parameterisation,
                                      externalStruct.Parameterisation,
                                      BSDataMask.Parameterisation
                                                    );

                MarshalIfFlagSet<BSKnotGeneration>(
                                      ref marshaled.knot_generation,
                                      externalStruct.KnotGeneration,
                                      BSDataMask.KnotGeneration
                                                  );

                MarshalIfFlagSet<Int32>(
                                      ref marshaled.degree,
                                      externalStruct.Degree,
                                      BSDataMask.Degree
                                       );

                MarshalIfFlagSet<Int32>(
                                      ref marshaled.cp_n,
                                      externalStruct.CPN,
                                      BSDataMask.CPN
                                       );

                MarshalIfFlagSet<Int32>(
                                      ref marshaled.interp_n,
                                      externalStruct.InterpN,
                                      BSDataMask.InterpN
                                         );

                MarshalIfFlagSet<Int32>(
                                      ref marshaled.interp_con_bal,
                                      externalStruct.InterpConBal,
                                      BSDataMask.InterpConBal
                                       );

                MarshalIfFlagSet<BSInterpMagnitude>(
                                      ref marshaled.interp_magnitude,
                                      externalStruct.InterpMagnitude,
                                      BSDataMask.InterpMagnitude
                                                 );
            }

            /// <summary>
            /// Copies marshalFrom into marshalTo only when flag is set in marshaled.data_mask.
            /// </summary>
            private void MarshalIfFlagSet<T>(ref T marshalTo,
                                             T marshalFrom,
                                             BSDataMask flag
                                            )
            {
                if (marshaled.data_mask.HasFlag(flag))
                {
                    marshalTo = marshalFrom;
                }
            }

            /// <summary>
            /// Builds an unmanaged copy of each caller array whose flag is set; only the two node
            /// arrays receive the translator, the others pass the default null.
            /// </summary>
            private void CreateDisposableUnmanagedArrays(
                  ref BSData externalStruct,
                  ITranslator translator
                                                        )
            {
                CreateDisposableUnmanagedArrayIfFlagSet<double>(
                    ref KnotVector,
                    BSDataMask.KnotVector,
                    externalStruct.KnotVector
                                                               );

                CreateDisposableUnmanagedArrayIfFlagSet<object>(
                ref CPGNodes,
                BSDataMask.CPGNodes,
                externalStruct.CPGNodes,
                translator
                                                               );

                CreateDisposableUnmanagedArrayIfFlagSet<double>(
                    ref CPVectors,
                    BSDataMask.CPVectors,
                    externalStruct.CPVectors
                                                               );

                CreateDisposableUnmanagedArrayIfFlagSet<double>(
                    ref CPWeights,
                    BSDataMask.CPWeights,
                    externalStruct.CPWeights
                                                               );

                CreateDisposableUnmanagedArrayIfFlagSet<BSCPFreedom>(
                    ref CPFreedoms,
                    BSDataMask.CPFreedoms,
                    externalStruct.CPFreedoms
                                                                  );

                CreateDisposableUnmanagedArrayIfFlagSet<object>(
                ref InterpGNodes,
                BSDataMask.InterpGNodes,
                externalStruct.InterpGNodes,
                translator
                                                                 );

                CreateDisposableUnmanagedArrayIfFlagSet<double>(
                    ref InterpVectors,
                    BSDataMask.InterpVectors,
                    externalStruct.InterpVectors
                                                               );

                CreateDisposableUnmanagedArrayIfFlagSet<double>(
                    ref InterpParameters,
                    BSDataMask.InterpParameters,
                    externalStruct.InterpParameters
                                                               );

                CreateDisposableUnmanagedArrayIfFlagSet<BSIType>(
                    ref InterpTypes,
                    BSDataMask.InterpTypes,
                    externalStruct.InterpTypes
                                                                );

                CreateDisposableUnmanagedArrayIfFlagSet<double>(
                ref InterpWeights,
                BSDataMask.InterpWeights,
                externalStruct.InterpWeights
                                                               );

                CreateDisposableUnmanagedArrayIfFlagSet<BSIDuration>(
                ref InterpDurations,
                BSDataMask.InterpDurations,
                externalStruct.InterpDurations
                                                                    );

                CreateDisposableUnmanagedArrayIfFlagSet<BSIStatus>(
                ref InterpStatuses,
                BSDataMask.InterpStatuses,
                externalStruct.InterpStatuses
                                                                  );

                CreateDisposableUnmanagedArrayIfFlagSet<DNodeStatus>(
                ref InterpDStatuses,
                BSDataMask.InterpDStatuses,
                externalStruct.InterpDStatuses
                                                                    );
            }

            /// <summary>
            /// Allocates buffers for each flagged array with lengths derived from the counts
            /// already in marshaled; cp_n, degree, interp_n and periodicity must hold their
            /// intended values before this runs.
            /// </summary>
            private void CreateDisposableUnmanagedArrays(ITranslator translator)
            {
                #region CPData

                // Knot count is control points plus degree plus one: cp_n 4 and degree 3 give 8
                // doubles.
                CreateDisposableUnmanagedArrayIfFlagSet<double>(
                                      ref KnotVector,
                                      BSDataMask.KnotVector,
                                      marshaled.cp_n + marshaled.degree + 1
                                                               );

                CreateDisposableUnmanagedArrayIfFlagSet<object>(
                                      ref CPGNodes,
                                      BSDataMask.CPGNodes,
                                      marshaled.cp_n,
                                      translator
                                                                );

                // Three doubles per control point: cp_n 4 gives 12.
                CreateDisposableUnmanagedArrayIfFlagSet<double>(
                                        ref CPVectors,
                                        BSDataMask.CPVectors,
                                        marshaled.cp_n * 3
                                                               );

                CreateDisposableUnmanagedArrayIfFlagSet<double>(
                                        ref CPWeights,
                                        BSDataMask.CPWeights,
                                        marshaled.cp_n
                                                               );

                CreateDisposableUnmanagedArrayIfFlagSet<BSCPFreedom>(
                                        ref CPFreedoms,
                                        BSDataMask.CPFreedoms,
                                        marshaled.cp_n
                                                                   );
                #endregion

                #region Interp Stuff

                CreateDisposableUnmanagedArrayIfFlagSet<object>(
                                         ref InterpGNodes,
                                         BSDataMask.InterpGNodes,
                                         marshaled.interp_n,
                                         translator
                                                               );

                // Three doubles per interpolation point: interp_n 5 gives 15.
                CreateDisposableUnmanagedArrayIfFlagSet<double>(
                                        ref InterpVectors,
                                        BSDataMask.InterpVectors,
                                        marshaled.interp_n * 3
                                                               );


                // NonPer keeps interp_n parameters and any other periodicity adds one, so interp_n
                // 5 gives 5 or 6.
                CreateDisposableUnmanagedArrayIfFlagSet<double>(
                                        ref InterpParameters,
                                        BSDataMask.InterpParameters,
                                        marshaled.periodicity == BSPeriodicity.NonPer ?
                                           marshaled.interp_n : marshaled.interp_n + 1
                                                               );

                CreateDisposableUnmanagedArrayIfFlagSet<BSIType>(
                                      ref InterpTypes,
                                      BSDataMask.InterpTypes,
                                      marshaled.interp_n
                                                                );

                CreateDisposableUnmanagedArrayIfFlagSet<double>(
                                        ref InterpWeights,
                                        BSDataMask.InterpWeights,
                                        marshaled.interp_n
                                                               );

                CreateDisposableUnmanagedArrayIfFlagSet<BSIDuration>(
                                        ref InterpDurations,
                                        BSDataMask.InterpDurations,
                                        marshaled.interp_n
                                                                    );

                CreateDisposableUnmanagedArrayIfFlagSet<BSIStatus>(
                                        ref InterpStatuses,
                                        BSDataMask.InterpStatuses,
                                        marshaled.interp_n
                                                                  );

                CreateDisposableUnmanagedArrayIfFlagSet<DNodeStatus>(
                                        ref InterpDStatuses,
                                        BSDataMask.InterpDStatuses,
                                        marshaled.interp_n
                                                                    );
                #endregion
            }


            /// <summary>
            /// Array overload: when flag is set, replaces the field with a new unmanaged copy of
            /// managedArray; translator defaults to null.
            /// </summary>
            private void CreateDisposableUnmanagedArrayIfFlagSet<T>(
                                  ref DisposableUnmanagedArray<T> disposableArray,
                                  BSDataMask flag,
                                  T[] managedArray,
                                  ITranslator translator = null
                                                                 )
            {
                if (marshaled.data_mask.HasFlag(flag))
                {
                    disposableArray
                        = new DisposableUnmanagedArray<T>(managedArray, translator);
                }
            }


            /// <summary>
            /// Length overload: when flag is set, replaces the field with a new unmanaged buffer of
            /// length elements.
            /// </summary>
            private void CreateDisposableUnmanagedArrayIfFlagSet<T>(
                              ref DisposableUnmanagedArray<T> disposableArray,
                              BSDataMask flag,
                              Int32 length,
                              ITranslator translator = null
                     )
            {
                if (marshaled.data_mask.HasFlag(flag))
                {
                    disposableArray
                        = new DisposableUnmanagedArray<T>(length, translator);
                }
            }


            /// <summary>
            /// Every array field starts as an empty instance and is only ever replaced by a new
            /// one, so each assignment here has an object to convert to an address, even for fields
            /// whose flag is off.
            /// </summary>
            private void SetMarshaledIntPtrsFromDisposableUnmanagedArrays()
            {
                marshaled.knot_vector = KnotVector;

                marshaled.cp_g_nodes = CPGNodes;
                marshaled.cp_vectors = CPVectors;
                marshaled.cp_weights = CPWeights;
                marshaled.cp_freedoms = CPFreedoms;

                marshaled.interp_g_nodes = InterpGNodes;
                marshaled.interp_vectors = InterpVectors;
                marshaled.interp_parameters = InterpParameters;
                marshaled.interp_types = InterpTypes;
                marshaled.interp_weights = InterpWeights;
                marshaled.interp_durations = InterpDurations;
                marshaled.interp_statuses = InterpStatuses;
                marshaled.interp_d_statuses = InterpDStatuses;
            }


            /// <summary>
            /// Empty-buffer path: sets the mask, sizes buffers from the current counts, then points
            /// marshaled at them. The counts are read from marshaled, not from mask, so they must
            /// be filled beforehand even when mask no longer includes their flags.
            /// </summary>
            public void CreateEmptyMarshalableDataForAllActiveInMask(
                   BSDataMask mask,
                   ITranslator translator
                                )
            {
                SetMaskTo(mask);

                CreateDisposableUnmanagedArrays(translator);

                SetMarshaledIntPtrsFromDisposableUnmanagedArrays();
            }
            #endregion

            #region Externalizers

            /// <summary>
            /// Copies the internal bad-data mask to the caller unconditionally.
            /// </summary>
            public void SetExternalBadDataMask(ref BSData externalStruct)
            {
                externalStruct.BadDataMask = marshaled.bad_data_mask;
            }

            /// <summary>
            /// The bad-data mask is copied without any check; the scalar and array steps each
            /// follow the caller's DataMask rather than the internal one.
            /// </summary>
            public void CopyMaskedFieldsToExternal(ref BSData externalStruct)
            {
                SetExternalBadDataMask(ref externalStruct);
                CopyMaskedSingleValueFieldsToExternal(ref externalStruct);
                CopyMaskedArraysToExternal(ref externalStruct);
            }

            /// <summary>
            /// Copies each scalar to the caller only if the caller's DataMask has its flag; other
            /// caller fields keep their values.
            /// </summary>
            private void CopyMaskedSingleValueFieldsToExternal(ref BSData externalStruct)
            {
                // (make different copies so we don't re-reference what we've already copied)
                BSDataMask data_mask = externalStruct.DataMask;

                CopyToExternalIfFlagSet<BSRigidity>(
                                         ref externalStruct.Rigidity,
                                         marshaled.rigidity,
                                         data_mask,
                                         BSDataMask.Rigidity
                                                   );

                CopyToExternalIfFlagSet<BSPeriodicity>(
                                         ref externalStruct.Periodicity,
                                         marshaled.periodicity,
                                         data_mask,
                                         BSDataMask.Periodicity
                                                     );

                CopyToExternalIfFlagSet<BSRationality>(
                                         ref externalStruct.Rationality,
                                         marshaled.rationality,
                                         data_mask,
                                         BSDataMask.Rationality
                                                      );

                CopyToExternalIfFlagSet<BSPlanarity>(
                                         ref externalStruct.Planarity,
                                         marshaled.planarity,
                                         data_mask,
                                         BSDataMask.Planarity
                                                 );

                CopyToExternalIfFlagSet<BSDependence>(
                                         ref externalStruct.Dependence,
                                         marshaled.dependence,
                                         data_mask,
                                         BSDataMask.Dependence
                                                     );

                CopyToExternalIfFlagSet<BSSolvingMode>(
                                         ref externalStruct.SolvingMode,
                                         marshaled.solving_mode,
                                         data_mask,
                                         BSDataMask.SolvingMode
                                              );

                CopyToExternalIfFlagSet<BSParameterisation>(
                                         ref externalStruct.Parameterisation,
                                         marshaled.parameterisation,
                                         data_mask,
                                         BSDataMask.Parameterisation
                                                         );

                CopyToExternalIfFlagSet<BSKnotGeneration>(
                                         ref externalStruct.KnotGeneration,
                                         marshaled.knot_generation,
                                         data_mask,
                                         BSDataMask.KnotGeneration
                                                        );

                CopyToExternalIfFlagSet<Int32>(
                                         ref externalStruct.Degree,
                                         marshaled.degree,
                                         data_mask,
                                         BSDataMask.Degree
                                        );

                CopyToExternalIfFlagSet<Int32>(
                                         ref externalStruct.CPN,
                                         marshaled.cp_n,
                                         data_mask,
                                         BSDataMask.CPN
                                        );

                CopyToExternalIfFlagSet<Int32>(
                                         ref externalStruct.InterpN,
                                         marshaled.interp_n,
                                         data_mask,
                                         BSDataMask.InterpN
                                              );

                CopyToExternalIfFlagSet<Int32>(
                                         ref externalStruct.InterpConBal,
                                         marshaled.interp_con_bal,
                                         data_mask,
                                         BSDataMask.InterpConBal
                                                         );

                CopyToExternalIfFlagSet<BSInterpMagnitude>(
                                         ref externalStruct.InterpMagnitude,
                                         marshaled.interp_magnitude,
                                         data_mask,
                                         BSDataMask.InterpMagnitude
                                                );
            }

            /// <summary>
            /// Converts each flagged unmanaged buffer back to a managed array and stores it in the
            /// caller's struct, replacing any array the caller held there.
            /// </summary>
            private void CopyMaskedArraysToExternal(ref BSData externalStruct)
            {
                BSDataMask data_mask = externalStruct.DataMask;

                #region CPData

                // KnotVector
                CopyToExternalIfFlagSet<double>(
                                      ref externalStruct.KnotVector,
                                      KnotVector,
                                      data_mask,
                                      BSDataMask.KnotVector
                                                );

                CopyToExternalIfFlagSet<object>(
                                      ref externalStruct.CPGNodes,
                                      CPGNodes,
                                      data_mask,
                                      BSDataMask.CPGNodes
                                               );

                CopyToExternalIfFlagSet<double>(
                                      ref externalStruct.CPVectors,
                                      CPVectors,
                                      data_mask,
                                      BSDataMask.CPVectors
                                               );

                CopyToExternalIfFlagSet<double>(
                                      ref externalStruct.CPWeights,
                                      CPWeights,
                                      data_mask,
                                      BSDataMask.CPWeights
                                               );

                CopyToExternalIfFlagSet<BSCPFreedom>(
                                      ref externalStruct.CPFreedoms,
                                      CPFreedoms,
                                      data_mask,
                                      BSDataMask.CPFreedoms
                                                  );

                #endregion

                #region Interp Stuff

                CopyToExternalIfFlagSet<object>(
                                      ref externalStruct.InterpGNodes,
                                      InterpGNodes,
                                      data_mask,
                                      BSDataMask.InterpGNodes
                                                );


                CopyToExternalIfFlagSet<double>(
                                      ref externalStruct.InterpVectors,
                                      InterpVectors,
                                      data_mask,
                                      BSDataMask.InterpVectors
                                               );


                CopyToExternalIfFlagSet<double>(
                                      ref externalStruct.InterpParameters,
                                      InterpParameters,
                                      data_mask,
                                      BSDataMask.InterpParameters
                                               );


                CopyToExternalIfFlagSet<BSIType>(
                                      ref externalStruct.InterpTypes,
                                      InterpTypes,
                                      data_mask,
                                      BSDataMask.InterpTypes
                                                );


                CopyToExternalIfFlagSet<double>(
                                      ref externalStruct.InterpWeights,
                                      InterpWeights,
                                      data_mask,
                                      BSDataMask.InterpWeights
                                               );


                CopyToExternalIfFlagSet<BSIDuration>(
                                      ref externalStruct.InterpDurations,
                                      InterpDurations,
                                      data_mask,
                                      BSDataMask.InterpDurations
                                                    );


                CopyToExternalIfFlagSet<BSIStatus>(
                                      ref externalStruct.InterpStatuses,
                                      InterpStatuses,
                                      data_mask,
                                      BSDataMask.InterpStatuses
                                                  );


                CopyToExternalIfFlagSet<DNodeStatus>(
                                      ref externalStruct.InterpDStatuses,
                                      InterpDStatuses,
                                      data_mask,
                                      BSDataMask.InterpDStatuses
                                                    );

                #endregion
            }

            /// <summary>
            /// Scalar overload: assigns internalField to externalField when flag is in mask.
            /// </summary>
            private void CopyToExternalIfFlagSet<T>(
                                      ref T externalField,
                                      T internalField,
                                      BSDataMask mask,
                                      BSDataMask flag
                                              )
            {
                if (mask.HasFlag(flag))
                {
                    externalField = internalField;
                }
            }

            /// <summary>
            /// Array overload: converts the unmanaged buffer to T[] through its explicit
            /// conversion, only when flag is in mask.
            /// </summary>
            private void CopyToExternalIfFlagSet<T>(
                                      ref T[] externalField,
                                      DisposableUnmanagedArray<T> internalField,
                                      BSDataMask mask,
                                      BSDataMask flag
                                                   )
            {
                if (mask.HasFlag(flag))
                {
                    externalField = (T[])internalField;
                }
            }

            #endregion

            #region Canon Dispoable Internals

            /// <summary>
            /// Set once by Dispose(bool) and checked there, so the releases run at most once.
            /// </summary>
            private bool disposed = false;

            // Implement IDisposable.
            private void Dispose(bool disposing)
            {
                if (disposed == false)
                {
                    // Buffers are released only on the explicit Dispose path; on the finalizer
                    // path only the flag is set.
                    if (disposing)
                    {
                        // Dispose all fields.
                        KnotVector.Dispose();
                        CPGNodes.Dispose();
                        CPVectors.Dispose();
                        CPWeights.Dispose();
                        CPFreedoms.Dispose();
                        InterpGNodes.Dispose();
                        InterpVectors.Dispose();
                        InterpParameters.Dispose();
                        InterpTypes.Dispose();
                        InterpWeights.Dispose();
                        InterpDurations.Dispose();
                        InterpStatuses.Dispose();
                        InterpDStatuses.Dispose();
                    }

                    // Call the appropriate methods to clean up 
                    // unmanaged resources here. 
                    // If disposing is false, 
                    // only the following code is executed.

                    // Note disposing has been done.
                    disposed = true;
                }
            }

            // Use C# destructor syntax for finalization code.
            ~InternalBSData()
            {
                // Do not re-create Dispose clean-up code here. 
                // Calling Dispose(false) is optimal in terms of 
                // readability and maintainability.
                Dispose(false);
            }

            /// <summary>
            /// Releases every buffer, then suppresses the finalizer, which would have nothing left
            /// to do.
            /// </summary>
            public void Dispose()
            {
                Dispose(true);

                // Prevent the garbage collector from calling the finalizer
                GC.SuppressFinalize(this);
            }
            #endregion
        }
        #endregion

        #region Array length computation helper classes

        /// <summary>
        /// Very narrow scope helper class for computing BSpline control point
        /// vertex array lengths.
        /// </summary>
        internal class ControlPointBSSplineDataArrayLengths
        {
            /// <summary>
            /// True for any nonzero count, a negative one included.
            /// </summary>
            public bool HasCPN
            {
                get
                {
                    return CPN != 0;
                }
            }

            public Int32 CPN
            {
                get;
                private set;
            }

            /// <summary>
            /// Three doubles per control point: CPN 6 gives 18.
            /// </summary>
            public Int32 CPVectors
            {
                get
                {
                    return CPN * 3;
                }
            }

            /// <summary>
            /// Knot count: CPN 6 and degree 2 give 9.
            /// </summary>
            public Int32 CPKnotVector
            {
                get
                {
                    return CPN + Degree + 1;
                }
            }

            /// <summary>
            /// Stores the two inputs every length is derived from; both setters are private, so the
            /// lengths are fixed once constructed.
            /// </summary>
            public ControlPointBSSplineDataArrayLengths(Int32 cpn, Int32 degree)
            {
                CPN = cpn;
                Degree = degree;
            }

            private Int32 Degree
            {
                get;
                set;
            }
        }


        /// <summary>
        /// Narrow scope helper class for computing BSpline interpolation
        /// vertex array lengths.
        /// </summary>
        internal partial class InterpolationBSSplineDataArrayLengths
        {
            /// <summary>
            /// Mask of the newly supplied BSData only; ComputeCPNFromInterpolationDataIfRequired
            /// judges from it, not from the retrieved data.
            /// </summary>
            public BSDataMask DataMask;

            /// <summary>
            /// True for any nonzero InterpN; deriving CPN from interpolation data requires it.
            /// </summary>
            public bool HasInterpN
            {
                get
                {
                    return InterpN != 0;
                }
            }

            public Int32 InterpN
            {
                get;
                private set;
            }

            /// <summary>
            /// Three doubles per interpolation point: InterpN 4 gives 12.
            /// </summary>
            public Int32 InterpNVectors
            {
                get
                {
                    return InterpN * 3;
                }
            }

            /// <summary>
            /// Per adds one: InterpN 5 gives 6 when periodic, otherwise 5.
            /// </summary>
            public Int32 InterpNParameters
            {
                get
                {
                    return (Periodicity == BSPeriodicity.Per) ?
                                                  InterpN + 1 : InterpN;
                }
            }

            /// <summary>
            /// These stay zero or default until PopulateWithSetData finds their flags; CPN and
            /// Degree feed ControlPointArrayLengths.
            /// </summary>
            private Int32 CPN, Degree;
            private BSPeriodicity Periodicity;
            /// <summary>
            /// Parameterisation, InterpParameters and InterpTypes are public fields, so they can
            /// also be set directly as well as through PopulateWithSetData.
            /// </summary>
            public BSParameterisation Parameterisation;
            private BSDependence Dependence;
            public double[] InterpParameters;
            public BSIType[] InterpTypes;

            /// <summary>
            /// Merges the caller's new BSData with the data retrieved through dcm for sgn; new
            /// values are read first, then the retrieved ones fill only fields whose flags the new
            /// mask lacks.
            /// </summary>
            public InterpolationBSSplineDataArrayLengths(
                  DCM3 dcm,
                  object sgn,
                  ref BSData newBSData
                                                        )
            {
                DataMask = newBSData.DataMask;

                PopulateWithSetData(ref newBSData);

                // Without a dcm, only the new data contributes.
                if (dcm != null)
                {
                    BSData oldBSData = dcm.RetrieveBSDataForArrayLengths(sgn);

                    // since the boundary surface has been set, we need to 
                    // subtract off the intersection of its data mask and the new
                    // bs data's.
                    oldBSData.DataMask = (oldBSData.DataMask ^ DataMask) &
                                                            oldBSData.DataMask;

                    // The mask line above equals old AND NOT new: old CPN|Degree|InterpN with new
                    // InterpN leaves CPN|Degree, so the retrieved InterpN cannot overwrite the new
                    // one.
                    PopulateWithSetData(ref oldBSData);
                }
            }

            /// <summary>
            /// Same merge for a generated surface, using the generator BSData nested in
            /// newGenSurfData and the data retrieved for gsgn.
            /// </summary>
            public InterpolationBSSplineDataArrayLengths(
              DCM3 dcm,
              object gsgn,
              ref GeneratedSurfaceData newGenSurfData
                                                        )
            {
                // Without the GeneratorBS flag nothing is read: DataMask stays at its default and
                // every count stays zero.
                if (!newGenSurfData.GenSurfDataMask.HasFlag(
                            GeneratedSurfaceDataMask.GeneratorBS)
                    )
                {
                    return;
                }

                // The cast requires GeneratorBS to hold a value once its flag is set.
                BSData generatorBSData = (BSData)newGenSurfData.GeneratorBS;

                DataMask = generatorBSData.DataMask;

                PopulateWithSetData(ref generatorBSData);

                if (dcm != null)
                {
                    BSData oldBSData
                      = dcm.RetrieveBSDataForArrayLengthsFromGeneratedSurface(gsgn);

                    // Same reduction as the other constructor: retrieved flags also present in the
                    // new mask are removed so the new values win.
                    oldBSData.DataMask = (oldBSData.DataMask ^ DataMask) &
                                                 oldBSData.DataMask;

                    PopulateWithSetData(ref oldBSData);
                }

                // Stores the local copy back into the caller's nullable GeneratorBS.
                newGenSurfData.GeneratorBS = generatorBSData;
                
            }

            /// <summary>
            /// Copies each flagged value over the current one, so a later call overrides an earlier
            /// one for every flag both masks share; that is why the retrieved mask is reduced
            /// before its call.
            /// </summary>
            private void PopulateWithSetData(ref BSData data)
            {
                if (data.DataMask.HasFlag(BSDataMask.CPN))
                {
                    CPN = data.CPN;
                }
                // NB: The following lines have the disposition to override
                // the oldbsdata wrt advanced length computation required for
                // surface eval!
                if (data.DataMask.HasFlag(BSDataMask.InterpN))
                {
                    InterpN = data.InterpN;
                }

                if (data.DataMask.HasFlag(BSDataMask.Degree))
                {
                    Degree = data.Degree;
                }

                if (data.DataMask.HasFlag(BSDataMask.Periodicity))
                {
                    Periodicity = data.Periodicity;
                }

                if (data.DataMask.HasFlag(BSDataMask.Parameterisation))
                {
                    Parameterisation = data.Parameterisation;
                }
                
                if (data.DataMask.HasFlag(BSDataMask.Dependence))
                {
                    Dependence = data.Dependence;
                }

                // Array references are kept rather than copied, so the caller's arrays are the
                // ones read when CPN is derived.
                if (data.DataMask.HasFlag(BSDataMask.InterpTypes))
                {
                    InterpTypes = data.InterpTypes;
                }

                if (data.DataMask.HasFlag(BSDataMask.InterpParameters))
                {
                    InterpParameters = data.InterpParameters;
                }
            }

            /// <summary>
            /// May derive CPN from interpolation data first, then packages CPN and Degree into a
            /// fixed length set.
            /// </summary>
            public ControlPointBSSplineDataArrayLengths ControlPointArrayLengths()
            {
                ComputeCPNFromInterpolationDataIfRequired();
                return new ControlPointBSSplineDataArrayLengths(CPN, Degree);
            }

            private void ComputeCPNFromInterpolationDataIfRequired()
            {
                // noCPN and canComputeCPN read DataMask, the new data's mask, while Dependence and
                // HasInterpN use the merged values.
                bool noCPN = !DataMask.HasFlag(BSDataMask.CPN);
                // Any dependence other than CP counts as dependent here.
                bool isDependent = Dependence != BSDependence.CP;
                // True when the new mask has at least one of dependence, parameterisation,
                // interpolation types or interpolation parameters.
                bool canComputeCPN =
                  (DataMask & (BSDataMask.Dependence |
                               BSDataMask.Parameterisation |
                               BSDataMask.InterpTypes |
                               BSDataMask.InterpParameters
                              )
                  ) != 0; // & != 0 means we can only if have some datamask!

                // The non-short-circuit & evaluates all four and needs each true; for example a
                // new mask of InterpN|Dependence, with dependence not CP and InterpN 5, triggers
                // the computation.
                if (HasInterpN & noCPN & isDependent & canComputeCPN)
                {
                    ComputeCPNFromInterpolationData();
                }
            }


            /// <summary>
            /// Starts from one control point per interpolation point, may replace that count, then
            /// adds degree for periodic curves.
            /// </summary>
            private void ComputeCPNFromInterpolationData()
            {
                CPN = InterpN;

                bool hasChordLengthParameterisation =
                                 Parameterisation == BSParameterisation.ChordLength;

                // Any interpolation type other than NONE and GCoi sets this flag; a null
                // InterpTypes array leaves it false.
                bool hasNonContinuityConstraints = (InterpTypes != null &&
                  InterpTypes.Where(x => x != BSIType.NONE && x != BSIType.GCoi).Count() != 0);

                // With parameters present and either non-chord-length parameterisation or such
                // types, the count comes from ComputeCPNFromInterpTypesAndInterpParameters;
                // otherwise CPN stays equal to InterpN.
                if (InterpParameters != null &&
                    (
                     (hasChordLengthParameterisation == false)
                        ||
                     (hasNonContinuityConstraints == true)
                    ))
                    {
                      CPN = ComputeCPNFromInterpTypesAndInterpParameters();
                    }

                // Periodic curves add degree: InterpN 5 and degree 3 on the plain path give CPN 8.
                if (Periodicity == BSPeriodicity.Per)
                {
                    CPN += Degree;
                }
            }

        }
        #endregion
    }
}
