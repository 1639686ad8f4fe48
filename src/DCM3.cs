/*
 * Declares the native entry points through which the DCM3 partial class drives a 3D solver held in
 * an unmanaged library. A Container value comes from DCM3_new_dimension_system or
 * DCM3_new_dimension_system2, and every other call here takes it as its first argument until
 * DCM3_delete_dimension_system releases it. Nodes are added with the DCM3_add_* calls, which
 * return IntPtr handles; those handles are passed back to the status, label, list, erase,
 * evaluation and enquiry calls. Results come back through out parameters, caller-allocated arrays
 * and raw buffers whose sizes the caller must get right, because the marshaller passes no array
 * lengths.
 */
using System;
using System.IO;
using System.Runtime.InteropServices;
using System.Security;
using System.Management;

namespace DraveVia
{
    /// <summary>
    /// This class represents a 3 dimensional DCM
    /// </summary>
    public partial class DCM3 : System.IDisposable, ILoggableProduct
    {
        /// <summary>
        /// Every DllImport attribute in the class reads this constant; attribute arguments must be
        /// compile-time constants, so it cannot be a readonly field. The library is loaded by this
        /// name on the first call to any extern, and a missing file surfaces then as a
        /// DllNotFoundException.
        /// </summary>
        internal const string dllname = "dcu3d56.dll";

        /// <summary>
        /// Handle to the native system, created by DCM3_new_dimension_system or
        /// DCM3_new_dimension_system2. It is passed by value, so no native call here can change the
        /// field itself. Being internal, other types in the assembly can pass it straight to the
        /// internal pointer-change externs.
        /// </summary>
        internal Container ds;



        /// <summary>
        /// The application delegates.
        /// </summary>
        private FrustumDelegates fFrustumDelegates;
        /// <summary>
        /// Same type that DCM3_register_frustum_functions receives by ref. Delegates handed to
        /// native code as function pointers must stay reachable from managed code for as long as
        /// native code may call them; a field of a live instance keeps them reachable.
        /// </summary>
        private InternalFrustumDelegates fInternalDelegates;

        /// <summary>
        /// Holds a value of the File type that DCM3_journal_by_ptr takes by ref. A by-ref argument
        /// gives native code the address of the caller's storage, so anything the call writes lands
        /// in the variable that was passed.
        /// </summary>
        private File cachedJournalFile;
        /// <summary>
        /// A System.IO TextWriter kept per instance next to the cached File value.
        /// </summary>
        private TextWriter cachedJournalTextWriter;

        /*****************************
         * Native DLL function calls *
         *****************************/

        #region P/Invokes

        // ----------------------- set bias functions    -----------------------

        [DllImport(dllname, CharSet = CharSet.Ansi, CallingConvention = CallingConvention.Cdecl)]
        static extern Outcome DCM3_add_bias_to_g (Container ds, IntPtr gn, Bias b, double d, BiasComponent bc);

        /// <summary>
        /// Unlike the g-node call above, this takes no BiasComponent, so a bias on a p node is set
        /// by type and value alone.
        /// </summary>
        [DllImport(dllname, CharSet = CharSet.Ansi, CallingConvention = CallingConvention.Cdecl)]
        static extern Outcome DCM3_add_bias_to_p (Container ds, IntPtr pn, Bias b, double d);

        // no interface: changing bias of V nodes is a bit dubious
        [DllImport (dllname, CharSet=CharSet.Ansi, CallingConvention=CallingConvention.Cdecl)]
        static extern Outcome DCM3_add_bias_to_v (Container ds, IntPtr vn, Bias b, double d);


        // ---------------------- enquire biases functions ----------------------

        [DllImport(dllname, CharSet = CharSet.Ansi, CallingConvention = CallingConvention.Cdecl)]
        static extern int DCM3_enquire_biases_on_g (Container ds, IntPtr gnode, int size, IntPtr biases, IntPtr values, IntPtr components);

        /// <summary>
        /// Matches the g-node enquiry but has no components buffer. biases and values are raw
        /// pointers, so only size tells native code their capacity, and each buffer must hold at
        /// least size entries of its element type.
        /// </summary>
        [DllImport(dllname, CharSet = CharSet.Ansi, CallingConvention = CallingConvention.Cdecl)]
        static extern int DCM3_enquire_biases_on_p (Container ds, IntPtr gnode, int size, IntPtr biases, IntPtr values);

        // no interface: as above
        [DllImport (dllname, CharSet=CharSet.Ansi, CallingConvention=CallingConvention.Cdecl)]
        static extern int DCM3_enquire_biases_on_v (Container ds, IntPtr gnode, int size, IntPtr biases, IntPtr values);


        // ---------------------- list biased nodes functions -------------------

        // no interface
        [DllImport (dllname, CharSet=CharSet.Ansi, CallingConvention=CallingConvention.Cdecl)]
        static extern int DCM3_list_biased_g_nodes (Container ds, Bias types, int ng, IntPtr gna, IntPtr aga);

        /// <summary>
        /// Returns an int and fills pna and apa. The np count is the only capacity the native side
        /// sees, so both buffers need np pointer-sized slots. For example, np = 10 in a 64-bit
        /// process needs 80 bytes each.
        /// </summary>
        [DllImport(dllname, CharSet = CharSet.Ansi, CallingConvention = CallingConvention.Cdecl)]
        static extern int DCM3_list_biased_p_nodes (Container ds, Bias types, int np, IntPtr pna, IntPtr apa);

        // no interface
        [DllImport (dllname, CharSet=CharSet.Ansi, CallingConvention=CallingConvention.Cdecl)]
        static extern int DCM3_list_biased_v_nodes (Container ds, Bias types, int nv, IntPtr vna, IntPtr ava);


        // ---------------------- on/off and remove functions -------------------

        // This makes sure that biases are active
        [DllImport(dllname, CharSet = CharSet.Ansi, CallingConvention = CallingConvention.Cdecl)]
        static extern Outcome DCM3_use_bias(Container ds, Bias types);

        // This call removes any bias of the type specified
        [DllImport(dllname, CharSet = CharSet.Ansi, CallingConvention = CallingConvention.Cdecl)]
        static extern Outcome DCM3_remove_all_bias(Container ds, Bias types);


        // -------------------------- changing pointers -------------------------

        [DllImport(dllname, EntryPoint = "DCM3_change_g_pointer", CharSet = CharSet.Ansi, CallingConvention = CallingConvention.Cdecl)]
        internal static extern void ChangeGPtr(Container ds, IntPtr CONPtr, IntPtr AppPtr);

        /// <summary>
        /// Binds to DCM3_change_constraint_pointer. This and ChangeGPtr are internal, while the
        /// other externs carry no modifier and are private, so only these two can be called from
        /// outside the class.
        /// </summary>
        [DllImport(dllname, EntryPoint = "DCM3_change_constraint_pointer", CharSet = CharSet.Ansi, CallingConvention = CallingConvention.Cdecl)]
        internal static extern void ChangeConstraintPtr(Container ds, IntPtr CONPtr, IntPtr AppPtr);


        // --------------------- check for geometry positions -------------------

        [DllImport(dllname, CharSet = CharSet.Ansi, CallingConvention = CallingConvention.Cdecl)]
        static extern CheckResult DCM3_check(Container ds, IntPtr ad, IntPtr gn1, IntPtr gn2);


        // ------------------------ move and evaluate ---------------------------

        [DllImport (dllname, EntryPoint="DCM3_move_and_evaluate3", CharSet=CharSet.Ansi, CallingConvention=CallingConvention.Cdecl)]
        static extern MAndEOutcome DCM3_move_and_evaluate (Container ds, int n_geom, IntPtr[] gn, IntPtr[] mat, double[] internal_freedom, MoveEvalChange[] move_and_eval_target, MoveEvalMode mode, IntPtr outcome_array);

        /// <summary>
        /// Shares its managed name with the overload above but binds to the "2" entry point. C#
        /// picks the overload by argument count: eight arguments, including outcome_array, reach
        /// DCM3_move_and_evaluate3, and seven reach DCM3_move_and_evaluate2. MoveEvalChange[] is an
        /// enum array, so it is blittable and is pinned rather than copied.
        /// </summary>
        [DllImport (dllname, EntryPoint="DCM3_move_and_evaluate2", CharSet=CharSet.Ansi, CallingConvention=CallingConvention.Cdecl)]
        static extern MAndEOutcome DCM3_move_and_evaluate (Container ds, int n_geom, IntPtr[] gn, IntPtr[] mat, double[] internal_freedom, MoveEvalChange[] move_and_eval_target, MoveEvalMode mode);

        // -------------------- chirality enquiry and change --------------------

        [DllImport (dllname, CharSet=CharSet.Ansi, CallingConvention=CallingConvention.Cdecl)]
        static extern ChiralityStatus DCM3_enquire_chirality (Container ds, IntPtr gn, out int n_roots, out int current_root);

        /// <summary>
        /// Same signature as the enquiry above. Both report n_roots and current_root through out
        /// ints that the marshaller maps to pointers to the caller's locals; the status value is
        /// the only other result.
        /// </summary>
        [DllImport(dllname, CharSet = CharSet.Ansi, CallingConvention = CallingConvention.Cdecl)]
        static extern ChiralityStatus DCM3_change_chirality (Container ds, IntPtr gn, out int n_roots, out int current_root);


        // ------------------------- initialisation/destruction -----------------

        [DllImport(dllname, CharSet = CharSet.Ansi, CallingConvention = CallingConvention.Cdecl)]
        static extern Container DCM3_new_dimension_system(IntPtr ap);

        /// <summary>
        /// Creates the system and supplies res_linear and size in one step, the same pair
        /// DCM3_set_resolution takes later. The returned Container is the handle every other call
        /// here needs.
        /// </summary>
        [DllImport(dllname, CharSet = CharSet.Ansi, CallingConvention = CallingConvention.Cdecl)]
        static extern Container DCM3_new_dimension_system2(IntPtr ap, double res_linear, double size);


        /// <summary>
        /// The Container is passed by value, so ds still holds the old value after this call.
        /// Nothing here stops a later call from passing that released handle back to native code,
        /// so this must come after every other use of it.
        /// </summary>
        [DllImport(dllname, CharSet = CharSet.Ansi, CallingConvention = CallingConvention.Cdecl)]
        static extern void DCM3_delete_dimension_system (Container ds);

        /// <summary>
        /// Takes the same res_linear and size pair as DCM3_new_dimension_system2 and the satisfied
        /// enquiries, and replaces the values on an existing system.
        /// </summary>
        [DllImport(dllname, CharSet = CharSet.Ansi, CallingConvention = CallingConvention.Cdecl)]
        static extern void DCM3_set_resolution (Container ds, double res_linear, double size);

        /// <summary>
        /// Reads back the pair written by DCM3_set_resolution or DCM3_new_dimension_system2 through
        /// two out doubles.
        /// </summary>
        [DllImport(dllname, CharSet = CharSet.Ansi, CallingConvention = CallingConvention.Cdecl)]
        static extern void DCM3_get_resolution(Container ds, out double res_linear, out double size);

        /// <summary>
        /// Takes a typed Option and returns nothing, so no result can be checked. The option2,
        /// option_state and option_default calls below use int keys and report a SetOptionReturn
        /// instead.
        /// </summary>
        [DllImport(dllname, CharSet = CharSet.Ansi, CallingConvention = CallingConvention.Cdecl)]
        static extern void DCM3_set_option(Container ds, Option opt);

        /// <summary>
        /// Key and value travel as plain ints, so any enum the caller uses must be cast. The
        /// SetOptionReturn result is the only sign of whether the key was taken.
        /// </summary>
        [DllImport(dllname, CharSet = CharSet.Ansi, CallingConvention = CallingConvention.Cdecl)]
        static extern SetOptionReturn DCM3_set_option2(Container ds, int key, int value);

        /// <summary>
        /// Reads the current value for key into an out int. The SetOptionReturn should be checked
        /// before trusting that value.
        /// </summary>
        [DllImport(dllname, CharSet = CharSet.Ansi, CallingConvention = CallingConvention.Cdecl)]
        static extern SetOptionReturn DCM3_option_state(Container ds, int key, out int value);

        /// <summary>
        /// Same shape as DCM3_option_state, but the out value is the option's default rather than
        /// its current setting.
        /// </summary>
        [DllImport(dllname, CharSet = CharSet.Ansi, CallingConvention = CallingConvention.Cdecl)]
        static extern SetOptionReturn DCM3_option_default(Container ds, int key, out int value);

        /// <summary>
        /// CharSet.Ansi converts f_name to a char* in the system ANSI code page, so characters
        /// outside that page do not reach native code unchanged.
        /// </summary>
        [DllImport(dllname, CharSet = CharSet.Ansi, CallingConvention = CallingConvention.Cdecl)]
        static extern Logical DCM3_debug_xmit(Container ds, string f_name, int p_segs);

        /// <summary>
        /// Names the journal target by an ANSI-marshalled string, which carries the same code-page
        /// limit as DCM3_debug_xmit.
        /// </summary>
        [DllImport(dllname, CharSet = CharSet.Ansi, CallingConvention = CallingConvention.Cdecl)]
        static extern Logical DCM3_journal_by_name(Container ds, string file_name, JournalOptions options, int p_segs);

        /// <summary>
        /// Passes a File value by ref, so native code gets its address. A ref parameter cannot be
        /// null, which is why the next declaration exists.
        /// </summary>
        [DllImport (dllname, CharSet=CharSet.Ansi, CallingConvention=CallingConvention.Cdecl)]
        static extern Logical DCM3_journal_by_ptr (Container ds, ref File fp, JournalOptions options, int p_segs);

        /// <summary>
        /// Binds to the same native DCM3_journal_by_ptr, but with an IntPtr where the previous
        /// overload has ref File. This lets IntPtr.Zero be passed as the file pointer, which a ref
        /// parameter cannot express.
        /// </summary>
        [DllImport(dllname, EntryPoint = "DCM3_journal_by_ptr", CharSet = CharSet.Ansi, CallingConvention = CallingConvention.Cdecl)]
        static extern Logical DCM3_journal_by_ptr_null_file (Container ds, IntPtr fp, JournalOptions options, int p_segs);

        // --------------------- Data checking ----------------------------------

        [DllImport(dllname, CharSet = CharSet.Ansi, CallingConvention = CallingConvention.Cdecl)]
        static extern Outcome DCM3_set_application_data_checking(Container ds, DataCheckingMode mode);


        // --------------------- dynamic evaluation -----------------------------

        [DllImport(dllname, CharSet = CharSet.Ansi, CallingConvention = CallingConvention.Cdecl)]
        static extern SolveType DCM3_dynamic_evaluate(Container ds, int n_geom, IntPtr[] gn, double[] mat, out DragResult res, DragTransformation dt,  DragMode mode, DragOption opt);

        /// <summary>
        /// Unlike DCM3_dynamic_evaluate, mat is an IntPtr[], so each element is a pointer to
        /// caller-owned memory that must stay valid for the whole call. Only the array itself is
        /// pinned, not what its entries point to. n_axes is the sole count given for gn_axes.
        /// </summary>
        [DllImport(dllname, CharSet = CharSet.Ansi, CallingConvention = CallingConvention.Cdecl)]
        static extern SolveType DCM3_dynamic_evaluate2(Container ds, int n_geom, IntPtr[] gn, int n_axes, IntPtr[] gn_axes, IntPtr[] mat, out DragResult res, DragTransformation dt, DragMode mode, DragOption opt);

        /// <summary>
        /// Takes the drag transformations as an array plus a val array. Arrays go across as bare
        /// pointers with no length, so n_geom and n_axes are the only sizes native code can use.
        /// </summary>
        [DllImport(dllname, CharSet = CharSet.Ansi, CallingConvention = CallingConvention.Cdecl)]
        static extern SolveType DCM3_dynamic_evaluate3(Container ds, int n_geom, IntPtr[] gn, int n_axes, IntPtr[] gn_axes, IntPtr[] mat, double[] val, out DragResult res, DragTransformation[] dt, DragMode mode, DragOption opt);

        /// <summary>
        /// Moves the per-call DragOption into opt_array, and res comes after the arrays here. With
        /// n_geom = 3, every array indexed by geometry must hold at least three entries, because
        /// the marshaller checks none of them.
        /// </summary>
        [DllImport(dllname, CharSet = CharSet.Ansi, CallingConvention = CallingConvention.Cdecl)]
        static extern SolveType DCM3_dynamic_evaluate4(Container ds, int n_geom, IntPtr[] gnset, IntPtr[] gn_dir, double[] delta_array, DragTransformation[] dt_array, DragOption[] opt_array, out DragResult res, DragMode mode);

        /// <summary>
        /// Extends variant 4 with pnode_array and parameter_array. All of these are blittable
        /// arrays (IntPtr, double or enum), so they are pinned, not copied, and native writes into
        /// them are visible to the caller afterwards.
        /// </summary>
        [DllImport(dllname, CharSet = CharSet.Ansi, CallingConvention = CallingConvention.Cdecl)]
        static extern SolveType DCM3_dynamic_evaluate5(Container ds, int n_geom, IntPtr[] gnset, IntPtr[] gn_ref, double[] delta_array, IntPtr[] pnode_array, double[] parameter_array, DragTransformation[] dt_array, DragOption[] opt_array, out DragResult res, DragMode mode);

        /// <summary>
        /// pt and dir are double arrays pinned for the call. This variant acts on a single gn,
        /// while DCM3_dynamic_evaluate_ray2 takes ng handles.
        /// </summary>
        [DllImport(dllname, CharSet = CharSet.Ansi, CallingConvention = CallingConvention.Cdecl)]
        static extern SolveType DCM3_dynamic_evaluate_ray(Container ds, IntPtr gn, double[] pt, double[] dir, out DragResult res, DragMode mode, DragOption opt);

        /// <summary>
        /// Multi-handle form of the ray drag. ng is the only length native code receives for gn.
        /// </summary>
        [DllImport(dllname, CharSet = CharSet.Ansi, CallingConvention = CallingConvention.Cdecl)]
        static extern SolveType DCM3_dynamic_evaluate_ray2(Container ds, int ng, IntPtr[] gn, double[] pt, double[] dir, out DragResult res, DragMode mode, DragOption opt);

        // --------------------- status enquiries -------------------------------

        [DllImport(dllname, CharSet = CharSet.Ansi, CallingConvention = CallingConvention.Cdecl)]
        static extern GNodeStatus DCM3_status_g(Container ds, IntPtr gn);

        /// <summary>
        /// The d, e and r status calls return DNodeStatus, while the g, v and p calls return
        /// GNodeStatus.
        /// </summary>
        [DllImport(dllname, CharSet = CharSet.Ansi, CallingConvention = CallingConvention.Cdecl)]
        static extern DNodeStatus DCM3_status_d(Container ds, IntPtr dn);

        /// <summary>
        /// Returns the same GNodeStatus type as DCM3_status_g, although it takes a v-node handle.
        /// </summary>
        [DllImport(dllname, CharSet = CharSet.Ansi, CallingConvention = CallingConvention.Cdecl)]
        static extern GNodeStatus DCM3_status_v(Container ds, IntPtr vn);
                                                       
        /// <summary>
        /// Shares DNodeStatus with DCM3_status_d and DCM3_status_r.
        /// </summary>
        [DllImport(dllname, CharSet = CharSet.Ansi, CallingConvention = CallingConvention.Cdecl)]
        static extern DNodeStatus DCM3_status_e(Container ds, IntPtr en);

        /// <summary>
        /// Shares DNodeStatus with DCM3_status_d and DCM3_status_e.
        /// </summary>
        [DllImport(dllname, CharSet = CharSet.Ansi, CallingConvention = CallingConvention.Cdecl)]
        static extern DNodeStatus DCM3_status_r(Container ds, IntPtr rn);

        /// <summary>
        /// Returns GNodeStatus for a p-node handle, the same type as DCM3_status_g.
        /// </summary>
        [DllImport (dllname, CharSet=CharSet.Ansi, CallingConvention=CallingConvention.Cdecl)]
        static extern GNodeStatus DCM3_status_p(Container ds, IntPtr pn);

        // ----------------------satisfied enquiries -----------------------------

        [DllImport(dllname, CharSet = CharSet.Ansi, CallingConvention = CallingConvention.Cdecl)]
        static extern SatisfiedStatus DCM3_satisfied_d(Container ds, IntPtr dn, double res_linear, double size);

        /// <summary>
        /// Takes res_linear and size on each call, so a check can use a resolution other than the
        /// one stored by DCM3_set_resolution.
        /// </summary>
        [DllImport(dllname, CharSet = CharSet.Ansi, CallingConvention = CallingConvention.Cdecl)]
        static extern SatisfiedStatus DCM3_satisfied_r(Container ds, IntPtr rn, double res_linear, double size);
                                    
        /// <summary>
        /// Same per-call resolution arguments as the d and r checks.
        /// </summary>
        [DllImport(dllname, CharSet = CharSet.Ansi, CallingConvention = CallingConvention.Cdecl)]
        static extern SatisfiedStatus DCM3_satisfied_e(Container ds, IntPtr en, double res_linear, double size);
                                    
        /// <summary>
        /// Whole-model form of the satisfied checks. check_between_rigid is passed as the library's
        /// own Logical type, not as a C# bool.
        /// </summary>
        [DllImport(dllname, CharSet = CharSet.Ansi, CallingConvention = CallingConvention.Cdecl)]
        static extern SatisfiedStatus DCM3_model_satisfied(Container ds, Logical check_between_rigid, double res_linear, double size);


        // ---------------------- constraint balance -----------------------------

        [DllImport(dllname, CharSet = CharSet.Ansi, CallingConvention = CallingConvention.Cdecl)]
        static extern ConsbalStatus DCM3_constraint_balance(Container ds, out int d_of_f, out int constraints, out int rigid_body);

        // ----------------------- underdefineds ---------------------------------
        [DllImport (dllname, CharSet=CharSet.Ansi, CallingConvention=CallingConvention.Cdecl)]
        static extern UnderdefinedGStatus DCM3_underdefined_status_g (Container ds, IntPtr gn);

        // no interface
        [DllImport (dllname, CharSet=CharSet.Ansi, CallingConvention=CallingConvention.Cdecl)]
        static extern OverdefinedDStatus DCM3_overdefined_status_d (Container ds, IntPtr dn);

        // no interface
        [DllImport (dllname, CharSet=CharSet.Ansi, CallingConvention=CallingConvention.Cdecl)]
        static extern OverdefinedRegionsReturn DCM3_overdefined_regions (Container ds, out int n_regions);

        // no interface
        [DllImport (dllname, CharSet=CharSet.Ansi, CallingConvention=CallingConvention.Cdecl)]
        static extern int DCM3_get_overdefined_region (Container ds, int region, out OverdefinedRegionType od_region_type, int n_alloc, IntPtr piece_data_array);

        // No interface - handle instead via methods of OverdefinedRegion.
        [DllImport (dllname, CharSet=CharSet.Ansi, CallingConvention=CallingConvention.Cdecl)]
        static extern int DCM3_get_pieces (Container ds, IntPtr id, int n_alloc, IntPtr piece_data_array);

        // no interface
        [DllImport (dllname, CharSet=CharSet.Ansi, CallingConvention=CallingConvention.Cdecl)]
        static extern DOFResultStatus DCM3_underdefined_dof (Container ds, IntPtr set_gn, out int n_static_free_r, out int n_inst_r, out int n_static_free_t, out int n_inst_t, out DOFStatus bp1_status, double[] bp1, out DOFStatus r_dir1_status, double[] r_dir1, out DOFStatus bp2_status, double[] bp2, out DOFStatus r_dir2_status, double[] r_dir2, out DOFStatus t_dir1_status, double[] t_dir1, out DOFStatus t_dir2_status, double[] t_dir2);


        // -------------------------absolute transformation ----------------------

        [DllImport(dllname, CharSet = CharSet.Ansi, CallingConvention = CallingConvention.Cdecl)]
        static extern TransformStatus DCM3_enquire_transform2(Container ds, IntPtr gn, double[] mat, out double if1_offset, out double if2_offset);


        /// <summary>
        /// Reports the group through an out int. The Outcome result tells whether that int was
        /// written meaningfully.
        /// </summary>
        [DllImport (dllname, CharSet=CharSet.Ansi, CallingConvention=CallingConvention.Cdecl)]
        static extern Outcome DCM3_transform_group (Container ds, IntPtr gn, out int tr_group);

        // -------------------------value enquiry ------------------------------

        [DllImport(dllname, CharSet = CharSet.Ansi, CallingConvention = CallingConvention.Cdecl)]
        static extern double DCM3_enquire_value(Container ds, IntPtr vn);

        /// <summary>
        /// Returns a bare double with no status, so a failed enquiry cannot be told apart from a
        /// real value at this level.
        /// </summary>
        [DllImport(dllname, CharSet = CharSet.Ansi, CallingConvention = CallingConvention.Cdecl)]
        static extern double DCM3_enquire_pattern_value(Container ds, IntPtr vn);

        /// <summary>
        /// n_mult is the only length given for mult_array. mat is pinned, so the native code fills
        /// the caller's own array.
        /// </summary>
        [DllImport(dllname, CharSet = CharSet.Ansi, CallingConvention = CallingConvention.Cdecl)]
        static extern TransformStatus DCM3_enquire_pattern_transform(Container ds, IntPtr gn, int n_mult, double[] mult_array, double[] mat);


        // -------------- help geometry handle enquiry functions ------------

        [DllImport(dllname, CharSet = CharSet.Ansi, CallingConvention = CallingConvention.Cdecl)]
        static extern void DCM3_enquire_help_point(Container ds, IntPtr gn, IntPtr dn, double[] loc);

        /// <summary>
        /// Returns the parameter directly as a double, with no status value.
        /// </summary>
        [DllImport(dllname, CharSet = CharSet.Ansi, CallingConvention = CallingConvention.Cdecl)]
        static extern double DCM3_enquire_help_parameter(Container ds, IntPtr gn, IntPtr dn);

        /// <summary>
        /// Two-parameter counterpart of DCM3_enquire_help_parameter, returning u and v through out
        /// doubles.
        /// </summary>
        [DllImport(dllname, CharSet = CharSet.Ansi, CallingConvention = CallingConvention.Cdecl)]
        static extern void DCM3_enquire_help_parameters(Container ds, IntPtr gn, IntPtr dn, out double u, out double v);



        // ------------------------- shape utilities ----------------------------


        [DllImport(dllname, CharSet = CharSet.Ansi, CallingConvention = CallingConvention.Cdecl)]
        static extern RigidityInfo DCM3_rigidity_status(Container ds, IntPtr gn);


        // ------------------------- measurement --------------------------------
        [DllImport(dllname, CharSet = CharSet.Ansi, CallingConvention = CallingConvention.Cdecl)]
        static extern MeasuredStatus DCM3_measured_value(Container ds, IntPtr dn, out double value);


        // ------------------------- identify library version -------------------
        [DllImport(dllname, CharSet = CharSet.Ansi, CallingConvention = CallingConvention.Cdecl)]
        static extern Logical DCM3_get_version(Container ds, out VersionInfo vi);


        // ------------------------- re-evaluation functions --------------------

        [DllImport(dllname, EntryPoint = "DCM3_next_re_evaluate_type2", CharSet = CharSet.Ansi, CallingConvention = CallingConvention.Cdecl)]
        static extern SolveType DCM3_next_re_evaluate_type(Container ds, int ng, IntPtr[] gn, EvaluateMode mode);

        /// <summary>
        /// Returns nothing. Unlike DCM3_re_evaluate, no SolveType result is available from this
        /// call.
        /// </summary>
        [DllImport(dllname, CharSet = CharSet.Ansi, CallingConvention = CallingConvention.Cdecl)]
        static extern void DCM3_evaluate(Container ds, EvaluateMode mode);

        /// <summary>
        /// Evaluates only for the ng handles in gn; the array goes across pinned, with ng as its
        /// only length.
        /// </summary>
        [DllImport(dllname, CharSet = CharSet.Ansi, CallingConvention = CallingConvention.Cdecl)]
        static extern void DCM3_evaluate_soft(Container ds, int ng, IntPtr[] gn, EvaluateMode mode);

        /// <summary>
        /// Returns the SolveType that DCM3_evaluate does not. status is the library's Logical type.
        /// </summary>
        [DllImport(dllname, CharSet = CharSet.Ansi, CallingConvention = CallingConvention.Cdecl)]
        static extern SolveType DCM3_re_evaluate(Container ds, Logical status, EvaluateMode mode);

        /// <summary>
        /// Restricted form of DCM3_re_evaluate over ng handles in gn.
        /// </summary>
        [DllImport(dllname, CharSet = CharSet.Ansi, CallingConvention = CallingConvention.Cdecl)]
        static extern SolveType DCM3_re_evaluate_soft(Container ds, int ng, IntPtr[] gn, Logical status, EvaluateMode mode);

        /// <summary>
        /// Takes only the system handle and returns nothing, so any failure is invisible at this
        /// level.
        /// </summary>
        [DllImport(dllname, CharSet = CharSet.Ansi, CallingConvention = CallingConvention.Cdecl)]
        static extern void DCM3_reset(Container ds);


        // ------------------------- special surfaces --------------------------


        [DllImport (dllname, CharSet=CharSet.Ansi, CallingConvention=CallingConvention.Cdecl)]
        static extern Logical DCM3_register_frustum_functions (Container ds, ref InternalFrustumDelegates af);

        /// <summary>
        /// gensurf_data is passed by ref. Whether the struct is pinned or copied, its fields go in
        /// before the call and any native changes come back after. The IntPtr result is the new
        /// node handle, and status arrives through an out parameter.
        /// </summary>
        [DllImport(dllname, CharSet = CharSet.Ansi, CallingConvention = CallingConvention.Cdecl)]
        static extern IntPtr DCM3_add_generated_surface_g(Container ds, IntPtr ag, ref InternalGeneratedSurfaceData.Marshalable gensurf_data, out GeneratedSurfaceStatus status);

        /// <summary>
        /// Uses the same by-ref struct, so the fields native code writes during the enquiry are
        /// visible in the caller's struct afterwards.
        /// </summary>
        [DllImport(dllname, CharSet = CharSet.Ansi, CallingConvention = CallingConvention.Cdecl)]
        static extern GeneratedSurfaceStatus DCM3_enquire_generated_surface(Container ds, IntPtr gsgn, ref InternalGeneratedSurfaceData.Marshalable gensurf_data);

        /// <summary>
        /// By-ref update of an existing generated surface. The struct is both read and written back
        /// across the call.
        /// </summary>
        [DllImport(dllname, CharSet = CharSet.Ansi, CallingConvention = CallingConvention.Cdecl)]
        static extern GeneratedSurfaceStatus DCM3_update_generated_surface(Container ds, IntPtr gsgn, ref InternalGeneratedSurfaceData.Marshalable gensurf_data);

        /// <summary>
        /// Writes the limits into two out doubles. These are only meaningful when the returned
        /// status allows.
        /// </summary>
        [DllImport(dllname, CharSet = CharSet.Ansi, CallingConvention = CallingConvention.Cdecl)]
        static extern GeneratedSurfaceStatus DCM3_generated_surface_parameter_limits(Container ds, IntPtr gn, out double min, out double max);

        /// <summary>
        /// c_array is pinned and filled in place. Its required length depends on n_der, and the
        /// marshaller does not check it.
        /// </summary>
        [DllImport(dllname, CharSet = CharSet.Ansi, CallingConvention = CallingConvention.Cdecl)]
        static extern GeneratedSurfaceStatus DCM3_generated_surface_evaluator(Container ds, IntPtr gn, double u, double v, int n_der, DiscontinuitySide side, double[] c_array);


        /// <summary>
        /// The discontinuity count comes back through n_discons, but the length of discons is never
        /// passed, so the caller's array must already be large enough.
        /// </summary>
        [DllImport(dllname, CharSet = CharSet.Ansi, CallingConvention = CallingConvention.Cdecl)]
        static extern GeneratedSurfaceStatus DCM3_generated_surface_discontinuities(Container ds, IntPtr gsgn, int nth_der, out int n_discons, double[] discons);



        // ------------------------- G creation functions -----------------------

        [DllImport(dllname, CharSet = CharSet.Ansi, CallingConvention = CallingConvention.Cdecl)]
        static extern IntPtr DCM3_add_g(Container ds, IntPtr ptr);

        /// <summary>
        /// n_pat is the only length for g_pat_array; the returned IntPtr is the new node handle.
        /// </summary>
        [DllImport(dllname, CharSet = CharSet.Ansi, CallingConvention = CallingConvention.Cdecl)]
        static extern IntPtr DCM3_add_pattern_array_g(Container ds, IntPtr ptr, int n_pat, IntPtr[] g_pat_array);


        // ------------------------- D addition functions -----------------------

        [DllImport(dllname, CharSet = CharSet.Ansi, CallingConvention = CallingConvention.Cdecl)]
        static extern IntPtr DCM3_add_d(Container ds, IntPtr uid, IntPtr gn1, IntPtr gn2);

        /// <summary>
        /// Same shape as DCM3_add_d: an application pointer plus two node handles, returning the
        /// new handle.
        /// </summary>
        [DllImport(dllname, CharSet = CharSet.Ansi, CallingConvention = CallingConvention.Cdecl)]
        static extern IntPtr DCM3_add_dp(Container ds, IntPtr uid, IntPtr gn1, IntPtr gn2);

        /// <summary>
        /// Three-handle form of DCM3_add_d.
        /// </summary>
        [DllImport(dllname, CharSet = CharSet.Ansi, CallingConvention = CallingConvention.Cdecl)]
        static extern IntPtr DCM3_add_d3(Container ds, IntPtr uid, IntPtr gn1, IntPtr gn2, IntPtr gn3);

        /// <summary>
        /// Takes one node handle, where the d additions take two or three.
        /// </summary>
        [DllImport (dllname, CharSet=CharSet.Ansi, CallingConvention=CallingConvention.Cdecl)]
        static extern IntPtr DCM3_add_r(Container ds, IntPtr uid, IntPtr gn);


        // ------------------ ranged distance functions -------------------------

        [DllImport(dllname, CharSet = CharSet.Ansi, CallingConvention = CallingConvention.Cdecl)]
        static extern IntPtr DCM3_add_bounded_d(Container ds, IntPtr uid, IntPtr gn1, IntPtr gn2);

        /// <summary>
        /// Same arguments as DCM3_add_bounded_d and DCM3_add_d, returning a node handle.
        /// </summary>
        [DllImport(dllname, CharSet = CharSet.Ansi, CallingConvention = CallingConvention.Cdecl)]
        static extern IntPtr DCM3_add_info_d(Container ds, IntPtr uid, IntPtr gn1, IntPtr gn2);


        // ------------------------- item moving --------------------------------

        [DllImport(dllname, CharSet = CharSet.Ansi, CallingConvention = CallingConvention.Cdecl)]
        static extern Logical DCM3_move_to_set(Container ds, IntPtr gn, IntPtr setgn); 


        // --------------------- parameter node functions -----------------------

        [DllImport(dllname, CharSet = CharSet.Ansi, CallingConvention = CallingConvention.Cdecl)]
        static extern IntPtr DCM3_parameter_node(Container ds, IntPtr ap, IntPtr gn, IntPtr dn);


        // ---------------------- erasing functions -----------------------------

        [DllImport(dllname, CharSet = CharSet.Ansi, CallingConvention = CallingConvention.Cdecl)]
        static extern void DCM3_fix(Container ds, IntPtr gn);

        /// <summary>
        /// p-node counterpart of DCM3_fix.
        /// </summary>
        [DllImport(dllname, CharSet = CharSet.Ansi, CallingConvention = CallingConvention.Cdecl)]
        static extern void DCM3_fix_p(Container ds, IntPtr pn);

        /// <summary>
        /// Returns nothing. The caller's IntPtr still holds the old handle afterwards, because it
        /// is passed by value.
        /// </summary>
        [DllImport(dllname, CharSet = CharSet.Ansi, CallingConvention = CallingConvention.Cdecl)]
        static extern void DCM3_erase_g(Container ds, IntPtr gn);

        /// <summary>
        /// Same void, by-value handle behaviour as DCM3_erase_g.
        /// </summary>
        [DllImport(dllname, CharSet = CharSet.Ansi, CallingConvention = CallingConvention.Cdecl)]
        static extern void DCM3_erase_d(Container ds, IntPtr dn);

        /// <summary>
        /// Same void, by-value handle behaviour as DCM3_erase_g.
        /// </summary>
        [DllImport(dllname, CharSet = CharSet.Ansi, CallingConvention = CallingConvention.Cdecl)]
        static extern void DCM3_erase_r(Container ds, IntPtr rn);

        /// <summary>
        /// Same void, by-value handle behaviour as DCM3_erase_g.
        /// </summary>
        [DllImport(dllname, CharSet = CharSet.Ansi, CallingConvention = CallingConvention.Cdecl)]
        static extern void DCM3_erase_p(Container ds, IntPtr pn);

        /// <summary>
        /// Same void, by-value handle behaviour as DCM3_erase_g.
        /// </summary>
        [DllImport (dllname, CharSet=CharSet.Ansi, CallingConvention=CallingConvention.Cdecl)]
        static extern void DCM3_erase_v(Container ds, IntPtr vn);

        /// <summary>
        /// Same void, by-value handle behaviour as DCM3_erase_g.
        /// </summary>
        [DllImport (dllname, CharSet=CharSet.Ansi, CallingConvention=CallingConvention.Cdecl)]
        static extern void DCM3_erase_e(Container ds, IntPtr en);


        // ---------------------- Set node functions ------------------------

        [DllImport(dllname, CharSet = CharSet.Ansi, CallingConvention = CallingConvention.Cdecl)]
        static extern void DCM3_set_g_label(Container ds, IntPtr gn, string label);

        /// <summary>
        /// Labels go across as ANSI char* like DCM3_set_g_label, with the same code-page limit.
        /// </summary>
        [DllImport(dllname, CharSet = CharSet.Ansi, CallingConvention = CallingConvention.Cdecl)]
        static extern void DCM3_set_d_label(Container ds, IntPtr dn, string label);

        /// <summary>
        /// ANSI label marshalling, as for the other set-label calls.
        /// </summary>
        [DllImport(dllname, CharSet = CharSet.Ansi, CallingConvention = CallingConvention.Cdecl)]
        static extern void DCM3_set_r_label(Container ds, IntPtr rn, string label);

        /// <summary>
        /// ANSI label marshalling, as for the other set-label calls.
        /// </summary>
        [DllImport(dllname, CharSet = CharSet.Ansi, CallingConvention = CallingConvention.Cdecl)]
        static extern void DCM3_set_p_label(Container ds, IntPtr pn, string label);

        /// <summary>
        /// ANSI label marshalling, as for the other set-label calls.
        /// </summary>
        [DllImport(dllname, CharSet = CharSet.Ansi, CallingConvention = CallingConvention.Cdecl)]
        static extern void DCM3_set_v_label(Container ds, IntPtr vn, string label);

        /// <summary>
        /// ANSI label marshalling, as for the other set-label calls.
        /// </summary>
        [DllImport(dllname, CharSet = CharSet.Ansi, CallingConvention = CallingConvention.Cdecl)]
        static extern void DCM3_set_e_label(Container ds, IntPtr en, string label);


        // -------------------- G node set enquiry -----------

        [DllImport(dllname, CharSet = CharSet.Ansi, CallingConvention = CallingConvention.Cdecl)]
        static extern int DCM3_list_g_nodes(Container ds, int ng, IntPtr gna, IntPtr aga);

        /// <summary>
        /// ng tells native code the capacity of dna and ada. Both are raw pointers, so each must
        /// point to at least ng pointer-sized slots.
        /// </summary>
        [DllImport(dllname, CharSet = CharSet.Ansi, CallingConvention = CallingConvention.Cdecl)]
        static extern int DCM3_list_d_nodes(Container ds, int ng, IntPtr dna, IntPtr ada);

        /// <summary>
        /// Same count-plus-two-buffers shape as the other list calls.
        /// </summary>
        [DllImport (dllname, CharSet=CharSet.Ansi, CallingConvention=CallingConvention.Cdecl)]
        static extern int DCM3_list_r_nodes(Container ds, int ng, IntPtr rna, IntPtr ara);

        /// <summary>
        /// Same count-plus-two-buffers shape as the other list calls.
        /// </summary>
        [DllImport(dllname, CharSet = CharSet.Ansi, CallingConvention = CallingConvention.Cdecl)]
        static extern int DCM3_list_v_nodes(Container ds, int ng, IntPtr vna, IntPtr ava);

        /// <summary>
        /// Same count-plus-two-buffers shape as the other list calls.
        /// </summary>
        [DllImport(dllname, CharSet = CharSet.Ansi, CallingConvention = CallingConvention.Cdecl)]
        static extern int DCM3_list_e_nodes(Container ds, int ng, IntPtr ena, IntPtr aea);

        /// <summary>
        /// Same count-plus-two-buffers shape as the other list calls.
        /// </summary>
        [DllImport(dllname, CharSet = CharSet.Ansi, CallingConvention = CallingConvention.Cdecl)]
        static extern int DCM3_list_p_nodes(Container ds, int ng, IntPtr pna, IntPtr apa);



        // ---------------------- passive gnodes

        [DllImport(dllname, CharSet = CharSet.Ansi, CallingConvention = CallingConvention.Cdecl)]
        static extern int DCM3_list_passive_g_nodes(Container ds, int ng, IntPtr gna, IntPtr aga);


        // ----------------------- For identifying a handle
        [DllImport (dllname, CharSet=CharSet.Ansi, CallingConvention=CallingConvention.Cdecl)]
        static extern Outcome DCM3_identify_g (Container ds, IntPtr gn, out GType ty);


        // -------------------- enquiring about structural and set information

        [DllImport(dllname, CharSet = CharSet.Ansi, CallingConvention = CallingConvention.Cdecl)]
        static extern int DCM3_get_g_of_g(Container ds, IntPtr gn, int ng, IntPtr gna, IntPtr aga);

        /// <summary>
        /// nd is the only capacity given for dna and ada.
        /// </summary>
        [DllImport(dllname, CharSet = CharSet.Ansi, CallingConvention = CallingConvention.Cdecl)]
        static extern int DCM3_get_d_of_g(Container ds, IntPtr gn, int nd, IntPtr dna, IntPtr ada);

        /// <summary>
        /// nr is the only capacity given for rna and ara.
        /// </summary>
        [DllImport(dllname, CharSet = CharSet.Ansi, CallingConvention = CallingConvention.Cdecl)]
        static extern int DCM3_get_r_of_g(Container ds, IntPtr gn, int nr, IntPtr rna, IntPtr ara);
                                    
        /// <summary>
        /// The parameter names repeat those of DCM3_get_r_of_g, but the binding is to the p-node
        /// enquiry; nr still bounds both buffers.
        /// </summary>
        [DllImport(dllname, CharSet = CharSet.Ansi, CallingConvention = CallingConvention.Cdecl)]
        static extern int DCM3_get_p_of_g(Container ds, IntPtr gn, int nr, IntPtr rna, IntPtr ara);
                                    
        /// <summary>
        /// Takes no count at all, so the native side gets no buffer capacity; buffer sizes must
        /// come from knowledge outside this call.
        /// </summary>
        [DllImport(dllname, CharSet = CharSet.Ansi, CallingConvention = CallingConvention.Cdecl)]
        static extern int DCM3_get_s_of_g(Container ds, IntPtr gn, IntPtr rna, IntPtr ara);
                                    
        /// <summary>
        /// ng bounds gna and aga.
        /// </summary>
        [DllImport(dllname, CharSet = CharSet.Ansi, CallingConvention = CallingConvention.Cdecl)]
        static extern int DCM3_get_g_of_d(Container ds, IntPtr dn, int ng, IntPtr gna, IntPtr aga);
                                    
        /// <summary>
        /// No count is passed; the same sizing rule as DCM3_get_s_of_g applies.
        /// </summary>
        [DllImport(dllname, CharSet = CharSet.Ansi, CallingConvention = CallingConvention.Cdecl)]
        static extern int DCM3_get_v_of_d(Container ds, IntPtr dn, IntPtr vna, IntPtr ava);
                                    
        /// <summary>
        /// ng bounds pna and apa.
        /// </summary>
        [DllImport(dllname, CharSet = CharSet.Ansi, CallingConvention = CallingConvention.Cdecl)]
        static extern int DCM3_get_p_of_d(Container ds, IntPtr dn, int ng, IntPtr pna, IntPtr apa);
                                    
        /// <summary>
        /// No count is passed, so buffers must be sized without help from this call.
        /// </summary>
        [DllImport(dllname, CharSet = CharSet.Ansi, CallingConvention = CallingConvention.Cdecl)]
        static extern int DCM3_get_v_of_r(Container ds, IntPtr rn, IntPtr vna, IntPtr ava);
                                    
        /// <summary>
        /// No count is passed, so buffers must be sized without help from this call.
        /// </summary>
        [DllImport(dllname, CharSet = CharSet.Ansi, CallingConvention = CallingConvention.Cdecl)]
        static extern int DCM3_get_g_of_r(Container ds, IntPtr rn, IntPtr gna, IntPtr aga);
                                    
        /// <summary>
        /// nd bounds dna and ada.
        /// </summary>
        [DllImport(dllname, CharSet = CharSet.Ansi, CallingConvention = CallingConvention.Cdecl)]
        static extern int DCM3_get_d_of_p(Container ds, IntPtr pn, int nd, IntPtr dna, IntPtr ada);
                                    
        /// <summary>
        /// No count is passed, so buffers must be sized without help from this call.
        /// </summary>
        [DllImport(dllname, CharSet = CharSet.Ansi, CallingConvention = CallingConvention.Cdecl)]
        static extern int DCM3_get_g_of_p(Container ds, IntPtr pn, IntPtr gna, IntPtr aga);
                                    
        /// <summary>
        /// The first argument is named gn, but it is passed where the other v-node enquiries take a
        /// v handle. No count is given.
        /// </summary>
        [DllImport(dllname, CharSet = CharSet.Ansi, CallingConvention = CallingConvention.Cdecl)]
        static extern int DCM3_get_r_of_v(Container ds, IntPtr gn, IntPtr rna, IntPtr ara);
                                    
        /// <summary>
        /// No count is passed, so buffers must be sized without help from this call.
        /// </summary>
        [DllImport(dllname, CharSet = CharSet.Ansi, CallingConvention = CallingConvention.Cdecl)]
        static extern int DCM3_get_d_of_v(Container ds, IntPtr vn, IntPtr dna, IntPtr ada);
                                    
        /// <summary>
        /// ne bounds ena and aea.
        /// </summary>
        [DllImport (dllname, CharSet=CharSet.Ansi, CallingConvention=CallingConvention.Cdecl)]
        static extern int DCM3_get_e_of_v(Container ds, IntPtr vn, int ne, IntPtr ena, IntPtr aea);
                                    
        /// <summary>
        /// nv bounds vna and ava.
        /// </summary>
        [DllImport (dllname, CharSet=CharSet.Ansi, CallingConvention=CallingConvention.Cdecl)]
        static extern int DCM3_get_v_of_e(Container ds, IntPtr en, int nv, IntPtr vna, IntPtr ava);

        // -------------------- task processing functions --------------------------------------
        [DllImport(dllname, CharSet = CharSet.Ansi, CallingConvention = CallingConvention.Cdecl)]
        static extern TaskOutcome DCM3_run_single_task(Container ds, IntPtr task_manager, int n);


        // ------------------------- general spline work ------------------------

        [DllImport(dllname, CharSet = CharSet.Ansi, CallingConvention = CallingConvention.Cdecl)]
        static extern IntPtr DCM3_add_spline_g(Container ds, IntPtr ag, ref InternalBSData.Marshalable spline_data, out BSStatus status);

        /// <summary>
        /// By-ref struct, so native changes to spline_data come back to the caller.
        /// </summary>
        [DllImport(dllname, CharSet = CharSet.Ansi, CallingConvention = CallingConvention.Cdecl)]
        static extern BSStatus DCM3_update_spline(Container ds, IntPtr sgn, ref InternalBSData.Marshalable spline_data);

        /// <summary>
        /// Native code fills spline_data through the by-ref struct, and the fields are copied back
        /// when the call returns.
        /// </summary>
        [DllImport(dllname, CharSet = CharSet.Ansi, CallingConvention = CallingConvention.Cdecl)]
        static extern BSStatus DCM3_enquire_spline(Container ds, IntPtr sgn, ref InternalBSData.Marshalable spline_data);

        /// <summary>
        /// mat is a pinned double array read in place; its required length is not passed.
        /// </summary>
        [DllImport(dllname, CharSet = CharSet.Ansi, CallingConvention = CallingConvention.Cdecl)]
        static extern BSStatus DCM3_transform_spline(Container ds, IntPtr sgn, double[] mat);

        /// <summary>
        /// Writes the limits through out doubles, to be trusted only when the BSStatus allows.
        /// </summary>
        [DllImport (dllname, CharSet=CharSet.Ansi, CallingConvention=CallingConvention.Cdecl)]
        static extern BSStatus DCM3_spline_parameter_limits(Container ds, IntPtr sgn, out double min, out double max);

        /// <summary>
        /// c_array is filled in place; its needed size grows with n_der and is unchecked.
        /// </summary>
        [DllImport(dllname, CharSet = CharSet.Ansi, CallingConvention = CallingConvention.Cdecl)]
        static extern BSStatus DCM3_spline_evaluator(Container ds, IntPtr sgn, double t, int n_der, DiscontinuitySide side, double[] c_array);


        /// <summary>
        /// As with the generated-surface form, n_discons returns a count while the length of
        /// discons is never passed.
        /// </summary>
        [DllImport(dllname, CharSet = CharSet.Ansi, CallingConvention = CallingConvention.Cdecl)]
        static extern BSStatus DCM3_spline_discontinuities(Container ds, IntPtr sgn, int nth_der, out int n_discons, double[] discons);



        // ------------------------- special spline surface work ----------------

        [DllImport(dllname, CharSet = CharSet.Ansi, CallingConvention = CallingConvention.Cdecl)]
        static extern IntPtr DCM3_add_spline_surface_g(Container ds, IntPtr ag, ref InternalBSSurfaceData.Marshalable spline_data, out BSStatus status);

        /// <summary>
        /// By-ref struct, so native writes come back to the caller's spline_data.
        /// </summary>
        [DllImport(dllname, CharSet = CharSet.Ansi, CallingConvention = CallingConvention.Cdecl)]
        static extern BSStatus DCM3_enquire_spline_surface(Container ds, IntPtr sgn, ref InternalBSSurfaceData.Marshalable spline_data);

        /// <summary>
        /// By-ref update of an existing spline surface; the struct is copied both ways if it is not
        /// pinned.
        /// </summary>
        [DllImport(dllname, CharSet = CharSet.Ansi, CallingConvention = CallingConvention.Cdecl)]
        static extern BSStatus DCM3_update_spline_surface(Container ds, IntPtr sgn, ref InternalBSSurfaceData.Marshalable spline_surface_data);

        /// <summary>
        /// Separate u_side and v_side choose a side in each direction; c_array is filled in place.
        /// </summary>
        [DllImport(dllname, CharSet = CharSet.Ansi, CallingConvention = CallingConvention.Cdecl)]
        static extern BSStatus DCM3_spline_surface_evaluator(Container ds, IntPtr sgn, double u, double v, int n_der, DiscontinuitySide u_side, DiscontinuitySide v_side, double[] c_array);

        /// <summary>
        /// Four out doubles give both parameter ranges.
        /// </summary>
        [DllImport(dllname, CharSet = CharSet.Ansi, CallingConvention = CallingConvention.Cdecl)]
        static extern BSStatus DCM3_spline_surface_parameter_limits(Container ds, IntPtr sgn, out double umin, out double umax, out double vmin, out double vmax);

        /// <summary>
        /// Two counts come back, but neither array length is passed, so udiscons and vdiscons must
        /// each be large enough in advance.
        /// </summary>
        [DllImport(dllname, CharSet = CharSet.Ansi, CallingConvention = CallingConvention.Cdecl)]
        static extern BSStatus DCM3_spline_surface_discontinuities(Container ds, IntPtr sgn, int nth_uder, int nth_vder, out int n_udiscons, out int n_vdiscons, double[] udiscons, double[] vdiscons);

        // -------------------------- undo evaluation ---------------------------

        [DllImport(dllname, CharSet = CharSet.Ansi, CallingConvention = CallingConvention.Cdecl)]
        static extern void DCM3_undo_evaluation(Container ds, UndoMode um);


        // -------------------------- variable node functions -------------------

        [DllImport(dllname, CharSet = CharSet.Ansi, CallingConvention = CallingConvention.Cdecl)]
        static extern IntPtr DCM3_add_vd(Container ds, IntPtr av, IntPtr d);

        /// <summary>
        /// Like DCM3_add_vd, but ties the new v node to an r handle.
        /// </summary>
        [DllImport(dllname, CharSet = CharSet.Ansi, CallingConvention = CallingConvention.Cdecl)]
        static extern IntPtr DCM3_add_vr(Container ds, IntPtr av, IntPtr r);

        /// <summary>
        /// Takes only the application pointer; the result is the new v-node handle.
        /// </summary>
        [DllImport(dllname, CharSet = CharSet.Ansi, CallingConvention = CallingConvention.Cdecl)]
        static extern IntPtr DCM3_add_v(Container ds, IntPtr av);

        /// <summary>
        /// Returns a new e-node handle for the application pointer ae.
        /// </summary>
        [DllImport(dllname, CharSet = CharSet.Ansi, CallingConvention = CallingConvention.Cdecl)]
        static extern IntPtr DCM3_add_e(Container ds, IntPtr ae);

        /// <summary>
        /// Like DCM3_add_e, with an extra constant c passed as a double.
        /// </summary>
        [DllImport(dllname, CharSet = CharSet.Ansi, CallingConvention = CallingConvention.Cdecl)]
        static extern IntPtr DCM3_add_e_const(Container ds, IntPtr ae, double c);
                                  
        /// <summary>
        /// Links vn into en. The coefficient arrives through the IntPtr ac, so any memory it points
        /// to must stay valid for the call.
        /// </summary>
        [DllImport(dllname, CharSet = CharSet.Ansi, CallingConvention = CallingConvention.Cdecl)]
        static extern Logical DCM3_add_v_to_e(Container ds, IntPtr ac, IntPtr en, IntPtr vn);
                            
        /// <summary>
        /// Same link as DCM3_add_v_to_e, but the coefficient cf is passed directly as a double
        /// rather than through a pointer.
        /// </summary>
        [DllImport(dllname, CharSet = CharSet.Ansi, CallingConvention = CallingConvention.Cdecl)]
        static extern Logical DCM3_add_v_to_e_value(Container ds, double cf, IntPtr en, IntPtr vn);


        #endregion

    }
} // namespace DraveVia
