/*
 * Wraps one native dimension system, held in ds, which the constructors create and Dispose
 * deletes. Most public methods log entry and leave through Logger and check node arguments against
 * Nodes with ThrowIfNot. They then turn application objects into solver pointers through
 * Nodes.PointerOf or Converters.IntPtrArrayFromObjects and call the matching DCM3_ import. List
 * results are fetched in two passes into DisposableUnmanagedArray buffers, which are converted to
 * managed arrays before they are disposed. Matrices are copied to unmanaged memory only for the
 * length of a call.
 */
using System;
using System.IO;
using System.Reflection;
using System.Runtime.InteropServices;

namespace DraveVia
{
    public partial class DCM3 : IDisposable, ILoggableProduct
    {
        /// <summary>
        /// The application's node objects and the solver's pointers for them.
        /// </summary>
        internal NodesContainer Nodes { get; }

        /// <summary>
        /// The discontinuity counts the application last gave for each sweep, spin or parametric
        /// node, against which the values it gives next are checked.
        /// </summary>
        private DiscontinuitiesArrayLengthStore DiscontinuityArrayLengths { get; } = new DiscontinuitiesArrayLengthStore();

        /// <summary>
        /// Set only after the native system has been deleted, so a second Dispose returns early and
        /// never deletes ds twice.
        /// </summary>
        private bool disposed;

        /// <summary>
        /// The journal of this dimension system's calls, or null; disposing closes it.
        /// </summary>
        private readonly Journaler journaler;

        /// <summary>
        /// Creates a dimension system with the solver's default resolution and model size.
        /// </summary>
        public DCM3()
        {
            // Unlike the three-argument constructor, this one attaches nothing to Logger and logs
            // nothing, and journaler stays null.
            Nodes = NewNodesContainer();
            ds = DCM3_new_dimension_system(IntPtr.Zero);
        }

        /// <summary>
        /// Creates a dimension system with the given linear resolution and model size.
        /// </summary>
        public DCM3(double res_linear, double size) : this(res_linear, size, null)
        {
        }

        /// <summary>
        /// Creates a dimension system whose calls are journaled through journaler; a null
        /// journaler journals nothing.
        /// </summary>
        public DCM3(double res_linear, double size, Journaler journaler)
        {
            // The constructor's MethodBase is captured once so that FunctionEnter and
            // FunctionLeave log the same method.
            MethodBase constructor = MethodBase.GetCurrentMethod();
            this.journaler = journaler;
            // The journaler is attached before the first FunctionEnter for this instance, so the
            // constructor's own entry is logged with it.
            Logger.Attach(this, journaler);
            Logger.FunctionEnter(this, constructor, res_linear, size, journaler);
            Nodes = NewNodesContainer();
            ds = DCM3_new_dimension_system2(IntPtr.Zero, res_linear, size);
            // The new instance itself is passed as the result being logged, in the place other
            // methods pass their return value.
            Logger.FunctionLeave(this, constructor, this, res_linear, size, journaler);
        }

        /// <summary>
        /// Builds the container with one set of imports for each node kind: geometry, parameter,
        /// distance dimension, radius, variable and equation. The _d and _r imports go into two
        /// separate DimensionRadiusFunctions. The method is static because it reads no instance
        /// state, so a constructor can call it before ds is set.
        /// </summary>
        private static NodesContainer NewNodesContainer()
        {
            return new NodesContainer(
                new GeometryParameterFunctions(DCM3_erase_g, DCM3_set_g_label, DCM3_add_d, DCM3_fix),
                new ParameterFunctions(DCM3_erase_p, DCM3_set_p_label, DCM3_add_dp, DCM3_fix_p,
                                       DCM3_enquire_biases_on_p, DCM3_add_bias_to_p),
                new DimensionRadiusFunctions(DCM3_erase_d, DCM3_set_d_label, DCM3_add_vd, DCM3_satisfied_d),
                new DimensionRadiusFunctions(DCM3_erase_r, DCM3_set_r_label, DCM3_add_vr, DCM3_satisfied_r),
                new VariableFunctions(DCM3_erase_v, DCM3_set_v_label, DCM3_enquire_biases_on_v, DCM3_add_bias_to_v),
                new EquationFunctions(DCM3_erase_e, DCM3_set_e_label, DCM3_satisfied_e));
        }

        /// <summary>
        /// Deletes the native dimension system; the DCM3 must not be used afterwards.
        /// </summary>
        public void Dispose()
        {
            if (disposed)
                return;
            // The entry is logged only on the first Dispose, because a repeated call has already
            // returned above.
            Logger.FunctionEnter(this, DisposeMethod);
            DCM3_delete_dimension_system(ds);
            disposed = true;
            Logger.FunctionLeave(this, DisposeMethod, null);
            // The journaler is closed only after FunctionLeave, so the leave record of Dispose can
            // still be written to it.
            journaler?.Dispose();
            GC.SuppressFinalize(this);
        }

        #region Biases

        /// <summary>
        /// Adds a bias to a geometry node. gn is checked as geometry or null, then mapped to its
        /// solver pointer for the call.
        /// </summary>
        public Outcome AddBias(object gn, Bias b, double d, BiasComponent bc)
        {
            Logger.FunctionEnter(this, AddBiasToGMethod, gn, b, d, bc);
            ThrowIfNot.GeometryOrNull(gn, this.Nodes);
            var o = DCM3_add_bias_to_g(ds, Nodes.PointerOf(gn), b, d, bc);
            Logger.FunctionLeave(this, AddBiasToGMethod, o, gn, b, d, bc);
            return o;
        }

        public Outcome AddBias(object obj, Bias b, double d)
        {
            Logger.FunctionEnter(this, AddBiasToVOrPMethod, obj, b, d);
            // The kind check comes first, so VariableParameterFunctions is only reached with a
            // parameter, a variable or null.
            ThrowIfNot.ParameterVariableOrNull(obj, this.Nodes);
            // A variable or a parameter: the import matching its kind is chosen.
            var o = VariableParameterFunctions(obj).AddBias(ds, Nodes.PointerOf(obj), b, d);
            Logger.FunctionLeave(this, AddBiasToVOrPMethod, o, obj, b, d);
            return o;
        }

        /// <summary>
        /// Returns the solver's count of biases on gn, with three parallel arrays giving each bias,
        /// its value and its component.
        /// </summary>
        public int EnquireBiases(object gn, out Bias[] biases, out double[] values, out BiasComponent[] components)
        {
            Logger.FunctionEnter(this, EnquireBiasesOnGMethod, gn);
            ThrowIfNot.GeometryOrNull(gn, this.Nodes);
            IntPtr uid = Nodes.PointerOf(gn);
            // Two-pass query: null buffers ask only for the count, the second call fills buffers of
            // that size.
            int count = DCM3_enquire_biases_on_g(ds, uid, 0, IntPtr.Zero, IntPtr.Zero, IntPtr.Zero);
            // Math.Max turns a negative first-pass count into zero-length buffers, and the count
            // itself is returned unchanged. For a count of 3, all three buffers get three slots,
            // and the second call may return a different count.
            using (var b = new DisposableUnmanagedArray<Bias>(Math.Max(count, 0)))
            using (var v = new DisposableUnmanagedArray<double>(Math.Max(count, 0)))
            using (var c = new DisposableUnmanagedArray<BiasComponent>(Math.Max(count, 0)))
            {
                if (count > 0)
                    count = DCM3_enquire_biases_on_g(ds, uid, count, b, v, c);
                // The buffers are converted to managed arrays here, inside the using blocks,
                // because disposing them releases the unmanaged memory they hold.
                biases = b;
                values = v;
                components = c;
            }
            Logger.FunctionLeave(this, EnquireBiasesOnGMethod, count, gn, biases, values, components);
            return count;
        }

        public int EnquireBiases(object obj, out Bias[] biases, out double[] values)
        {
            Logger.FunctionEnter(this, EnquireBiasesOnPVMethod, obj);
            ThrowIfNot.ParameterVariableOrNull(obj, this.Nodes);
            IntPtr uid = Nodes.PointerOf(obj);
            // The import is chosen once, so the counting pass and the filling pass use the same
            // parameter or variable function.
            EnquireBiasesDelegate enquire = VariableParameterFunctions(obj).EnquireBiases;
            int count = enquire(ds, uid, 0, IntPtr.Zero, IntPtr.Zero);
            using (var b = new DisposableUnmanagedArray<Bias>(Math.Max(count, 0)))
            using (var v = new DisposableUnmanagedArray<double>(Math.Max(count, 0)))
            {
                if (count > 0)
                    count = enquire(ds, uid, count, b, v);
                biases = b;
                values = v;
            }
            Logger.FunctionLeave(this, EnquireBiasesOnPVMethod, count, obj, biases, values);
            return count;
        }

        /// <summary>
        /// The two-pass pattern of RetrieveManagedListOfNodes, for the nodes that carry a bias of
        /// the given types.
        /// </summary>
        private int RetrieveManagedListOfBiasedNodes(Bias types, out object[] nodes, ListBiasedXNodes list_x_nodes)
        {
            // The first pass passes zero and null buffers, so it only returns how many nodes carry
            // a bias of these types.
            int count = list_x_nodes(ds, types, 0, IntPtr.Zero, IntPtr.Zero);
            if (count > 0)
            {
                // The buffer is built with Nodes, the map between the application's objects and
                // solver pointers. It is converted to object[] before it is disposed.
                using (var arr = new DisposableUnmanagedArray<object>(count, Nodes))
                {
                    count = list_x_nodes(ds, types, count, arr, IntPtr.Zero);
                    nodes = arr;
                }
            }
            else
            {
                // When nothing is found, or the count is negative, the caller gets an empty array
                // rather than null, and the count is returned as the solver gave it.
                nodes = new object[0];
            }
            return count;
        }

        /// <summary>
        /// ListBiasedGNodes, ListBiasedPNodes and ListBiasedVNodes differ only in the list import
        /// handed to RetrieveManagedListOfBiasedNodes.
        /// </summary>
        public int ListBiasedGNodes(Bias types, out object[] gna)
        {
            Logger.FunctionEnter(this, ListBiasedGNodesMethod, types);
            int rv = RetrieveManagedListOfBiasedNodes(types, out gna, DCM3_list_biased_g_nodes);
            Logger.FunctionLeave(this, ListBiasedGNodesMethod, rv, types, gna);
            return rv;
        }

        public int ListBiasedPNodes(Bias types, out object[] pna)
        {
            Logger.FunctionEnter(this, ListBiasedPNodesMethod, types);
            int rv = RetrieveManagedListOfBiasedNodes(types, out pna, DCM3_list_biased_p_nodes);
            Logger.FunctionLeave(this, ListBiasedPNodesMethod, rv, types, pna);
            return rv;
        }

        public int ListBiasedVNodes(Bias types, out object[] vna)
        {
            Logger.FunctionEnter(this, ListBiasedVNodesMethod, types);
            int rv = RetrieveManagedListOfBiasedNodes(types, out vna, DCM3_list_biased_v_nodes);
            Logger.FunctionLeave(this, ListBiasedVNodesMethod, rv, types, vna);
            return rv;
        }

        /// <summary>
        /// Acts on the whole dimension system for the given bias types, so no node is checked or
        /// mapped.
        /// </summary>
        public Outcome UseBias(Bias types)
        {
            Logger.FunctionEnter(this, UseBiasMethod, types);
            var o = DCM3_use_bias(ds, types);
            Logger.FunctionLeave(this, UseBiasMethod, o, types);
            return o;
        }

        /// <summary>
        /// Like UseBias, this takes only the bias types and no node.
        /// </summary>
        public Outcome RemoveAllBias(Bias types)
        {
            Logger.FunctionEnter(this, RemoveAllBiasMethod, types);
            var o = DCM3_remove_all_bias(ds, types);
            Logger.FunctionLeave(this, RemoveAllBiasMethod, o, types);
            return o;
        }

        #endregion

        #region Check, chirality and moves

        /// <summary>
        /// Checks the dimension ad between gn1 and gn2 as they stand. ad need not be a node: the
        /// solver asks its callbacks about it, so it is known to Nodes for the call only.
        /// </summary>
        public CheckResult Check(object ad, object gn1, object gn2)
        {
            Logger.FunctionEnter(this, CheckMethod, ad, gn1, gn2);
            // Only gn1 and gn2 are checked for kind; ad is not checked, because it may be a
            // dimension that Nodes does not yet hold.
            ThrowIfNot.GeometryOrNull(gn1, this.Nodes);
            ThrowIfNot.GeometryOrNull(gn2, this.Nodes);
            IntPtr adPtr = Nodes.PointerOf(ad);
            // A temporary entry is made only for a non-null ad that Nodes maps to no pointer. An
            // ad that is already known keeps its entry, and a null ad passes a zero pointer.
            bool added = ad != null && adPtr == IntPtr.Zero;
            if (added)
                adPtr = Nodes.AddDimension(ad);
            var cr = DCM3_check(ds, adPtr, Nodes.PointerOf(gn1), Nodes.PointerOf(gn2));
            // Only the entry made above is removed, so a dimension that was already in Nodes is
            // left in place.
            if (added)
                Nodes.Remove(ad);
            Logger.FunctionLeave(this, CheckMethod, cr, ad, gn1, gn2);
            return cr;
        }

        public ChiralityStatus EnquireChirality(object gn, out int n_roots, out int current_root)
        {
            Logger.FunctionEnter(this, EnquireChiralityMethod, gn);
            // Chirality accepts a node of any kind, unlike the bias calls, which require geometry.
            ThrowIfNot.NodeOrNull(gn, this.Nodes);
            var cs = DCM3_enquire_chirality(ds, Nodes.PointerOf(gn), out n_roots, out current_root);
            Logger.FunctionLeave(this, EnquireChiralityMethod, cs, gn, n_roots, current_root);
            return cs;
        }

        public ChiralityStatus ChangeChirality(object gn, out int n_roots, out int current_root)
        {
            Logger.FunctionEnter(this, ChangeChiralityMethod, gn);
            ThrowIfNot.NodeOrNull(gn, this.Nodes);
            // The root count and current root are written by the solver in the same call that
            // changes the chirality.
            var cs = DCM3_change_chirality(ds, Nodes.PointerOf(gn), out n_roots, out current_root);
            Logger.FunctionLeave(this, ChangeChiralityMethod, cs, gn, n_roots, current_root);
            return cs;
        }

        /// <summary>
        /// Unmanaged copies of the matrices, one pointer per matrix and zero for a null one; they
        /// stay valid until the copies are disposed.
        /// </summary>
        private static IntPtr[] UnmanagedMatrices(TransformMatrix?[] mats, out DisposableUnmanagedArray<double>[] copies)
        {
            // A null mats gives an empty copies array and a null pointer array. For mats {m,
            // null}, there are two copies and the pointers are {pointer to m's values, zero}.
            copies = new DisposableUnmanagedArray<double>[mats == null ? 0 : mats.Length];
            for (int i = 0; i < copies.Length; i++)
                copies[i] = new DisposableUnmanagedArray<double>(mats[i]?.ToArray());
            // The returned pointers refer to memory owned by copies, so the caller must keep
            // copies alive until the native call returns and then pass them to DisposeAll.
            return mats == null ? null : Array.ConvertAll(copies, c => (IntPtr)c);
        }

        /// <summary>
        /// Expects the non-null array that UnmanagedMatrices always gives, so an empty array simply
        /// does nothing.
        /// </summary>
        private static void DisposeAll(DisposableUnmanagedArray<double>[] copies)
        {
            foreach (var c in copies)
                c.Dispose();
        }

        public MAndEOutcome MoveAndEvaluate(object[] gn, TransformMatrix?[] mat, double[] internal_freedom,
                                            MoveEvalChange[] move_and_eval_target, MoveEvalMode mode,
                                            out MAndEOutcome[] outcome_array)
        {
            Logger.FunctionEnter(this, MoveAndEvaluateMethod3, gn, mat, internal_freedom, move_and_eval_target, mode);
            ThrowIfNot.GeometryOrNullElements(gn, this.Nodes);
            // gn is passed by ref and may be replaced by the converter, so size is read only after
            // this call.
            IntPtr[] ptrs = Converters.IntPtrArrayFromObjects(ref gn, this.Nodes);
            int size = (gn == null) ? 0 : gn.Length;
            IntPtr[] mats = UnmanagedMatrices(mat, out var copies);
            MAndEOutcome rv;
            // One outcome slot is made per node in gn, and the buffer is converted to
            // outcome_array before it is disposed.
            using (var outcomes = new DisposableUnmanagedArray<MAndEOutcome>(size))
            {
                rv = DCM3_move_and_evaluate(ds, size, ptrs, mats, internal_freedom, move_and_eval_target, mode, outcomes);
                outcome_array = outcomes;
            }
            // The matrix copies are freed only after the native call, which reads them through the
            // pointers in mats.
            DisposeAll(copies);
            Logger.FunctionLeave(this, MoveAndEvaluateMethod3, rv, gn, mat, internal_freedom, move_and_eval_target, mode,
                                 outcome_array);
            return rv;
        }

        public MAndEOutcome MoveAndEvaluate(object[] gn, TransformMatrix?[] mat, double[] internal_freedom,
                                            MoveEvalChange[] move_and_eval_target, MoveEvalMode mode)
        {
            Logger.FunctionEnter(this, MoveAndEvaluateMethod, gn, mat, internal_freedom, move_and_eval_target, mode);
            ThrowIfNot.GeometryOrNullElements(gn, this.Nodes);
            IntPtr[] ptrs = Converters.IntPtrArrayFromObjects(ref gn, this.Nodes);
            int size = (gn == null) ? 0 : gn.Length;
            IntPtr[] mats = UnmanagedMatrices(mat, out var copies);
            // Same as the overload above, except that no per-node outcome array is asked for or
            // returned.
            var rv = DCM3_move_and_evaluate(ds, size, ptrs, mats, internal_freedom, move_and_eval_target, mode);
            DisposeAll(copies);
            Logger.FunctionLeave(this, MoveAndEvaluateMethod, rv, gn, mat, internal_freedom, move_and_eval_target, mode);
            return rv;
        }

        #endregion

        #region Dynamic evaluation

        public SolveType DynamicEvaluate(object[] gn, TransformMatrix mat, out DragResult res, DragTransformation dt,
                                         DragMode mode, DragOption opt)
        {
            Logger.FunctionEnter(this, DynamicEvaluateMethod, gn, mat, dt, mode, opt);
            ThrowIfNot.GeometryOrNullElements(gn, this.Nodes);
            IntPtr[] ptrs = Converters.IntPtrArrayFromObjects(ref gn, this.Nodes);
            int size = (gn == null) ? 0 : gn.Length;
            // This overload passes its single matrix as a managed array from ToArray, so no
            // unmanaged copy is made.
            var st = DCM3_dynamic_evaluate(ds, size, ptrs, mat.ToArray(), out res, dt, mode, opt);
            Logger.FunctionLeave(this, DynamicEvaluateMethod, st, gn, mat, res, dt, mode, opt);
            return st;
        }

        public SolveType DynamicEvaluate(object[] gn, object[] gn_axes, TransformMatrix[] mat, out DragResult res,
                                         DragTransformation dt, DragMode mode, DragOption opt)
        {
            Logger.FunctionEnter(this, DynamicEvaluateMethod2, gn, gn_axes, mat, dt, mode, opt);
            ThrowIfNot.GeometryOrNullElements(gn, this.Nodes);
            ThrowIfNot.GeometryOrNullElements(gn_axes, this.Nodes);
            IntPtr[] ptrs = Converters.IntPtrArrayFromObjects(ref gn, this.Nodes);
            IntPtr[] axes = Converters.IntPtrArrayFromObjects(ref gn_axes, this.Nodes);
            // The non-nullable matrices are widened to nullable ones so UnmanagedMatrices can be
            // reused. A null mat stays null and yields a null pointer array.
            IntPtr[] mats = UnmanagedMatrices(mat == null ? null : Array.ConvertAll(mat, m => (TransformMatrix?)m),
                                              out var copies);
            // gn and gn_axes pass separate counts, each zero when its array is null.
            var st = DCM3_dynamic_evaluate2(ds, (gn == null) ? 0 : gn.Length, ptrs, (gn_axes == null) ? 0 : gn_axes.Length,
                                            axes, mats, out res, dt, mode, opt);
            DisposeAll(copies);
            Logger.FunctionLeave(this, DynamicEvaluateMethod2, st, gn, gn_axes, mat, res, dt, mode, opt);
            return st;
        }

        public SolveType DynamicEvaluate(object[] gn, object[] gn_axes, TransformMatrix?[] mat, double[] val,
                                         out DragResult res, DragTransformation[] dt, DragMode mode, DragOption opt)
        {
            Logger.FunctionEnter(this, DynamicEvaluateMethod3, gn, gn_axes, mat, val, dt, mode, opt);
            ThrowIfNot.GeometryOrNullElements(gn, this.Nodes);
            ThrowIfNot.GeometryOrNullElements(gn_axes, this.Nodes);
            IntPtr[] ptrs = Converters.IntPtrArrayFromObjects(ref gn, this.Nodes);
            IntPtr[] axes = Converters.IntPtrArrayFromObjects(ref gn_axes, this.Nodes);
            // Here a matrix element may be null, and it reaches the solver as a zero pointer.
            IntPtr[] mats = UnmanagedMatrices(mat, out var copies);
            var st = DCM3_dynamic_evaluate3(ds, (gn == null) ? 0 : gn.Length, ptrs, (gn_axes == null) ? 0 : gn_axes.Length,
                                            axes, mats, val, out res, dt, mode, opt);
            DisposeAll(copies);
            Logger.FunctionLeave(this, DynamicEvaluateMethod3, st, gn, gn_axes, mat, val, res, dt, mode, opt);
            return st;
        }

        public SolveType DynamicEvaluate(object[] gnset, object[] gn_dir, double[] delta_array,
                                         DragTransformation[] dt_array, DragOption[] opt_array, out DragResult res,
                                         DragMode mode)
        {
            Logger.FunctionEnter(this, DynamicEvaluateMethod4, gnset, gn_dir, delta_array, dt_array, opt_array, mode);
            ThrowIfNot.GeometryOrNullElements(gnset, this.Nodes);
            ThrowIfNot.GeometryOrNullElements(gn_dir, this.Nodes);
            IntPtr[] sets = Converters.IntPtrArrayFromObjects(ref gnset, this.Nodes);
            IntPtr[] dirs = Converters.IntPtrArrayFromObjects(ref gn_dir, this.Nodes);
            // Only gnset's length is passed; gn_dir and the per-drag arrays go without counts of
            // their own.
            var st = DCM3_dynamic_evaluate4(ds, (gnset == null) ? 0 : gnset.Length, sets, dirs, delta_array, dt_array,
                                            opt_array, out res, mode);
            Logger.FunctionLeave(this, DynamicEvaluateMethod4, st, gnset, gn_dir, delta_array, dt_array, opt_array, res, mode);
            return st;
        }

        public SolveType DynamicEvaluate(object[] gnset, object[] gn_ref, double[] delta_array, object[] pnode_array,
                                         double[] parameter_array, DragTransformation[] dt_array,
                                         DragOption[] opt_array, out DragResult res, DragMode mode)
        {
            Logger.FunctionEnter(this, DynamicEvaluateMethod5, gnset, gn_ref, delta_array, pnode_array, parameter_array,
                                 dt_array, opt_array, mode);
            ThrowIfNot.GeometryOrNullElements(gnset, this.Nodes);
            ThrowIfNot.GeometryOrNullElements(gn_ref, this.Nodes);
            // Each entry of pnode_array must be a parameter node or null; a null array skips this
            // check.
            if (pnode_array != null)
                foreach (var pn in pnode_array)
                    ThrowIfNot.ParameterOrNull(pn, this.Nodes);
            IntPtr[] sets = Converters.IntPtrArrayFromObjects(ref gnset, this.Nodes);
            IntPtr[] refs = Converters.IntPtrArrayFromObjects(ref gn_ref, this.Nodes);
            IntPtr[] pnodes = Converters.IntPtrArrayFromObjects(ref pnode_array, this.Nodes);
            var st = DCM3_dynamic_evaluate5(ds, (gnset == null) ? 0 : gnset.Length, sets, refs, delta_array, pnodes,
                                            parameter_array, dt_array, opt_array, out res, mode);
            Logger.FunctionLeave(this, DynamicEvaluateMethod5, st, gnset, gn_ref, delta_array, pnode_array,
                                 parameter_array, dt_array, opt_array, res, mode);
            return st;
        }

        public SolveType DynamicEvaluate(object gn, Position pt, Vector dir, out DragResult res, DragMode mode,
                                         DragOption opt)
        {
            Logger.FunctionEnter(this, DynamicEvaluateByRayMethod, gn, pt, dir, mode, opt);
            ThrowIfNot.GeometryOrNull(gn, this.Nodes);
            // The ray's point and direction are passed as managed arrays from ToArray.
            var st = DCM3_dynamic_evaluate_ray(ds, Nodes.PointerOf(gn), pt.ToArray(), dir.ToArray(), out res, mode, opt);
            Logger.FunctionLeave(this, DynamicEvaluateByRayMethod, st, gn, pt, dir, res, mode, opt);
            return st;
        }

        #endregion

        #region Settings

        /// <summary>
        /// Sets the solver's linear resolution and model size, the same pair the two-argument
        /// constructors take.
        /// </summary>
        public void SetResolution(double res_linear, double size)
        {
            Logger.FunctionEnter(this, SetResolutionMethod, res_linear, size);
            DCM3_set_resolution(ds, res_linear, size);
            Logger.FunctionLeave(this, SetResolutionMethod, null, res_linear, size);
        }

        public void GetResolution(out double res_linear, out double size)
        {
            Logger.FunctionEnter(this, GetResolutionMethod);
            // Both values are written by the solver and are only logged at leave, since they are
            // outputs.
            DCM3_get_resolution(ds, out res_linear, out size);
            Logger.FunctionLeave(this, GetResolutionMethod, null, res_linear, size);
        }

        public void SetOption(Option opt)
        {
            Logger.FunctionEnter(this, SetOptionMethod, opt);
            DCM3_set_option(ds, opt);
            Logger.FunctionLeave(this, SetOptionMethod, null, opt);
        }

        /// <summary>
        /// The integer option key and value go to the solver without any check here, and the
        /// solver's SetOptionReturn is returned as it comes.
        /// </summary>
        public SetOptionReturn SetOption(int key, int value)
        {
            Logger.FunctionEnter(this, SetOption2Method, key, value);
            var r = DCM3_set_option2(ds, key, value);
            Logger.FunctionLeave(this, SetOption2Method, r, key, value);
            return r;
        }

        public SetOptionReturn OptionState(int key, out int value)
        {
            Logger.FunctionEnter(this, OptionStateMethod, key);
            // Reads the current value for key; the return value tells whether the solver
            // recognised the key.
            var r = DCM3_option_state(ds, key, out value);
            Logger.FunctionLeave(this, OptionStateMethod, r, key, value);
            return r;
        }

        public SetOptionReturn OptionDefault(int key, out int value)
        {
            Logger.FunctionEnter(this, OptionDefaultMethod, key);
            // Reads the default value for key in the same way that OptionState reads the current
            // one.
            var r = DCM3_option_default(ds, key, out value);
            Logger.FunctionLeave(this, OptionDefaultMethod, r, key, value);
            return r;
        }

        public Outcome SetApplicationDataChecking(DataCheckingMode mode)
        {
            Logger.FunctionEnter(this, SetApplicationDataCheckingMethod, mode);
            var o = DCM3_set_application_data_checking(ds, mode);
            Logger.FunctionLeave(this, SetApplicationDataCheckingMethod, o, mode);
            return o;
        }

        #endregion

        #region Debug transmit and native journal

        public bool DebugXmit(string f_name, int p_segs)
        {
            Logger.FunctionEnter(this, DebugXmitMethod, f_name, p_segs);
            // The native integer result is turned into a bool by ToBool.
            var rv = ToBool(DCM3_debug_xmit(ds, f_name, p_segs));
            Logger.FunctionLeave(this, DebugXmitMethod, rv, f_name, p_segs);
            return rv;
        }

        public bool JournalByName(string file_name, JournalOptions options, int p_segs)
        {
            Logger.FunctionEnter(this, JournalByNameMethod, file_name, options, p_segs);
            // The solver writes its journal to the named file; the result goes through ToBool like
            // DebugXmit's.
            var rv = ToBool(DCM3_journal_by_name(ds, file_name, options, p_segs));
            Logger.FunctionLeave(this, JournalByNameMethod, rv, file_name, options, p_segs);
            return rv;
        }

        /// <summary>
        /// The solver journals through writer, which it reaches by the fwrite and fflush functions
        /// of a File; a null writer goes through the null-file import.
        /// </summary>
        public bool JournalByTextWriter(TextWriter writer, JournalOptions options, int p_segs)
        {
            Logger.FunctionEnter(this, JournalByTextWriterMethod, writer, options, p_segs);
            bool rv;
            if (writer == null)
            {
                rv = ToBool(DCM3_journal_by_ptr_null_file(ds, IntPtr.Zero, options, p_segs));
            }
            else
            {
                // The writer and the File built around it are stored in fields so they stay
                // reachable while the solver may still call them after this method returns.
                cachedJournalTextWriter = writer;
                cachedJournalFile = new File(
                    (ptr, size, count, stream) =>
                    {
                        // size times count bytes are read as ANSI text, and the checked cast
                        // throws OverflowException above int.MaxValue. For size 1 and count 40, 40
                        // characters are written.
                        int length = checked((int)(size * count));
                        writer.Write(Marshal.PtrToStringAnsi(ptr, length));
                        // Returning count reports every item as written, in the manner of fwrite.
                        return count;
                    },
                    stream =>
                    {
                        writer.Flush();
                        // Zero is fflush's success value.
                        return 0;
                    });
                rv = ToBool(DCM3_journal_by_ptr(ds, ref cachedJournalFile, options, p_segs));
            }
            Logger.FunctionLeave(this, JournalByTextWriterMethod, rv, writer, options, p_segs);
            return rv;
        }

        #endregion
    }
}
