/*
 * Declares, in one part of the partial class DCM3, the enumerations and delegate types that make
 * up the managed side of a callback interface to native solver code. Public delegates pass host
 * objects as Object and geometry as Position or Vector. Internal delegates marked
 * UnmanagedFunctionPointer with Cdecl carry the same data as IntPtr handles and fixed-size double
 * arrays, so native code can call them. Enum values cross the boundary as their underlying
 * integers, so renumbering a member changes what the other side reads. Nothing here holds state or
 * runs logic; the types only fix signatures and layouts.
 */
using System;
using System.Runtime.InteropServices;
using System.Management;

namespace DraveVia
{
    public partial class DCM3 : IDisposable, ILoggableProduct
    {
        /// <summary>
        /// Members take implicit values 0 to 3. This is the return type of
        /// DCM3_run_multiple_tasks_internal_delegate, so the native caller sees the integer, not
        /// the name.
        /// </summary>
        public enum FOutcome
        {
            OK,
            Error,
            NotImplemented,
            NotRegistered
        }

        /// <summary>
        /// Values are explicit and not contiguous, so a new member needs its own explicit number.
        /// An integer that is not listed, such as 8, still casts to DType without error but matches
        /// no name, so a switch on it reaches default. Both DimensionTypeDelegate and
        /// DCM3_equal_radius_type_internal_delegate return this type.
        /// </summary>
        public enum DType
        {
            Distance = 0,
            Angle = 1,
            Concentric = 2,
            Radius = 3,
            Parallel = 4,
            Perpendicular = 5,
            Coincident = 6,
            Tangent = 7,
            MajorRadius = 10,
            MinorRadius = 11,
            EqualRadius = 12,
            Midpoint = 14,
            Dependence = 15,
            EqualParameter = 17,
            EqualDirection = 19,
            EqualCurvature = 20,
            EqualFirstDerivative = 21,
            EqualSecondDerivative = 22,
            CurveLength = 25,
            Symmetric = 50,
            HalfAngle = 51,
            CoincidentAroundSpine = 52,
            CoincidentWithSpine = 53,
            EqualHalfAngle = 56,
            EqualCurvatureVector = 59,
            AnglePlanar = 60,
            SurfaceNormal = 61,
            Patterned = 62,
            PatternValue = 63
        }

        /// <summary>
        /// Implicit values run from Unknown = 0 to Solved = 10. DStatusDelegate and EStatusDelegate
        /// receive two of these, the old and the new status, so both ends of a change arrive in one
        /// call.
        /// </summary>
        public enum DNodeStatus
        {
            Unknown,
            OverDefined,
            NotConsistent,
            NotConsistentDimensions,
            NotConsistentOther,
            NotConsistentUnknown,
            NotChanged,
            BetweenSetMembers,
            BetweenFixed,
            NotSolved,
            Solved
        }

        /// <summary>
        /// Returned by DirectedDistanceDelegate, whose dir and gn parameters are ref, so the
        /// callback may both read and overwrite them alongside this result.
        /// </summary>
        public enum DirectedType
        {
            NotDirected,
            FixedDirection,
            ParallelToGeom
        }

        /// <summary>
        /// Used as the result of DimensionToComponentDelegate. It is also stored once per geometry
        /// in DCM3_piece_data, so each of the three geometries there carries its own value.
        /// </summary>
        public enum DimensionTo
        {
            NotSpecified,
            Exterior,
            CentrePoint,
            Axis,
            Plane,
            Spine,
            Apex
        }

        /// <summary>
        /// Only 0 and 6 are named. A result of 1 to 5 from DOFOfSetDelegate would be a valid DOF
        /// value with no matching name.
        /// </summary>
        public enum DOF
        {
            GeometriesOnly,
            All = 6
        }

        public enum DOFResultStatus
        {
            NotEvaluated,
            Unknown,
            Succeed
        }

        /// <summary>
        /// Implicit values run from NotUsed = 0 to InstantaneousNormal = 6. Inserting a member
        /// before the end shifts every later value.
        /// </summary>
        public enum DOFStatus
        {
            NotUsed,
            Static,
            Free,
            Instantaneous,
            StaticNormal,
            FreeNormal,
            InstantaneousNormal
        }

        public enum DragMode
        {
            MinimumMove,
            MaximumMove,
            NoPropagation,
            Relaxation
        }

        public enum DragOption
        {
            Possible,
            Specific
        }

        public enum DragResult
        {
            Succeeded,
            Failed
        }

        /// <summary>
        /// Implicit values run from Translation = 0 to DoNotMove = 7. Order matters for the same
        /// reason as the other unnumbered enums.
        /// </summary>
        public enum DragTransformation
        {
            Translation,
            AxialRotation,
            General,
            Radius,
            MinorRadius,
            HalfAngle,
            AlongCurve,
            DoNotMove
        }

        public enum DRigidity
        {
            NonRigid,
            Rigid
        }

        /// <summary>
        /// Returned by both EquationTypeDelegate and DCM3_equation_type_internal_delegate.
        /// </summary>
        public enum EType
        {
            LinearEquation,
            NonLinearEquation,
            LinearInequality
        }

        public enum EvaluateMode
        {
            Standard,
            Relaxation,
            NoPropagation
        }

        /// <summary>
        /// OK is 0 and Fail is 1. The derivative and residual delegates return this and deliver
        /// their number through an out double, so the status and the value travel separately.
        /// </summary>
        public enum EquationStatus
        {
            OK,
            Fail
        }

        /// <summary>
        /// Returned by the ellipse dimension parameter delegates, which also take t by reference,
        /// so a callback can report which kind applies and adjust t in the same call.
        /// </summary>
        public enum EllipseParameter
        {
            Parameter,
            Vector
        }

        /// <summary>
        /// Passed to the discontinuity data delegates together with an index and a parameter value.
        /// NoDiscontinuity is 2.
        /// </summary>
        public enum DiscontinuitySide
        {
            Lower,
            Upper,
            NoDiscontinuity
        }

        /// <summary>
        /// The public delegates below mirror the internal Cdecl ones. Object stands where the
        /// internal form has IntPtr, and Position or Vector stands where it has a three-element
        /// double array. EllipseDataDelegate and DCM3_ellipse_data_internal_delegate are one such
        /// pair.
        /// </summary>
        public delegate void DStatusDelegate(DNodeStatus old_status, DNodeStatus new_status, Object ad);
        public delegate Alignment DimensionAlignDelegate(Object obj);
        public delegate DOF DOFOfSetDelegate(Object obj);
        public delegate double DimensionParameterDelegate(Object ad, Object ag);
        public delegate void DimensionParameterUpdateDelegate(double hpar, Object ad, Object ag);
        /// <summary>
        /// Both u and v are out, so a C# callback must assign each before returning.
        /// </summary>
        public delegate void DimensionParametersDelegate(out double u, out double v, Object ad, Object ag);
        public delegate void DimensionParametersUpdateDelegate(double u, double v, Object ad, Object ag);
        /// <summary>
        /// Returns a HelpPoints value and also fills hpt through out. The point is assigned on
        /// every return path, whatever the result.
        /// </summary>
        public delegate HelpPoints DimensionPointDelegate(out Position hpt, Object ad, Object ag);
        public delegate void DimensionPointUpdateDelegate(Position hpt, Object ad, Object ag);
        public delegate DRigidity DimensionRigidDelegate(Object ad);
        /// <summary>
        /// Each bound comes with a bool flag. Because all four parameters are out, a C# callback
        /// must assign min and max even when it sets the matching flag to false.
        /// </summary>
        public delegate void DimensionBoundsDelegate(Object ad, out bool has_min, out double min, out bool has_max, out double max);
        public delegate SurfaceOrientation DimensionSurfaceOrientationDelegate(Object ad);
        public delegate DimensionTo DimensionToComponentDelegate(Object ad, Object ag);
        public delegate DType DimensionTypeDelegate(Object obj);
        public delegate double DimensionValueDelegate(Object obj);
        public delegate HalfSpace DimensionHalfSpaceDelegate(Object ad, Object ag);
        /// <summary>
        /// dir and gn are ref, so they arrive with the caller's values and any change the callback
        /// makes is seen by the caller.
        /// </summary>
        public delegate DirectedType DirectedDistanceDelegate(Object ad, ref Vector dir, ref Object gn);
        public delegate void DSatisfiedStatusDelegate(SatisfiedStatus status, Object ad);
        public delegate void EStatusDelegate(DNodeStatus old_status, DNodeStatus new_status, Object ae);
        public delegate EType EquationTypeDelegate(Object obj);
        public delegate double EquationCoefficientValueDelegate(Object ae, Object av, Object ac);
        public delegate double EquationConstantValueDelegate(Object obj);
        /// <summary>
        /// The status is the return value and the derivative goes into df. Since df is out, it must
        /// be assigned even when Fail is returned.
        /// </summary>
        public delegate EquationStatus EquationDerivativeValueDelegate(Object ae, Object av, Object ac, out double df);
        public delegate EquationStatus EquationResidualDelegate(Object ae, out double residual);
        public delegate void ESatisfiedStatusDelegate(SatisfiedStatus status, Object ae);
        public delegate EllipseParameter EllipseDimensionParameterDelegate(Object ad, Object ag, ref double t);
        public delegate DType EqualRadiusTypeDelegate(Object ad, Object ag);

        /// <summary>
        /// Five outputs are returned through out parameters. In the internal counterpart, cen, ax
        /// and maj_ax become three-element double arrays while the two radii stay out doubles.
        /// </summary>
        public delegate void EllipseDataDelegate(Object obj,
            out Position cen,
            out Vector ax,
            out Vector maj_ax,
            out double maj_r,
            out double min_r);

        public enum GNodeStatus
        {
            Unknown,
            Fixed,
            OverDefined,
            NotConsistent,
            NotConsistentDimensions,
            NotConsistentOther,
            NotConsistentUnknown,
            NotChanged,
            WellDefined,
            UnderDefined,
            WithinBounds
        }

        /// <summary>
        /// The underlying type is stated as int and only Point is numbered (0). The rest follow
        /// implicitly up to SweepSplineSurface = 19, so inserting a member renumbers everything
        /// after it.
        /// </summary>
        public enum GType : int
        {
            Point = 0,
            Line,
            Circle,
            Plane,
            Cylinder,
            Sphere,
            SweepSurface,
            ParametricSurface,
            ParametricCurve,
            SplineCurve,
            Set,
            Torus,
            Cone,
            Ellipse,
            SplineSurface,
            SpinSurface,
            LinearPattern,
            PatternArray,
            CircularPattern,
            SweepSplineSurface
        }

        /// <summary>
        /// Returns the geometry kind for a host object. DCM3_g_identify_internal_delegate does the
        /// same from an IntPtr handle.
        /// </summary>
        public delegate GType GIdentifyDelegate(Object obj);
        public delegate void GStatusDelegate(GNodeStatus old_status, GNodeStatus new_status, Object ag);

        /// <summary>
        /// Receives a NodeType and a host object. The internal form,
        /// DCM3_erased_node_internal_delegate, instead gets two pointers, node_ptr and uid.
        /// </summary>
        public delegate void ErasedNodeDelegate(NodeType type, Object obj);

        /// <summary>
        /// Sequential layout puts the fields in memory in declaration order, so reordering, adding
        /// or removing a field changes the layout seen by any code that reads this struct as raw
        /// memory. Each geometry pointer is followed by its DimensionTo value.
        /// </summary>
        [StructLayout(LayoutKind.Sequential)]
        internal struct DCM3_piece_data
        {
            internal IntPtr dim;
            internal IntPtr geom1;
            internal DimensionTo geom1_dim_to;
            internal IntPtr geom2;
            internal DimensionTo geom2_dim_to;
            internal IntPtr geom3;
            internal DimensionTo geom3_dim_to;
            internal PieceType type;
            internal IntPtr id;
        }

        /// <summary>
        /// Flags allows bits to combine. Off is 0, Default is 1, Extra is 2 and All is 3, so
        /// Default | Extra equals All. Test with &amp; or HasFlag, not equality, when more than one
        /// bit may be set.
        /// </summary>
        [Flags]
        public enum DataCheckingMode
        {
            Off = 0x00000000,
            Default = 0x00000001,
            Extra = 0x00000002,
            All = Default | Extra
        }

        /// <summary>
        /// Passed as the type argument of DCM3_integration_debug_message_internal_delegate.
        /// </summary>
        public enum DebugMessageType
        {
            UnregisteredFrustumFunction,
            Discontinuity
        }

        /// <summary>
        /// Matches the C fflush shape, an int result and a stream pointer, with the stream held as
        /// IntPtr.
        /// </summary>
        [UnmanagedFunctionPointer(CallingConvention.Cdecl)]
        private delegate int
        DCM3_fflush_function_internal_delegate(IntPtr stream);

        /// <summary>
        /// size and count are UIntPtr, so their width follows the process pointer size, like size_t
        /// in C fwrite on both 32-bit and 64-bit runs. The UIntPtr result is the count written.
        /// </summary>
        [UnmanagedFunctionPointer(CallingConvention.Cdecl)]
        private delegate UIntPtr
        DCM3_fwrite_function_internal_delegate(IntPtr ptr, UIntPtr size, UIntPtr count, IntPtr stream);

        /// <summary>
        /// Unlike the public ErasedNodeDelegate, this receives two raw pointers, node_ptr and uid.
        /// </summary>
        [UnmanagedFunctionPointer(CallingConvention.Cdecl)]
        internal delegate void DCM3_erased_node_internal_delegate(NodeType type, IntPtr node_ptr, IntPtr uid);

        /// <summary>
        /// For each [Out] array with SizeConst = 3, the marshaller hands the callback a
        /// three-element array and copies its contents back afterwards. The callback must write
        /// into that array; assigning a new array to the parameter only changes a local and is
        /// never copied back. The radii return through plain out doubles.
        /// </summary>
        [UnmanagedFunctionPointer(CallingConvention.Cdecl)]
        internal delegate void
        DCM3_ellipse_data_internal_delegate(IntPtr uid,
                                   [Out, MarshalAs(UnmanagedType.LPArray, SizeConst = 3)] double[] cen,
                                   [Out, MarshalAs(UnmanagedType.LPArray, SizeConst = 3)] double[] ax,
                                   [Out, MarshalAs(UnmanagedType.LPArray, SizeConst = 3)] double[] maj_ax,
                                   out double maj_r,
                                   out double min_r);

        /// <summary>
        /// t is passed by reference, so the callback reads the incoming value and any value it
        /// writes goes back to the native caller.
        /// </summary>
        [UnmanagedFunctionPointer(CallingConvention.Cdecl)]
        internal delegate EllipseParameter
        DCM3_ellipse_dimension_parameter_internal_delegate(IntPtr ad, IntPtr ag, ref double t);

        [UnmanagedFunctionPointer(CallingConvention.Cdecl)]
        internal delegate DType
        DCM3_equal_radius_type_internal_delegate(IntPtr ad, IntPtr ag);

        /// <summary>
        /// Takes three handles and returns the coefficient as a plain double, with no separate
        /// status.
        /// </summary>
        [UnmanagedFunctionPointer(CallingConvention.Cdecl)]
        internal delegate double
        DCM3_equation_coefficient_value_internal_delegate(IntPtr ae, IntPtr av, IntPtr ac);

        [UnmanagedFunctionPointer(CallingConvention.Cdecl)]
        internal delegate double
        DCM3_equation_constant_value_internal_delegate(IntPtr uid);

        /// <summary>
        /// The managed mirror of EquationDerivativeValueDelegate: the status is returned and the
        /// value is written through df.
        /// </summary>
        [UnmanagedFunctionPointer(CallingConvention.Cdecl)]
        internal delegate EquationStatus
        DCM3_equation_derivative_value_internal_delegate(IntPtr ae, IntPtr av, IntPtr ac, out double df);

        [UnmanagedFunctionPointer(CallingConvention.Cdecl)]
        internal delegate EquationStatus
        DCM3_equation_residual_internal_delegate(IntPtr ae, out double residual);

        [UnmanagedFunctionPointer(CallingConvention.Cdecl)]
        internal delegate EType
        DCM3_equation_type_internal_delegate(IntPtr uid);

        [UnmanagedFunctionPointer(CallingConvention.Cdecl)]
        internal delegate GType
        DCM3_g_identify_internal_delegate(IntPtr uid);

        [UnmanagedFunctionPointer(CallingConvention.Cdecl)]
        internal delegate void
        DCM3_g_status_internal_delegate(GNodeStatus old_status,
                               GNodeStatus new_status,
                               IntPtr ag);

        /// <summary>
        /// With LPStr, message and details arrive as null-terminated ANSI strings converted into
        /// managed strings for the call. app_ptr comes first, before the debug message type.
        /// </summary>
        [UnmanagedFunctionPointer(CallingConvention.Cdecl)]
        internal delegate void
        DCM3_integration_debug_message_internal_delegate(IntPtr app_ptr,
                                                DebugMessageType type,
                                                [MarshalAs(UnmanagedType.LPStr)] string message,
                                                [MarshalAs(UnmanagedType.LPStr)] string details);

        /// <summary>
        /// The output array comes before the handle here, the reverse of the ellipse and torus
        /// delegates. Arguments in Cdecl are positional, so the parameter order must stay as
        /// declared.
        /// </summary>
        [UnmanagedFunctionPointer(CallingConvention.Cdecl)]
        internal delegate void
        DCM3_line_direction_internal_delegate([Out, MarshalAs(UnmanagedType.LPArray, SizeConst = 3)] double[] dir, IntPtr uid);

        [UnmanagedFunctionPointer(CallingConvention.Cdecl)]
        internal delegate void
        DCM3_line_point_internal_delegate([Out, MarshalAs(UnmanagedType.LPArray, SizeConst = 3)] double[] pt, IntPtr uid);

        /// <summary>
        /// Carries an old and new UnderdefinedGStatus pair for the handle ag.
        /// </summary>
        [UnmanagedFunctionPointer(CallingConvention.Cdecl)]
        internal delegate void
        DCM3_new_underdefined_status_internal_delegate(UnderdefinedGStatus old_status,
                                              UnderdefinedGStatus new_status,
                                              IntPtr ag);

        [UnmanagedFunctionPointer(CallingConvention.Cdecl)]
        internal delegate void
        DCM3_p_status_internal_delegate(GNodeStatus old_status,
                               GNodeStatus new_status,
                               IntPtr ap);

        /// <summary>
        /// Fills three three-element vectors, pt, p1 and p2, for curve ag at parameter t. Each must
        /// be written in place, as with every [Out] array here.
        /// </summary>
        [UnmanagedFunctionPointer(CallingConvention.Cdecl)]
        internal delegate void
        DCM3_parametric_curve_evaluator_internal_delegate([Out, MarshalAs(UnmanagedType.LPArray, SizeConst = 3)] double[] pt,
    [Out, MarshalAs(UnmanagedType.LPArray, SizeConst = 3)] double[] p1,
    [Out, MarshalAs(UnmanagedType.LPArray, SizeConst = 3)] double[] p2,
                                                 IntPtr ag,
                                                 double t);

        /// <summary>
        /// Returns a ParametricType and writes both ends of the parameter range through out
        /// doubles.
        /// </summary>
        [UnmanagedFunctionPointer(CallingConvention.Cdecl)]
        internal delegate ParametricType
        DCM3_parametric_curve_limits_internal_delegate(out double t_low,
                                              out double t_up,
                                              IntPtr ag);

        [UnmanagedFunctionPointer(CallingConvention.Cdecl)]
        internal delegate PCurveType
        DCM3_parametric_curve_planar_internal_delegate([Out, MarshalAs(UnmanagedType.LPArray, SizeConst = 3)] double[] pt, [Out, MarshalAs(UnmanagedType.LPArray, SizeConst = 3)] double[] dir, IntPtr ag);

        [UnmanagedFunctionPointer(CallingConvention.Cdecl)]
        internal delegate void
        DCM3_parametric_regenerate_internal_delegate(IntPtr ag);

        /// <summary>
        /// Fills six three-element vectors for surface ag at the parameter pair (u, v), eighteen
        /// doubles in total.
        /// </summary>
        [UnmanagedFunctionPointer(CallingConvention.Cdecl)]
        internal delegate void
        DCM3_parametric_surface_evaluator_internal_delegate(
                                                 [Out, MarshalAs(UnmanagedType.LPArray, SizeConst = 3)] double[] q,
                                                 [Out, MarshalAs(UnmanagedType.LPArray, SizeConst = 3)] double[] qu,
                                                 [Out, MarshalAs(UnmanagedType.LPArray, SizeConst = 3)] double[] qv,
                                                 [Out, MarshalAs(UnmanagedType.LPArray, SizeConst = 3)] double[] quu,
                                                 [Out, MarshalAs(UnmanagedType.LPArray, SizeConst = 3)] double[] quv,
                                                 [Out, MarshalAs(UnmanagedType.LPArray, SizeConst = 3)] double[] qvv,
                                                 IntPtr ag,
                                                 double u,
                                                 double v);

        /// <summary>
        /// Reports a type and a low and high limit for each of the two directions, all through out
        /// parameters.
        /// </summary>
        [UnmanagedFunctionPointer(CallingConvention.Cdecl)]
        internal delegate void
        DCM3_parametric_surface_limits_internal_delegate(out ParametricType u_type,
                                                out double u_low,
                                                out double u_up,
                                                out ParametricType v_type,
                                                out double v_low,
                                                out double v_up,
                                                IntPtr ag);

        /// <summary>
        /// value is an out double while dir and point are three-element arrays filled in place.
        /// </summary>
        [UnmanagedFunctionPointer(CallingConvention.Cdecl)]
        internal delegate void
        DCM3_pattern_data_internal_delegate(IntPtr uid, out double value, [Out, MarshalAs(UnmanagedType.LPArray, SizeConst = 3)] double[] dir, [Out, MarshalAs(UnmanagedType.LPArray, SizeConst = 3)] double[] point);

        /// <summary>
        /// multipliers is a bare pointer, not a marshalled array, so no data is copied back
        /// automatically. Anything the callback stores must be written through the pointer itself,
        /// for example with Marshal.Copy. n_mult is the only size the signature gives.
        /// </summary>
        [UnmanagedFunctionPointer(CallingConvention.Cdecl)]
        internal delegate void
        DCM3_pattern_multipliers_internal_delegate(IntPtr uid,
    int n_mult,
    [Out] IntPtr multipliers);

        [UnmanagedFunctionPointer(CallingConvention.Cdecl)]
        internal delegate void
        DCM3_pattern_new_value_internal_delegate(double val, IntPtr uid);

        /// <summary>
        /// Evaluates at a discontinuity chosen by dcon_indx and t, with side choosing Lower, Upper
        /// or NoDiscontinuity.
        /// </summary>
        [UnmanagedFunctionPointer(CallingConvention.Cdecl)]
        internal delegate void
        DCM3_pcurve_discon_data_internal_delegate([Out, MarshalAs(UnmanagedType.LPArray, SizeConst = 3)] double[] pt,
    [Out, MarshalAs(UnmanagedType.LPArray, SizeConst = 3)] double[] p1,
    [Out, MarshalAs(UnmanagedType.LPArray, SizeConst = 3)] double[] p2,
                                         IntPtr ag,
                                         int dcon_indx,
                                         double t,
                                         DiscontinuitySide side);

        /// <summary>
        /// values is a bare pointer with no size in the signature. Writes must go through Marshal,
        /// and their extent is not stated here.
        /// </summary>
        [UnmanagedFunctionPointer(CallingConvention.Cdecl)]
        internal delegate void
        DCM3_pcurve_discon_values_internal_delegate(IntPtr ag, IntPtr values);

        /// <summary>
        /// Returns the count directly as an int.
        /// </summary>
        [UnmanagedFunctionPointer(CallingConvention.Cdecl)]
        internal delegate int
        DCM3_pcurve_n_discons_internal_delegate(IntPtr ag);

        [UnmanagedFunctionPointer(CallingConvention.Cdecl)]
        internal delegate void
        DCM3_plane_normal_internal_delegate([Out, MarshalAs(UnmanagedType.LPArray, SizeConst = 3)] double[] pt, IntPtr uid);

        [UnmanagedFunctionPointer(CallingConvention.Cdecl)]
        internal delegate void
        DCM3_plane_point_internal_delegate([Out, MarshalAs(UnmanagedType.LPArray, SizeConst = 3)] double[] pt, IntPtr uid);

        [UnmanagedFunctionPointer(CallingConvention.Cdecl)]
        internal delegate void
        DCM3_point_point_internal_delegate([Out, MarshalAs(UnmanagedType.LPArray, SizeConst = 3)] double[] pt, IntPtr uid);

        /// <summary>
        /// The surface counterpart of the curve discontinuity data delegate. It has separate
        /// indices and sides for u and v and fills six three-element arrays.
        /// </summary>
        [UnmanagedFunctionPointer(CallingConvention.Cdecl)]
        internal delegate void
        DCM3_psurf_discon_data_internal_delegate([Out, MarshalAs(UnmanagedType.LPArray, SizeConst = 3)] double[] p,
    [Out, MarshalAs(UnmanagedType.LPArray, SizeConst = 3)] double[] pu,
    [Out, MarshalAs(UnmanagedType.LPArray, SizeConst = 3)] double[] pv,
    [Out, MarshalAs(UnmanagedType.LPArray, SizeConst = 3)] double[] puu,
    [Out, MarshalAs(UnmanagedType.LPArray, SizeConst = 3)] double[] puv,
    [Out, MarshalAs(UnmanagedType.LPArray, SizeConst = 3)] double[] pvv,
                                          IntPtr ag,
                                          int u_discon_indx,
                                          int v_discon_indx,
                                          double u,
                                          double v,
                                          DiscontinuitySide u_side,
                                          DiscontinuitySide v_side);

        /// <summary>
        /// Two bare pointers, one per direction, with no size given in the signature.
        /// </summary>
        [UnmanagedFunctionPointer(CallingConvention.Cdecl)]
        internal delegate void
        DCM3_psurf_discon_values_internal_delegate(IntPtr ag, IntPtr u_values, IntPtr v_values);

        /// <summary>
        /// Returns both counts through out ints rather than a return value.
        /// </summary>
        [UnmanagedFunctionPointer(CallingConvention.Cdecl)]
        internal delegate void
        DCM3_psurf_n_discons_internal_delegate(IntPtr ag, out int u_num, out int v_num);

        [UnmanagedFunctionPointer(CallingConvention.Cdecl)]
        internal delegate void
        DCM3_r_satisfied_status_internal_delegate(SatisfiedStatus status,
                                         IntPtr ar);

        /// <summary>
        /// The only internal delegate here that returns FOutcome. It takes the task count and a
        /// task manager pointer.
        /// </summary>
        [UnmanagedFunctionPointer(CallingConvention.Cdecl)]
        internal delegate FOutcome
        DCM3_run_multiple_tasks_internal_delegate(IntPtr app_ptr, int n_tasks, IntPtr task_manager);

        [UnmanagedFunctionPointer(CallingConvention.Cdecl)]
        internal delegate void
        DCM3_set_half_angle_internal_delegate(double ang, IntPtr uid);

        [UnmanagedFunctionPointer(CallingConvention.Cdecl)]
        internal delegate void
        DCM3_set_minor_radius_internal_delegate(double rad, IntPtr uid);

        [UnmanagedFunctionPointer(CallingConvention.Cdecl)]
        internal delegate void
        DCM3_set_radius_internal_delegate(double rad, IntPtr uid);

        [UnmanagedFunctionPointer(CallingConvention.Cdecl)]
        internal delegate void
        DCM3_sphere_center_internal_delegate([Out, MarshalAs(UnmanagedType.LPArray, SizeConst = 3)] double[] pt, IntPtr uid);

        /// <summary>
        /// Returns the radius directly, while the centre uses a three-element array.
        /// </summary>
        [UnmanagedFunctionPointer(CallingConvention.Cdecl)]
        internal delegate double
        DCM3_sphere_radius_internal_delegate(IntPtr uid);

        /// <summary>
        /// Fills two three-element arrays, vec and dir, for handle uid.
        /// </summary>
        [UnmanagedFunctionPointer(CallingConvention.Cdecl)]
        internal delegate void
        DCM3_spin_axis_internal_delegate([Out, MarshalAs(UnmanagedType.LPArray, SizeConst = 3)] double[] vec,
   [Out, MarshalAs(UnmanagedType.LPArray, SizeConst = 3)] double[] dir, IntPtr uid);

        [UnmanagedFunctionPointer(CallingConvention.Cdecl)]
        internal delegate void
        DCM3_spin_evaluator_internal_delegate([Out, MarshalAs(UnmanagedType.LPArray, SizeConst = 3)] double[] pt,
    [Out, MarshalAs(UnmanagedType.LPArray, SizeConst = 3)] double[] p1,
    [Out, MarshalAs(UnmanagedType.LPArray, SizeConst = 3)] double[] p2,
                                           IntPtr ag,
                                           double t);

        [UnmanagedFunctionPointer(CallingConvention.Cdecl)]
        internal delegate ParametricType
        DCM3_spin_limits_internal_delegate(out double t_low, out double t_up, IntPtr ag);

        [UnmanagedFunctionPointer(CallingConvention.Cdecl)]
        internal delegate void DCM3_spline_changed_internal_delegate(IntPtr ag);

        [UnmanagedFunctionPointer(CallingConvention.Cdecl)]
        internal delegate void DCM3_spline_status_internal_delegate(IntPtr ag);

        /// <summary>
        /// Passes a BSDataMask along with the handle.
        /// </summary>
        [UnmanagedFunctionPointer(CallingConvention.Cdecl)]
        internal delegate void DCM3_spline_update_internal_delegate(IntPtr ag, BSDataMask m);

        [UnmanagedFunctionPointer(CallingConvention.Cdecl)]
        internal delegate void
        DCM3_sweep_direction_internal_delegate([Out, MarshalAs(UnmanagedType.LPArray, SizeConst = 3)] double[] dir, IntPtr uid);

        [UnmanagedFunctionPointer(CallingConvention.Cdecl)]
        internal delegate void
        DCM3_sweep_discon_data_internal_delegate([Out, MarshalAs(UnmanagedType.LPArray, SizeConst = 3)] double[] pt,
    [Out, MarshalAs(UnmanagedType.LPArray, SizeConst = 3)] double[] p1,
    [Out, MarshalAs(UnmanagedType.LPArray, SizeConst = 3)] double[] p2,
                                          IntPtr ag,
                                          int dcon_indx,
                                          double t,
                                          DiscontinuitySide side);

        [UnmanagedFunctionPointer(CallingConvention.Cdecl)]
        internal delegate void
        DCM3_sweep_discon_values_internal_delegate(IntPtr ag, IntPtr values);

        [UnmanagedFunctionPointer(CallingConvention.Cdecl)]
        internal delegate void
        DCM3_sweep_evaluator_internal_delegate([Out, MarshalAs(UnmanagedType.LPArray, SizeConst = 3)] double[] pt,
    [Out, MarshalAs(UnmanagedType.LPArray, SizeConst = 3)] double[] p1,
    [Out, MarshalAs(UnmanagedType.LPArray, SizeConst = 3)] double[] p2,
                                            IntPtr ag,
                                            double t);

        [UnmanagedFunctionPointer(CallingConvention.Cdecl)]
        internal delegate ParametricType
        DCM3_sweep_limits_internal_delegate(out double t_low,
                                   out double t_up,
                                   IntPtr ag);

        [UnmanagedFunctionPointer(CallingConvention.Cdecl)]
        internal delegate int
        DCM3_sweep_n_discons_internal_delegate(IntPtr ag);

        [UnmanagedFunctionPointer(CallingConvention.Cdecl)]
        internal delegate TanAlignment
        DCM3_tangent_alignment_internal_delegate(IntPtr uid);

        /// <summary>
        /// Fills two three-element arrays and three out values, the last being a TorusType.
        /// </summary>
        [UnmanagedFunctionPointer(CallingConvention.Cdecl)]
        internal delegate void
        DCM3_torus_data_internal_delegate(IntPtr uid,
                                [Out, MarshalAs(UnmanagedType.LPArray, SizeConst = 3)] double[] cen,
                                [Out, MarshalAs(UnmanagedType.LPArray, SizeConst = 3)] double[] ax,
                                out double maj_r,
                                out double min_r,
                                out TorusType type);

        /// <summary>
        /// mat has SizeConst = 16 but no [Out], and by-value arrays marshal in only by default. The
        /// callback gets sixteen doubles to read, and writes to them are not copied back.
        /// </summary>
        [UnmanagedFunctionPointer(CallingConvention.Cdecl)]
        internal delegate void
        DCM3_transform_internal_delegate([MarshalAs(UnmanagedType.LPArray, SizeConst = 16)] double[] mat, IntPtr uid);

        [UnmanagedFunctionPointer(CallingConvention.Cdecl)]
        internal delegate void
        DCM3_v_status_internal_delegate(GNodeStatus old_status,
                               GNodeStatus new_status,
                               IntPtr av);

        /// <summary>
        /// Returns a VariableAngleReturn and writes the number through val, keeping the result kind
        /// and the value separate.
        /// </summary>
        [UnmanagedFunctionPointer(CallingConvention.Cdecl)]
        internal delegate VariableAngleReturn
        DCM3_variable_angle_value_internal_delegate(IntPtr uid, out double val);

        [UnmanagedFunctionPointer(CallingConvention.Cdecl)]
        internal delegate void
        DCM3_variable_new_value_internal_delegate(double val, IntPtr uid);

        /// <summary>
        /// Returns the start value directly as a double, with no status.
        /// </summary>
        [UnmanagedFunctionPointer(CallingConvention.Cdecl)]
        internal delegate double
        DCM3_variable_start_value_internal_delegate(IntPtr uid);
    }
}
