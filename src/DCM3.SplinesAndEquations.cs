/*
 * Wraps native DCM3_ calls for spline curves and surfaces, undo, variables and equations. Each
 * public method logs entry, checks its arguments against Nodes, turns managed objects into native
 * pointers with Nodes.PointerOf, calls the native function with ds, then logs the result and
 * outputs on exit. Add methods first register the managed object in Nodes, pass its pointer to the
 * native add call, and hand the returned native handle to Nodes.UpdateObjectAfterAdd with a change
 * callback. Outputs whose length the caller cannot know are fetched in two native calls: one to
 * get counts or sizes, then one to fill buffers of those sizes.
 */
using System;
using System.Collections.Generic;

namespace DraveVia
{
    public partial class DCM3 : IDisposable, ILoggableProduct
    {
        #region Public methods
        #region General
        #region Spline curve
        public BSStatus SplineParameterLimits (object sgn, out double min, out double max)
        {
            Logger.FunctionEnter (this, SplineParameterLimitsMethod, sgn);

            // The check runs before any native pointer is looked up, so a wrong object type throws
            // here rather than reaching native code.
            ThrowIfNot.GeometryOrNull (sgn, Nodes);

            BSStatus result = DCM3_spline_parameter_limits (ds, Nodes.PointerOf (sgn), out min, out max);

            Logger.FunctionLeave (this, SplineParameterLimitsMethod, result, sgn, min, max);
            return result;
        }
        
        public BSStatus SplineEvaluator (object sgn, double t, int n_der, DiscontinuitySide side,
                                         out double[] c_array)
        {
            Logger.FunctionEnter (this, SplineEvaluatorMethod, sgn, t, n_der, side);

            ThrowIfNot.GeometryOrNull (sgn, Nodes);

            // The buffer holds three doubles for the point and three for each derivative up to
            // n_der. For example, n_der = 2 gives (1 + 2) * 3 = 9 doubles. With n_der = -1 the
            // array is empty, and values below -1 give a negative size, which throws when the
            // array is created.
            c_array = new double[(1 + n_der) * 3];
            BSStatus result = DCM3_spline_evaluator (ds, Nodes.PointerOf (sgn), t, n_der, side, c_array);
            
            Logger.FunctionLeave (this, SplineEvaluatorMethod, result, sgn, t, n_der, side, c_array);
            return result;
        }

        public BSStatus SplineDiscontinuities (object sgn, int nth_der, out double[] discons)
        {
            Logger.FunctionEnter (this, SplineDiscontinuitiesMethod, sgn, nth_der);

            ThrowIfNot.GeometryOrNull (sgn, Nodes);

            IntPtr dcuSgn = Nodes.PointerOf (sgn);
            discons = null;

            int n_discons;
            // This first call passes a null buffer, so it only reports how many discontinuities
            // exist in n_discons.
            BSStatus result = DCM3_spline_discontinuities (ds, dcuSgn, nth_der, out n_discons, null);

            if (result == BSStatus.OK) {
                // The array is sized exactly to the reported count; a count of zero yields an
                // empty array rather than null.
                discons = new double[n_discons];
                result = DCM3_spline_discontinuities (ds, dcuSgn, nth_der, out n_discons, discons);
                
                if (result != BSStatus.OK) {
                    // If the filling call fails, the output goes back to null, so callers only
                    // ever see null or a fully filled array.
                    discons = null;
                }
            }
            
            Logger.FunctionLeave (this, SplineDiscontinuitiesMethod, result, sgn, nth_der, discons);
            return result;
        }
        #endregion
        
        #region Spline surface
        public bool AddSplineSurfaceG (object ag, ref BSSurfaceData spline_surface_data, out BSStatus status)
        {
            Logger.FunctionEnter (this, AddSplineSurfaceGMethod, ag, spline_surface_data);

            // Validation runs before the marshaled copy is built, so an invalid struct throws
            // without allocating native buffers.
            ThrowIfNot.ValidCreationBSSurfaceDataStruct (ref spline_surface_data);

            IntPtr dcuSgn;
            bool result;
            // The marshaled copy is built before the try. If Nodes.AddGeometry or the native add
            // throws, the finally block still disposes it. Once the native call returns, the copy
            // is no longer needed.
            InternalBSSurfaceData internalStruct = new InternalBSSurfaceData (ref spline_surface_data);

            try {
                IntPtr achPtr = Nodes.AddGeometry (ag);

                dcuSgn = DCM3_add_spline_surface_g (ds, achPtr, ref internalStruct.marshaled, out status);
                // The native handle is linked to the managed ag pointer together with ChangeGPtr,
                // the same callback that AddV uses for variables.
                result = Nodes.UpdateObjectAfterAdd (dcuSgn, achPtr, ChangeGPtr, ds);
            }
            finally {
                internalStruct?.Dispose ();
            }
            
            Logger.FunctionLeave (this, AddSplineSurfaceGMethod, result, ag, spline_surface_data, status);
            return result;
        }

        public BSStatus EnquireSplineSurface (object sgn, ref BSSurfaceData spline_surface_data)
        {
            Logger.FunctionEnter (this, EnquireSplineSurfaceMethod, sgn, spline_surface_data);
            
            ThrowIfNot.GeometryOrNull (sgn, Nodes);
            
            IntPtr dcuSgn = Nodes.PointerOf (sgn);
            BSStatus result;
            
            // The first enquiry fills the internal struct without data buffers. Buffers are then
            // created only for fields active in the caller's SurfaceDataMask, and the second
            // enquiry fills them.
            using (InternalBSSurfaceData internalStruct = new InternalBSSurfaceData ()) {
                result = DCM3_enquire_spline_surface (ds, dcuSgn, ref internalStruct.marshaled);

                if (result == BSStatus.OK) {
                    internalStruct.CreateEmptyMarshalableDataForAllActiveInMask (
                                       spline_surface_data.SurfaceDataMask);

                    result = DCM3_enquire_spline_surface (ds, dcuSgn, ref internalStruct.marshaled);
                }
                
                // The copy back runs whatever result is, so on failure the caller's masked fields
                // still receive whatever the internal struct holds.
                internalStruct.CopyMaskedFieldsToExternal (ref spline_surface_data);
            }

            Logger.FunctionLeave (this, EnquireSplineSurfaceMethod, result, sgn, spline_surface_data);
            return result;
        }
        
        public BSStatus UpdateSplineSurface (object sgn, ref BSSurfaceData spline_surface_data)
        {
            Logger.FunctionEnter (this, UpdateSplineSurfaceMethod, sgn, spline_surface_data);

            ThrowIfNot.GeometryOrNull (sgn, Nodes);
            // The current array lengths of the stored surface are read first, so the update struct
            // can be validated against them before anything is marshaled.
            var surfaceDataLengths = BSSurfaceArrayLengthsOf (sgn);

            ThrowIfNot.ValidUpdateBSSurfaceDataStruct (ref spline_surface_data, surfaceDataLengths);

            BSStatus result;
            using (InternalBSSurfaceData internalStruct =
                   new InternalBSSurfaceData (ref spline_surface_data)) {
                IntPtr dcuSgn = Nodes.PointerOf (sgn);
                
                result = DCM3_update_spline_surface (ds, dcuSgn, ref internalStruct.marshaled);
            }
                
            Logger.FunctionLeave (this, UpdateSplineSurfaceMethod, result, sgn, spline_surface_data);
            return result;
        }
        #endregion

        #region Spline surface
        public BSStatus SplineSurfaceEvaluator (object sgn, double u, double v, int n_der,
                                                DiscontinuitySide u_side, DiscontinuitySide v_side,
                                                out double[] c_array)
        {
            Logger.FunctionEnter (this, SplineSurfaceEvaluatorMethod, sgn, u, v, n_der, u_side, v_side);

            ThrowIfNot.GeometryOrNull (sgn, Nodes);

            // Sizes differ by order: n_der = 0 gives 3 doubles, n_der = 1 gives 9, and n_der = 2
            // gives 18. Any negative n_der gives a negative length, which throws at allocation.
            int arrayLength = n_der == 0 ? 3 : 9 * n_der;
            c_array = new double[arrayLength];

            BSStatus result = DCM3_spline_surface_evaluator (ds, Nodes.PointerOf (sgn), u, v, n_der,
                                                             u_side, v_side, c_array);
            
            Logger.FunctionLeave (this, SplineSurfaceEvaluatorMethod, result, sgn, u, v, n_der, u_side, v_side,
                                  c_array);
            return result;
        }

        public BSStatus SplineSurfaceParameterLimits (object sgn, out double umin, out double umax,
                                                      out double vmin, out double vmax)
        {
            Logger.FunctionEnter (this, SplineSurfaceParameterLimitsMethod, sgn);

            ThrowIfNot.GeometryOrNull (sgn, Nodes);

            BSStatus result = DCM3_spline_surface_parameter_limits (ds, Nodes.PointerOf (sgn), out umin, out umax,
                                                                    out vmin, out vmax);
            
            Logger.FunctionLeave (this, SplineSurfaceParameterLimitsMethod, result, sgn, umin, umax, vmin, vmax);
            return result;
        }

        public BSStatus SplineSurfaceDiscontinuities (object sgn, int nth_uder, int nth_vder,
                                                      out double[] udiscons, out double[] vdiscons)
        {
            Logger.FunctionEnter (this, SplineSurfaceDiscontinuitiesMethod, sgn, nth_uder, nth_vder);

            ThrowIfNot.GeometryOrNull (sgn, Nodes);

            IntPtr dcuSgn = Nodes.PointerOf (sgn);

            udiscons = null;
            vdiscons = null;

            int n_udiscons;
            int n_vdiscons;
            // This is the same count-then-fill sequence as for curves, done for both parameter
            // directions at once. The null buffers request counts only.
            BSStatus result = DCM3_spline_surface_discontinuities (ds, dcuSgn, nth_uder, nth_vder,
                                                                    out n_udiscons, out n_vdiscons, null, null);
            
            if (result == BSStatus.OK) {
                // Both arrays are allocated from their own counts, so the u and v lengths can
                // differ, and either one can be empty.
                udiscons = new double[n_udiscons];
                vdiscons = new double[n_vdiscons];
                
                result = DCM3_spline_surface_discontinuities (ds, dcuSgn, nth_uder, nth_vder,
                                                              out n_udiscons, out n_vdiscons, udiscons, vdiscons);

                if (result != BSStatus.OK) {
                    // If the second call fails, both outputs are cleared together, so a caller
                    // never gets one filled array and one stale array.
                    udiscons = null;
                    vdiscons = null;
                }
            }
            
            Logger.FunctionLeave (this, SplineSurfaceDiscontinuitiesMethod, result, sgn, nth_uder, nth_vder,
                                  udiscons, vdiscons);
            return result;
        }
        #endregion
        
        #region Miscellaneous geometry
        /// <summary>
        /// These helpers fetch per-object function tables from Nodes, so the native entry point
        /// used depends on the runtime type of the object.
        /// </summary>
        private TypeFunctions TypeFunctions (object obj) => Nodes.TypeFunctions (obj);
        private GeometryParameterFunctions GeometryParameterFunctions (object obj)
            => Nodes.GeometryParameterFunctions (obj);

        private IVariableParameterFunctions VariableParameterFunctions (object obj)
            => Nodes.VariableParameterFunctions (obj);

        private DimensionRadiusFunctions DimensionRadiusFunctions (object obj)
            => Nodes.DimensionRadiusFunctions (obj);

        private IDimensionRadiusEquationFunctions DimensionRadiusEquationFunctions (object obj)
            => Nodes.DimensionRadiusEquationFunctions (obj);

        /// <summary>
        /// The AddD delegate comes from obj1's table, and from obj2's only when obj1 is null. For a
        /// pair (null, x), the table of x decides which native add is used.
        /// </summary>
        private AddDDelegate GetAddDDelegateOfAPair (object obj1, object obj2)
            => obj1 == null ? GeometryParameterFunctions (obj2).AddD
                            : GeometryParameterFunctions (obj1).AddD;

        public void UndoEvaluation (UndoMode um)
        {
            Logger.FunctionEnter (this, UndoEvaluationMethod, um);

            // The native call returns nothing, which is why null is logged as the result on leave.
            DCM3_undo_evaluation (ds, um);

            Logger.FunctionLeave (this, UndoEvaluationMethod, null, um);
        }
        #endregion

        #region Variables
        public bool AddV (object vn, object obj)
        {
            Logger.FunctionEnter (this, AddVMethod, vn, obj);
            // obj may be null or a dimension/radius node. Its function table picks the native
            // add-variable entry point, and drPtr ties the new variable to it.
            ThrowIfNot.DimensionRadiusOrNull (obj, Nodes);
            
            // The variable is registered in Nodes before the native call so that varPtr can be
            // passed as its application pointer.
            IntPtr varPtr = Nodes.AddVariable (vn);
            IntPtr drPtr = Nodes.PointerOf (obj);
            IntPtr dcuVar = DimensionRadiusFunctions (obj).AddV (ds, varPtr, drPtr);

            bool result = Nodes.UpdateObjectAfterAdd (dcuVar, varPtr, ChangeGPtr, ds);
            
            Logger.FunctionLeave (this, AddVMethod, result, vn, obj);
            return result;
        }

        public bool AddV (object vn)
        {
            Logger.FunctionEnter (this, AddVSimpleMethod, vn);
            IntPtr varPtr = Nodes.AddVariable (vn);
            // This overload creates a variable with no associated dimension, using DCM3_add_v
            // directly rather than a per-type table.
            IntPtr dcuVar = DCM3_add_v (ds, varPtr);

            bool result = Nodes.UpdateObjectAfterAdd (dcuVar, varPtr, ChangeGPtr, ds);
            
            Logger.FunctionLeave (this, AddVSimpleMethod, result, vn);
            return result;
        }

        #endregion
        
        #region Equations
        public bool AddE (object ae)
        {
            Logger.FunctionEnter (this, AddEMethod, ae);
            IntPtr eqPtr = Nodes.AddEquation (ae);
            IntPtr dcuEq = DCM3_add_e (ds, eqPtr);
            
            // Equations are linked with ChangeConstraintPtr, whereas variables and geometry in
            // this file use ChangeGPtr.
            bool result = Nodes.UpdateObjectAfterAdd (dcuEq, eqPtr, ChangeConstraintPtr, ds);
            
            Logger.FunctionLeave (this, AddEMethod, result, ae);
            return result;
        }

        public bool AddE (object ae, double c)
        {
            Logger.FunctionEnter (this, AddEConstMethod, ae, c);
            
            IntPtr eqPtr = Nodes.AddEquation (ae);
            // This overload passes the constant c to the native call together with the new
            // equation.
            IntPtr dcuEq = DCM3_add_e_const (ds, eqPtr, c);
            
            bool result = Nodes.UpdateObjectAfterAdd (dcuEq, eqPtr, ChangeConstraintPtr, ds);
            
            Logger.FunctionLeave (this, AddEConstMethod, result, ae, c);
            return result;
        }
        
        public bool AddVToE (object ac, object en, object vn)
        {
            Logger.FunctionEnter (this, AddVToEMethod, ac, en, vn);
            
            // ac is checked first, and en and vn may each be an equation or variable respectively,
            // or null.
            ThrowIf.ANode (ac, Nodes);
            ThrowIfNot.EquationOrNull (en, Nodes);
            ThrowIfNot.VariableOrNull (vn, Nodes);

            IntPtr coeffPtr = Nodes.PointerOf (ac);
            // A zero pointer means ac has no node yet, so it is added as a coefficient node just
            // below and counts as created by this call.
            bool addedCoefficient = coeffPtr == IntPtr.Zero;

            if (ac != null && addedCoefficient) {
                coeffPtr = Nodes.AddCoefficient (ac);
            }

            // ToBool turns the native return value into the success flag that also decides whether
            // the coefficient is removed below.
            bool result = ToBool (DCM3_add_v_to_e (ds, coeffPtr, Nodes.PointerOf (en), Nodes.PointerOf (vn)));

            // On failure a coefficient node added by this call is removed again so no unattached
            // node is left in Nodes; one that earlier terms share stays.
            if (ac != null && addedCoefficient && !result) {
                Nodes.Remove (ac);
            }
            
            Logger.FunctionLeave (this, AddVToEMethod, result, ac, en, vn);
            return result;
        }

        public bool AddVToE (double cf, object en, object vn)
        {
            Logger.FunctionEnter (this, AddVToEValueMethod, cf, en, vn);
            
            ThrowIfNot.EquationOrNull (en, Nodes);
            ThrowIfNot.VariableOrNull (vn, Nodes);

            // The coefficient here is a plain number, so no coefficient node is created and
            // nothing has to be cleaned up on failure.
            bool result = ToBool (DCM3_add_v_to_e_value (ds, cf, Nodes.PointerOf (en), Nodes.PointerOf (vn)));
            
            Logger.FunctionLeave (this, AddVToEValueMethod, result, cf, en, vn);
            return result;
        }
        #endregion
        #endregion
        #endregion
    }
}
