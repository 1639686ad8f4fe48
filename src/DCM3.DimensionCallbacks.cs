namespace DraveVia {
using System;
using System.Runtime.InteropServices;

partial class DCM3:IDisposable,ILoggableProduct { 
/// <summary>
/// Bridge for cone data: maps the native handle to its object, asks the handler for the apex point,
/// axis and three scalars, and copies both vectors into the engine's three-element arrays.
/// </summary>
internal void cone_data_internal(IntPtr uid,[Out,MarshalAs(UnmanagedType.LPArray,SizeConst=3)]double[] pt,[Out,MarshalAs(UnmanagedType.LPArray,SizeConst=3)]double[] dir,out double r,out double s,out double c) {
// Log entry
Logger.FrustumFunctionEnter(this,ConeDataMethod);
var frustum_uid_object=Nodes.ObjectOf(uid);
// Log input: variables, data members and formatted object: name, Id, type...
Logger.FrustumFunctionCall(this,ConeDataMethod,frustum_uid_object);
//----------------------------------------------------------------------------
// Body of method
//
Position frustum_pt;
Vector frustum_dir;
fFrustumDelegates.ConeData(frustum_uid_object,out frustum_pt,out frustum_dir,out r,out s,out c);
// pt and dir are engine-owned arrays of exactly three doubles (SizeConst=3), so each copy writes
// x, y, z and nothing more.
System.Array.Copy(frustum_pt.ToArray(),pt,3);
System.Array.Copy(frustum_dir.ToArray(),dir,3);

Logger.FrustumFunctionLeave(this,ConeDataMethod,null,frustum_uid_object,frustum_pt,frustum_dir,r,s,c);
//
// Body of method
//----------------------------------------------------------------------------
}

/// <summary>
/// Same pattern as cone_data_internal for a torus. The centre and axis are copied as three doubles
/// each, and the radii and type pass straight through as out values.
/// </summary>
internal void torus_data_internal(IntPtr uid,[Out,MarshalAs(UnmanagedType.LPArray,SizeConst=3)]double[] cen,[Out,MarshalAs(UnmanagedType.LPArray,SizeConst=3)]double[] ax,out double maj_r,out double min_r,out TorusType type) {
// Log entry
Logger.FrustumFunctionEnter(this,TorusDataMethod);
var frustum_uid_object=Nodes.ObjectOf(uid);
// Log input: variables, data members and formatted object: name, Id, type...
Logger.FrustumFunctionCall(this,TorusDataMethod,frustum_uid_object);
//----------------------------------------------------------------------------
// Body of method
//
Position frustum_cen;
Vector frustum_ax;
fFrustumDelegates.TorusData(frustum_uid_object,out frustum_cen,out frustum_ax,out maj_r,out min_r,out type);
System.Array.Copy(frustum_cen.ToArray(),cen,3);
System.Array.Copy(frustum_ax.ToArray(),ax,3);

Logger.FrustumFunctionLeave(this,TorusDataMethod,null,frustum_uid_object,frustum_cen,frustum_ax,maj_r,min_r,type);
//
// Body of method
//----------------------------------------------------------------------------
}

/// <summary>
/// Ellipse data: three vectors, the centre, normal axis and major axis, are each copied into a
/// three-element engine array. The two radii pass straight through.
/// </summary>
internal void ellipse_data_internal(IntPtr uid,[Out,MarshalAs(UnmanagedType.LPArray,SizeConst=3)]double[] cen,[Out,MarshalAs(UnmanagedType.LPArray,SizeConst=3)]double[] ax,[Out,MarshalAs(UnmanagedType.LPArray,SizeConst=3)]double[] maj_ax,out double maj_r,out double min_r) {
// Log entry
Logger.FrustumFunctionEnter(this,EllipseDataMethod);
var frustum_uid_object=Nodes.ObjectOf(uid);
// Log input: variables, data members and formatted object: name, Id, type...
Logger.FrustumFunctionCall(this,EllipseDataMethod,frustum_uid_object);
//----------------------------------------------------------------------------
// Body of method
//
Position frustum_cen;
Vector frustum_ax,frustum_maj_ax;
fFrustumDelegates.EllipseData(frustum_uid_object,out frustum_cen,out frustum_ax,out frustum_maj_ax,out maj_r,out min_r);
System.Array.Copy(frustum_cen.ToArray(),cen,3);
System.Array.Copy(frustum_ax.ToArray(),ax,3);
System.Array.Copy(frustum_maj_ax.ToArray(),maj_ax,3);

Logger.FrustumFunctionLeave(this,EllipseDataMethod,null,frustum_uid_object,frustum_cen,frustum_ax,frustum_maj_ax,maj_r,min_r);
//
// Body of method
//----------------------------------------------------------------------------
}

/// <summary>
/// Pattern data: the value passes straight through, and the direction and point are copied into the
/// engine's three-element arrays.
/// </summary>
internal void pattern_data_internal(IntPtr uid,out double value,[Out,MarshalAs(UnmanagedType.LPArray,SizeConst=3)]double[] dir,[Out,MarshalAs(UnmanagedType.LPArray,SizeConst=3)]double[] pt) {
// Log entry
Logger.FrustumFunctionEnter(this,PatternDataMethod);
var frustum_uid_object=Nodes.ObjectOf(uid);
// Log input: variables, data members and formatted object: name, Id, type...
Logger.FrustumFunctionCall(this,PatternDataMethod,frustum_uid_object);
//----------------------------------------------------------------------------
// Body of method
//
Vector frustum_dir;
Position frustum_pt;
fFrustumDelegates.PatternData(frustum_uid_object,out value,out frustum_dir,out frustum_pt);
System.Array.Copy(frustum_dir.ToArray(),dir,3);
System.Array.Copy(frustum_pt.ToArray(),pt,3);

Logger.FrustumFunctionLeave(this,PatternDataMethod,null,frustum_uid_object,value,frustum_dir,frustum_pt);
//
// Body of method
//----------------------------------------------------------------------------
}

/// <summary>
/// Degrees of freedom for the set that ag identifies, returned unchanged after logging.
/// </summary>
internal DOF dof_of_set_internal(IntPtr ag) {
// Log entry
Logger.FrustumFunctionEnter(this,DOFOfSetMethod);
var frustum_uid_object=Nodes.ObjectOf(ag);
// Log input: variables, data members and formatted object: name, Id, type...
Logger.FrustumFunctionCall(this,DOFOfSetMethod,frustum_uid_object);
//----------------------------------------------------------------------------
// Body of method
//
DOF frustum_dof=fFrustumDelegates.DOFOfSet(frustum_uid_object);

Logger.FrustumFunctionLeave(this,DOFOfSetMethod,frustum_dof,frustum_uid_object);
return frustum_dof;
//
// Body of method
//----------------------------------------------------------------------------
}

internal DType dimension_type_internal(IntPtr uid) {
// Log entry
Logger.FrustumFunctionEnter(this,DimensionTypeMethod);
var frustum_uid_object=Nodes.ObjectOf(uid);
// Log input: variables, data members and formatted object: name, Id, type...
Logger.FrustumFunctionCall(this,DimensionTypeMethod,frustum_uid_object);
//----------------------------------------------------------------------------
// Body of method
//
DType frustum_dtype=fFrustumDelegates.DimensionType(frustum_uid_object);

Logger.FrustumFunctionLeave(this,DimensionTypeMethod,frustum_dtype,frustum_uid_object);
return frustum_dtype;
//
// Body of method
//----------------------------------------------------------------------------
}

internal double dimension_value_internal(IntPtr uid) {
// Log entry
Logger.FrustumFunctionEnter(this,DimensionValueMethod);
var frustum_uid_object=Nodes.ObjectOf(uid);
// Log input: variables, data members and formatted object: name, Id, type...
Logger.FrustumFunctionCall(this,DimensionValueMethod,frustum_uid_object);
//----------------------------------------------------------------------------
// Body of method
//
double frustum_val=fFrustumDelegates.DimensionValue(frustum_uid_object);

Logger.FrustumFunctionLeave(this,DimensionValueMethod,frustum_val,frustum_uid_object);
return frustum_val;
//
// Body of method
//----------------------------------------------------------------------------
}

/// <summary>
/// The new pattern value is logged in the call log before it is handed on, so the log records what
/// the engine sent even if the handler throws.
/// </summary>
internal void pattern_new_value_internal(double val,IntPtr uid) {
// Log entry
Logger.FrustumFunctionEnter(this,PatternNewValueMethod);
var frustum_uid_object=Nodes.ObjectOf(uid);
// Log input: variables, data members and formatted object: name, Id, type...
Logger.FrustumFunctionCall(this,PatternNewValueMethod,val,frustum_uid_object);
//----------------------------------------------------------------------------
// Body of method
//
fFrustumDelegates.PatternNewValue(val,frustum_uid_object);

Logger.FrustumFunctionLeave(this,PatternNewValueMethod,null,val,frustum_uid_object);
//
// Body of method
//----------------------------------------------------------------------------
}

/// <summary>
/// multipliers is a raw native pointer with no marshalling size, so the length comes only from
/// n_mult, which is passed to the handler and to the copy below.
/// </summary>
internal void pattern_multipliers_internal(IntPtr uid,int n_mult,[Out]IntPtr multipliers) {
// Log entry
Logger.FrustumFunctionEnter(this,PatternMultipliersMethod);
var frustum_uid_object=Nodes.ObjectOf(uid);
// Log input: variables, data members and formatted object: name, Id, type...
Logger.FrustumFunctionCall(this,PatternMultipliersMethod,frustum_uid_object,n_mult);
//----------------------------------------------------------------------------
// Body of method
//
PatternMultipliers frustum_multipliers;
fFrustumDelegates.PatternMultipliers(frustum_uid_object,n_mult,out frustum_multipliers);
// Copies exactly n_mult doubles into the native buffer, so the array from ToArray must hold at
// least n_mult elements or Marshal.Copy throws. If n_mult is zero, nothing is written.
Marshal.Copy(frustum_multipliers.ToArray(),0,multipliers,n_mult);

Logger.FrustumFunctionLeave(this,PatternMultipliersMethod,null,frustum_uid_object,n_mult,frustum_multipliers);
//
// Body of method
//----------------------------------------------------------------------------
}

internal void dimension_bounds_internal(IntPtr uid,IntPtr phas_min,IntPtr pmin,IntPtr phas_max,IntPtr pmax) {
// Log entry
Logger.FrustumFunctionEnter(this,DimensionBoundsMethod);
var frustum_uid_object=Nodes.ObjectOf(uid);
// Log input: variables, data members and formatted object: name, Id, type...
Logger.FrustumFunctionCall(this,DimensionBoundsMethod,frustum_uid_object);
//----------------------------------------------------------------------------
// Body of method
//
bool frustum_has_min;
double frustum_vmin;
bool frustum_has_max;
double frustum_vmax;
fFrustumDelegates.DimensionBounds(frustum_uid_object,out frustum_has_min,out frustum_vmin,out frustum_has_max,out frustum_vmax);

// Each of the four out pointers may be zero, meaning the engine does not want that value; only
// non-zero pointers are written. The has flags cross as 32-bit ints, 1 or 0, not as managed bools.
if (phas_min!=IntPtr.Zero) Marshal.Copy(new int[1] { frustum_has_min?1:0},0,phas_min,1);
if (pmin!=IntPtr.Zero) Marshal.Copy(new double[1] { frustum_vmin},0,pmin,1);
if (phas_max!=IntPtr.Zero) Marshal.Copy(new int[1] { frustum_has_max?1:0},0,phas_max,1);
if (pmax!=IntPtr.Zero) Marshal.Copy(new double[1] { frustum_vmax},0,pmax,1);

Logger.FrustumFunctionLeave(this,DimensionBoundsMethod,null,frustum_uid_object,frustum_has_min,frustum_vmin,frustum_has_max,frustum_vmax);
//
// Body of method
//----------------------------------------------------------------------------
}

internal Alignment dimension_align_internal(IntPtr uid) {
// Log entry
Logger.FrustumFunctionEnter(this,DimensionAlignMethod);
var frustum_uid_object=Nodes.ObjectOf(uid);
// Log input: variables, data members and formatted object: name, Id, type...
Logger.FrustumFunctionCall(this,DimensionAlignMethod,frustum_uid_object);
//----------------------------------------------------------------------------
// Body of method
//
Alignment frustum_alignment=fFrustumDelegates.DimensionAlign(frustum_uid_object);

Logger.FrustumFunctionLeave(this,DimensionAlignMethod,frustum_alignment,frustum_uid_object);
return frustum_alignment;
//
// Body of method
//----------------------------------------------------------------------------
}

internal TanAlignment tangent_alignment_internal(IntPtr uid) {
// Log entry
Logger.FrustumFunctionEnter(this,TangentAlignmentMethod);
var frustum_uid_object=Nodes.ObjectOf(uid);
// Log input: variables, data members and formatted object: name, Id, type...
Logger.FrustumFunctionCall(this,TangentAlignmentMethod,frustum_uid_object);
//----------------------------------------------------------------------------
// Body of method
//
TanAlignment frustum_tanalignment=fFrustumDelegates.TangentAlignment(frustum_uid_object);

Logger.FrustumFunctionLeave(this,TangentAlignmentMethod,frustum_tanalignment,frustum_uid_object);
return frustum_tanalignment;
//
// Body of method
//----------------------------------------------------------------------------
}

/// <summary>
/// Two handles are resolved here, the dimension ad and the geometry ag, and they are logged in that
/// order.
/// </summary>
internal HalfSpace dimension_half_space_internal(IntPtr ad,IntPtr ag) {
// Log entry
Logger.FrustumFunctionEnter(this,DimensionHalfSpaceMethod);
var frustum_ad_object=Nodes.ObjectOf(ad);
var frustum_ag_object=Nodes.ObjectOf(ag);
// Log input: variables, data members and formatted object: name, Id, type...
Logger.FrustumFunctionCall(this,DimensionHalfSpaceMethod,frustum_ad_object,frustum_ag_object);
//----------------------------------------------------------------------------
// Body of method
//
HalfSpace frustum_hspace=fFrustumDelegates.DimensionHalfSpace(frustum_ad_object,frustum_ag_object);

Logger.FrustumFunctionLeave(this,DimensionHalfSpaceMethod,frustum_hspace,frustum_ad_object,frustum_ag_object);
return frustum_hspace;
//
// Body of method
//----------------------------------------------------------------------------
}

internal SurfaceOrientation dimension_surface_orientation_internal(IntPtr ad) {
// Log entry
Logger.FrustumFunctionEnter(this,DimensionSurfaceOrientationMethod);
var frustum_ad_object=Nodes.ObjectOf(ad);
// Log input: variables, data members and formatted object: name, Id, type...
Logger.FrustumFunctionCall(this,DimensionSurfaceOrientationMethod,frustum_ad_object);
//----------------------------------------------------------------------------
// Body of method
//
SurfaceOrientation frustum_surforientation=fFrustumDelegates.DimensionSurfaceOrientation(frustum_ad_object);

Logger.FrustumFunctionLeave(this,DimensionSurfaceOrientationMethod,frustum_surforientation,frustum_ad_object);
return frustum_surforientation;
//
// Body of method
//----------------------------------------------------------------------------
}

internal DType equal_radius_type_internal(IntPtr ad,IntPtr ag) {
// Log entry
Logger.FrustumFunctionEnter(this,EqualRadiusTypeMethod);
var frustum_ad_object=Nodes.ObjectOf(ad);
var frustum_ag_object=Nodes.ObjectOf(ag);
// Log input: variables, data members and formatted object: name, Id, type...
Logger.FrustumFunctionCall(this,EqualRadiusTypeMethod,frustum_ad_object,frustum_ag_object);
//----------------------------------------------------------------------------
// Body of method
//
DType frustum_val=fFrustumDelegates.EqualRadiusType(frustum_ad_object,frustum_ag_object);

Logger.FrustumFunctionLeave(this,EqualRadiusTypeMethod,frustum_val,frustum_ad_object,frustum_ag_object);
return frustum_val;
//
// Body of method
//----------------------------------------------------------------------------
}

/// <summary>
/// Status changes are notices: the handler's result is nothing, and both the old and the new status
/// are logged.
/// </summary>
internal void d_status_internal(DNodeStatus old_status,DNodeStatus new_status,IntPtr ad) {
// Log entry
Logger.FrustumFunctionEnter(this,DStatusMethod);
var frustum_ad_object=Nodes.ObjectOf(ad);
// Log input: variables, data members and formatted object: name, Id, type...
Logger.FrustumFunctionCall(this,DStatusMethod,old_status,new_status,frustum_ad_object);
//----------------------------------------------------------------------------
// Body of method
//
fFrustumDelegates.DStatus(old_status,new_status,frustum_ad_object);

Logger.FrustumFunctionLeave(this,DStatusMethod,null,old_status,new_status,frustum_ad_object);
//
// Body of method
//----------------------------------------------------------------------------
}

internal DimensionTo dimension_to_component_internal(IntPtr ad,IntPtr ag) {
// Log entry
Logger.FrustumFunctionEnter(this,DimensionToComponentMethod);
var frustum_ad_object=Nodes.ObjectOf(ad);
var frustum_ag_object=Nodes.ObjectOf(ag);
// Log input: variables, data members and formatted object: name, Id, type...
Logger.FrustumFunctionCall(this,DimensionToComponentMethod,frustum_ad_object,frustum_ag_object);
//----------------------------------------------------------------------------
// Body of method
//
DimensionTo frustum_dimto=fFrustumDelegates.DimensionToComponent(frustum_ad_object,frustum_ag_object);

Logger.FrustumFunctionLeave(this,DimensionToComponentMethod,frustum_dimto,frustum_ad_object,frustum_ag_object);
return frustum_dimto;
//
// Body of method
//----------------------------------------------------------------------------
}

/// <summary>
/// The help point comes out through hpt, three doubles. The HelpPoints result says how the engine
/// should use it.
/// </summary>
internal HelpPoints dimension_point_internal([Out,MarshalAs(UnmanagedType.LPArray,SizeConst=3)]double[] hpt,IntPtr ad,IntPtr ag) {
// Log entry
Logger.FrustumFunctionEnter(this,DimensionPointMethod);
Position frustum_pt;
var frustum_ad_object=Nodes.ObjectOf(ad);
var frustum_ag_object=Nodes.ObjectOf(ag);
// Log input: variables, data members and formatted object: name, Id, type...
Logger.FrustumFunctionCall(this,DimensionPointMethod,frustum_ad_object,frustum_ag_object);
//----------------------------------------------------------------------------
// Body of method
//
HelpPoints frustum_hpt=fFrustumDelegates.DimensionPoint(out frustum_pt,frustum_ad_object,frustum_ag_object);
System.Array.Copy(frustum_pt.ToArray(),hpt,3);

Logger.FrustumFunctionLeave(this,DimensionPointMethod,frustum_hpt,frustum_pt,frustum_ad_object,frustum_ag_object);
return frustum_hpt;
//
// Body of method
//----------------------------------------------------------------------------
}

internal void dimension_point_update_internal([MarshalAs(UnmanagedType.LPArray,SizeConst=3)]double[] hpt,IntPtr ad,IntPtr ag) {
// Log entry
Logger.FrustumFunctionEnter(this,DimensionPointUpdateMethod);
var frustum_ad_object=Nodes.ObjectOf(ad);
var frustum_ag_object=Nodes.ObjectOf(ag);
// The engine's three doubles are wrapped in a Position before logging, so the handler and the log
// see the same value.
var frustum_hpt=new Position(hpt);
// Log input: variables, data members and formatted object: name, Id, type...
Logger.FrustumFunctionCall(this,DimensionPointUpdateMethod,frustum_hpt,frustum_ad_object,frustum_ag_object);
//----------------------------------------------------------------------------
// Body of method
//
fFrustumDelegates.DimensionPointUpdate(frustum_hpt,frustum_ad_object,frustum_ag_object);

Logger.FrustumFunctionLeave(this,DimensionPointUpdateMethod,null,frustum_hpt,frustum_ad_object,frustum_ag_object);
//
// Body of method
//----------------------------------------------------------------------------
}

internal double dimension_parameter_internal(IntPtr uid_d,IntPtr uid_g) {
// Log entry
Logger.FrustumFunctionEnter(this,DimensionParameterMethod);
var frustum_uid_d_object=Nodes.ObjectOf(uid_d);
var frustum_uid_g_object=Nodes.ObjectOf(uid_g);
// Log input: variables, data members and formatted object: name, Id, type...
Logger.FrustumFunctionCall(this,DimensionParameterMethod,frustum_uid_d_object,frustum_uid_g_object);
//----------------------------------------------------------------------------
// Body of method
//
double frustum_hpar=fFrustumDelegates.DimensionParameter(frustum_uid_d_object,frustum_uid_g_object);

Logger.FrustumFunctionLeave(this,DimensionParameterMethod,frustum_hpar,frustum_uid_d_object,frustum_uid_g_object);
return frustum_hpar;
//
// Body of method
//----------------------------------------------------------------------------
}

internal void dimension_parameter_update_internal(double hpar,IntPtr uid_d,IntPtr uid_g) {
// Log entry
Logger.FrustumFunctionEnter(this,DimensionParameterUpdateMethod);
var frustum_uid_d_object=Nodes.ObjectOf(uid_d);
var frustum_uid_g_object=Nodes.ObjectOf(uid_g);
// Log input: variables, data members and formatted object: name, Id, type...
Logger.FrustumFunctionCall(this,DimensionParameterUpdateMethod,hpar,frustum_uid_d_object,frustum_uid_g_object);
//----------------------------------------------------------------------------
// Body of method
//
fFrustumDelegates.DimensionParameterUpdate(hpar,frustum_uid_d_object,frustum_uid_g_object);

Logger.FrustumFunctionLeave(this,DimensionParameterUpdateMethod,null,hpar,frustum_uid_d_object,frustum_uid_g_object);
//
// Body of method
//----------------------------------------------------------------------------
}

/// <summary>
/// u and v are out values filled straight by the handler; they are logged only after it returns.
/// </summary>
internal void dimension_parameters_internal(out double u,out double v,IntPtr uid_d,IntPtr uid_g) {
// Log entry
Logger.FrustumFunctionEnter(this,DimensionParametersMethod);
var frustum_uid_d_object=Nodes.ObjectOf(uid_d);
var frustum_uid_g_object=Nodes.ObjectOf(uid_g);
// Log input: variables, data members and formatted object: name, Id, type...
Logger.FrustumFunctionCall(this,DimensionParametersMethod,frustum_uid_d_object,frustum_uid_g_object);
//----------------------------------------------------------------------------
// Body of method
//
fFrustumDelegates.DimensionParameters(out u,out v,frustum_uid_d_object,frustum_uid_g_object);

Logger.FrustumFunctionLeave(this,DimensionParametersMethod,null,u,v,frustum_uid_d_object,frustum_uid_g_object);
//
// Body of method
//----------------------------------------------------------------------------
}

internal void dimension_parameters_update_internal(double u,double v,IntPtr uid_d,IntPtr uid_g) {
// Log entry
Logger.FrustumFunctionEnter(this,DimensionParametersUpdateMethod);
var frustum_uid_d_object=Nodes.ObjectOf(uid_d);
var frustum_uid_g_object=Nodes.ObjectOf(uid_g);
// Log input: variables, data members and formatted object: name, Id, type...
Logger.FrustumFunctionCall(this,DimensionParametersUpdateMethod,u,v,frustum_uid_d_object,frustum_uid_g_object);
//----------------------------------------------------------------------------
// Body of method
//
fFrustumDelegates.DimensionParametersUpdate(u,v,frustum_uid_d_object,frustum_uid_g_object);

Logger.FrustumFunctionLeave(this,DimensionParametersUpdateMethod,null,u,v,frustum_uid_d_object,frustum_uid_g_object);
//
// Body of method
//----------------------------------------------------------------------------
}

internal EllipseParameter ellipse_dimension_parameter_internal(IntPtr uid_d,IntPtr uid_g,ref double t) {
// Log entry
Logger.FrustumFunctionEnter(this,EllipseDimensionParameterMethod);
var frustum_uid_d_object=Nodes.ObjectOf(uid_d);
var frustum_uid_g_object=Nodes.ObjectOf(uid_g);
// t starts at the engine's incoming value. The result goes back to the caller only after the
// leave log.
double frustum_t=t;
// Log input: variables, data members and formatted object: name, Id, type...
Logger.FrustumFunctionCall(this,EllipseDimensionParameterMethod,frustum_uid_d_object,frustum_uid_g_object,frustum_t);
//----------------------------------------------------------------------------
// Body of method
//
EllipseParameter frustum_epar=fFrustumDelegates.EllipseDimensionParameter(frustum_uid_d_object,frustum_uid_g_object,ref frustum_t);

Logger.FrustumFunctionLeave(this,EllipseDimensionParameterMethod,frustum_epar,frustum_uid_d_object,frustum_uid_g_object,frustum_t);
// Assigning t after logging leaves the engine's variable unchanged if the handler or the logger
// throws.
t=frustum_t;
return frustum_epar;
//
// Body of method
//----------------------------------------------------------------------------
}

internal DRigidity dimension_rigid_internal(IntPtr ad) {
// Log entry
Logger.FrustumFunctionEnter(this,DimensionRigidMethod);
var frustum_ad_object=Nodes.ObjectOf(ad);
// Log input: variables, data members and formatted object: name, Id, type...
Logger.FrustumFunctionCall(this,DimensionRigidMethod,frustum_ad_object);
//----------------------------------------------------------------------------
// Body of method
//
DRigidity frustum_dtype=fFrustumDelegates.DimensionRigid(frustum_ad_object);

Logger.FrustumFunctionLeave(this,DimensionRigidMethod,frustum_dtype,frustum_ad_object);
return frustum_dtype;
//
// Body of method
//----------------------------------------------------------------------------
}

internal DirectedType directed_distance_internal(IntPtr ad,[Out,MarshalAs(UnmanagedType.LPArray,SizeConst=3)]double[] dir,out IntPtr gn) {
// Log entry
Logger.FrustumFunctionEnter(this,DirectedDistanceMethod);
// dir and gn get defaults before the handler runs, so the call log and the leave log always have
// values. gn stays zero unless the result is ParallelToGeom.
Vector frustum_dir=default(Vector);
Object frustum_gn=null;
gn=IntPtr.Zero;
var frustum_ad_object=Nodes.ObjectOf(ad);
// Log input: variables, data members and formatted object: name, Id, type...
Logger.FrustumFunctionCall(this,DirectedDistanceMethod,frustum_ad_object,frustum_dir,frustum_gn);
//----------------------------------------------------------------------------
// Body of method
//
DirectedType frustum_dtype=fFrustumDelegates.DirectedDistance(frustum_ad_object,
                                                              ref frustum_dir,
                                                              ref frustum_gn);
// Only one output is filled, depending on the result: a fixed direction copies dir, and parallel
// to geometry turns the managed node back into its native pointer. Any other result leaves dir as
// the engine passed it and gn zero.
switch (frustum_dtype) {
case DirectedType.FixedDirection:
  System.Array.Copy(frustum_dir.ToArray(),dir,3); 
  break;
case DirectedType.ParallelToGeom:
  // PointerOf maps the handler's object back to the handle the engine knows, so the object
  // returned must be a node registered in Nodes.
  gn=Nodes.PointerOf(frustum_gn);
  break;
default:
  break;
}

Logger.FrustumFunctionLeave(this,DirectedDistanceMethod,frustum_dtype,frustum_ad_object,frustum_dir,frustum_gn);
return frustum_dtype;
//
// Body of method
//----------------------------------------------------------------------------
}

internal void d_satisfied_status_internal(SatisfiedStatus status,IntPtr ad) {
// Log entry
Logger.FrustumFunctionEnter(this,DSatisfiedStatusMethod);
var frustum_ad_object=Nodes.ObjectOf(ad);
// Log input: variables, data members and formatted object: name, Id, type...
Logger.FrustumFunctionCall(this,DSatisfiedStatusMethod,status,frustum_ad_object);
//----------------------------------------------------------------------------
// Body of method
//
fFrustumDelegates.DSatisfiedStatus(status,frustum_ad_object);

Logger.FrustumFunctionLeave(this,DSatisfiedStatusMethod,null,status,frustum_ad_object);
//
// Body of method
//----------------------------------------------------------------------------
}

internal void e_satisfied_status_internal(SatisfiedStatus status,IntPtr ae) {
// Log entry
Logger.FrustumFunctionEnter(this,ESatisfiedStatusMethod);
var frustum_ae_object=Nodes.ObjectOf(ae);
// Log input: variables, data members and formatted object: name, Id, type...
Logger.FrustumFunctionCall(this,ESatisfiedStatusMethod,status,frustum_ae_object);
//----------------------------------------------------------------------------
// Body of method
//
fFrustumDelegates.ESatisfiedStatus(status,frustum_ae_object);

Logger.FrustumFunctionLeave(this,ESatisfiedStatusMethod,null,status,frustum_ae_object);
//
// Body of method
//----------------------------------------------------------------------------
}

internal void r_satisfied_status_internal(SatisfiedStatus status,IntPtr ar) {
// Log entry
Logger.FrustumFunctionEnter(this,RSatisfiedStatusMethod);
var frustum_ar_object=Nodes.ObjectOf(ar);
// Log input: variables, data members and formatted object: name, Id, type...
Logger.FrustumFunctionCall(this,RSatisfiedStatusMethod,status,frustum_ar_object);
//----------------------------------------------------------------------------
// Body of method
//
fFrustumDelegates.RSatisfiedStatus(status,frustum_ar_object);

Logger.FrustumFunctionLeave(this,RSatisfiedStatusMethod,null,status,frustum_ar_object);
//
// Body of method
//----------------------------------------------------------------------------
}

/// <summary>
/// mat holds sixteen doubles (SizeConst=16) and is wrapped as a TransformMatrix before it reaches
/// the handler.
/// </summary>
internal void transform_internal([MarshalAs(UnmanagedType.LPArray,SizeConst=16)]double[] mat,IntPtr uid) {
// Log entry
Logger.FrustumFunctionEnter(this,TransformMethod);
var frustum_uid_object=Nodes.ObjectOf(uid);
var frustum_mat=new TransformMatrix(mat);
// Log input: variables, data members and formatted object: name, Id, type...
Logger.FrustumFunctionCall(this,TransformMethod,frustum_mat,frustum_uid_object);
//----------------------------------------------------------------------------
// Body of method
//
fFrustumDelegates.Transform(frustum_mat,frustum_uid_object);

Logger.FrustumFunctionLeave(this,TransformMethod,null,frustum_mat,frustum_uid_object);
//
// Body of method
//----------------------------------------------------------------------------
}

/// <summary>
/// The set-value notices (radius, minor radius, half angle) all follow this shape: the value is
/// logged, handed to the handler with the object, and nothing is returned.
/// </summary>
internal void set_radius_internal(double rad,IntPtr uid) {
// Log entry
Logger.FrustumFunctionEnter(this,SetRadiusMethod);
var frustum_uid_object=Nodes.ObjectOf(uid);
// Log input: variables, data members and formatted object: name, Id, type...
Logger.FrustumFunctionCall(this,SetRadiusMethod,rad,frustum_uid_object);
//----------------------------------------------------------------------------
// Body of method
//
fFrustumDelegates.SetRadius(rad,frustum_uid_object);

Logger.FrustumFunctionLeave(this,SetRadiusMethod,null,rad,frustum_uid_object);
//
// Body of method
//----------------------------------------------------------------------------
}

internal void set_minor_radius_internal(double rad,IntPtr uid) {
// Log entry
Logger.FrustumFunctionEnter(this,SetMinorRadiusMethod);
var frustum_uid_object=Nodes.ObjectOf(uid);
// Log input: variables, data members and formatted object: name, Id, type...
Logger.FrustumFunctionCall(this,SetMinorRadiusMethod,rad,frustum_uid_object);
//----------------------------------------------------------------------------
// Body of method
//
fFrustumDelegates.SetMinorRadius(rad,frustum_uid_object);

Logger.FrustumFunctionLeave(this,SetMinorRadiusMethod,null,rad,frustum_uid_object);
//
// Body of method
//----------------------------------------------------------------------------
}

internal void set_half_angle_internal(double ang,IntPtr uid) {
// Log entry
Logger.FrustumFunctionEnter(this,SetHalfAngleMethod);
var frustum_uid_object=Nodes.ObjectOf(uid);
// Log input: variables, data members and formatted object: name, Id, type...
Logger.FrustumFunctionCall(this,SetHalfAngleMethod,ang,frustum_uid_object);
//----------------------------------------------------------------------------
// Body of method
//
fFrustumDelegates.SetHalfAngle(ang,frustum_uid_object);

Logger.FrustumFunctionLeave(this,SetHalfAngleMethod,null,ang,frustum_uid_object);
//
// Body of method
//----------------------------------------------------------------------------
}

internal void g_status_internal(GNodeStatus old_status,GNodeStatus new_status,IntPtr ag) {
// Log entry
Logger.FrustumFunctionEnter(this,GStatusMethod);
var frustum_ag_object=Nodes.ObjectOf(ag);
// Log input: variables, data members and formatted object: name, Id, type...
Logger.FrustumFunctionCall(this,GStatusMethod,old_status,new_status,frustum_ag_object);
//----------------------------------------------------------------------------
// Body of method
//
fFrustumDelegates.GStatus(old_status,new_status,frustum_ag_object);

Logger.FrustumFunctionLeave(this,GStatusMethod,null,old_status,new_status,frustum_ag_object);
//
// Body of method
//----------------------------------------------------------------------------
}

internal void p_status_internal(GNodeStatus old_status,GNodeStatus new_status,IntPtr ap) {
// Log entry
Logger.FrustumFunctionEnter(this,PStatusMethod);
var frustum_ap_object=Nodes.ObjectOf(ap);
// Log input: variables, data members and formatted object: name, Id, type...
Logger.FrustumFunctionCall(this,PStatusMethod,old_status,new_status,frustum_ap_object);
//----------------------------------------------------------------------------
// Body of method
//
fFrustumDelegates.PStatus(old_status,new_status,frustum_ap_object);

Logger.FrustumFunctionLeave(this,PStatusMethod,null,old_status,new_status,frustum_ap_object);
//
// Body of method
//----------------------------------------------------------------------------
}

internal void new_underdefined_status_internal(UnderdefinedGStatus old_status,UnderdefinedGStatus new_status,IntPtr ag) {
// Log entry
Logger.FrustumFunctionEnter(this,NewUnderdefinedStatusMethod);
var frustum_ag_object=Nodes.ObjectOf(ag);
// Log input: variables, data members and formatted object: name, Id, type...
Logger.FrustumFunctionCall(this,NewUnderdefinedStatusMethod,old_status,new_status,frustum_ag_object);
//----------------------------------------------------------------------------
// Body of method
//
fFrustumDelegates.NewUnderdefinedStatus(old_status,new_status,frustum_ag_object);

Logger.FrustumFunctionLeave(this,NewUnderdefinedStatusMethod,null,old_status,new_status,frustum_ag_object);
//
// Body of method
//----------------------------------------------------------------------------
}

/// <summary>
/// Sweep limits: t_low and t_up are filled by the handler. The ParametricType result says how the
/// engine treats that range.
/// </summary>
internal ParametricType sweep_limits_internal(out double t_low,out double t_up,IntPtr ag) {
// Log entry
Logger.FrustumFunctionEnter(this,SweepLimitsMethod);
var frustum_ag_object=Nodes.ObjectOf(ag);
// Log input: variables, data members and formatted object: name, Id, type...
Logger.FrustumFunctionCall(this,SweepLimitsMethod,frustum_ag_object);
//----------------------------------------------------------------------------
// Body of method
//
ParametricType frustum_ptype=fFrustumDelegates.SweepLimits(out t_low,out t_up,frustum_ag_object);

Logger.FrustumFunctionLeave(this,SweepLimitsMethod,frustum_ptype,t_low,t_up,frustum_ag_object);
return frustum_ptype;
//
// Body of method
//----------------------------------------------------------------------------
}

internal void sweep_evaluator_internal([Out,MarshalAs(UnmanagedType.LPArray,SizeConst=3)]double[] pt,[Out,MarshalAs(UnmanagedType.LPArray,SizeConst=3)]double[] p1,[Out,MarshalAs(UnmanagedType.LPArray,SizeConst=3)]double[] p2,IntPtr ag,double t) {
// Log entry
Logger.FrustumFunctionEnter(this,SweepEvaluatorMethod);
Position frustum_pt;
Vector frustum_p1,frustum_p2;
var frustum_ag_object=Nodes.ObjectOf(ag);
// Log input: variables, data members and formatted object: name, Id, type...
Logger.FrustumFunctionCall(this,SweepEvaluatorMethod,frustum_ag_object,t);
//----------------------------------------------------------------------------
// Body of method
//
fFrustumDelegates.SweepEvaluator(out frustum_pt,out frustum_p1,out frustum_p2,frustum_ag_object,t);
// The engine may pass null for any of the three outputs when it does not need that value. Only the
// arrays it supplied are filled, each with three doubles.
if (pt!=null) System.Array.Copy(frustum_pt.ToArray(),pt,3);
if (p1!=null) System.Array.Copy(frustum_p1.ToArray(),p1,3);
if (p2!=null) System.Array.Copy(frustum_p2.ToArray(),p2,3);

Logger.FrustumFunctionLeave(this,SweepEvaluatorMethod,null,frustum_pt,frustum_p1,frustum_p2,frustum_ag_object,t);
//
// Body of method
//----------------------------------------------------------------------------
}

internal void sweep_direction_internal([Out,MarshalAs(UnmanagedType.LPArray,SizeConst=3)]double[] dir,IntPtr uid) {
// Log entry
Logger.FrustumFunctionEnter(this,SweepDirectionMethod);
Vector frustum_dir;
var frustum_uid_object=Nodes.ObjectOf(uid);
// Log input: variables, data members and formatted object: name, Id, type...
Logger.FrustumFunctionCall(this,SweepDirectionMethod,frustum_uid_object);
//----------------------------------------------------------------------------
// Body of method
//
fFrustumDelegates.SweepDirection(out frustum_dir,frustum_uid_object);
System.Array.Copy(frustum_dir.ToArray(),dir,3);

Logger.FrustumFunctionLeave(this,SweepDirectionMethod,null,frustum_dir,frustum_uid_object);
//
// Body of method
//----------------------------------------------------------------------------
}

/// <summary>
/// Must run before sweep_discon_values_internal for the same ag, because the stored count is what
/// that method sizes its output to.
/// </summary>
internal int sweep_n_discons_internal(IntPtr ag) {
// Log entry
Logger.FrustumFunctionEnter(this,SweepNDisconsMethod);
var frustum_ag_object=Nodes.ObjectOf(ag);
// Log input: variables, data members and formatted object: name, Id, type...
Logger.FrustumFunctionCall(this,SweepNDisconsMethod,frustum_ag_object);
//----------------------------------------------------------------------------
// Body of method
//
int frustum_ndisc=fFrustumDelegates.SweepNDiscons(frustum_ag_object);
// The count is stored against the raw native handle ag, not the managed object, because
// sweep_discon_values_internal later looks it up by the same handle to size the values it writes
// back. Changing the key on one side only breaks that pairing.
DiscontinuityArrayLengths.Set(ag,frustum_ndisc);

Logger.FrustumFunctionLeave(this,SweepNDisconsMethod,frustum_ndisc,frustum_ag_object);
return frustum_ndisc;
//
// Body of method
//----------------------------------------------------------------------------
}

internal void sweep_discon_values_internal(IntPtr ag,IntPtr unmanaged_values) {
// Log entry
Logger.FrustumFunctionEnter(this,SweepDisconValuesMethod);
var frustum_ag_object=Nodes.ObjectOf(ag);
double[] frustum_values;
// Log input: variables, data members and formatted object: name, Id, type...
Logger.FrustumFunctionCall(this,SweepDisconValuesMethod,frustum_ag_object);
//----------------------------------------------------------------------------
// Body of method
//
fFrustumDelegates.SweepDisconValues(frustum_ag_object,out frustum_values);
// The handler's array is brought to the length stored for this ag by sweep_n_discons_internal; a
// mismatch is reported through IntegrationDebugMessage instead of being written as is, so the
// engine's buffer, sized from that count, is never overrun or left short.
DiscontinuityArrayLengths.ResizeArrayAndReportIfSizeIsInconsistent(ref frustum_values,ag,this,fFrustumDelegates.IntegrationDebugMessage,SweepDisconValuesMethod);
// Writes the values into the caller's unmanaged buffer only after the resize above, so the number
// of doubles written matches the count saved by sweep_n_discons_internal for this ag rather than
// whatever length the handler returned.
Converters.SetIntPtrArrayFromDoubleArray(unmanaged_values,frustum_values);

Logger.FrustumFunctionLeave(this,SweepDisconValuesMethod,null,frustum_ag_object,frustum_values);
//
// Body of method
//----------------------------------------------------------------------------
}

/// <summary>
/// Data at one discontinuity: dcon_indx picks the discontinuity, and side says which side of it to
/// evaluate at parameter t.
/// </summary>
internal void sweep_discon_data_internal([Out,MarshalAs(UnmanagedType.LPArray,SizeConst=3)]double[] pt,[Out,MarshalAs(UnmanagedType.LPArray,SizeConst=3)]double[] p1,[Out,MarshalAs(UnmanagedType.LPArray,SizeConst=3)]double[] p2,IntPtr ag,int dcon_indx,double t,DiscontinuitySide side) {
// Log entry
Logger.FrustumFunctionEnter(this,SweepDisconDataMethod);
Position frustum_pt;
Vector frustum_p1,frustum_p2;
var frustum_ag_object=Nodes.ObjectOf(ag);
// Log input: variables, data members and formatted object: name, Id, type...
Logger.FrustumFunctionCall(this,SweepDisconDataMethod,frustum_ag_object,dcon_indx,t,side);
//----------------------------------------------------------------------------
// Body of method
//
fFrustumDelegates.SweepDisconData(out frustum_pt,out frustum_p1,out frustum_p2,frustum_ag_object,dcon_indx,t,side);
// As in sweep_evaluator_internal, a null output array means that value was not asked for, so the
// copy is skipped.
if (pt!=null) System.Array.Copy(frustum_pt.ToArray(),pt,3);
if (p1!=null) System.Array.Copy(frustum_p1.ToArray(),p1,3);
if (p2!=null) System.Array.Copy(frustum_p2.ToArray(),p2,3);

Logger.FrustumFunctionLeave(this,SweepDisconDataMethod,null,frustum_pt,frustum_p1,frustum_p2,frustum_ag_object,dcon_indx,t,side);
//
// Body of method
//----------------------------------------------------------------------------
}

/// <summary>
/// Same contract as sweep_limits_internal, for spin.
/// </summary>
internal ParametricType spin_limits_internal(out double t_low,out double t_up,IntPtr ag) {
// Log entry
Logger.FrustumFunctionEnter(this,SpinLimitsMethod);
var frustum_ag_object=Nodes.ObjectOf(ag);
// Log input: variables, data members and formatted object: name, Id, type...
Logger.FrustumFunctionCall(this,SpinLimitsMethod,frustum_ag_object);
//----------------------------------------------------------------------------
// Body of method
//
ParametricType frustum_ptype=fFrustumDelegates.SpinLimits(out t_low,out t_up,frustum_ag_object);

Logger.FrustumFunctionLeave(this,SpinLimitsMethod,frustum_ptype,t_low,t_up,frustum_ag_object);
return frustum_ptype;
//
// Body of method
//----------------------------------------------------------------------------
}
}
}
