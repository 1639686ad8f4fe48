/*
 * Builds the table of native-callable callback pointers for a DCM3 instance. It also keeps the
 * expected discontinuity array lengths, journals generated-surface data and marshals that data
 * into an internal form. For each callback, SetDelegates checks whether the caller supplied the
 * matching public delegate. If so, it stores the internal wrapper bound to the DCM3 instance and
 * converts it with Marshal.GetFunctionPointerForDelegate; if not, it leaves the slot null and the
 * pointer zero. The length store is filled per parametric object through Set and later used to
 * trim or pad arrays returned by callbacks. InternalGeneratedSurfaceData reads the public struct's
 * mask first and marshals only the flagged parts into unmanaged memory it owns.
 */
using System;
using System.Reflection;
using System.Runtime.ExceptionServices;
using System.Runtime.InteropServices;
using System.Collections.Generic;
using System.Security;

namespace DraveVia
{
  public partial class DCM3 : IDisposable, ILoggableProduct
  {
    internal partial struct InternalFrustumDelegates
    {
      /// <summary>
      /// Fills every callback slot from one public delegate set, binding each internal wrapper to
      /// con3's matching *_internal method. A wrapper is created for every entry, but SetDelegates
      /// keeps it only when the public delegate is non-null. Keeping the wrapper in a field of this
      /// struct keeps it reachable for as long as the struct is. A pointer from
      /// GetFunctionPointerForDelegate is valid only while its delegate has not been collected.
      /// </summary>
      internal InternalFrustumDelegates(ref FrustumDelegates publicDelegates, DCM3 con3)
      {
        // Worked case: with publicDelegates.GIdentify null, g_identify becomes null and
        // g_identify_function_pointer becomes IntPtr.Zero. With it set, g_identify is a wrapper
        // around con3.g_identify_internal and the pointer is a callable address for that wrapper.
        SetDelegates(publicDelegates.GIdentify, 					        new DCM3_g_identify_internal_delegate(con3.g_identify_internal), 				out g_identify, 				        out g_identify_function_pointer);
        SetDelegates(publicDelegates.PointPoint, 					        new DCM3_point_point_internal_delegate(con3.point_point_internal), 				out point_point, 				        out point_point_function_pointer);
        SetDelegates(publicDelegates.LinePoint, 					        new DCM3_line_point_internal_delegate(con3.line_point_internal), 				out line_point, 				        out line_point_function_pointer);
        SetDelegates(publicDelegates.LineDirection, 				      new DCM3_line_direction_internal_delegate(con3.line_direction_internal), 			out line_direction, 			      out line_direction_function_pointer);
        SetDelegates(publicDelegates.CircleCenter, 					      new DCM3_circle_center_internal_delegate(con3.circle_center_internal), 			  out circle_center, 			        out circle_center_function_pointer);
        SetDelegates(publicDelegates.CircleAxis, 					        new DCM3_circle_axis_internal_delegate(con3.circle_axis_internal), 				out circle_axis, 				        out circle_axis_function_pointer);
        SetDelegates(publicDelegates.CircleRadius, 					      new DCM3_circle_radius_internal_delegate(con3.circle_radius_internal), 			  out circle_radius, 			        out circle_radius_function_pointer);
        SetDelegates(publicDelegates.PlaneNormal, 					      new DCM3_plane_normal_internal_delegate(con3.plane_normal_internal), 			  out plane_normal, 			        out plane_normal_function_pointer);
        SetDelegates(publicDelegates.PlanePoint, 					        new DCM3_plane_point_internal_delegate(con3.plane_point_internal), 				out plane_point, 				        out plane_point_function_pointer);
        SetDelegates(publicDelegates.CylinderCenter,				      new DCM3_cylinder_center_internal_delegate(con3.cylinder_center_internal), 			out cylinder_center, 			      out cylinder_center_function_pointer);
        SetDelegates(publicDelegates.CylinderAxis, 					      new DCM3_cylinder_axis_internal_delegate(con3.cylinder_axis_internal), 			  out cylinder_axis, 			        out cylinder_axis_function_pointer);
        SetDelegates(publicDelegates.CylinderRadius,				      new DCM3_cylinder_radius_internal_delegate(con3.cylinder_radius_internal), 			out cylinder_radius, 			      out cylinder_radius_function_pointer);
        SetDelegates(publicDelegates.SphereCenter, 					      new DCM3_sphere_center_internal_delegate(con3.sphere_center_internal), 			  out sphere_center, 			        out sphere_center_function_pointer);
        SetDelegates(publicDelegates.SphereRadius, 					      new DCM3_sphere_radius_internal_delegate(con3.sphere_radius_internal), 			  out sphere_radius, 			        out sphere_radius_function_pointer);
        SetDelegates(publicDelegates.ConeData, 						        new DCM3_cone_data_internal_delegate(con3.cone_data_internal), 				  out cone_data, 				        out cone_data_function_pointer);
        SetDelegates(publicDelegates.TorusData, 					        new DCM3_torus_data_internal_delegate(con3.torus_data_internal), 				out torus_data, 				        out torus_data_function_pointer);
        SetDelegates(publicDelegates.EllipseData, 					      new DCM3_ellipse_data_internal_delegate(con3.ellipse_data_internal), 			  out ellipse_data, 			        out ellipse_data_function_pointer);
        SetDelegates(publicDelegates.PatternData, 					      new DCM3_pattern_data_internal_delegate(con3.pattern_data_internal), 			  out pattern_data, 			        out pattern_data_function_pointer);
        SetDelegates(publicDelegates.DOFOfSet, 						        new DCM3_dof_of_set_internal_delegate(con3.dof_of_set_internal), 				out dof_of_set, 				        out dof_of_set_function_pointer);

        // From here the slots cover dimensions, patterns, statuses, sweeps, spins, parametric
        // curves and surfaces, splines and equations, each still gated on its own public delegate.
        SetDelegates(publicDelegates.DimensionType,					      new DCM3_dimension_type_internal_delegate(con3.dimension_type_internal), 			out dimension_type, 			      out dimension_type_function_pointer);
        SetDelegates(publicDelegates.DimensionValue,				      new DCM3_dimension_value_internal_delegate(con3.dimension_value_internal), 			out dimension_value, 			      out dimension_value_function_pointer);
        SetDelegates(publicDelegates.PatternNewValue,				      new DCM3_pattern_new_value_internal_delegate(con3.pattern_new_value_internal), 		out pattern_new_value, 		    out pattern_new_value_function_pointer);
        SetDelegates(publicDelegates.PatternMultipliers,		      new DCM3_pattern_multipliers_internal_delegate(con3.pattern_multipliers_internal),	out pattern_multipliers,	    out pattern_multipliers_function_pointer);
        SetDelegates(publicDelegates.DimensionBounds,				      new DCM3_dimension_bounds_internal_delegate(con3.dimension_bounds_internal), 		out dimension_bounds, 		    out dimension_bounds_function_pointer);
                                                                                                            
        // The angle-axis slot is set to zero directly, without consulting any public delegate, so
        // this constructor never gives it a callable pointer.
        angle_axis_function_pointer = IntPtr.Zero;                                                          
        SetDelegates(publicDelegates.DimensionAlign,				      new DCM3_dimension_align_internal_delegate(con3.dimension_align_internal),			out dimension_align, 			      out dimension_align_function_pointer);
        SetDelegates(publicDelegates.TangentAlignment,			      new DCM3_tangent_alignment_internal_delegate(con3.tangent_alignment_internal), 		out tangent_alignment, 		    out tangent_alignment_function_pointer);
        SetDelegates(publicDelegates.DimensionHalfSpace,		      new DCM3_dimension_half_space_internal_delegate(con3.dimension_half_space_internal), 	out dimension_half_space, 	  out dimension_half_space_function_pointer);
        SetDelegates(publicDelegates.DimensionSurfaceOrientation,	new DCM3_dimension_surface_orientation_internal_delegate(con3.dimension_surface_orientation_internal), 	out dimension_surface_orientation, out dimension_surface_orientation_function_pointer);
        SetDelegates(publicDelegates.EqualRadiusType,				      new DCM3_equal_radius_type_internal_delegate(con3.equal_radius_type_internal), 		out equal_radius_type, 		    out equal_radius_type_function_pointer);
        SetDelegates(publicDelegates.DStatus,						          new DCM3_d_status_internal_delegate(con3.d_status_internal), 				  out d_status, 				        out d_status_function_pointer);
        SetDelegates(publicDelegates.DimensionToComponent,			    new DCM3_dimension_to_component_internal_delegate(con3.dimension_to_component_internal), out dimension_to_component, out dimension_to_component_function_pointer);
        SetDelegates(publicDelegates.DimensionPoint,				      new DCM3_dimension_point_internal_delegate(con3.dimension_point_internal), 			out dimension_point, 			      out dimension_point_function_pointer);
        SetDelegates(publicDelegates.DimensionPointUpdate,			    new DCM3_dimension_point_update_internal_delegate(con3.dimension_point_update_internal), out dimension_point_update, 	out dimension_point_update_function_pointer);
        SetDelegates(publicDelegates.DimensionParameter,			      new DCM3_dimension_parameter_internal_delegate(con3.dimension_parameter_internal), 		out dimension_parameter,		  out dimension_parameter_function_pointer);
        SetDelegates(publicDelegates.DimensionParameterUpdate,		  new DCM3_dimension_parameter_update_internal_delegate(con3.dimension_parameter_update_internal), out dimension_parameter_update,	out dimension_parameter_update_function_pointer);
        SetDelegates(publicDelegates.DimensionParameters,			      new DCM3_dimension_parameters_internal_delegate(con3.dimension_parameters_internal), 	  out dimension_parameters, 	out dimension_parameters_function_pointer);
        SetDelegates(publicDelegates.DimensionParametersUpdate,		  new DCM3_dimension_parameters_update_internal_delegate(con3.dimension_parameters_update_internal), 	out dimension_parameters_update, 	out dimension_parameters_update_function_pointer);
        SetDelegates(publicDelegates.EllipseDimensionParameter, 	new DCM3_ellipse_dimension_parameter_internal_delegate(con3.ellipse_dimension_parameter_internal),	out ellipse_dimension_parameter,	out ellipse_dimension_parameter_function_pointer);
        SetDelegates(publicDelegates.DimensionRigid,				      new DCM3_dimension_rigid_internal_delegate(con3.dimension_rigid_internal), 			out dimension_rigid, 			out dimension_rigid_function_pointer);
        SetDelegates(publicDelegates.DirectedDistance,				    new DCM3_directed_distance_internal_delegate(con3.directed_distance_internal), 		out directed_distance, 		out directed_distance_function_pointer);
        SetDelegates(publicDelegates.DSatisfiedStatus,				    new DCM3_d_satisfied_status_internal_delegate(con3.d_satisfied_status_internal), 		out d_satisfied_status, 		out d_satisfied_status_function_pointer);
        SetDelegates(publicDelegates.ESatisfiedStatus,				    new DCM3_e_satisfied_status_internal_delegate(con3.e_satisfied_status_internal), 		out e_satisfied_status, 		out e_satisfied_status_function_pointer);
        SetDelegates(publicDelegates.RSatisfiedStatus,				    new DCM3_r_satisfied_status_internal_delegate(con3.r_satisfied_status_internal), 		out r_satisfied_status, 		out r_satisfied_status_function_pointer);
        SetDelegates(publicDelegates.Transform,						        new DCM3_transform_internal_delegate(con3.transform_internal), 				out transform, 				out transform_function_pointer);
        SetDelegates(publicDelegates.SetRadius,						        new DCM3_set_radius_internal_delegate(con3.set_radius_internal), 				out set_radius, 				out set_radius_function_pointer);
        SetDelegates(publicDelegates.SetMinorRadius,				      new DCM3_set_minor_radius_internal_delegate(con3.set_minor_radius_internal), 		out set_minor_radius, 		out set_minor_radius_function_pointer);
        SetDelegates(publicDelegates.SetHalfAngle,					      new DCM3_set_half_angle_internal_delegate(con3.set_half_angle_internal), 			out set_half_angle, 			out set_half_angle_function_pointer);
        SetDelegates(publicDelegates.GStatus,						     new DCM3_g_status_internal_delegate(con3.g_status_internal), 				out g_status, 				out g_status_function_pointer);
        SetDelegates(publicDelegates.PStatus,						     new DCM3_p_status_internal_delegate(con3.p_status_internal), 				out p_status, 				out p_status_function_pointer);
        SetDelegates(publicDelegates.NewUnderdefinedStatus,			     new DCM3_new_underdefined_status_internal_delegate(con3.new_underdefined_status_internal), 	out new_underdefined_status, 	out new_underdefined_status_function_pointer);
        SetDelegates(publicDelegates.SweepLimits,					      new DCM3_sweep_limits_internal_delegate(con3.sweep_limits_internal), 			  out sweep_limits, 			        out sweep_limits_function_pointer);
        SetDelegates(publicDelegates.SweepEvaluator,				      new DCM3_sweep_evaluator_internal_delegate(con3.sweep_evaluator_internal), 			out sweep_evaluator, 			      out sweep_evaluator_function_pointer);
        SetDelegates(publicDelegates.SweepDirection,				      new DCM3_sweep_direction_internal_delegate(con3.sweep_direction_internal),	 		out sweep_direction, 			      out sweep_direction_function_pointer);
        SetDelegates(publicDelegates.SweepNDiscons,					      new DCM3_sweep_n_discons_internal_delegate(con3.sweep_n_discons_internal), 			out sweep_n_discons, 			      out sweep_n_discons_function_pointer);
        SetDelegates(publicDelegates.SweepDisconValues,				    new DCM3_sweep_discon_values_internal_delegate(con3.sweep_discon_values_internal), 		out sweep_discon_values, 		    out sweep_discon_values_function_pointer);
        SetDelegates(publicDelegates.SweepDisconData, 				    new DCM3_sweep_discon_data_internal_delegate(con3.sweep_discon_data_internal), 		out sweep_discon_data, 		out sweep_discon_data_function_pointer);
        SetDelegates(publicDelegates.SpinLimits,					      new DCM3_spin_limits_internal_delegate(con3.spin_limits_internal), 				out spin_limits, 				out spin_limits_function_pointer);
        SetDelegates(publicDelegates.SpinEvaluator,					      new DCM3_spin_evaluator_internal_delegate(con3.spin_evaluator_internal), 			out spin_evaluator, 			out spin_evaluator_function_pointer);
        SetDelegates(publicDelegates.SpinAxis,						      new DCM3_spin_axis_internal_delegate(con3.spin_axis_internal), 				out spin_axis, 				out spin_axis_function_pointer);
        SetDelegates(publicDelegates.ParametricCurveLimits,			    new DCM3_parametric_curve_limits_internal_delegate(con3.parametric_curve_limits_internal),	out parametric_curve_limits, 	out parametric_curve_limits_function_pointer);
        SetDelegates(publicDelegates.ParametricCurveEvaluator,		    new DCM3_parametric_curve_evaluator_internal_delegate(con3.parametric_curve_evaluator_internal), 	out parametric_curve_evaluator,	out parametric_curve_evaluator_function_pointer);
        SetDelegates(publicDelegates.PCurveNDiscons,				      new DCM3_pcurve_n_discons_internal_delegate(con3.pcurve_n_discons_internal), 		out pcurve_n_discons, 		out pcurve_n_discons_function_pointer);
        SetDelegates(publicDelegates.PCurveDisconValues,			      new DCM3_pcurve_discon_values_internal_delegate(con3.pcurve_discon_values_internal), 	out pcurve_discon_values, 		out pcurve_discon_values_function_pointer);
        SetDelegates(publicDelegates.PCurveDisconData,				    new DCM3_pcurve_discon_data_internal_delegate(con3.pcurve_discon_data_internal), 		out pcurve_discon_data, 		out pcurve_discon_data_function_pointer);
        SetDelegates(publicDelegates.ParametricCurvePlanar,			    new DCM3_parametric_curve_planar_internal_delegate(con3.parametric_curve_planar_internal), 		out parametric_curve_planar, 	out parametric_curve_planar_function_pointer);
        SetDelegates(publicDelegates.ParametricSurfaceLimits,			new DCM3_parametric_surface_limits_internal_delegate(con3.parametric_surface_limits_internal), 	out parametric_surface_limits, 	out parametric_surface_limits_function_pointer);
        SetDelegates(publicDelegates.ParametricSurfaceEvaluator,		new DCM3_parametric_surface_evaluator_internal_delegate(con3.parametric_surface_evaluator_internal), out parametric_surface_evaluator, out parametric_surface_evaluator_function_pointer);
        SetDelegates(publicDelegates.PSurfNDiscons,				      new DCM3_psurf_n_discons_internal_delegate(con3.psurf_n_discons_internal), 			out psurf_n_discons, 		out psurf_n_discons_function_pointer);
        SetDelegates(publicDelegates.PSurfDisconValues,				    new DCM3_psurf_discon_values_internal_delegate(con3.psurf_discon_values_internal), 		out psurf_discon_values, 		out psurf_discon_values_function_pointer);
        SetDelegates(publicDelegates.PSurfDisconData,				      new DCM3_psurf_discon_data_internal_delegate(con3.psurf_discon_data_internal), 		out psurf_discon_data, 		out psurf_discon_data_function_pointer);
        SetDelegates(publicDelegates.SplineChanged,					      new DCM3_spline_changed_internal_delegate(con3.spline_changed_internal), 			out spline_changed, 			out spline_changed_function_pointer);
        SetDelegates(publicDelegates.SplineStatus,					      new DCM3_spline_status_internal_delegate(con3.spline_status_internal), 			out spline_status, 				out spline_status_function_pointer);
        SetDelegates(publicDelegates.SplineUpdate,					      new DCM3_spline_update_internal_delegate(con3.spline_update_internal), 			out spline_update, 				out spline_update_function_pointer);
        SetDelegates(publicDelegates.EquationConstantValue,			    new DCM3_equation_constant_value_internal_delegate(con3.equation_constant_value_internal), 		out equation_constant_value, 	out equation_constant_value_function_pointer);
        SetDelegates(publicDelegates.EquationCoefficientValue,		  new DCM3_equation_coefficient_value_internal_delegate(con3.equation_coefficient_value_internal), 	out equation_coefficient_value, out equation_coefficient_value_function_pointer);
        SetDelegates(publicDelegates.VariableStartValue,			      new DCM3_variable_start_value_internal_delegate(con3.variable_start_value_internal),		out variable_start_value,		out variable_start_value_function_pointer);
        SetDelegates(publicDelegates.VariableNewValue,				      new DCM3_variable_new_value_internal_delegate(con3.variable_new_value_internal), 		out variable_new_value,			out variable_new_value_function_pointer);
        SetDelegates(publicDelegates.VariableAngleValue,			      new DCM3_variable_angle_value_internal_delegate(con3.variable_angle_value_internal), 	out variable_angle_value,		out variable_angle_value_function_pointer);
        SetDelegates(publicDelegates.EStatus,						          new DCM3_e_status_internal_delegate(con3.e_status_internal), 				out e_status,					out e_status_function_pointer);
        SetDelegates(publicDelegates.VStatus,						          new DCM3_v_status_internal_delegate(con3.v_status_internal), 				out v_status,					out v_status_function_pointer);
        SetDelegates(publicDelegates.EquationType,					      new DCM3_equation_type_internal_delegate(con3.equation_type_internal), 			out equation_type,				out equation_type_function_pointer);
        SetDelegates(publicDelegates.EquationDerivativeValue,		    new DCM3_equation_derivative_value_internal_delegate(con3.equation_derivative_value_internal), 	out equation_derivative_value, 	out equation_derivative_value_function_pointer);
        SetDelegates(publicDelegates.EquationResidual, 				    new DCM3_equation_residual_internal_delegate(con3.equation_residual_internal), 		out equation_residual, 		out equation_residual_function_pointer);

        // The erased-node callback does not go through SetDelegates. It is always wrapped and
        // converted, so its pointer is non-zero whatever the public delegate set contains.
        erased_node = new DCM3_erased_node_internal_delegate(con3.erased_node_internal);
        // Stored alongside erased_node so the delegate that backs this pointer stays referenced by
        // the struct.
        erased_node_function_pointer = Marshal.GetFunctionPointerForDelegate(erased_node);

        SetDelegates(publicDelegates.ParametricRegenerate,			    new DCM3_parametric_regenerate_internal_delegate(con3.parametric_regenerate_internal), 		out parametric_regenerate, 		out parametric_regenerate_function_pointer);
        SetDelegates(publicDelegates.IntegrationDebugMessage, 			new DCM3_integration_debug_message_internal_delegate(con3.integration_debug_message_internal), 	out integration_debug_message, 	out integration_debug_message_function_pointer);
        SetDelegates(publicDelegates.AbortContinue, 				      new DCM3_abort_continue_internal_delegate(con3.abort_continue_internal), 			  out abort_continue,			  out abort_continue_function_pointer);
        SetDelegates(publicDelegates.AbortStop, 					        new DCM3_abort_stop_internal_delegate(con3.abort_stop_internal), 				  out abort_stop,				    out abort_stop_function_pointer);

        // Like the angle-axis slot, the abort and debug-message pointers are always zero from this
        // constructor; abort handling is exposed only through the AbortContinue and AbortStop
        // slots above.
        abort_dcm_function_pointer = IntPtr.Zero;
        debug_message_function_pointer = IntPtr.Zero;

        // Last slot. As with the others, a null RunMultipleTasks leaves both run_multiple_tasks
        // and its pointer empty.
        SetDelegates(publicDelegates.RunMultipleTasks, 				    new DCM3_run_multiple_tasks_internal_delegate(con3.run_multiple_tasks_internal), 		out run_multiple_tasks, 	out run_multiple_tasks_function_pointer);
      }

      /// <summary>
      /// Decides one callback slot. managedInterfaceDelegate is only tested for null here and is
      /// never invoked. function is the wrapper that is actually stored and converted. The class
      /// constraint on InternalDelegate is what allows the 'as' conversion. Each caller passes a
      /// wrapper created as exactly that delegate type, so the conversion yields the same object.
      /// </summary>
      private static void SetDelegates<InternalDelegate>(
        Delegate managedInterfaceDelegate,
        Delegate function,
        out         InternalDelegate  internalFrustumDelegate,
        out         IntPtr unmanagedInterfacePointer)
      where InternalDelegate : class
      {
        // A missing public delegate leaves the slot fully empty: a null delegate and a zero
        // pointer, both assigned because out parameters must be set on every path.
        if(null == managedInterfaceDelegate)
        {
          internalFrustumDelegate = null;
          unmanagedInterfacePointer = IntPtr.Zero;
        }
        else
        {
          // The out field now holds the wrapper, so it lives as long as the containing struct.
          internalFrustumDelegate = function as InternalDelegate;
          // The pointer is derived from the same object that was just stored, so the address and
          // the reference that keeps it valid always come as a pair.
          unmanagedInterfacePointer = Marshal.GetFunctionPointerForDelegate(internalFrustumDelegate as Delegate);
        }
      }
    }

    /// <summary>
    /// Records, per native parametric object pointer, how many discontinuity values the u and v
    /// arrays are expected to hold. Arrays later returned by discontinuity callbacks are forced to
    /// those lengths. Lookups use the dictionary indexer, so asking about a pointer that was never
    /// Set throws KeyNotFoundException.
    /// </summary>
    private class DiscontinuitiesArrayLengthStore
    {
      /// <summary>
      /// One-parameter form for curves. A repeated Set for the same pointer overwrites the earlier
      /// length instead of failing.
      /// </summary>
      public void Set(IntPtr parametric, int length)
      {
        UArrayLengths[parametric] = length;
      }

      /// <summary>
      /// Two-parameter form for surfaces. It writes both dictionaries, so a later two-array resize
      /// for this pointer finds both lengths.
      /// </summary>
      public void Set(IntPtr parametric, int uLength, int vLength)
      {
        UArrayLengths[parametric] = uLength;
        VArrayLengths[parametric] = vLength;
      }

      /// <summary>
      /// Single-array check for curves. It compares against the u length recorded for this pointer
      /// by either Set overload.
      /// </summary>
      public void ResizeArrayAndReportIfSizeIsInconsistent(
        ref double[]            array, 
            IntPtr              parametric, 
            DCM3                dcm, 
            IntegrationDebugMessageDelegate integrationDebugMessage, 
            MethodInfo          methodInfo)
      {
        // Throws KeyNotFoundException when no length was recorded for this parametric pointer.
        int expectedLength = UArrayLengths[parametric];
        ResizeArrayAndReportIfSizeIsInconsistent(ref array, expectedLength, parametric, dcm, integrationDebugMessage, methodInfo);
      }

      /// <summary>
      /// Surface variant. Each direction is checked and reported independently, so a mismatch in
      /// both u and v sends two debug messages.
      /// </summary>
      public void ResizeArrayAndReportIfSizeIsInconsistent(
        ref double[]            uArray, 
        ref double[]            vArray, 
            IntPtr              parametric, 
            DCM3                dcm, 
            IntegrationDebugMessageDelegate integrationDebugMessage, 
            MethodInfo          methodInfo)
      {
        // Reading the u length first means a missing entry throws before either array is touched.
        int uExpectedLength = UArrayLengths[parametric];
        ResizeArrayAndReportIfSizeIsInconsistent(ref uArray, uExpectedLength, parametric, dcm, integrationDebugMessage, methodInfo);
        
        // Only the two-length Set fills VArrayLengths. A pointer recorded with the one-length
        // overload therefore throws here, after the u array may already have been resized.
        int vExpectedLength = VArrayLengths[parametric];
        ResizeArrayAndReportIfSizeIsInconsistent(ref vArray, vExpectedLength, parametric, dcm, integrationDebugMessage, methodInfo);
      }

      /// <summary>
      /// Expected u-direction counts keyed by the native parametric object pointer; also used for
      /// curves.
      /// </summary>
      private Dictionary<IntPtr, int> UArrayLengths
      { get; } = new Dictionary<IntPtr, int>();
      
      /// <summary>
      /// Expected v-direction counts, filled only for surfaces.
      /// </summary>
      private Dictionary<IntPtr, int> VArrayLengths
      { get; } = new Dictionary<IntPtr, int>();

      /// <summary>
      /// Shared worker. The array is replaced through the ref parameter, so the caller's variable
      /// sees the resized array. The array is read before resizing, so a null array throws
      /// NullReferenceException here.
      /// </summary>
      private void ResizeArrayAndReportIfSizeIsInconsistent(
        ref double[]  array, 
            int       expectedLength, 
            IntPtr    parametric, 
            DCM3      dcm, 
            IntegrationDebugMessageDelegate integrationDebugMessage, 
            MethodInfo    methodInfo)
      {
        // Equal lengths are left untouched and produce no message. Only a mismatch costs a copy
        // and a report.
        if(array.Length != expectedLength)
        {
          // Array.Resize copies into a new array of the expected length. For example, expected 3
          // with 5 returned keeps the first three values. Expected 4 with 2 returned appends two
          // zeros.
          Array.Resize(ref array, expectedLength);
          // The report names the type that the reflected callback method was obtained from, so the
          // debug message shows which class gave inconsistent data.
          integrationDebugMessage(dcm, DebugMessageType.Discontinuity, "Inconsistent number of discontinuities", methodInfo.ReflectedType.Name);
        }
      }
    }

    /// <summary>
    /// Public description of a generated surface. GenSurfDataMask says which of the other fields
    /// are meaningful when the struct is marshaled by InternalGeneratedSurfaceData. The struct can
    /// also be journalled to XML through IJournible.
    /// </summary>
    public struct GeneratedSurfaceData : IJournible
    {
      /// <summary>
      /// Only fields whose flag is set here are marshaled. For example, GeneratorBS is ignored
      /// unless GeneratedSurfaceDataMask.GeneratorBS is set, even when it has a value.
      /// </summary>
      public GeneratedSurfaceDataMask     GenSurfDataMask;
      public GeneratedSurfaceDataMask     BadGenSurfDataMask;
      public GType                        Type;
      /// <summary>
      /// Nullable, so the mask flag alone is not enough to marshal it; marshaling also requires
      /// HasValue.
      /// </summary>
      public BSData?                      GeneratorBS;
      /// <summary>
      /// Held as a plain object and checked against the node-type enquiry before it is translated
      /// to a native pointer.
      /// </summary>
      public Object                       GeneratorGNode;
      public Vector                       Direction;
      public Vector                       Basepoint;

      /// <summary>
      /// Journals every public instance field by reflection. Each field is written as an element
      /// named after the field, with its runtime type name in a "type" attribute. A field added to
      /// the struct is therefore journalled without changing this method.
      /// </summary>
      void IJournible.WriteXml(System.Xml.XmlWriter writer, Journaler journaler)
      {
        // GetFields does not promise any particular order, so the fields are sorted before
        // writing.
        var fields = typeof(GeneratedSurfaceData).GetFields();
        // Sorting with FieldInfoComparer makes the element order fixed, so two journals of equal
        // data can be compared directly.
        Array.Sort(fields, new FieldInfoComparer());
        foreach(var field in  fields)
        {
          writer.WriteStartElement(field.Name);
          writer.WriteAttributeString("type", field.FieldType.ToString());

          // Array-typed fields are delegated to JournalArrayObject, which writes the elements
          // inside this field's element.
          if(field.FieldType.IsArray)
          {
            ((IJournible)new JournalArrayObject((Array)field.GetValue(this))).WriteXml(writer, journaler);
          }
          else if(field.FieldType == typeof(double))
          {
            // "e17" writes 17 digits after the decimal point in exponent form, enough for the text
            // to convert back to the same double.
            writer.WriteValue(((double)field.GetValue(this)).ToString("e17"));
          }
          else
          {
            // Any other field is journalled through its ToString text; an empty generator is
            // journalled as empty text.
            writer.WriteValue(Convert.ToString(field.GetValue(this)));
          }
          // Every field gets its own closed element, including empty or unset ones, so the element
          // set is the same for every value.
          writer.WriteEndElement();
        }
      }
    }

    internal partial class InternalGeneratedSurfaceData : IDisposable
    {
      /// <summary>
      /// Builds the marshaled form without a translator, so the BS generator and generator node are
      /// not translated. SetBasicInternalBSData handles the BS part instead. The mask is stored
      /// first because the marshaling steps after it read marshaled.gen_surf_datamask. Arrays are
      /// created before their pointers are copied into the marshaled struct.
      /// </summary>
      public InternalGeneratedSurfaceData(ref GeneratedSurfaceData externalStruct)
      {
        SetMaskTo(externalStruct.GenSurfDataMask);
        MarshalSingleValueFields(ref externalStruct);
        SetBasicInternalBSData();
        CreateDisposableUnmanagedArrays(ref externalStruct);
        SetMarshaledIntPtrsFromDisposableUnmanagedData();
      }

      /// <summary>
      /// Full form. It validates and translates the BS generator and generator node through
      /// translator and node_types before creating the unmanaged arrays. A validation failure
      /// throws before any unmanaged array is created.
      /// </summary>
      public InternalGeneratedSurfaceData(ref GeneratedSurfaceData externalStruct, ITranslator translator, ITypeEnquiry node_types)
      {
        SetMaskTo(externalStruct.GenSurfDataMask);
        MarshalSingleValueFields(ref externalStruct);

        MarshalBSData(ref externalStruct, translator, node_types);
        MarshalGenerator(ref externalStruct, translator, node_types);
        CreateDisposableUnmanagedArrays(ref externalStruct);
        SetMarshaledIntPtrsFromDisposableUnmanagedData();
      }

      /// <summary>
      /// The mask is copied unchanged, so marshaled data claims the same fields as the public
      /// struct.
      /// </summary>
      private void SetMaskTo(GeneratedSurfaceDataMask newDataMask)
      {
        marshaled.gen_surf_datamask = newDataMask;
      }

      /// <summary>
      /// Type is the only single-value field. It is copied under its own mask flag, and the
      /// unmanaged arrays cover the vector fields.
      /// </summary>
      private void MarshalSingleValueFields(ref GeneratedSurfaceData externalStruct)
      {
        MarshalIfFlagSet(ref marshaled.type, externalStruct.Type, GeneratedSurfaceDataMask.Type);
      }
      
      /// <summary>
      /// Reads the mask from marshaled, which SetMaskTo filled from this same external struct. A
      /// set flag with a null GeneratorBS marshals nothing, and BSGen stays the empty instance from
      /// its initializer.
      /// </summary>
      private void MarshalBSData(ref GeneratedSurfaceData externalStruct, ITranslator translator, ITypeEnquiry node_types)
      {
        if(marshaled.gen_surf_datamask.HasFlag(GeneratedSurfaceDataMask.GeneratorBS)
          && externalStruct.GeneratorBS.HasValue )
        {
          var bsData = externalStruct.GeneratorBS.Value;
          // Validation throws before InternalBSData is built, so a rejected BS struct never
          // allocates the internal copy.
          ThrowIfNot.ValidCreationBSDataStruct(ref bsData, node_types);
          internalBSData = new InternalBSData(ref bsData, translator);
          // Wraps the marshaled copy of the BS data in an unmanaged struct that this object owns
          // and releases through its Disposable wrapper.
          BSGen = new DisposableUnmanagedStruct<InternalBSData.Marshalable>(internalBSData.marshaled);
        }
      }

      /// <summary>
      /// Unlike MarshalBSData, this tests the external struct's mask directly; SetMaskTo has made
      /// both masks the same. With the flag clear, Generator keeps its IntPtr.Zero initializer.
      /// </summary>
      private void MarshalGenerator(ref GeneratedSurfaceData externalStruct, ITranslator translator, ITypeEnquiry node_types)
      {
        if(!externalStruct.GenSurfDataMask.HasFlag(GeneratedSurfaceDataMask.GeneratorGNode))
        {
          return;
        }
        var gNode = externalStruct.GeneratorGNode;
        // The node is checked against node_types before any translation, so an unsuitable object
        // throws and Generator is left unchanged.
        ThrowIfNot.GeometryOrNull(gNode, node_types);
        // Stores the translator's native pointer for the node. This object does not own that
        // pointer and allocates nothing for it.
        Generator = translator.PointerOf(gNode);
      }

      /// <summary>
      /// Kept in a field so the BS data that BSGen was built from stays referenced alongside it.
      /// </summary>
      private InternalBSData internalBSData;

      /// <summary>
      /// Tracks whether the owned unmanaged memory has already been released.
      /// </summary>
      private bool disposed = false;
      /// <summary>
      /// The struct handed to native code. Its mask and copied fields are set by the constructors,
      /// and its pointer fields come from the unmanaged holders below.
      /// </summary>
      public InternalGeneratedSurfaceData.Marshalable marshaled;

      /// <summary>
      /// Zero unless the GeneratorGNode flag was set and the node was translated.
      /// </summary>
      private IntPtr Generator = IntPtr.Zero;
      /// <summary>
      /// Initialised empty so that every holder exists even when its field is not flagged.
      /// CreateDisposableUnmanagedArrays then fills the holders from the external struct.
      /// </summary>
      private DisposableUnmanagedArray<double> Direction = new DisposableUnmanagedArray<double>();
      private DisposableUnmanagedArray<double> Basepoint = new DisposableUnmanagedArray<double>();

      /// <summary>
      /// Starts as an empty holder and is replaced only when a BS generator is flagged and present,
      /// so it always has an instance to dispose.
      /// </summary>
      private DisposableUnmanagedStruct<InternalBSData.Marshalable> BSGen = new DisposableUnmanagedStruct<InternalBSData.Marshalable>();
    }
  }
} // DraveVia
