/*
 * Wraps a native DCM3 solver handle, held in ds, with managed methods for evaluation, status and
 * geometry enquiries, plus a set of user callbacks called the frustum. Nearly every public method
 * runs the same steps: log entry, check that each node argument is of the expected kind or null
 * via ThrowIfNot, turn it into its native pointer through Nodes, call the matching DCM3_ native
 * function, then log the result together with the inputs and return it. Results of variable length
 * are read with two native calls, the first for the count and the second to fill a buffer of that
 * size. The Frustum setter registers user delegates with the native handle, and the *_internal
 * methods map a native uid back to the user's object and return the delegate's answer in native
 * arrays.
 */
using System;
using System.Linq;
using System.Runtime.InteropServices;

namespace DraveVia
{
    public partial class DCM3 : IDisposable, ILoggableProduct
    {

        /// <summary>
        /// Every element of gn must be a geometry node or null. res is filled by the native call
        /// and passed back to the caller unchanged.
        /// </summary>
        public SolveType DynamicEvaluate(object[] gn, Position pt, Vector dir, out DragResult res, DragMode mode, DragOption opt)
        {
            Logger.FunctionEnter(this, DynamicEvaluateByRayMethod2, gn, pt, dir, mode, opt);
            ThrowIfNot.GeometryOrNullElements(gn, this.Nodes);
            // gn is passed by ref, so the converter is able to replace the caller's array. The
            // count given to the native call is the length of the pointer array, not of gn.
            IntPtr[] ptrs = Converters.IntPtrArrayFromObjects(ref gn, this.Nodes);
            // pt and dir go to the native call as plain coordinate arrays built by ToArray.
            SolveType ret = DCM3_dynamic_evaluate_ray2(ds, ptrs.Length, ptrs, pt.ToArray(), dir.ToArray(), out res, mode, opt);
            Logger.FunctionLeave(this, DynamicEvaluateByRayMethod2, ret, gn, pt, dir, res, mode, opt);
            return ret;
        }

        /// <summary>
        /// Returns the native status of one geometry node. Null passes the kind check and is handed
        /// to Nodes.PointerOf as it is.
        /// </summary>
        public GNodeStatus StatusG(Object gn)
        {
            Logger.FunctionEnter(this, StatusGMethod, gn);
            ThrowIfNot.GeometryOrNull(gn, this.Nodes);
            IntPtr uid = Nodes.PointerOf(gn);
            var gs = DCM3_status_g(ds, uid);
            Logger.FunctionLeave(this, StatusGMethod, gs, gn);
            return gs;
        }

        public DNodeStatus StatusD(Object dn)
        {
            Logger.FunctionEnter(this, StatusDMethod, dn);
            ThrowIfNot.DimensionOrNull(dn, this.Nodes);
            IntPtr uid = Nodes.PointerOf(dn);
            // The local named ds hides the handle field, so the field must be written this.ds
            // here. Without this, the call would not compile.
            var ds = DCM3_status_d(this.ds, uid);
            Logger.FunctionLeave(this, StatusDMethod, ds, dn);
            return ds;
        }

        /// <summary>
        /// StatusE, StatusR, StatusV and StatusP repeat the StatusG steps, each with its own kind
        /// check. V and P return GNodeStatus, while E and R return DNodeStatus and, like StatusD,
        /// name their local ds, so they also reach the handle as this.ds.
        /// </summary>
        public GNodeStatus StatusV(Object vn)
        {
            Logger.FunctionEnter(this, StatusVMethod, vn);
            ThrowIfNot.VariableOrNull(vn, this.Nodes);
            IntPtr uid = Nodes.PointerOf(vn);
            var gs = DCM3_status_v(ds, uid);
            Logger.FunctionLeave(this, StatusVMethod, gs, vn);
            return gs;
        }

        public DNodeStatus StatusE(Object en)
        {
            Logger.FunctionEnter(this, StatusEMethod, en);
            ThrowIfNot.EquationOrNull(en, this.Nodes);
            IntPtr uid = Nodes.PointerOf(en);
            var ds = DCM3_status_e(this.ds, uid);
            Logger.FunctionLeave(this, StatusEMethod, ds, en);
            return ds;
        }

        public DNodeStatus StatusR(Object rn)
        {
            Logger.FunctionEnter(this, StatusRMethod, rn);
            ThrowIfNot.RadiusOrNull(rn, this.Nodes);
            IntPtr uid = Nodes.PointerOf(rn);
            var ds = DCM3_status_r(this.ds, uid);
            Logger.FunctionLeave(this, StatusRMethod, ds, rn);
            return ds;
        }

        public GNodeStatus StatusP(Object pn)
        {
            Logger.FunctionEnter(this, StatusPMethod, pn);
            ThrowIfNot.ParameterOrNull(pn, this.Nodes);
            IntPtr uid = Nodes.PointerOf(pn);
            var gs = DCM3_status_p(ds, uid);
            Logger.FunctionLeave(this, StatusPMethod, gs, pn);
            return gs;
        }

        public SatisfiedStatus Satisfied(Object obj, double res_linear, double size)
        {
            Logger.FunctionEnter(this, SatisfiedMethod, obj, res_linear, size);
            ThrowIfNot.DimensionRadiusEquationOrNull(obj, this.Nodes);
            IntPtr uid = Nodes.PointerOf(obj);
            // The function set is chosen from obj's kind (dimension, radius or equation), and its
            // Satisfied receives the handle, the native pointer, res_linear and size unchanged.
            var ss = DimensionRadiusEquationFunctions(obj).Satisfied(ds, uid, res_linear, size);
            Logger.FunctionLeave(this, SatisfiedMethod, ss, obj, res_linear, size);
            return ss;
        }

        public SatisfiedStatus ModelSatisfied(bool check_between_rigid, double res_linear, double size)
        {
            Logger.FunctionEnter(this, ModelSatisfiedMethod, check_between_rigid, res_linear, size);
            // The managed flag is converted to the native Logical through ToLogical before the
            // call.
            var ss = DCM3_model_satisfied(ds, ToLogical(check_between_rigid), res_linear, size);
            Logger.FunctionLeave(this, ModelSatisfiedMethod, ss, check_between_rigid, res_linear, size);
            return ss;
        }

        public ConsbalStatus ConstraintBalance(out int d_of_f, out int constraints, out int rigid_body)
        {
            Logger.FunctionEnter(this, ConstraintBalanceMethod);
            // All three counts come straight from the native call, and only the status it returns
            // is passed back as the result.
            var cs = DCM3_constraint_balance(ds, out d_of_f, out constraints, out rigid_body);
            Logger.FunctionLeave(this, ConstraintBalanceMethod, cs, d_of_f, constraints, rigid_body);
            return cs;
        }

        public UnderdefinedGStatus UnderdefinedStatus(Object gn)
        {
            Logger.FunctionEnter(this, UnderdefinedStatusMethod, gn);
            ThrowIfNot.GeometryOrNull(gn, this.Nodes);
            IntPtr uid = Nodes.PointerOf(gn);
            var ug = DCM3_underdefined_status_g(ds, uid);
            Logger.FunctionLeave(this, UnderdefinedStatusMethod, ug, gn);
            return ug;
        }

        public OverdefinedDStatus OverdefinedStatus(Object dn)
        {
            Logger.FunctionEnter(this, OverdefinedStatusMethod, dn);
            ThrowIfNot.DimensionOrNull(dn, this.Nodes);
            IntPtr uid = Nodes.PointerOf(dn);
            var d = DCM3_overdefined_status_d(ds, uid);
            Logger.FunctionLeave(this, OverdefinedStatusMethod, d, dn);
            return d;
        }

        public OverdefinedRegionsReturn OverdefinedRegions(out int n_regions)
        {
            Logger.FunctionEnter(this, OverdefinedRegionsMethod);
            // Returns the native outcome, with the region count passed back through n_regions.
            var orr = DCM3_overdefined_regions(ds, out n_regions);
            Logger.FunctionLeave(this, OverdefinedRegionsMethod, orr, n_regions);
            return orr;
        }

        public int GetOverdefinedRegion(int region, out OverdefinedRegionType od_region_type, out PieceData[] piece_data_array)
        {
            Logger.FunctionEnter(this, GetOverdefinedRegionMethod, region);
            // First pass: a zero capacity and a null buffer ask only for the number of pieces in
            // the region. od_region_type is written here too and written again by the second call.
            int ret = DCM3_get_overdefined_region(ds, region, out od_region_type, 0, IntPtr.Zero);
            // A count of zero or less skips the buffer entirely, and the caller then receives a
            // null array rather than an empty one.
            if (ret > 0)
            {
                // The unmanaged buffer holds exactly ret entries and is disposed when this block
                // ends. Every PieceData must therefore be built inside the block.
                using var piece_data_ptr_list = new DisposableUnmanagedArray<DCM3_piece_data>(ret);
                // Second pass: the same region is asked for again with capacity ret, and the
                // native side fills the buffer. For example, a first pass returning 3 leads to a
                // 3-entry buffer and three PieceData objects. The return value of this call is not
                // checked.
                DCM3_get_overdefined_region(ds, region, out od_region_type, ret, piece_data_ptr_list);
                var pcs = (DCM3_piece_data[])piece_data_ptr_list;
                // Each raw piece record is wrapped together with Nodes, so PieceData can resolve
                // its pointers to managed objects.
                piece_data_array = pcs.Select(x => new PieceData(this.Nodes, x)).ToArray();
            } else
            {
                piece_data_array = null;
            }
            Logger.FunctionLeave(this, GetOverdefinedRegionMethod, ret, region, od_region_type, piece_data_array);
            return ret;
        }

        public int GetPieces(Object id, out PieceData[] piece_data_array)
        {
            Logger.FunctionEnter(this, GetPiecesMethod, id);
            // Unlike the other enquiries, id is not looked up in Nodes. It must already be a boxed
            // IntPtr, and any other type throws before the native handle is touched.
            if (!(id is IntPtr)) throw new InvalidArgumentRALTARIOException(id);
            IntPtr uid = (IntPtr)id;
            // Uses the same count-then-fill steps as GetOverdefinedRegion: ask for the count with
            // a zero capacity, then allocate and fill when the count is positive.
            int ret = DCM3_get_pieces(ds, uid, 0, IntPtr.Zero);
            if (ret > 0)
            {
                using var piece_data_ptr_list = new DisposableUnmanagedArray<DCM3_piece_data>(ret);
                DCM3_get_pieces(ds, uid, ret, piece_data_ptr_list);
                var pcs = (DCM3_piece_data[])piece_data_ptr_list;
                piece_data_array = pcs.Select(x => new PieceData(this.Nodes, x)).ToArray();
            } else
            {
                piece_data_array = null;
            }
            Logger.FunctionLeave(this, GetPiecesMethod, ret, id, piece_data_array);
            return ret;
        }

        public DOFResultStatus UnderdefinedDOF(Object set_gn, out int n_static_free_r, out int n_inst_r, out int n_static_free_t,
            out int n_inst_t, out DOFStatus bp1_status, out Position bp1, out DOFStatus r_dir1_status, out Vector r_dir1, out DOFStatus bp2_status, out Position bp2, out DOFStatus r_dir2_status,
            out Vector r_dir2, out DOFStatus t_dir1_status, out Vector t_dir1, out DOFStatus t_dir2_status, out Vector t_dir2)
        {
            Logger.FunctionEnter(this, UnderdefinedDOFMethod, set_gn);
            ThrowIfNot.GeometryOrNull(set_gn, this.Nodes);
            IntPtr uid = Nodes.PointerOf(set_gn);
            // Six 3-element buffers receive the two positions and four direction vectors written
            // by the native call, and each is wrapped as a Position or Vector only after the call
            // returns.
            double[] t_bp1_x = new double[3];
            double[] t_bp2_x = new double[3];
            double[] t_r_dir1_x = new double[3];
            double[] t_r_dir2_x = new double[3];
            double[] t_t_dir1_x = new double[3];
            double[] t_t_dir2_x = new double[3];
            // The integer counts and the six DOFStatus values go straight to the caller's out
            // parameters, and only the coordinate data is passed through the temporary arrays.
            var dr = DCM3_underdefined_dof(ds, uid, out n_static_free_r, out n_inst_r, out n_static_free_t, out n_inst_t, out bp1_status, t_bp1_x, out r_dir1_status, t_r_dir1_x,
                out bp2_status, t_bp2_x, out r_dir2_status, t_r_dir2_x, out t_dir1_status, t_t_dir1_x, out t_dir2_status, t_t_dir2_x);
            bp1 = new Position(t_bp1_x);
            bp2 = new Position(t_bp2_x);
            r_dir1 = new Vector(t_r_dir1_x);
            r_dir2 = new Vector(t_r_dir2_x);
            t_dir1 = new Vector(t_t_dir1_x);
            t_dir2 = new Vector(t_t_dir2_x);
            Logger.FunctionLeave(this, UnderdefinedDOFMethod, dr, set_gn, n_static_free_r, n_inst_r, n_static_free_t,
            n_inst_t, bp1_status, bp1, r_dir1_status, r_dir1,
            bp2_status, bp2, r_dir2_status, r_dir2, t_dir1_status, t_dir1, t_dir2_status, t_dir2);
            return dr;
        }
        public TransformStatus Transform(Object gn, out TransformMatrix mat)
        {
            Logger.FunctionEnter(this, EnquireTransformMethod, gn);
            ThrowIfNot.GeometryOrNull(gn, this.Nodes);
            // Buffer of 16 doubles for the 4x4 transform that the native call writes before it is
            // wrapped as a TransformMatrix.
            double[] t_mat = new double[16];
            // Uses the same native call as the overload that returns offsets, and discards the two
            // offsets here. The two overloads differ only in which outputs they return and which
            // method key they log under.
            var ts = DCM3_enquire_transform2(ds, this.Nodes.PointerOf(gn), t_mat, out _, out _);
            mat = new TransformMatrix(t_mat);
            Logger.FunctionLeave(this, EnquireTransformMethod, ts, gn, mat);
            return ts;
        }

        public TransformStatus Transform(Object gn, out TransformMatrix mat, out double if1_offset, out double if2_offset)
        {
            Logger.FunctionEnter(this, EnquireTransformMethod2, gn);
            ThrowIfNot.GeometryOrNull(gn, this.Nodes);
            double[] t_mat = new double[16];
            var ts = DCM3_enquire_transform2(ds, this.Nodes.PointerOf(gn), t_mat, out if1_offset, out if2_offset);
            mat = new TransformMatrix(t_mat);
            Logger.FunctionLeave(this, EnquireTransformMethod2, ts, gn, mat, if1_offset, if2_offset);
            return ts;
        }

        public Outcome TransformGroup(Object gn, out int tr_group)
        {
            Logger.FunctionEnter(this, TransformGroupMethod, gn);
            ThrowIfNot.GeometryOrNull(gn, this.Nodes);
            // The group number is written by the native call and returned through tr_group beside
            // the outcome.
            var o = DCM3_transform_group(ds, this.Nodes.PointerOf(gn), out tr_group);
            Logger.FunctionLeave(this, TransformGroupMethod, o, gn, tr_group);
            return o;
        }

        public double Value(Object vn)
        {
            Logger.FunctionEnter(this, ValueMethod, vn);
            ThrowIfNot.VariableOrNull(vn, this.Nodes);
            IntPtr uid = Nodes.PointerOf(vn);
            var v = DCM3_enquire_value(ds, uid);
            Logger.FunctionLeave(this, ValueMethod, v, vn);
            return v;
        }

        public double PatternValue(Object gn)
        {
            Logger.FunctionEnter(this, PatternValueMethod, gn);
            ThrowIfNot.GeometryOrNull(gn, this.Nodes);
            IntPtr uid = Nodes.PointerOf(gn);
            var v = DCM3_enquire_pattern_value(ds, uid);
            Logger.FunctionLeave(this, PatternValueMethod, v, gn);
            return v;
        }

        public TransformStatus EnquirePatternTransform(Object gn, double[] mult_array, out double[] mat)
        {
            Logger.FunctionEnter(this, EnquirePatternTransformMethod, gn, mult_array);
            ThrowIfNot.GeometryOrNull(gn, this.Nodes);
            mat = new double[16];
            // A null mult_array is sent as a count of zero with a null array. Unlike Transform,
            // mat is returned as the raw 16 doubles and is not wrapped.
            int size = (mult_array == null) ? 0 : mult_array.Length;
            var ts = DCM3_enquire_pattern_transform(ds, this.Nodes.PointerOf(gn), size, mult_array, mat);
            Logger.FunctionLeave(this, EnquirePatternTransformMethod, ts, gn, mult_array, mat);
            return ts;
        }

        public void HelpPoint(Object gn, Object dn, out Position loc)
        {
            Logger.FunctionEnter(this, HelpPointMethod, gn, dn);
            ThrowIfNot.GeometryOrNull(gn, this.Nodes);
            ThrowIfNot.DimensionOrNull(dn, this.Nodes);
            double[] t_loc = new double[3];
            // Both the geometry and the dimension node are converted to pointers, and the native
            // call writes the help point into the 3-element buffer.
            DCM3_enquire_help_point(ds, this.Nodes.PointerOf(gn), this.Nodes.PointerOf(dn), t_loc);
            loc = new Position(t_loc);
            // The method returns nothing, so the leave record logs null as the result.
            Logger.FunctionLeave(this, HelpPointMethod, null, gn, dn, loc);
        }

        public double HelpParameter(Object gn, Object dn)
        {
            Logger.FunctionEnter(this, HelpParameterMethod, gn, dn);
            ThrowIfNot.GeometryOrNull(gn, this.Nodes);
            ThrowIfNot.DimensionOrNull(dn, this.Nodes);
            var p = DCM3_enquire_help_parameter(ds, this.Nodes.PointerOf(gn), this.Nodes.PointerOf(dn));
            Logger.FunctionLeave(this, HelpParameterMethod, p, gn, dn);
            return p;
        }

        public void HelpParameters(Object gn, Object dn, out double u, out double v)
        {
            Logger.FunctionEnter(this, HelpParametersMethod, gn, dn);
            ThrowIfNot.GeometryOrNull(gn, this.Nodes);
            ThrowIfNot.DimensionOrNull(dn, this.Nodes);
            // u and v are written directly by the native call, and no temporary buffer is needed.
            DCM3_enquire_help_parameters(ds, this.Nodes.PointerOf(gn), this.Nodes.PointerOf(dn), out u, out v);
            Logger.FunctionLeave(this, HelpParametersMethod, null, gn, dn, u, v);
        }

        public RigidityInfo RigidityStatus(Object gn)
        {
            Logger.FunctionEnter(this, RigidityStatusMethod, gn);
            ThrowIfNot.GeometryOrNull(gn, this.Nodes);
            var r = DCM3_rigidity_status(ds, this.Nodes.PointerOf(gn));
            Logger.FunctionLeave(this, RigidityStatusMethod, r, gn);
            return r;
        }

        public MeasuredStatus MeasuredValue(Object dn, out double value)
        {
            Logger.FunctionEnter(this, MeasuredValueMethod, dn);
            ThrowIfNot.DimensionOrNull(dn, this.Nodes);
            var ms = DCM3_measured_value(ds, this.Nodes.PointerOf(dn), out value);
            Logger.FunctionLeave(this, MeasuredValueMethod, ms, dn, value);
            return ms;
        }

        public bool GetVersion(out VersionInfo vi)
        {
            Logger.FunctionEnter(this, GetVersionMethod);
            // The native Logical is folded to bool by ToBool, so any value other than
            // Logical.False counts as success.
            var ret = ToBool(DCM3_get_version(ds, out vi));
            Logger.FunctionLeave(this, GetVersionMethod, ret, vi);
            return ret;
        }

        public SolveType NextReEvaluateType(object[] gn, EvaluateMode mode)
        {
            Logger.FunctionEnter(this, NextReEvaluateTypeMethod, gn, mode);
            ThrowIfNot.GeometryOrNullElements(gn, this.Nodes);
            IntPtr[] ptrs = Converters.IntPtrArrayFromObjects(ref gn, this.Nodes);
            // The count is read from gn after the converter has run, because the ref call may
            // replace gn. A null list gives a count of 0.
            int size = (gn == null) ? 0 : gn.Length;
            var st = DCM3_next_re_evaluate_type(ds, size, ptrs, mode);
            Logger.FunctionLeave(this, NextReEvaluateTypeMethod, st, gn, mode);
            return st;
        }

        public SolveType NextReEvaluateType(object[] gn)
        {
            // Default mode is EvaluateMode.Standard. The parameterless overload below also passes
            // a null node list, which gives a count of 0.
            return NextReEvaluateType(gn, EvaluateMode.Standard);
        }

        public SolveType NextReEvaluateType()
        {
            return NextReEvaluateType(null);
        }

        private Logical ToLogical(bool thebool)
        {
            // Maps true and false onto the two native Logical values, and no other value can be
            // produced.
            return (thebool ? Logical.True : Logical.False);
        }

        private bool ToBool(Logical theLogical)
        {
            // Compares only against Logical.False, so any other Logical value, not just
            // Logical.True, yields true.
            return (theLogical != Logical.False);
        }

        public void Evaluate(EvaluateMode mode)
        {
            Logger.FunctionEnter(this, EvaluateMethod, mode);
            // Evaluates without a node list. The overload below passes a list to the separate soft
            // native call.
            DCM3_evaluate(ds, mode);
            Logger.FunctionLeave(this, EvaluateMethod, null, mode);
        }

        public void Evaluate(object[] gn, EvaluateMode mode)
        {
            Logger.FunctionEnter(this, EvaluateSoftMethod, gn, mode);
            ThrowIfNot.GeometryOrNullElements(gn, this.Nodes);
            IntPtr[] ptrs = Converters.IntPtrArrayFromObjects(ref gn, this.Nodes);
            int size = (gn == null) ? 0 : gn.Length;
            // A null or empty list reaches the native call as size 0.
            DCM3_evaluate_soft(ds, size, ptrs, mode);
            Logger.FunctionLeave(this, EvaluateSoftMethod, null, gn, mode);
        }

        public SolveType ReEvaluate(bool status, EvaluateMode mode)
        {
            Logger.FunctionEnter(this, ReEvaluateMethod, status, mode);
            var st = DCM3_re_evaluate(ds, ToLogical(status), mode);
            Logger.FunctionLeave(this, ReEvaluateMethod, st, status, mode);
            return st;
        }

        public SolveType ReEvaluate(bool status)
        {
            return ReEvaluate(status, EvaluateMode.Standard);
        }

        /// <summary>
        /// ReEvaluate() resolves to ReEvaluate(false), then to ReEvaluate(false,
        /// EvaluateMode.Standard), so the defaults are a false status flag and Standard mode.
        /// </summary>
        public SolveType ReEvaluate()
        {
            return ReEvaluate(false);
        }

        public SolveType ReEvaluate(object[] gn, bool status, EvaluateMode mode)
        {
            Logger.FunctionEnter(this, ReEvaluateSoftMethod, gn, status, mode);
            ThrowIfNot.GeometryOrNullElements(gn, this.Nodes);
            IntPtr[] ptrs = Converters.IntPtrArrayFromObjects(ref gn, this.Nodes);
            int size = (gn == null) ? 0 : gn.Length;
            // Calls the soft variant with the node pointers, their count and the status flag
            // converted to Logical.
            var st = DCM3_re_evaluate_soft(ds, size, ptrs, ToLogical(status), mode);
            Logger.FunctionLeave(this, ReEvaluateSoftMethod, st, gn, status, mode);
            return st;
        }

        public SolveType ReEvaluate(object[] gn, bool status)
        {
            return ReEvaluate(gn, status, EvaluateMode.Standard);
        }

        public SolveType ReEvaluate(object[] gn)
        {
            // The list overloads chain the same way: a false status flag, then Standard mode.
            return ReEvaluate(gn, false);
        }

        public void Reset()
        {
            Logger.FunctionEnter(this, ResetMethod);
            // The native reset is called with the handle only, and its result is not returned.
            DCM3_reset(ds);
            Logger.FunctionLeave(this, ResetMethod, null);
        }

        #region Frustum

        /// <summary>
        /// The public wrapper only adds logging around InternalFrustum. All storage and native
        /// registration happen in that private property.
        /// </summary>
        public FrustumDelegates Frustum
        {
            get
            {
                Logger.FunctionEnter(this, GetFrustumMethod);
                var fd = InternalFrustum;
                Logger.FunctionLeave(this, GetFrustumMethod, fd);
                return fd;
            }
            set
            {
                Logger.FunctionEnter(this, SetFrustumMethod, value);
                InternalFrustum = value;
                Logger.FunctionLeave(this, SetFrustumMethod, null, value);
            }
        }

        private FrustumDelegates InternalFrustum
        {
            get
            {
                // Returns a new FrustumDelegates built from the stored field rather than the field
                // itself.
                return new FrustumDelegates(fFrustumDelegates);
            }
            set
            {
                // The stored set is rebuilt from value before the native adapter is made from it,
                // because the adapter takes the field by ref and this order must be kept.
                fFrustumDelegates = new FrustumDelegates(value);
                // The adapter is kept in a field alongside the user set, so both stay held by this
                // instance after registration.
                fInternalDelegates = new InternalFrustumDelegates(ref fFrustumDelegates, this);
                // Registration with the native handle happens only after both fields are set. A
                // Logical.False reply means the native side refused the set.
                if (DCM3_register_frustum_functions(ds, ref fInternalDelegates) == Logical.False)
                {
                    // On refusal both fields are reset to empty instances before the exception, so
                    // the instance does not keep a set that was never registered.
                    fFrustumDelegates = new FrustumDelegates();
                    fInternalDelegates = new InternalFrustumDelegates();
                    throw new RALTARIOException();
                }
            }
        }


        internal GType g_identify_internal(IntPtr uid)
        {
            Logger.FrustumFunctionEnter(this, GIdentifyMethod);
            // Each *_internal method starts the same way: the native uid is mapped back to the
            // caller's node object through Nodes.ObjectOf before any user delegate runs.
            Object gn = this.Nodes.ObjectOf(uid);
            Logger.FrustumFunctionCall(this, GIdentifyMethod, gn);
            // The user's GIdentify delegate decides the geometry type, and its answer is returned
            // unchanged apart from the log records around it.
            var g = fFrustumDelegates.GIdentify(gn);
            Logger.FrustumFunctionLeave(this, GIdentifyMethod, g, gn);
            return g;
        }
        internal void point_point_internal([Out, MarshalAs(UnmanagedType.LPArray, SizeConst = 3)] double[] pt, IntPtr uid)
        {
            Logger.FrustumFunctionEnter(this, PointPointMethod);
            Object pn = this.Nodes.ObjectOf(uid);
            Logger.FrustumFunctionCall(this, PointPointMethod, pn);
            Position position;
            fFrustumDelegates.PointPoint(out position, pn);
            // Exactly three components are copied into the array supplied by the native side,
            // which is marshaled as a 3-element array. The vector and position callbacks below
            // fill their output the same way.
            Array.Copy(position.ToArray(), pt, 3);
            Logger.FrustumFunctionLeave(this, PointPointMethod, null, position, pn);
        }
        internal void line_point_internal([Out, MarshalAs(UnmanagedType.LPArray, SizeConst = 3)] double[] pt, IntPtr uid)
        {
            Logger.FrustumFunctionEnter(this, LinePointMethod);
            Position position;
            Object ln = this.Nodes.ObjectOf(uid);
            Logger.FrustumFunctionCall(this, LinePointMethod, ln);
            fFrustumDelegates.LinePoint(out position, ln);
            Array.Copy(position.ToArray(), pt, 3);
            Logger.FrustumFunctionLeave(this, LinePointMethod, null, position, ln);
        }
        internal void line_direction_internal([Out, MarshalAs(UnmanagedType.LPArray, SizeConst = 3)] double[] dir, IntPtr uid)
        {
            Logger.FrustumFunctionEnter(this, LineDirectionMethod);
            Vector vector;
            Object ln = this.Nodes.ObjectOf(uid);
            Logger.FrustumFunctionCall(this, LineDirectionMethod, ln);
            fFrustumDelegates.LineDirection(out vector, ln);
            Array.Copy(vector.ToArray(), dir, 3);
            Logger.FrustumFunctionLeave(this, LineDirectionMethod, null, vector, ln);
        }
        internal void circle_center_internal([Out, MarshalAs(UnmanagedType.LPArray, SizeConst = 3)] double[] pt, IntPtr uid)
        {
            Logger.FrustumFunctionEnter(this, CircleCenterMethod);
            Position position;
            Object cn = this.Nodes.ObjectOf(uid);
            Logger.FrustumFunctionCall(this, CircleCenterMethod, cn);
            fFrustumDelegates.CircleCenter(out position, cn);
            Array.Copy(position.ToArray(), pt, 3);
            Logger.FrustumFunctionLeave(this, CircleCenterMethod, null, position, cn);
        }
        internal void circle_axis_internal([Out, MarshalAs(UnmanagedType.LPArray, SizeConst = 3)] double[] ax, IntPtr uid)
        {
            Logger.FrustumFunctionEnter(this, CircleAxisMethod);
            Vector vector;
            Object cn = this.Nodes.ObjectOf(uid);
            Logger.FrustumFunctionCall(this, CircleAxisMethod, cn);
            fFrustumDelegates.CircleAxis(out vector, cn);
            Array.Copy(vector.ToArray(), ax, 3);
            Logger.FrustumFunctionLeave(this, CircleAxisMethod, null, vector, cn);
        }
        /// <summary>
        /// The radius callbacks for circle, cylinder and sphere return the delegate's double
        /// directly, so they need no output array.
        /// </summary>
        internal double circle_radius_internal(IntPtr uid)
        {
            Logger.FrustumFunctionEnter(this, CircleRadiusMethod);
            Object cn = this.Nodes.ObjectOf(uid);
            Logger.FrustumFunctionCall(this, CircleRadiusMethod, cn);
            var radius = fFrustumDelegates.CircleRadius(cn);
            Logger.FrustumFunctionLeave(this, CircleRadiusMethod, radius, cn);
            return radius;
        }
        internal void plane_normal_internal([Out, MarshalAs(UnmanagedType.LPArray, SizeConst = 3)] double[] dir, IntPtr uid)
        {
            Logger.FrustumFunctionEnter(this, PlaneNormalMethod);
            Vector normal;
            Object pn = this.Nodes.ObjectOf(uid);
            Logger.FrustumFunctionCall(this, PlaneNormalMethod, pn);
            // The plane normal comes from the user's PlaneNormal delegate and is copied out as a
            // 3-component direction, like the line and axis callbacks.
            fFrustumDelegates.PlaneNormal(out normal, pn);
            Array.Copy(normal.ToArray(), dir, 3);
            Logger.FrustumFunctionLeave(this, PlaneNormalMethod, null, normal, pn);
        }
        internal void plane_point_internal([Out, MarshalAs(UnmanagedType.LPArray, SizeConst = 3)] double[] pt, IntPtr uid)
        {
            Logger.FrustumFunctionEnter(this, PlanePointMethod);
            Position position;
            Object pn = this.Nodes.ObjectOf(uid);
            Logger.FrustumFunctionCall(this, PlanePointMethod, pn);
            fFrustumDelegates.PlanePoint(out position, pn);
            Array.Copy(position.ToArray(), pt, 3);
            Logger.FrustumFunctionLeave(this, PlanePointMethod, null, position, pn);
        }
        internal void cylinder_center_internal([Out, MarshalAs(UnmanagedType.LPArray, SizeConst = 3)] double[] pt, IntPtr uid)
        {
            Logger.FrustumFunctionEnter(this, CylinderCenterMethod);
            Position position;
            Object cn = this.Nodes.ObjectOf(uid);
            Logger.FrustumFunctionCall(this, CylinderCenterMethod, cn);
            fFrustumDelegates.CylinderCenter(out position, cn);
            Array.Copy(position.ToArray(), pt, 3);
            Logger.FrustumFunctionLeave(this, CylinderCenterMethod, null, position, cn);
        }
        internal void cylinder_axis_internal([Out, MarshalAs(UnmanagedType.LPArray, SizeConst = 3)] double[] ax, IntPtr uid)
        {
            Logger.FrustumFunctionEnter(this, CylinderAxisMethod);
            Vector axis;
            Object cn = this.Nodes.ObjectOf(uid);
            Logger.FrustumFunctionCall(this, CylinderAxisMethod, cn);
            fFrustumDelegates.CylinderAxis(out axis, cn);
            Array.Copy(axis.ToArray(), ax, 3);
            Logger.FrustumFunctionLeave(this, CylinderAxisMethod, null, axis, cn);
        }
        internal double cylinder_radius_internal(IntPtr uid)
        {
            Logger.FrustumFunctionEnter(this, CylinderRadiusMethod);
            Object cn = this.Nodes.ObjectOf(uid);
            Logger.FrustumFunctionCall(this, CylinderRadiusMethod, cn);
            var radius = fFrustumDelegates.CylinderRadius(cn);
            Logger.FrustumFunctionLeave(this, CylinderRadiusMethod, radius, cn);
            return radius;
        }
        internal void sphere_center_internal([Out, MarshalAs(UnmanagedType.LPArray, SizeConst = 3)] double[] pt, IntPtr uid)
        {
            Logger.FrustumFunctionEnter(this, SphereCenterMethod);
            Position position;
            Object sn = this.Nodes.ObjectOf(uid);
            Logger.FrustumFunctionCall(this, SphereCenterMethod, sn);
            fFrustumDelegates.SphereCenter(out position, sn);
            Array.Copy(position.ToArray(), pt, 3);
            Logger.FrustumFunctionLeave(this, SphereCenterMethod, null, position, sn);
        }
        internal double sphere_radius_internal(IntPtr uid)
        {
            Logger.FrustumFunctionEnter(this, SphereRadiusMethod);
            Object sn = this.Nodes.ObjectOf(uid);
            Logger.FrustumFunctionCall(this, SphereRadiusMethod, sn);
            var radius = fFrustumDelegates.SphereRadius(sn);
            Logger.FrustumFunctionLeave(this, SphereRadiusMethod, radius, sn);
            return radius;
        }
        #endregion

    }
}
