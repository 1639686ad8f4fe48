/*
 * Bridges native solver callbacks and managed code for the DCM3 wrapper. Each *_internal method
 * receives native handles as IntPtr and maps them to managed objects with Nodes.ObjectOf. It then
 * wraps the matching fFrustumDelegates call in Logger enter, call and leave records, and hands
 * results back through out parameters or caller-supplied three-element arrays. The discontinuity
 * callbacks share DiscontinuityArrayLengths: the count callbacks record lengths under the handle,
 * and the matching values callbacks reconcile their arrays against those lengths before writing to
 * unmanaged memory. The public generated-surface methods validate their input, marshal it through
 * a disposable InternalGeneratedSurfaceData, and call the native DCM3_* functions on ds.
 */
using System;
using System.Linq;
using System.Management;
using System.Runtime.InteropServices;
using System.Security.Cryptography;
using System.Diagnostics.CodeAnalysis;
using Microsoft.Win32.SafeHandles;

namespace DraveVia
  {
  public partial class DCM3 : IDisposable, ILoggableProduct
    {
    /// <summary>
    /// Asks the SpinEvaluator delegate for a position and two vectors at parameter t, then copies
    /// each into its output array. The delegate always computes all three. A null output array only
    /// skips that copy, so the native side can request just the values it needs.
    /// </summary>
    internal void
    spin_evaluator_internal ([Out][MarshalAs (UnmanagedType.LPArray, SizeConst = 3)] double[] pt,
                             [Out][MarshalAs (UnmanagedType.LPArray, SizeConst = 3)] double[] p1,
                             [Out][MarshalAs (UnmanagedType.LPArray, SizeConst = 3)] double[] p2,
                             IntPtr ag,
                             double t)
      {
      Logger.FrustumFunctionEnter (this, SpinEvaluatorMethod);

      Position ptt;
      Vector t1;
      Vector t2;

      object obj = Nodes.ObjectOf (ag);

      Logger.FrustumFunctionCall (this, SpinEvaluatorMethod, obj, t);

      // The out locals are filled only here. Moving the copies or the leave log above this call
      // would read unassigned values and fail to compile.
      fFrustumDelegates.SpinEvaluator (out ptt, out t1, out t2, obj, t);

      // Array.Copy copies exactly three components, so ToArray must yield at least three elements.
      // A shorter source makes Array.Copy throw.
      if (pt != null) Array.Copy (ptt.ToArray (), pt, 3);
      if (p1 != null) Array.Copy (t1.ToArray (), p1, 3);
      if (p2 != null) Array.Copy (t2.ToArray (), p2, 3);

      // The leave record always logs all three computed values, even those whose output array was
      // null and never written.
      Logger.FrustumFunctionLeave (this, SpinEvaluatorMethod, null, ptt, t1, t2, obj, t);
      }

    /// <summary>
    /// Both output arrays are copied without a null check. The native caller must supply vec and
    /// dir, because Array.Copy throws on a null destination.
    /// </summary>
    internal void
    spin_axis_internal ([Out][MarshalAs (UnmanagedType.LPArray, SizeConst = 3)] double[] vec,
                        [Out][MarshalAs (UnmanagedType.LPArray, SizeConst = 3)] double[] dir, IntPtr uid)
      {
      Logger.FrustumFunctionEnter (this, SpinAxisMethod);

      Position vectorPt;
      Vector   vectorDir;

      object obj = Nodes.ObjectOf (uid);

      Logger.FrustumFunctionCall (this, SpinAxisMethod, obj);

      fFrustumDelegates.SpinAxis (out vectorPt, out vectorDir, obj);

      Array.Copy (vectorPt.ToArray (), vec, 3);
      Array.Copy (vectorDir.ToArray (), dir, 3);

      Logger.FrustumFunctionLeave (this, SpinAxisMethod, null, vectorPt, vectorDir, obj);
      }

    /// <summary>
    /// Returns the delegate's ParametricType unchanged. The delegate assigns t_low and t_up
    /// directly through the out parameters, so no copying is needed here.
    /// </summary>
    internal ParametricType
    parametric_curve_limits_internal (out double t_low, out double t_up, IntPtr ag)
      {
      Logger.FrustumFunctionEnter (this, ParametricCurveLimitsMethod);

      ParametricType retVal;

      object obj = Nodes.ObjectOf (ag);

      Logger.FrustumFunctionCall (this, ParametricCurveLimitsMethod, obj);

      retVal = fFrustumDelegates.ParametricCurveLimits (out t_low, out t_up, obj);

      Logger.FrustumFunctionLeave (this, ParametricCurveLimitsMethod, retVal, t_low, t_up, obj);

      return retVal;
      }

    /// <summary>
    /// Uses the same pattern as spin_evaluator_internal, but routes to the ParametricCurveEvaluator
    /// delegate. It evaluates at t, and each output array is optional.
    /// </summary>
    internal void
    parametric_curve_evaluator_internal ([Out][MarshalAs (UnmanagedType.LPArray, SizeConst = 3)] double[] pt,
                                         [Out][MarshalAs (UnmanagedType.LPArray, SizeConst = 3)] double[] p1,
                                         [Out][MarshalAs (UnmanagedType.LPArray, SizeConst = 3)] double[] p2,
                                         IntPtr ag, double t)
      {
      Logger.FrustumFunctionEnter (this, ParametricCurveEvaluatorMethod);

      Position ptt;
      Vector t1;
      Vector t2;

      object obj = Nodes.ObjectOf (ag);

      Logger.FrustumFunctionCall (this, ParametricCurveEvaluatorMethod, obj, t);

      fFrustumDelegates.ParametricCurveEvaluator (out ptt, out t1, out t2, obj, t);

      if (pt != null) Array.Copy (ptt.ToArray (), pt, 3);
      if (p1 != null) Array.Copy (t1.ToArray (), p1, 3);
      if (p2 != null) Array.Copy (t2.ToArray (), p2, 3);

      Logger.FrustumFunctionLeave (this, ParametricCurveEvaluatorMethod, null, ptt, t1, t2, obj, t);
      }

    /// <summary>
    /// Stores the delegate's count under ag in DiscontinuityArrayLengths as well as returning it. A
    /// later pcurve_discon_values_internal call for the same ag checks its array against that
    /// stored count.
    /// </summary>
    internal int
    pcurve_n_discons_internal (IntPtr ag)
      {
      Logger.FrustumFunctionEnter (this, PCurveNDisconsMethod);

      object obj = Nodes.ObjectOf (ag);

      Logger.FrustumFunctionCall (this, PCurveNDisconsMethod, obj);

      int retVal           = fFrustumDelegates.PCurveNDiscons (obj);
      // The count is recorded before it is returned. By the time native code can act on the count,
      // the stored length already matches it.
      DiscontinuityArrayLengths.Set (ag, retVal);

      Logger.FrustumFunctionLeave (this, PCurveNDisconsMethod, retVal, obj);

      return (retVal);
      }

    /// <summary>
    /// Copies the delegate's discontinuity values into the native buffer at unmanaged_values, after
    /// reconciling them with the count stored for ag.
    /// </summary>
    internal void
    pcurve_discon_values_internal (IntPtr ag, IntPtr unmanaged_values)
      {
      Logger.FrustumFunctionEnter (this, PCurveDisconValuesMethod);

      object obj = Nodes.ObjectOf (ag);

      Logger.FrustumFunctionCall (this, PCurveDisconValuesMethod, obj);

      fFrustumDelegates.PCurveDisconValues (obj, out var values);
      // The array is passed by ref, so it may be replaced before the write. The
      // IntegrationDebugMessage delegate and this method's id are handed over for reporting a
      // count mismatch through the debug-message path.
      DiscontinuityArrayLengths.ResizeArrayAndReportIfSizeIsInconsistent (ref values, ag, this, fFrustumDelegates.IntegrationDebugMessage, PCurveDisconValuesMethod);
      // Runs after the reconciliation above, so the number of doubles written follows the
      // reconciled array, not the delegate's original one.
      Converters.SetIntPtrArrayFromDoubleArray (unmanaged_values, values);

      Logger.FrustumFunctionLeave (this, PCurveDisconValuesMethod, null, obj, values);
      }

    /// <summary>
    /// Evaluates the curve at discontinuity index dcon_indx and parameter t on the given side. All
    /// three side-specific values are copied into whichever output arrays are non-null.
    /// </summary>
    internal void
    pcurve_discon_data_internal ([Out][MarshalAs (UnmanagedType.LPArray, SizeConst = 3)] double[] pt,
                                 [Out][MarshalAs (UnmanagedType.LPArray, SizeConst = 3)] double[] p1,
                                 [Out][MarshalAs (UnmanagedType.LPArray, SizeConst = 3)] double[] p2,
                                 IntPtr ag, int dcon_indx, double t, DiscontinuitySide side)
      {
      Logger.FrustumFunctionEnter (this, PCurveDisconDataMethod);

      Position ptt;
      Vector t1;
      Vector t2;

      object obj = Nodes.ObjectOf (ag);

      Logger.FrustumFunctionCall (this, PCurveDisconDataMethod, obj, dcon_indx, t, side);

      fFrustumDelegates.PCurveDisconData (out ptt, out t1, out t2, obj, dcon_indx, t, side);

      if (pt != null) Array.Copy (ptt.ToArray (), pt, 3);
      if (p1 != null) Array.Copy (t1.ToArray (), p1, 3);
      if (p2 != null) Array.Copy (t2.ToArray (), p2, 3);

      Logger.FrustumFunctionLeave (this, PCurveDisconDataMethod, null, ptt, t1, t2, obj, dcon_indx, t, side);
      }

    /// <summary>
    /// Returns the delegate's PCurveType and copies its position and vector into pt and dir when
    /// those arrays are supplied. The declarations in the out arguments keep both values in scope
    /// for the leave log.
    /// </summary>
    internal PCurveType
    parametric_curve_planar_internal ([Out][MarshalAs (UnmanagedType.LPArray, SizeConst = 3)] double[] pt,
                                      [Out][MarshalAs (UnmanagedType.LPArray, SizeConst = 3)] double[] dir,
                                      IntPtr ag)
      {
      Logger.FrustumFunctionEnter (this, ParametricCurvePlanarMethod);

      object obj = Nodes.ObjectOf (ag);

      Logger.FrustumFunctionCall (this, ParametricCurvePlanarMethod, obj);

      PCurveType retVal = fFrustumDelegates.ParametricCurvePlanar (out Position position, out Vector vector, obj);

      if (pt != null) Array.Copy (position.ToArray (), pt, 3);
      if (dir != null) Array.Copy (vector.ToArray (), dir, 3);

      Logger.FrustumFunctionLeave (this, ParametricCurvePlanarMethod, retVal, position, vector, obj);

      return retVal;
      }

    /// <summary>
    /// Forwards all six limit values, a type and two bounds for each of u and v, straight from the
    /// delegate to the native caller.
    /// </summary>
    internal void
    parametric_surface_limits_internal (out ParametricType u_type, out double u_low, out double u_up,
                                        out ParametricType v_type, out double v_low, out double v_up, IntPtr ag)
      {
      Logger.FrustumFunctionEnter (this, ParametricSurfaceLimitsMethod);

      object obj = Nodes.ObjectOf (ag);

      Logger.FrustumFunctionCall (this, ParametricSurfaceLimitsMethod, obj);

      fFrustumDelegates.ParametricSurfaceLimits (out u_type, out u_low, out u_up, out v_type, out v_low, out v_up, obj);

      Logger.FrustumFunctionLeave (this, ParametricSurfaceLimitsMethod, null, u_type, u_low, u_up, v_type, v_low, v_up, obj);
      }

    /// <summary>
    /// Copies the point and five vectors into six optional arrays. The pairing is positional:
    /// U1→qu, V1→qv, U2→quu, UV→quv, V2→qvv. Reordering either the delegate's out arguments or the
    /// copies would send a vector to the wrong slot.
    /// </summary>
    internal void
    parametric_surface_evaluator_internal ([Out][MarshalAs (UnmanagedType.LPArray, SizeConst = 3)] double[] q,
                                           [Out][MarshalAs (UnmanagedType.LPArray, SizeConst = 3)] double[] qu,
                                           [Out][MarshalAs (UnmanagedType.LPArray, SizeConst = 3)] double[] qv,
                                           [Out][MarshalAs (UnmanagedType.LPArray, SizeConst = 3)] double[] quu,
                                           [Out][MarshalAs (UnmanagedType.LPArray, SizeConst = 3)] double[] quv,
                                           [Out][MarshalAs (UnmanagedType.LPArray, SizeConst = 3)] double[] qvv,
                                           IntPtr ag,
                                           double u, double v)
      {
      Logger.FrustumFunctionEnter (this, ParametricSurfaceEvaluatorMethod);

      Position PT;
      Vector   U1;
      Vector   V1;
      Vector   U2;
      Vector   UV;
      Vector   V2;

      object obj = Nodes.ObjectOf (ag);

      Logger.FrustumFunctionCall (this, ParametricSurfaceEvaluatorMethod, obj, u, v);

      fFrustumDelegates.ParametricSurfaceEvaluator (out PT, out U1, out V1, out U2, out UV, out V2, obj, u, v);

      if (q   != null) Array.Copy (PT.ToArray (), q,   3);
      if (qu  != null) Array.Copy (U1.ToArray (), qu,  3);
      if (qv  != null) Array.Copy (V1.ToArray (), qv,  3);
      if (quu != null) Array.Copy (U2.ToArray (), quu, 3);
      if (quv != null) Array.Copy (UV.ToArray (), quv, 3);
      if (qvv != null) Array.Copy (V2.ToArray (), qvv, 3);

      Logger.FrustumFunctionLeave (this, ParametricSurfaceEvaluatorMethod, null, PT, U1, V1, U2, UV, V2, obj, u, v);
      }

    /// <summary>
    /// Records both direction counts under ag in one call. psurf_discon_values_internal can then
    /// check its u and v arrays against them independently.
    /// </summary>
    internal void
    psurf_n_discons_internal (IntPtr ag,
                              out int u_num, out int v_num)
      {
      Logger.FrustumFunctionEnter (this, PSurfNDisconsMethod);

      object obj = Nodes.ObjectOf (ag);

      Logger.FrustumFunctionCall (this, PSurfNDisconsMethod, obj);

      fFrustumDelegates.PSurfNDiscons (obj, out u_num, out v_num);
      DiscontinuityArrayLengths.Set (ag, u_num, v_num);

      Logger.FrustumFunctionLeave (this, PSurfNDisconsMethod, null, obj, u_num, v_num);
      }

    /// <summary>
    /// Reconciles both value arrays against the u and v counts stored for ag, then writes each to
    /// its own native buffer. The u array goes to unmanaged_u_values and the v array to
    /// unmanaged_v_values.
    /// </summary>
    internal void
    psurf_discon_values_internal (IntPtr ag, IntPtr unmanaged_u_values, IntPtr unmanaged_v_values)
      {
      Logger.FrustumFunctionEnter (this, PSurfDisconValuesMethod);

      object obj = Nodes.ObjectOf (ag);

      Logger.FrustumFunctionCall (this, PSurfDisconValuesMethod, obj);

      fFrustumDelegates.PSurfDisconValues (obj, out var u_values, out var v_values);
      // Both arrays pass by ref through a single reconciliation call, so either may be replaced
      // before the writes that follow.
      DiscontinuityArrayLengths.ResizeArrayAndReportIfSizeIsInconsistent (ref u_values, ref v_values, ag, this, fFrustumDelegates.IntegrationDebugMessage, PSurfDisconValuesMethod);
      Converters.SetIntPtrArrayFromDoubleArray (unmanaged_u_values, u_values);
      Converters.SetIntPtrArrayFromDoubleArray (unmanaged_v_values, v_values);

      Logger.FrustumFunctionLeave (this, PSurfDisconValuesMethod, null, obj, u_values, v_values);
      }

    /// <summary>
    /// The surface form of pcurve_discon_data_internal. Separate discontinuity indices and sides
    /// for u and v select the evaluation, and the six outputs follow the same positional pairing as
    /// parametric_surface_evaluator_internal.
    /// </summary>
    internal void
    psurf_discon_data_internal ([Out][MarshalAs (UnmanagedType.LPArray, SizeConst = 3)] double[] p,
                                [Out][MarshalAs (UnmanagedType.LPArray, SizeConst = 3)] double[] pu,
                                [Out][MarshalAs (UnmanagedType.LPArray, SizeConst = 3)] double[] pv,
                                [Out][MarshalAs (UnmanagedType.LPArray, SizeConst = 3)] double[] puu,
                                [Out][MarshalAs (UnmanagedType.LPArray, SizeConst = 3)] double[] puv,
                                [Out][MarshalAs (UnmanagedType.LPArray, SizeConst = 3)] double[] pvv,
                                IntPtr ag,
                                int u_discon_indx, int v_discon_indx, double u, double v,
                                DiscontinuitySide u_side, DiscontinuitySide v_side)
      {
      Logger.FrustumFunctionEnter (this, PSurfDisconDataMethod);

      Position PT;
      Vector   U1;
      Vector   V1;
      Vector   U2;
      Vector   UV;
      Vector   V2;

      object obj = Nodes.ObjectOf (ag);

      Logger.FrustumFunctionCall (this, PSurfDisconDataMethod, obj, u_discon_indx, v_discon_indx, u, v, u_side, v_side);

      fFrustumDelegates.PSurfDisconData (out PT, out U1, out V1, out U2, out UV, out V2,
                                         obj, u_discon_indx, v_discon_indx, u, v, u_side, v_side);

      if (p   != null) Array.Copy (PT.ToArray (), p,   3);
      if (pu  != null) Array.Copy (U1.ToArray (), pu,  3);
      if (pv  != null) Array.Copy (V1.ToArray (), pv,  3);
      if (puu != null) Array.Copy (U2.ToArray (), puu, 3);
      if (puv != null) Array.Copy (UV.ToArray (), puv, 3);
      if (pvv != null) Array.Copy (V2.ToArray (), pvv, 3);

      Logger.FrustumFunctionLeave (this, PSurfDisconDataMethod, null, PT, U1, V1, U2, UV, V2, obj, u_discon_indx, v_discon_indx, u, v, u_side, v_side);
      }

    /// <summary>
    /// Notification only: it forwards the mapped object to SplineChanged and returns nothing to
    /// native code.
    /// </summary>
    internal void
    spline_changed_internal (IntPtr ag)
      {
      Logger.FrustumFunctionEnter (this, SplineChangedMethod);

      object obj = Nodes.ObjectOf (ag);

      Logger.FrustumFunctionCall (this, SplineChangedMethod, obj);

      fFrustumDelegates.SplineChanged (obj);

      Logger.FrustumFunctionLeave (this, SplineChangedMethod, null, obj);
      }

    /// <summary>
    /// Forwards the mapped object to SplineStatus. Nothing is returned or copied back.
    /// </summary>
    internal void
    spline_status_internal (IntPtr ag)
      {
      Logger.FrustumFunctionEnter (this, SplineStatusMethod);

      object obj = Nodes.ObjectOf (ag);

      Logger.FrustumFunctionCall (this, SplineStatusMethod, obj);

      fFrustumDelegates.SplineStatus (obj);

      Logger.FrustumFunctionLeave (this, SplineStatusMethod, null, obj);
      }

    /// <summary>
    /// Passes the BSDataMask m through unchanged, so the delegate decides which data to update.
    /// </summary>
    internal void
    spline_update_internal (IntPtr ag, BSDataMask m)
      {
      Logger.FrustumFunctionEnter (this, SplineUpdateMethod);

      object obj = Nodes.ObjectOf (ag);

      Logger.FrustumFunctionCall (this, SplineUpdateMethod, obj, m);

      fFrustumDelegates.SplineUpdate (obj, m);

      Logger.FrustumFunctionLeave (this, SplineUpdateMethod, null, obj, m);
      }

    /// <summary>
    /// Returns the delegate's double unchanged after logging it.
    /// </summary>
    internal double
    equation_constant_value_internal (IntPtr uid)
      {
      Logger.FrustumFunctionEnter (this, EquationConstantValueMethod);

      object obj = Nodes.ObjectOf (uid);

      Logger.FrustumFunctionCall (this, EquationConstantValueMethod, obj);

      double retVal = fFrustumDelegates.EquationConstantValue (obj);

      Logger.FrustumFunctionLeave (this, EquationConstantValueMethod, retVal, obj);

      return retVal;
      }

    /// <summary>
    /// Maps each of the three handles separately. The E, V, C order stays the same in the log
    /// records and in the delegate call.
    /// </summary>
    internal double
    equation_coefficient_value_internal (IntPtr ae, IntPtr av, IntPtr ac)
      {
      Logger.FrustumFunctionEnter (this, EquationCoefficientValueMethod);

      object obj_E = Nodes.ObjectOf (ae);
      object obj_V = Nodes.ObjectOf (av);
      object obj_C = Nodes.ObjectOf (ac);

      Logger.FrustumFunctionCall (this, EquationCoefficientValueMethod, obj_E, obj_V, obj_C);

      double retVal = fFrustumDelegates.EquationCoefficientValue (obj_E, obj_V, obj_C);

      Logger.FrustumFunctionLeave (this, EquationCoefficientValueMethod, retVal, obj_E, obj_V, obj_C);

      return retVal;
      }

    /// <summary>
    /// Returns the delegate's start value for the mapped object unchanged.
    /// </summary>
    internal double
    variable_start_value_internal (IntPtr uid)
      {
      Logger.FrustumFunctionEnter (this, VariableStartValueMethod);

      object obj = Nodes.ObjectOf (uid);

      Logger.FrustumFunctionCall (this, VariableStartValueMethod, obj);

      double retVal = fFrustumDelegates.VariableStartValue (obj);

      Logger.FrustumFunctionLeave (this, VariableStartValueMethod, retVal, obj);

      return retVal;
      }

    /// <summary>
    /// The value comes before the object here, matching the parameter order of VariableNewValue.
    /// </summary>
    internal void
    variable_new_value_internal (double val, IntPtr uid)
      {
      Logger.FrustumFunctionEnter (this, VariableNewValueMethod);

      object obj = Nodes.ObjectOf (uid);

      Logger.FrustumFunctionCall (this, VariableNewValueMethod, val, obj);

      fFrustumDelegates.VariableNewValue (val, obj);

      Logger.FrustumFunctionLeave (this, VariableNewValueMethod, null, val, obj);
      }

    /// <summary>
    /// Returns the delegate's VariableAngleReturn. The angle itself arrives through val, which the
    /// delegate assigns directly.
    /// </summary>
    internal VariableAngleReturn
    variable_angle_value_internal (IntPtr uid, out double val)
      {
      Logger.FrustumFunctionEnter (this, VariableAngleValueMethod);

      object obj = Nodes.ObjectOf (uid);

      Logger.FrustumFunctionCall (this, VariableAngleValueMethod, obj);

      VariableAngleReturn retVal = fFrustumDelegates.VariableAngleValue (obj, out val);

      Logger.FrustumFunctionLeave (this, VariableAngleValueMethod, retVal, obj, val);

      return retVal;
      }

    /// <summary>
    /// Forwards the old and new DNodeStatus together with the mapped object. v_status_internal does
    /// the same with GNodeStatus for its node handle.
    /// </summary>
    internal void
    e_status_internal (DNodeStatus old_status, DNodeStatus new_status, IntPtr ae)
      {
      Logger.FrustumFunctionEnter (this, EStatusMethod);

      object obj = Nodes.ObjectOf (ae);

      Logger.FrustumFunctionCall (this, EStatusMethod, old_status, new_status, obj);

      fFrustumDelegates.EStatus (old_status, new_status, obj);

      Logger.FrustumFunctionLeave (this, EStatusMethod, null, old_status, new_status, obj);
      }

    internal void
    v_status_internal (GNodeStatus old_status, GNodeStatus new_status, IntPtr av)
      {
      Logger.FrustumFunctionEnter (this, VStatusMethod);

      object obj = Nodes.ObjectOf (av);

      Logger.FrustumFunctionCall (this, VStatusMethod, old_status, new_status, obj);

      fFrustumDelegates.VStatus (old_status, new_status, obj);

      Logger.FrustumFunctionLeave (this, VStatusMethod, null, old_status, new_status, obj);
      }

    /// <summary>
    /// Returns the delegate's EType for the mapped object unchanged.
    /// </summary>
    internal EType
    equation_type_internal (IntPtr uid)
      {
      Logger.FrustumFunctionEnter (this, EquationTypeMethod);

      object obj = Nodes.ObjectOf (uid);

      Logger.FrustumFunctionCall (this, EquationTypeMethod, obj);

      EType retVal = fFrustumDelegates.EquationType (obj);

      Logger.FrustumFunctionLeave (this, EquationTypeMethod, retVal, obj);

      return retVal;
      }

    /// <summary>
    /// The derivative comes back through df. The EquationStatus result is returned alongside it for
    /// the native side to interpret.
    /// </summary>
    internal EquationStatus
    equation_derivative_value_internal (IntPtr ae, IntPtr av, IntPtr ac, out double df)
      {
      Logger.FrustumFunctionEnter (this, EquationDerivativeValueMethod);

      object obj_E = Nodes.ObjectOf (ae);
      object obj_V = Nodes.ObjectOf (av);
      object obj_C = Nodes.ObjectOf (ac);

      Logger.FrustumFunctionCall (this, EquationDerivativeValueMethod, obj_E, obj_V, obj_C);

      EquationStatus retVal = fFrustumDelegates.EquationDerivativeValue (obj_E, obj_V, obj_C, out df);

      Logger.FrustumFunctionLeave (this, EquationDerivativeValueMethod, retVal, obj_E, obj_V, obj_C, df);

      return retVal;
      }

    /// <summary>
    /// Assigns the residual from the delegate and returns the delegate's status unchanged.
    /// </summary>
    internal EquationStatus
    equation_residual_internal (IntPtr ae, out double residual)
      {
      Logger.FrustumFunctionEnter (this, EquationResidualMethod);

      object obj = Nodes.ObjectOf (ae);

      Logger.FrustumFunctionCall (this, EquationResidualMethod, obj);

      EquationStatus retVal = fFrustumDelegates.EquationResidual (obj, out residual);

      Logger.FrustumFunctionLeave (this, EquationResidualMethod, retVal, obj, residual);

      return retVal;
      }

    /// <summary>
    /// The delegate is read once into a local, so the null test and the invocation use the same
    /// reference. When no delegate is set, the object lookup is skipped and obj logs as null.
    /// </summary>
    internal void
    erased_node_internal(NodeType type, IntPtr node_ptr, IntPtr uid)
      {
      Logger.FrustumFunctionEnter (this, ErasedNodeMethod);

      ErasedNodeDelegate nodeDelegate = fFrustumDelegates.ErasedNode;
      object obj = nodeDelegate is null ? null : Nodes.ObjectOf (uid);

      Logger.FrustumFunctionCall (this, ErasedNodeMethod, type, obj);

      if (nodeDelegate != null)
        nodeDelegate (type, obj);

      // Runs whether or not a delegate is set. It comes after the delegate, so the delegate still
      // receives the object before the mapping for uid is dropped.
      Nodes.Remove (uid);

      Logger.FrustumFunctionLeave (this, ErasedNodeMethod, null, type, obj);
      }

    /// <summary>
    /// No handle is mapped here: the delegate receives this DCM3 instance and the AbortCode, and
    /// its AbortResponse goes back to native code.
    /// </summary>
    internal AbortResponse
    abort_continue_internal (IntPtr ap, AbortCode rs)
      {
      Logger.FrustumFunctionEnter (this, AbortContinueMethod);

      Logger.FrustumFunctionCall (this, AbortContinueMethod, this, rs);

      AbortResponse retVal = fFrustumDelegates.AbortContinue (this, rs);

      Logger.FrustumFunctionLeave (this, AbortContinueMethod, retVal, this, rs);

      return (retVal);
      }

    /// <summary>
    /// Mirrors abort_continue_internal, but routes to the AbortStop delegate.
    /// </summary>
    internal AbortResponse
    abort_stop_internal (IntPtr ap, AbortCode rs)
      {
      Logger.FrustumFunctionEnter (this, AbortStopMethod);

      Logger.FrustumFunctionCall (this, AbortStopMethod, this, rs);

      AbortResponse retVal = fFrustumDelegates.AbortStop (this, rs);

      Logger.FrustumFunctionLeave (this, AbortStopMethod, retVal, this, rs);

      return (retVal);
      }

    /// <summary>
    /// Forwards the mapped object to ParametricRegenerate. It returns nothing.
    /// </summary>
    internal void
    parametric_regenerate_internal (IntPtr ag)
      {
      Logger.FrustumFunctionEnter (this, ParametricRegenerateMethod);

      object obj = Nodes.ObjectOf (ag);

      Logger.FrustumFunctionCall (this, ParametricRegenerateMethod, obj);

      fFrustumDelegates.ParametricRegenerate (obj);

      Logger.FrustumFunctionLeave (this, ParametricRegenerateMethod, null, obj);
      }

    /// <summary>
    /// Passes this instance together with the message type, text and details to the
    /// IntegrationDebugMessage delegate.
    /// </summary>
    internal void
    integration_debug_message_internal (IntPtr app_ptr, DebugMessageType type, string message, string details)
      {
      Logger.FrustumFunctionEnter (this, IntegrationDebugMessageMethod);

      Logger.FrustumFunctionCall (this, IntegrationDebugMessageMethod, this, type, message, details);

      fFrustumDelegates.IntegrationDebugMessage (this, type, message, details);

      Logger.FrustumFunctionLeave (this, IntegrationDebugMessageMethod, null, this, type, message, details);
      }

    /// <summary>
    /// Builds a new TaskManager on every call from this instance, the native task_manager pointer
    /// and n_tasks. The delegate's FOutcome is returned to native code.
    /// </summary>
    internal
    FOutcome run_multiple_tasks_internal (IntPtr app_ptr, int n_tasks, IntPtr task_manager)
      {
      Logger.FrustumFunctionEnter (this, RunMultipleTasksMethod);

      TaskManager manager = new TaskManager (this, task_manager, n_tasks);

      Logger.FrustumFunctionCall (this, RunMultipleTasksMethod, this, manager);

      FOutcome retVal = fFrustumDelegates.RunMultipleTasks (this, manager);

      Logger.FrustumFunctionLeave (this, RunMultipleTasksMethod, retVal, this, manager);

      return (retVal);
      }

    /// <summary>
    /// Validates the BS generator data only when the mask includes GeneratorBS. A set flag with no
    /// GeneratorBS value throws before anything is registered. The bool result comes from
    /// Nodes.UpdateObjectAfterAdd, not from the native status, which goes out through status.
    /// </summary>
    public bool AddGeneratedSurfaceG (object ag, ref GeneratedSurfaceData gensurf_data, out GeneratedSurfaceStatus status)
      {
      Logger.FunctionEnter (this, AddGeneratedSurfaceGMethod, ag, gensurf_data);

      IntPtr addedSurfacePtr;
      bool addedOK;
      // True whenever the GeneratorBS flag is set. Whether the data itself is valid is checked
      // only inside the block below.
      bool bsMaskIsOK =
        gensurf_data.GenSurfDataMask.HasFlag (GeneratedSurfaceDataMask.GeneratorBS);

      if (bsMaskIsOK)
        {
        if (!gensurf_data.GeneratorBS.HasValue) throw new InvalidArgumentRALTARIOException ();

        BSData bsData = gensurf_data.GeneratorBS.Value;
        ThrowIfNot.ValidCreationBSDataStruct (ref bsData, Nodes);
        }

      // The marshalled data lives only inside this block. The native call and the write-back into
      // gensurf_data must both happen before disposal.
      using (var internalData = new InternalGeneratedSurfaceData (ref gensurf_data, Nodes, Nodes))
        {
        // ag is registered with Nodes first, so the native add gets a pointer it can associate
        // with the new surface.
        IntPtr pointer = Nodes.AddGeometry (ag);
        addedSurfacePtr = DCM3_add_generated_surface_g (ds, pointer, ref internalData.marshaled, out status);
        addedOK = Nodes.UpdateObjectAfterAdd(addedSurfacePtr, pointer, ChangeGPtr, ds);
        // Updates the caller's struct from the marshalled data after the native call has run,
        // while internalData is still alive.
        internalData.SetExternalBadDataMask(ref gensurf_data);
        }

      Logger.FunctionLeave (this, AddGeneratedSurfaceGMethod, addedOK, ag, gensurf_data, status);

      return addedOK;
      }

    /// <summary>
    /// Makes one native enquiry, or two when GeneratorBS is requested. The first call learns the BS
    /// data's mask. Empty buffers are then created for every field active in that mask, and the
    /// second call fills them. The status returned comes from the last call.
    /// </summary>
    public GeneratedSurfaceStatus EnquireGeneratedSurface (object gsgn, ref GeneratedSurfaceData gensurf_data)
      {
      Logger.FunctionEnter (this, EnquireGeneratedSurfaceMethod, gsgn);
      ThrowIfNot.GeometryOrNull (gsgn, Nodes);

      GeneratedSurfaceStatus status = 0;

      using (var internalData = new InternalGeneratedSurfaceData (ref gensurf_data))
        {
        if (gensurf_data.GenSurfDataMask.HasFlag (GeneratedSurfaceDataMask.GeneratorBS))
          {
          status = DCM3_enquire_generated_surface (ds, Nodes.PointerOf (gsgn), ref internalData.marshaled);
          internalData.UpdateBSFromMarshaled ();

          // Reads the mask from gensurf_data.GeneratorBS, which must hold a value here or .Value
          // throws.
          BSData bsData = gensurf_data.GeneratorBS.Value;
          internalData.CreateEmptyMarshalableBSDataForAllActiveInMask (bsData.DataMask, Nodes);
          }

        // Always runs. Without GeneratorBS this is the only native call; with it, this call fills
        // the buffers allocated just above.
        status = DCM3_enquire_generated_surface (ds, Nodes.PointerOf (gsgn), ref internalData.marshaled);
        internalData.CopyMaskedFieldsToExternal (ref gensurf_data, Nodes);
        }

      Logger.FunctionLeave (this, EnquireGeneratedSurfaceMethod, status, gsgn, gensurf_data);

      return status;
      }

    /// <summary>
    /// Both validations run before any marshalling, so invalid input throws without reaching the
    /// native update.
    /// </summary>
    public GeneratedSurfaceStatus UpdateGeneratedSurface (object gsgn, ref GeneratedSurfaceData gensurf_data)
      {
      Logger.FunctionEnter (this, UpdateGeneratedSurfaceMethod, gsgn);
      ThrowIfNot.GeometryOrNull (gsgn, Nodes);
      ThrowIfNot.ValidUpdateGenSurfDataStruct (this, gsgn, ref gensurf_data, Nodes);

      GeneratedSurfaceStatus status = 0;

      using (var internalData = new InternalGeneratedSurfaceData (ref gensurf_data, Nodes, Nodes))
        {
        status = DCM3_update_generated_surface (ds, Nodes.PointerOf (gsgn), ref internalData.marshaled);
        // Updates the caller's struct from the marshalled data after the native update, before
        // internalData is disposed.
        internalData.SetExternalBadDataMask (ref gensurf_data);
        }

      Logger.FunctionLeave (this, UpdateGeneratedSurfaceMethod, status, gsgn, gensurf_data);

      return status;
      }

    /// <summary>
    /// Calls the native function directly with no marshalling wrapper. min and max are assigned by
    /// the native call and returned with its status.
    /// </summary>
    public GeneratedSurfaceStatus GeneratedSurfaceParameterLimits (object gsgn, out double min, out double max)
      {
      Logger.FunctionEnter (this, GeneratedSurfaceParameterLimitsMethod, gsgn);
      ThrowIfNot.GeometryOrNull (gsgn, Nodes);
      GeneratedSurfaceStatus status = DCM3_generated_surface_parameter_limits (ds, Nodes.PointerOf (gsgn), out min, out max);

      Logger.FunctionLeave (this, GeneratedSurfaceParameterLimitsMethod, status, gsgn, min, max);

      return status;
      }
    }
  }
