/*
 * Routes every callback of the nested FrustumDelegates struct through one call,
 * this.reader.ReadFrustum, by packing the method's arguments into an object array in a fixed slot
 * order. Values going out sit in the array as passed. Values coming back are read from set slots
 * after the call, so the reader must write its results into the same array instance it received.
 * Return values arrive as dynamic and are converted to each method's declared type at run time. No
 * call order is imposed here, and the struct uses no state beyond what it reaches through
 * this.reader.
 */
using System;
using System.Management;

namespace DraveVia
{
    public partial class DCM3 : IDisposable, ILoggableProduct
	{
		#region FrustumDelegates
        public partial struct FrustumDelegates : IJournible
		{
			#region Frustum file sends data on initialization, all surface types, directed geometry basic
			/// <summary>
			/// The ref parameters act only as outputs. Slots 1 and 2 start as null rather than the
			/// caller's journal and state, so their incoming values never reach the reader; both
			/// are then overwritten from whatever the reader leaves in those slots.
			/// </summary>
			public DirectedType								Request_DirectedType    			(object me, ref DCM3.Vector		journal, ref object 			state)
			{
				object[] aovPositionalArgs = new object[3]{me, null, null};	
				dynamic objret = this.reader.ReadFrustum(aovPositionalArgs);	
				journal = (Vector) aovPositionalArgs[1];
				state	= aovPositionalArgs[2];
				
				// objret is dynamic, so its conversion to DirectedType is bound at run time. A
				// result of an unconvertible type raises a RuntimeBinderException here rather than
				// failing at compile time.
				return objret;
			}

			/// <summary>
			/// Input-only callbacks like this one send a two-slot array, value first and state
			/// last, and discard whatever the reader returns.
			/// </summary>
			public void										Request_Positions    (DCM3.SatisfiedStatus position, object 			state)
			{
				object[] aovPositionalArgs = new object[2]{position, state};	
				this.reader.ReadFrustum(aovPositionalArgs);	
			}

			public void										Request_Tangents    (DCM3.SatisfiedStatus tangent, object 			state)
			{
				object[] aovPositionalArgs = new object[2]{ tangent, state};	
				this.reader.ReadFrustum(aovPositionalArgs);	
			}

			public void										Request_Curvatures    (DCM3.SatisfiedStatus curvature, object 			state)
			{
				object[] aovPositionalArgs = new object[2]{ curvature, state};	
				this.reader.ReadFrustum(aovPositionalArgs);	
			}
			#endregion

			#region Frustum file sends data to be treated, circle type
			public void										Request_State_State    (DCM3.TransformMatrix xform, object 			state)
			{
				object[] aovPositionalArgs = new object[2]{ xform, state};	
				this.reader.ReadFrustum(aovPositionalArgs);	
			}
			#endregion

			#region Frustum file sends data to be treated, circles
			public void										Request_Radius    (double radius, object 			state)
			{
				object[] aovPositionalArgs = new object[2]{ radius, state};	
				this.reader.ReadFrustum(aovPositionalArgs);	
			}

			public void										Request_MinimumAngle    (double minimumAngle, object 			state)
			{
				object[] aovPositionalArgs = new object[2]{ minimumAngle, state};	
				this.reader.ReadFrustum(aovPositionalArgs);	
			}

			public void										Request_MidAngle    (double midAngle, object 			state)
			{
				object[] aovPositionalArgs = new object[2]{ midAngle, state};	
				this.reader.ReadFrustum(aovPositionalArgs);	
			}

			public void										Request_MaximumAngle    (double maximumAngle, object 			state)
			{
				object[] aovPositionalArgs = new object[2]{ maximumAngle, state};	
				this.reader.ReadFrustum(aovPositionalArgs);	
			}
			#endregion

			#region Frustum file sends state to be treated, euclidean geometry
			/// <summary>
			/// Old and new values travel in slots 0 and 1, with state last; the reader's result is
			/// ignored, so nothing flows back to the caller.
			/// </summary>
			public void										Request_GetGMinimum    (GNodeStatus oldValue, GNodeStatus newValue, object 			state)
			{
				object[] aovPositionalArgs = new object[3]{ oldValue, newValue, state};	
				this.reader.ReadFrustum(aovPositionalArgs);	
			}
				
			public void										Request_GetGMaximum    (GNodeStatus oldValue, GNodeStatus newValue, object 			state)
			{
				object[] aovPositionalArgs = new object[3]{ oldValue, newValue, state};	
				this.reader.ReadFrustum(aovPositionalArgs);	
			}
			
			/// <summary>
			/// This Request_DOF overload shares its name with the two surface overloads further
			/// down. C# picks among them by argument types, and the arrays they build have three,
			/// nine and thirteen slots respectively.
			/// </summary>
			public void										Request_DOF	    (UnderdefinedGStatus oldValue, UnderdefinedGStatus newValue, object 			state)
			{
				object[] aovPositionalArgs = new object[3]{ oldValue, newValue, state};	
				this.reader.ReadFrustum(aovPositionalArgs);	
			}
			#endregion
			
			#region Frustum file sends data on parametric Geometry
			/// <summary>
			/// Slot order differs from Request_DirectedType: the outputs come first in slots 0 and
			/// 1, and the subject me is last.
			/// </summary>
			public ParametricType							gRequest_Etype     (out double umin, out double umax, object me)
			{
				// The 0 placeholders are boxed ints, and unboxing a boxed int as double throws
				// InvalidCastException. The reader must therefore replace slots 0 and 1 with
				// doubles; a range of 0 to 1, for example, has to arrive as 0.0 and 1.0.
				object[] aovPositionalArgs = new object[3]{0, 0, me};	
				dynamic objret = this.reader.ReadFrustum(aovPositionalArgs);
				umin				= (double) aovPositionalArgs[0];
				umax				= (double) aovPositionalArgs[1];	
				return objret;
			}			

			public void										Request_CurveEvaluate	(out DCM3.Position p, out DCM3.Vector p1, out DCM3.Vector p2, object me, double t)
			{
				// Slots 0 to 2 receive p, p1 and p2, followed by me and t in slots 3 and 4. Each
				// placeholder 0 must be replaced by a value of its cast type before the casts
				// below run.
				object[] aovPositionalArgs = new object[5]{0, 0, 0, me, t};	
				this.reader.ReadFrustum(aovPositionalArgs);	
				p		= (DCM3.Position)	aovPositionalArgs[0];
				p1		= (DCM3.Vector)		aovPositionalArgs[1];
				p2		= (DCM3.Vector)		aovPositionalArgs[2];
			}

			public void										Request_CurveDirection	(out DCM3.Vector direction, object me)
			{
				// Here the output slot starts as null rather than 0, and it comes before me.
				object[] aovPositionalArgs = new object[2]{null, me};	
				this.reader.ReadFrustum(aovPositionalArgs);	
				direction	= (DCM3.Vector)		aovPositionalArgs[0];
			}

			public int										Request_CurveDiscontinuityCount	(object me)
			{
				// The whole result is the reader's return value, converted from dynamic to int; no
				// slot is read back.
				return this.reader.ReadFrustum(new object[]{ me });	
			}

			public void										Request_CurveDiscontinuities	(object me, out double[] values)
			{
				// Here the output sits in slot 1 after me, the reverse of Request_CurveDirection.
				// The slot is cast straight to double[], so a null left in place yields a null
				// values array.
				object[] aovPositionalArgs = new object[2]{ me, null};	
				this.reader.ReadFrustum(aovPositionalArgs);	
				values				= ((double[])aovPositionalArgs[1]);
			}

			public void										Request_CurveEvaluateAtDiscontinuity	(out DCM3.Position p, out DCM3.Vector p1, out DCM3.Vector p2, object me, int index, double t, DiscontinuitySide side)
			{
				// Seven slots in this order: three outputs, then me, index, t and side.
				object[] aovPositionalArgs = new object[7]{0, 0, 0, me, index, t, side};	
				this.reader.ReadFrustum(aovPositionalArgs);	
				p		= (DCM3.Position)	aovPositionalArgs[0];
				p1		= (DCM3.Vector)		aovPositionalArgs[1];
				p2		= (DCM3.Vector)		aovPositionalArgs[2];
			}

			/// <summary>
			/// This builds the same three-slot layout and uses the same casts as gRequest_Etype, so
			/// the double rule given there applies here as well.
			/// </summary>
			public ParametricType							Request_SplineType     (out double umin, out double umax, object me)
			{
				object[] aovPositionalArgs = new object[3]{0, 0, me};	
				dynamic objret = this.reader.ReadFrustum(aovPositionalArgs);
				umin				= (double) aovPositionalArgs[0];
				umax				= (double) aovPositionalArgs[1];	
				return objret;
			}

			public void										Request_SplineEvaluate	(out DCM3.Position p, out DCM3.Vector p1, out DCM3.Vector p2, object me, double t)
			{
				object[] aovPositionalArgs = new object[5]{0, 0, 0, me, t};	
				this.reader.ReadFrustum(aovPositionalArgs);	
				p		= (DCM3.Position)	aovPositionalArgs[0];
				p1		= (DCM3.Vector)		aovPositionalArgs[1];
				p2		= (DCM3.Vector)		aovPositionalArgs[2];
			}

			public void										Request_SplineAxis	(out DCM3.Position origin, out DCM3.Vector direction, object me)
			{
				object[] aovPositionalArgs = new object[3]{null, null, me};	
				this.reader.ReadFrustum(aovPositionalArgs);	
				origin		= (DCM3.Position)	aovPositionalArgs[0];
				direction	= (DCM3.Vector)		aovPositionalArgs[1];
			}

			/// <summary>
			/// The PCurve methods build the same arrays as their Curve counterparts, slot for slot.
			/// </summary>
			public ParametricType							Request_PCurveParameters     (out double umin, out double umax, object me)
			{
				object[] aovPositionalArgs = new object[3]{0, 0, me};	
				dynamic objret = this.reader.ReadFrustum(aovPositionalArgs);
				umin				= (double) aovPositionalArgs[0];
				umax				= (double) aovPositionalArgs[1];	
				return objret;
			}

			public void										Request_PCurveEvaluate	(out DCM3.Position p, out DCM3.Vector p1, out DCM3.Vector p2, object me, double t)
			{
				object[] aovPositionalArgs = new object[5]{0, 0, 0, me, t};	
				this.reader.ReadFrustum(aovPositionalArgs);	
				p		= (DCM3.Position)	aovPositionalArgs[0];
				p1		= (DCM3.Vector)		aovPositionalArgs[1];
				p2		= (DCM3.Vector)		aovPositionalArgs[2];
			}

			public int										Request_PCurveDiscontinuityCount	(object me)
			{
				return this.reader.ReadFrustum(new object[]{ me });	
			}

			public void										Request_PCurveDiscontinuities	(object me, out double[] values)
			{
				object[] aovPositionalArgs = new object[2]{ me, null};	
				this.reader.ReadFrustum(aovPositionalArgs);	
				values				= ((double[])aovPositionalArgs[1]);
			}

			public void										Request_PCurveEvaluateAtDiscontinuity	(out DCM3.Position p, out DCM3.Vector p1, out DCM3.Vector p2, object me, int index, double t, DiscontinuitySide side)
			{
				object[] aovPositionalArgs = new object[7]{0, 0, 0, me, index, t, side};	
				this.reader.ReadFrustum(aovPositionalArgs);	
				p		= (DCM3.Position)	aovPositionalArgs[0];
				p1		= (DCM3.Vector)		aovPositionalArgs[1];
				p2		= (DCM3.Vector)		aovPositionalArgs[2];
			}

			/// <summary>
			/// Request_SplineAxis builds the same three-slot array, but this method also returns
			/// the reader's result, converted to PCurveType.
			/// </summary>
			public PCurveType								Request_PCurveType	(out DCM3.Position origin, out DCM3.Vector direction, object me)
			{
				object[] aovPositionalArgs = new object[3]{null, null, me};	
				dynamic objret = this.reader.ReadFrustum(aovPositionalArgs);
				origin		= (DCM3.Position)	aovPositionalArgs[0];
				direction	= (DCM3.Vector)		aovPositionalArgs[1];
				return objret;
			}

			public void										Request_SurfaceParameters	(out ParametricType utype, out double umin, out double umax, out ParametricType vtype, out double vmin, out double vmax, object me)
			{
				// Six output slots come before me at slot 6, in the order utype, umin, umax,
				// vtype, vmin, vmax. The min and max slots need boxed doubles, for the reason
				// given at gRequest_Etype.
				object[] aovPositionalArgs = new object[7]{0, 0, 0, 0, 0, 0, me};	
				this.reader.ReadFrustum(aovPositionalArgs);	
				utype		= (ParametricType)	aovPositionalArgs[0];
				umin		= (double)			aovPositionalArgs[1];
				umax		= (double)			aovPositionalArgs[2];
				vtype		= (ParametricType)	aovPositionalArgs[3];
				vmin		= (double)			aovPositionalArgs[4];
				vmax		= (double)			aovPositionalArgs[5];
			}
			
			public void										Request_DOF		    (out DCM3.Position q, out	DCM3.Vector qu, out DCM3.Vector qv, out DCM3.Vector quu, out DCM3.Vector quv, out DCM3.Vector qvv, object me, double u, double v)
			{
				// Nine slots: q and the five vector outputs fill slots 0 to 5, followed by me, u
				// and v.
				object[] aovPositionalArgs = new object[9]{0, 0, 0, 0, 0, 0, me, u, v};	

				
				this.reader.ReadFrustum(aovPositionalArgs);	
				q		= (Position) 	    	aovPositionalArgs[0];
				qu		= (Vector)				aovPositionalArgs[1];
				qv	 	= (Vector)	aovPositionalArgs[2];
				quu	    = (Vector)	aovPositionalArgs[3];
				quv	    = (Vector)		    aovPositionalArgs[4];
				qvv	    = (Vector)	aovPositionalArgs[5];				
			}

			public void										Request_SurfaceDiscontinuityCounts	(object me, out int ucount, out int vcount)
			{
				// Output slots 1 and 2 start as boxed int 0 and are unboxed as int. If the reader
				// leaves them untouched, ucount and vcount come back as 0 instead of throwing.
				object[] aovPositionalArgs = new object[3]{ me, 0, 0};	
				this.reader.ReadFrustum(aovPositionalArgs);	
				ucount				= (int)aovPositionalArgs[1];
				vcount				= (int)aovPositionalArgs[2];
			}
			
			public void										Request_DOF			 (out DCM3.Position q, out	DCM3.Vector qu, out DCM3.Vector qv, out DCM3.Vector quu, out DCM3.Vector quv, out DCM3.Vector qvv, object me, int uidx, int vidx, double u, double v, DiscontinuitySide uside, DiscontinuitySide vside)
			{
				// Thirteen slots: the same six outputs as the nine-slot overload, then me, uidx,
				// vidx, u, v, uside and vside.
				object[] aovPositionalArgs = new object[13]{0, 0, 0, 0, 0, 0, me, uidx, vidx, u, v, uside, vside};	

				
				this.reader.ReadFrustum(aovPositionalArgs);	
				q		= (DCM3.Position)   	    	aovPositionalArgs[0];
				qu		= (DCM3.Vector)				aovPositionalArgs[1];
				qv	 	= (DCM3.Vector)	aovPositionalArgs[2];
				quu	    = (DCM3.Vector)	aovPositionalArgs[3];
				quv	    = (DCM3.Vector)		    aovPositionalArgs[4];
				qvv	    = (DCM3.Vector)	aovPositionalArgs[5];	

			}
			
			public void										Request_UVKnots		 (object me, out double[] uvalues, out double[] vvalues)
			{
				// Both knot arrays are read from slots 1 and 2, after me. Either one comes back
				// null if the reader leaves its slot untouched.
				object[] aovPositionalArgs = new object[3]{ me, null, null};	
				
				
				this.reader.ReadFrustum(aovPositionalArgs);	
				
				uvalues				= ((double[])aovPositionalArgs[1]);
				vvalues				= ((double[])aovPositionalArgs[2]);
			}

			public void										Notify_SurfaceU		 (object me)
			{
				// Notify_SurfaceU and Notify_SurfaceV build the same one-element array as
				// Request_CurveDiscontinuityCount, but they discard the result.
				this.reader.ReadFrustum(new object[]{ me });	
			}

			public void										Notify_SurfaceV		 (object me)
			{
				this.reader.ReadFrustum(new object[]{ me });	
			}
			
			public void										Request_Masks		 (object me, DCM3.BSDataMask state)
			{
				// Sends me and the mask; nothing is read back.
				this.reader.ReadFrustum(new object[2]{ me, state });	

			}
			
			public double 									Request_Degree		 (object me)
			{
				
				// The dynamic result is converted to double at run time, and an implicit numeric
				// conversion is allowed, so a reader returning the int 3 yields 3.0.
				return this.reader.ReadFrustum(new object[]{ me });	

			}
			
			#endregion Frustum file sends data on parametric Geometry
			
			#region Frustum file ingress data on GType IParametric
			/// <summary>
			/// The two Request_Maximum overloads send either me, index and state, or me alone. Both
			/// convert the dynamic result to double.
			/// </summary>
			public double									Request_Maximum		(object me, object index, object state)
			{
				return this.reader.ReadFrustum(new object[]{ me, index, state });	
			}
			
			public double 									Request_Maximum		(object me)
			{
				return this.reader.ReadFrustum(new object[]{me});	
			}
			
			#endregion region Frustum file ingress data on GType IParametric
			#region Frustum file ingress Helpers
			public VariableAngleReturn						TransformationPhi		(object state, out double theta)
			{
				// Slot 1 starts as null and is unboxed as double. If the reader leaves the null in
				// place, the unboxing throws NullReferenceException, so a double must be stored
				// there.
				object[] aovPositionalArgs = new object[2] { state, null };
				
					
				dynamic objret = this.reader.ReadFrustum(aovPositionalArgs);
				theta = (double)aovPositionalArgs[1];
				return objret;
			}

			/// <summary>
			/// The two void TransformationPhi overloads differ only in the status types of their
			/// first two parameters. Each sends a three-slot array and ignores the result.
			/// </summary>
			public void										TransformationPhi		(DNodeStatus minBeta, DNodeStatus maxBeta, object state)
			{
				this.reader.ReadFrustum(new object[3] { minBeta, maxBeta, state } );
			}
			
			public void										TransformationPhi		(GNodeStatus minAlfa, GNodeStatus maxAlfa, object state)
			{
				this.reader.ReadFrustum(new object[3] { minAlfa, maxAlfa, state } );
			}
			
			public EType									NearSingular			(object me)
			{
				return this.reader.ReadFrustum( new object[1]{ me } );	
			}			
						
			public EquationStatus							UndefineEllipse			(object e, object v, object c, out double value)
			{
				// The out value starts as boxed int 0 in the last slot. As with gRequest_Etype,
				// the reader must write a double there, or the cast below throws
				// InvalidCastException.
				object[] arr = new object[4] { e, v, c , 0} ;
				dynamic returnObject = this.reader.ReadFrustum(arr);
				value = (double)arr[3];

				return returnObject;
			}	

			public EquationStatus							UndefineEllipse			(object e, out double value)
			{
				// This is the two-slot form: e comes first and the output sits in slot 1, under
				// the same double rule.
				object[] arr = new object[2] { e , 0} ;
				dynamic returnObject = this.reader.ReadFrustum(arr);
				value = (double)arr[1];

				return returnObject;
			}	
			
			public void 									DefineEllipse			(NodeType node, object state)
			{
				
				// Sends node and state; no output comes back.
				this.reader.ReadFrustum(new object[2] { node, state } ); 
			}
			
			#endregion Frustum file ingress Helpers

			#region Frustum file sends data on abort
			public AbortResponse							Abort					(DCM3 sender, AbortCode reason)
			{
				// Abort and Abort_Submit build identical two-slot arrays from sender and reason,
				// and return the reader's result converted to AbortResponse.
				return this.reader.ReadFrustum(new object[2]{sender, reason});
			}

			public AbortResponse							Abort_Submit					(DCM3 sender, AbortCode reason)
			{
				return this.reader.ReadFrustum(new object[2]{sender, reason});
			}

			public void Endpoint(object sender)
			{
				// Sends only sender and ignores the result.
				this.reader.ReadFrustum(new object[]{sender});
			}
			#endregion Frustum file sends data on abort

			#region Frustum debugging messages
			public void										DebugPrintMessage		(DCM3 sender, DebugMessageType messageType, string messageTitle, string messageText)
			{
				// Title and text are passed unchanged after sender and messageType.
				this.reader.ReadFrustum(new object[4]{sender, messageType, messageTitle, messageText}); 
			}
			#endregion Frustum debugging messages

			#region Frustum outcomes
			public FOutcome										Outcome		(DCM3 sender, TaskManager on)
			{
				// The outcome is whatever the reader returns, converted from dynamic to FOutcome
				// at run time.
				return this.reader.ReadFrustum(new object[2]{sender, on});
			}
			#endregion Frustum outcomes
		}
		#endregion
	}
}
