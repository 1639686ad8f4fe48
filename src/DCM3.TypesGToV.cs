using System;
using System.Linq;

using Microsoft.Win32;
using System.Management;
using System.Xml.XPath;

namespace DraveVia {
	/// <summary>
	/// The central raltario-net class, most of the others get instantiated
	/// from here.
	/// </summary>
	public partial class DCM3 : IDisposable, ILoggableProduct {
		/// <summary>
		/// Describes which fields of generated surface data are set
		/// </summary>
		[Flags]
		public enum GeneratedSurfaceDataMask {
			Type = 0x01,
			GeneratorBS = 0x02,
			GeneratorGNode = 0x04,
			Direction = 0x08,
			Basepoint = 0x10
		}

		/// <summary>
		/// Describes problems with a generated surface
		/// </summary>
		[Flags]
		public enum GeneratedSurfaceStatus {
			Ok = 0,
			UndefinedError = 0x01,
			InvalidGenerator = 0x02,
			SweepGeneratorNotG1Continuous = 0x04,
			SweepDirectionIncorrect = 0x08
		}

		private delegate int GetUniqueXofY(
			Container ds, IntPtr gn, IntPtr dcm_array_nodes, IntPtr app_array_nodes
		);

		private delegate int GetXofY(
			Container ds, IntPtr gn, int number_nodes, IntPtr dcm_array_nodes, IntPtr app_array_nodes
		);

		/// <summary>
		/// Defines an half-space
		/// </summary>
		public enum HalfSpace {
			/// <summary>
			/// Half-planes are identical or not specified
			/// </summary>
			NotSpecified = 0,
			/// <summary>
			/// Positive half-space is being specified
			/// </summary>
			Positive,
			/// <summary>
			/// Negative half-space is being specified
			/// </summary>
			Negative,
		}

		/// <summary>
		/// Defines the different help points
		/// </summary>
		public enum HelpPoints {
			/// <summary>
			/// Use the previously calculated help point
			/// </summary>
			ToHelpPoint = 0,
			/// <summary>
			/// Use the G-node that has no convergence tolerance
			/// </summary>
			ToBoundary,
			/// <summary>
			/// Use information the centre start point, plane, cylinder & cone
			/// </summary>
			ToCentre,
			/// <summary>
			/// Use internally calculated help point
			/// </summary>
			ToInternalHelpPoint
		}

		/// <summary>
		/// Delegate type for debug messages raised during integration
		/// </summary>
		public delegate void IntegrationDebugMessageDelegate(
			DCM3 dcm, DebugMessageType type, string message, string details
		);

		/// <summary>
		/// Holds the options for journaling
		/// </summary>
		[Flags]
		public enum JournalOptions {
			/// <summary>
			/// Journaling is switched off
			/// </summary>
			Off = 0x0000,
			/// <summary>
			/// Journaling is switched on
			/// </summary>
			On = 0x0001,
			XmitStart = 0x0002,
			Xmit = 0x0004,
			XmitInc = 0x0008,
			FruOff = 0x0010
		}

		/// <summary>
		/// Delegate type for enquiring the direction of a line
		/// </summary>
		public delegate void LineDirectionDelegate(out Vector dir, object obj);

		/// <summary>
		/// Delegate type for enquiring a point on a line
		/// </summary>
		public delegate void LinePointDelegate(out Position pt, object obj);

		private delegate int ListBiasedXNodes(
			Container ds, Bias types, int number_nodes, IntPtr dcm_array_nodes, IntPtr app_array_nodes
		);

		private delegate int ListXNodes(
			Container ds, int number_nodes, IntPtr dcm_array_nodes, IntPtr app_array_nodes
		);

		/// <summary>
		/// Internal label definitions
		/// </summary>
		internal enum Logical {
			False = 0,
			True = 1
		}

		/// <summary>
		/// Defines the outcome of solving an acording to M&E
		/// </summary>
		public enum MAndEOutcome {
			/// <summary>
			/// Solution is because its exact
			/// </summary>
			SolvedExactly = 0,
			/// <summary>
			/// Solution is because it is close enough
			/// </summary>
			Solved,
			/// <summary>
			/// Solution failed
			/// </summary>
			Failed
		}

		/// <summary>
		/// Defines the outcome of a measurement
		/// </summary>
		public enum MeasuredStatus {
			UnsupportedType = 0,
			CannotMeasure,
			Measured
		}

		/// <summary>
		/// Defines the kind of change applied by a move evaluation
		/// </summary>
		public enum MoveEvalChange {
			Transform = 0,
			Radius,
			MajorRadius,
			MinorRadius,
			HalfAngle,
			PatternValue
		}

		/// <summary>
		/// Defines the mode of a move evaluation
		/// </summary>
		public enum MoveEvalMode {
			Standard = 0,
			Relaxation,
			MinimumMove
		}

		/// <summary>
		/// Delegate type for callback when the underdefined status of a G-node is changed
		/// </summary>
		public delegate void NewUnderdefinedStatusDelegate(
			UnderdefinedGStatus old_status,
			UnderdefinedGStatus new_status,
			object ag
		);

		/// <summary>
		/// Defines the node types
		/// </summary>
		public enum NodeType {
			G = 0,
			/// <summary>
			/// Distance constraint
			/// </summary>
			D,
			/// <summary>
			/// Relation constraint
			/// </summary>
			R,
			E,
			V,
			P
		}

		/// <summary>
		/// Define the options for setting the status
		/// </summary>
		public enum Option {
			/// <summary>
			/// Use the same algorithm as Status240
			/// </summary>
			Status240 = 0,
			/// <summary>
			/// Use the same algorithm as Status250
			/// </summary>
			Status250,
			/// <summary>
			/// Use the same algorithm as Status260
			/// </summary>
			Status260,
			/// <summary>
			/// Use the current better algorithm
			/// </summary>
			StatusCurrent,
			/// <summary>
			/// Enable rigid graphics option for solves
			/// </summary>
			RigidToFixedOn,
			/// <summary>
			/// Disable rigid graphics option for solves
			/// </summary>
			RigidToFixedOff,
			/// <summary>
			/// Enable full analysis for overdefined cycles
			/// </summary>
			AnalyseOverdefinedOn,
			/// <summary>
			/// Disable full analysis for overdefined cycles
			/// </summary>
			AnalyseOverdefinedOff,
			/// <summary>
			/// Enable changes in constraint statuses make them consistent with user setting option
			/// </summary>
			OverDefinedSetStatusAdjustmentOn,
			/// <summary>
			/// Disable all changes in constraint statuses when user sets dcm context option 
			/// incompatible with original constraint statuses
			/// </summary>
			OverDefinedSetStatusAdjustmentOff,
			/// <summary>
			/// Switch off message resolves are not consistent
			/// </summary>
			EvalResolveNotConsistentOff,
			/// <summary>
			/// switch on message resolves are not consistent
			/// </summary>
			EvalResolveNotConsistentOn,
			/// <summary>
			/// Switch off message resolves are not consistent for drag operations
			/// </summary>
			DragResolveNotConsistentOff,
			/// <summary>
			/// switch on message resolves are not consistent for drag operations
			/// </summary>
			DragResolveNotConsistentOn,
			WithinBoundsWithinOn,
			WithinBoundsWellDefined,
			WithinBoundsUnderDefined,
			ReEvalStatusesFromResetOff,
			ReEvalStatusesFromResetOn,
			/// <summary>
			/// Disables multi-threaded functionality during the DCM3 building phase of a solve operation
			/// </summary>
			UseOpenMPOff,
			/// <summary>
			/// Enables multi-threaded functionality during the DCM3 building phase of a solve operation
			/// </summary>
			UseOpenMPOn,
			StrictPCurveOrderPoints,
			StrictPCurveOrderNone,
			HelpPointsV46Off,
			HelpPointsV46On,
			BoundedDimensionsV48,
			BoundedDimensionsDefault,
			MinimumMoveModeStrict,
			MinimumMoveModeLocal
		}

		/// <summary>
		/// Defines the outcome of the solving attempt
		/// </summary>
		public enum Outcome {
			/// <summary>
			/// Solved the model successfully
			/// </summary>
			Succeeded = 0,
			/// <summary>
			/// Invalid parameters
			/// </summary>
			InvalidParameters,
			/// <summary>
			/// Failed to solve the model
			/// </summary>
			Failed
		}

		/// <summary>
		/// Describes the underdefinition of an overdefined D-node
		/// </summary>
		[Flags]
		public enum OverdefinedDStatus {
			/// <summary>
			///  Other
			/// </summary>
			OtherOverdefined = 0x1,
			/// <summary>
			///  Parallel
			/// </summary>
			ParallelOverdefined = 0x2,
			/// <summary>
			///  Perpendicular
			/// </summary>
			PerpendicularOverdefined = 0x4
		}

		/// <summary>
		/// Defines the type of an overdefined region
		/// </summary>
		public enum OverdefinedRegionType {
			ClassContradictionParallel = 0,
			ClassContradictionPosition,
			General,
			Orphaned
		}

		/// <summary>
		/// Defines the result of an overdefined regions enquiry
		/// </summary>
		public enum OverdefinedRegionsReturn {
			NotEvaluated = 0,
			NotOverDefined,
			OverDefined
		}

		public delegate void PCurveDisconDataDelegate(
			out Position pt, out Vector p1, out Vector p2,
			object ag, int dcon_indx, double t, DiscontinuitySide side
		);

		public delegate void PCurveDisconValuesDelegate(object ag, out double[] values);

		public delegate int PCurveNDisconsDelegate(object ag);

		/// <summary>
		/// Defines whether a parametric curve is planar
		/// </summary>
		public enum PCurveType {
			/// <summary>
			/// The curve may not be planar
			/// </summary>
			NonPlanar = 0,
			/// <summary>
			/// The curve must be planar
			/// </summary>
			Planar = 1
		}

		/// <summary>
		/// Delegate type for callback when the status of a G-node is changed
		/// </summary>
		public delegate void PStatusDelegate(
			GNodeStatus old_status,
			GNodeStatus new_status,
			object ap
		);

		public delegate void PSurfDisconDataDelegate(
			out Position p, out Vector pu, out Vector pv,
			out Vector puu, out Vector puv, out Vector pvv,
			object ag, int u_discon_indx, int v_discon_indx,
			double u, double v,
			DiscontinuitySide u_side, DiscontinuitySide v_side
		);

		public delegate void PSurfDisconValuesDelegate(object ag, out double[] u_values, out double[] v_values);

		public delegate void PSurfNDisconsDelegate(object ag, out int u_num, out int v_num);

		public delegate void ParametricCurveEvaluatorDelegate(
			out Position pt, out Vector p1, out Vector p2, object ag, double t
		);

		public delegate ParametricType ParametricCurveLimitsDelegate(
			out double t_low, out double t_up, object ag
		);

		public delegate PCurveType ParametricCurvePlanarDelegate(
			out Position pt, out Vector dir, object ag
		);

		public delegate void ParametricRegenerateDelegate(object ag);

		public delegate void ParametricSurfaceEvaluatorDelegate(
			out Position q, out Vector qu, out Vector qv,
			out Vector quu, out Vector quv, out Vector qvv,
			object ag, double u, double v
		);

		public delegate void ParametricSurfaceLimitsDelegate(
			out ParametricType u_type, out double u_low, out double u_up,
			out ParametricType v_type, out double v_low, out double v_up,
			object ag
		);

		/// <summary>
		/// Define the parametric nature of the curve or surface
		/// </summary>
		public enum ParametricType {
			/// <summary>
			/// The curve or surface is periodic
			/// </summary>
			Periodic = 0,
			/// <summary>
			/// The curve or surface is bounded
			/// </summary>
			Bounded = 1
		}

		public delegate void PatternDataDelegate(
			object obj, out double value, out Vector dir, out Position point
		);

		public delegate void PatternMultipliersDelegate(
			object obj, int n_mult, out PatternMultipliers multipliers
		);

		public delegate void PatternNewValueDelegate(double val, object obj);

		/// <summary>
		/// Defines the all the piece types
		/// </summary>
		public enum PieceType {
			/// <summary>
			/// A distance node (D-node)
			/// </summary>
			DNode = 0,
			/// <summary>
			/// A relation node (R-node)
			/// </summary>
			RNode = 1,
			/// <summary>
			/// A curvature equality node (E-node)
			/// </summary>
			ENode = 2,
			PNodeFixed = 3,
			GNodeRigid = 4,
			GNodeFixed = 5,
			GNode = 6,
			/// <summary>
			/// Parallel pseudo-dimension
			/// </summary>
			DImpliedParallel = 20,
			/// <summary>
			/// Perpendicular pseudo-dimension
			/// </summary>
			DImpliedPerpendicular = 21,
			/// <summary>
			/// Coincident pseudo-dimension
			/// </summary>
			DImpliedCoincident = 22,
			/// <summary>
			/// Equal radius pseudo-dimension
			/// </summary>
			DImpliedEqualRadius = 23,
			/// <summary>
			/// Equal minor radius pseudo-dimension
			/// </summary>
			DImpliedEqualMinorRadius = 24,
			/// <summary>
			/// Equal half-angle pseudo-dimension
			/// </summary>
			DImpliedEqualHalfAngle = 25,
			/// <summary>
			/// Parallel constraint
			/// </summary>
			ImpliedParallel = 40,
			/// <summary>
			/// Perpendicular constraint
			/// </summary>
			ImpliedPerpendicular = 41,
			/// <summary>
			/// Coincident constraint
			/// </summary>
			ImpliedCoincident = 42,
			/// <summary>
			/// Rigid parallel constraint
			/// </summary>
			RigidParallel = 60,
			/// <summary>
			/// Rigid perpendicular constraint
			/// </summary>
			RigidPerpendicular = 61,
			/// <summary>
			/// Rigid angle constraint
			/// </summary>
			RigidAngle = 62,
			/// <summary>
			/// Rigid coincident constraint
			/// </summary>
			RigidCoincident = 63,
			/// <summary>
			/// Rigid distance constraint
			/// </summary>
			RigidDistance = 64,
			/// <summary>
			/// Parallel class relation
			/// </summary>
			ClassParallel = 80,
			/// <summary>
			/// Concentric class relation
			/// </summary>
			ClassConcentric = 81,
			/// <summary>
			/// Planar class relation
			/// </summary>
			ClassPlanar = 82
		}

		public delegate void PlaneNormalDelegate(out Vector dir, object obj);

		public delegate void PlanePointDelegate(out Position pt, object obj);

		public delegate void PointPointDelegate(out Position pt, object obj);

		/// <summary>
		/// Delegate type for callback when the satisfaction status of a
		/// resolved R-node is changed
		/// </summary>
		public delegate void RSatisfiedStatusDelegate(
			SatisfiedStatus status,
			object ar
		);

		/// <summary>
		/// Defines the rigidity information of the model
		/// </summary>
		public enum RigidityInfo {
			NotEvaluated = 0,
			NotRigid,
			RigidToFixed,
			Unknown
		}

		public delegate FOutcome RunMultipleTasksDelegate(DCM3 dcm, TaskManager taskManager);

		/// <summary>
		/// Defines the different satisfaction status of an R-node
		/// </summary>
		public enum SatisfiedStatus {
			/// <summary>
			/// Invalid resolution
			/// </summary>
			InvalidResolution = 0,
			/// <summary>
			/// Not satisfied
			/// </summary>
			NotSatisfied,
			/// <summary>
			/// Unsupported type
			/// </summary>
			UnsupportedType,
			/// <summary>
			/// Satisfied
			/// </summary>
			Satisfied,
			/// <summary>
			/// Not checked
			/// </summary>
			NotChecked
		}

		public delegate void SetHalfAngleDelegate(double ang, object obj);

		public delegate void SetMinorRadiusDelegate(double rad, object obj);

		/// <summary>
		/// Defines the result of setting an option
		/// </summary>
		public enum SetOptionReturn {
			OKChange = 0,
			OKNoChange,
			InvalidKey,
			InvalidValue,
			Error
		}

		public delegate void SetRadiusDelegate(double rad, object obj);

		/// <summary>
		/// Defines the type of solve
		/// </summary>
		public enum SolveType {
			Full = 0,
			Incremental
		}

		public delegate void SphereCenterDelegate(out Position pt, object obj);

		public delegate double SphereRadiusDelegate(object obj);

		public delegate void SpinAxisDelegate(out Position vec, out Vector dir, object obj);

		public delegate void SpinEvaluatorDelegate(
			out Position pt, out Vector p1, out Vector p2, object ag, double t
		);

		public delegate ParametricType SpinLimitsDelegate(out double t_low, out double t_up, object ag);

		public delegate void SplineChangedDelegate(object ag);

		public delegate void SplineStatusDelegate(object ag);

		public delegate void SplineUpdateDelegate(object ag, BSDataMask m);

		/// <summary>
		/// Define the orientation of an aligned or antialigned surface
		/// </summary>
		public enum SurfaceOrientation {
			/// <summary>
			/// Identical alignment
			/// </summary>
			NotSpecified = 0,
			/// <summary>
			/// Aligned surface
			/// </summary>
			Align,
			/// <summary>
			/// Anti-aligned surface
			/// </summary>
			AntiAlign
		}

		public delegate void SweepDirectionDelegate(out Vector dir, object obj);

		public delegate void SweepDisconDataDelegate(
			out Position pt, out Vector p1, out Vector p2,
			object ag, int dcon_indx, double t, DiscontinuitySide side
		);

		public delegate void SweepDisconValuesDelegate(object ag, out double[] values);

		public delegate void SweepEvaluatorDelegate(
			out Position pt, out Vector p1, out Vector p2, object ag, double t
		);

		public delegate ParametricType SweepLimitsDelegate(out double t_low, out double t_up, object ag);

		public delegate int SweepNDisconsDelegate(object ag);

		/// <summary>
		/// Define the tangent alignment of a torus
		/// </summary>
		public enum TanAlignment {
			/// <summary>
			/// Equal tangent alignment
			/// </summary>
			Equal = 0,
			/// <summary>
			/// Opposite tangent alignment
			/// </summary>
			Opposite = 1,
			/// <summary>
			/// Use the current values
			/// </summary>
			Current = 2,
			/// <summary>
			/// Use no tangent aligments as defined
			/// </summary>
			Free = 3
		}

		public delegate TanAlignment TangentAlignmentDelegate(object obj);

		/// <summary>
		/// Defines the outcome of a task
		/// </summary>
		public enum TaskOutcome {
			OK = 0,
			Invalid,
			Aborted
		}

		public delegate void TorusDataDelegate(
			object obj, out Position cen, out Vector ax,
			out double maj_r, out double min_r, out TorusType type
		);

		/// <summary>
		/// Defines the sense of a torus
		/// </summary>
		public enum TorusType {
			/// <summary>
			/// A whole torus
			/// </summary>
			Whole = 0,
			/// <summary>
			/// An apple torus
			/// </summary>
			Apple = 1,
			/// <summary>
			/// A lemon torus
			/// </summary>
			Lemon = 2
		}

		/// <summary>
		/// Callback class for transforming the G-node by the specified matrix. 
		/// </summary>
		public delegate void TransformDelegate(TransformMatrix mat, object obj);

		/// <summary>
		/// Describes which parts of a transform are non-trivial
		/// </summary>
		[Flags]
		public enum TransformStatus {
			NonIdentityTransformMatrix = 0x01,
			NonZeroRadiusOffset = 0x02,
			NonZeroMinorRadiusOffset = 0x04,
			NonZeroHalfAngleOffset = 0x08,
			NonZeroPatternValueOffset = 0x10
		}

		/// <summary>
		/// Describes any underdefinition of the associated G-node
		/// </summary>
		[Flags]
		public enum UnderdefinedGStatus {
			/// <summary>
			/// Circle/Ellipse/Torus/Cylinder/Cone/Sphere radius
			/// degree of freedom still exists
			/// </summary>
			RadiusUnderdefined = 0x01,
			/// <summary>
			/// Torus/Ellipse major radius degree of freedom
			/// still exists
			/// </summary>
			MajorRadiusUnderdefined = 0x02,
			/// <summary>
			/// Torus/Ellipse minor radius degree of freedom
			/// still exists
			/// </summary>
			MinorRadiusUnderdefined = 0x04,
			/// <summary>
			/// Line angle degree of freedom still exists
			/// </summary>
			AngleUnderdefined = 0x08,
			/// <summary>
			/// Point/Line/Ellipse/Sphere/Plane position
			/// degree of freedom still exists
			/// </summary>
			PositionUnderdefined = 0x10,
			/// <summary>
			/// Cone half-angle degree of freedom still exists
			/// </summary>
			HalfAngleUnderdefined = 0x20,
			/// <summary>
			/// Axis angle degree of freedom still exists
			/// </summary>
			AxisAngleUnderdefined = 0x40,
			/// <summary>
			/// Cylinder/Cone/Spin axis position degree of freedom still exists
			/// </summary>
			AxisPositionUnderdefined = 0x80,
			/// <summary>
			/// Plane normal degree of freedom still exists
			/// </summary>
			PlaneUnderdefined = 0x100,
			/// <summary>
			/// Line direction degree of freedom still exists
			/// </summary>
			DirectionUnderdefined = 0x200,
			/// <summary>
			/// Variable/Equation pattern value degree of
			/// freedom still exists
			/// </summary>
			PatternValueUnderdefined = 0x400,
		}

		/// <summary>
		/// Defines the state to undo to
		/// </summary>
		public enum UndoMode {
			Initial = 0,
			Previous
		}

		/// <summary>
		/// Delegate type for callback when the status of a variable is changed
		/// </summary>
		public delegate void VStatusDelegate(
			GNodeStatus old_status,
			GNodeStatus new_status,
			object av
		);

		/// <summary>
		/// Defines whether a variable angle keeps its value or takes the returned one
		/// </summary>
		public enum VariableAngleReturn {
			Keep = 0,
			Value
		}

		public delegate VariableAngleReturn VariableAngleValueDelegate(object obj, out double val);

		public delegate void VariableNewValueDelegate(double val, object obj);

		public delegate double VariableStartValueDelegate(object obj);
	}
}
