//<CodeKitSection name="Using namespace declarations">
using System;
using SystemTimer = System.Threading.Timer;
using System.Runtime.InteropServices; // DllImport; StructLayout; UnmanagedType; Marshal.
using System.Xml;
using System.Diagnostics.CodeAnalysis;
using System.Collections.Generic; // Dictionary needed for XmlIdDictionary.
//</CodeKitSection>

namespace DraveVia
{
public partial class DCM3 : IDisposable, ILoggableProduct
{
	// ILoggableProduct interface implementation:
	nint ILoggableProduct.GetUnmanagedPointerForProduct { get { return (nint) ds; } }
	nint ILoggableProduct.GetUnmanagedPointer( object app_obj )
	{ return Nodes.PointerOf( app_obj ); }

	bool ILoggableProduct.DebugXmitOpts( string f_name )
	{ return ToBool( DCM3_debug_xmit( ds, f_name, 10 ) ); }


	string ILoggableProduct.GetVersion
	{
		get
		{
			VersionInfo v;
			DCM3_get_version( ds, out v );
			return v.ToString( );
		}
	}

	void ILoggableProduct.LogSpecialTypes( Journaler journaler, XmlWriter writer,
			System.Reflection.MethodBase method, bool entering, object retVal, params object[] args )
	{
		if( entering )
		{
			if( method is System.Reflection.ConstructorInfo )
			{
				JournalObject jobj;
				int ind = 2; // index of the data args[] object that has to be added to
							 // the journaler's UIDHash dictionary. (2=DCM creation case);
				if( args.Length == 1 ) ind = 0; // index of the data args[] object
						// that has to be added to journaler's UIDHash hashtable.
						// ( 0 for Journaler creation case
				if( !journaler.UIDHash.TryGetValue( args[ ind ], out jobj ) )
					jobj = new JournalObject( journaler, writer, args[ ind ], "" );
				jobj.Label = "Journaler";// Setting the 'Label'name for the display of node
			}
		}
		else // Leave
		{
			if( method is System.Reflection.ConstructorInfo )
            {   // Because of creation as constructor, creation happens after the
				// methodWithId in the Journaler tag.
				JournalObject jobj = new JournalObject( journaler, writer, retVal, "" );
                jobj.Label = "DCM3"; // Setting the 'Label'name for display of node
            }
			else if( method == GIdentifyMethod )
				journaler.UIDHash[ args[ 0 ] ].Label = ( (DCM3.GType) retVal ).ToString( );
            else if( method == DimensionTypeMethod )
				journaler.UIDHash[ args[ 0 ] ].Label = ( (DCM3.DType) retVal ).ToString( );
			else if( method == EquationTypeMethod )
				journaler.UIDHash[ args[ 0 ] ].Label = ( (DCM3.EType) retVal ).ToString( );
		}
	}


	//<CodeKitSection name="Method definitions">
	// DCM3 method group.
	/*---------------------------------------------*/
	/* Geometry                                    */
	/*---------------------------------------------*/
	
	public bool AddG( object gc )
	{
		// Each public wrapper in this group follows the same order: log entry, register the
		// managed object in Nodes to obtain the native pointer it will be known by, call the
		// native add, then pass the native result, that pointer and the ChangeGPtr callback to
		// Nodes.UpdateObjectAfterAdd, whose bool becomes the return value, and finally log the
		// exit with that value.
		Logger.FunctionEnter( this, AddGMethod, gc );
		nint gc_ptr = Nodes.AddGeometry( gc );
		bool rv = Nodes.UpdateObjectAfterAdd( DCM3_add_g( ds, gc_ptr ), gc_ptr,
				ChangeGPtr, ds );
		Logger.FunctionLeave( this, AddGMethod, rv, gc );
		return rv;
	}
	public bool AddPatternArrayG( object gc, object[] array_of_pat )
	{
		Logger.FunctionEnter( this, AddPatternArrayGMethod, gc, array_of_pat );
		// Validation runs before gc is registered through AddGeometry, so an invalid pattern array
		// throws before Nodes gains a new entry for gc.
		ThrowIfNot.GeometryOrNullElements( array_of_pat, Nodes );
		nint gc_ptr = Nodes.AddGeometry( gc );
		// Each element of the pattern array is turned into the native pointer Nodes holds for it;
		// the array is passed by ref to the converter.
		nint[] ptr_arr = Converters.IntPtrArrayFromObjects( ref array_of_pat, Nodes );
		// A null pointer array is sent with a length of 0; for example, a three-element pattern
		// array sends length 3, and a null result sends 0 with a null array.
		int ptr_arr_length = ( ptr_arr == null ) ? 0 : ptr_arr.Length;
		bool rv = Nodes.UpdateObjectAfterAdd( DCM3_add_pattern_array_g( ds, gc_ptr,
				ptr_arr_length, ptr_arr ), gc_ptr, ChangeGPtr, ds );
		Logger.FunctionLeave( this, AddPatternArrayGMethod, rv, gc, array_of_pat );
		return rv;
	}

	/*---------------------------------------------*/
	/* Dimensions_constraints                      */
	/*---------------------------------------------*/

	public bool AddD( object dn, object obj1, object obj2 )
	{
		// Both operands must be registered geometry or parameter nodes of the same kind; the
		// checks run before anything is registered, so a mismatch throws without adding dn to
		// Nodes.
		Logger.FunctionEnter( this, AddDMethod, dn, obj1, obj2 );
		ThrowIfNot.GeometryParameterOrNull( obj1, Nodes );
		ThrowIfNot.GeometryParameterOrNull( obj2, Nodes );
		ThrowIfNot.IdenticalTypes( obj1, obj2, Nodes );
		// The native entry point is chosen from the kinds of the two operands, and all four
		// arguments are then passed through the one delegate signature.
		AddDDelegate add_delegate = GetAddDDelegateOfAPair( obj1, obj2 );
		nint ptr1 = Nodes.PointerOf( obj1 );
		nint ptr2 = Nodes.PointerOf( obj2 );
		// The dimension is registered only after both operand pointers are resolved; unlike the
		// geometry adds, the ChangeConstraintPtr callback is handed to UpdateObjectAfterAdd.
		nint dptr = Nodes.AddDimension( dn );
		bool rv = Nodes.UpdateObjectAfterAdd( add_delegate( ds, dptr, ptr1, ptr2 ),
				dptr, ChangeConstraintPtr, ds );
		Logger.FunctionLeave( this, AddDMethod, rv, dn, obj1, obj2 );
		return rv;
	}
	/// <summary>
	/// Unlike the two-operand overload, this one accepts only geometry, makes no identical-type
	/// check and always calls the single native three-geometry entry.
	/// </summary>
	public bool AddD( object dn, object gn1, object gn2, object gn3 ) // 3-point radius
	{
		Logger.FunctionEnter( this, AddD3Method, dn, gn1, gn2, gn3 );
		ThrowIfNot.GeometryOrNull( gn1, Nodes );
		ThrowIfNot.GeometryOrNull( gn2, Nodes );
		ThrowIfNot.GeometryOrNull( gn3, Nodes );
		nint ptr1 = Nodes.PointerOf( gn1 );
		nint ptr2 = Nodes.PointerOf( gn2 );
		nint ptr3 = Nodes.PointerOf( gn3 );
		nint dptr = Nodes.AddDimension( dn );
		bool rv = Nodes.UpdateObjectAfterAdd( DCM3_add_d3( ds, dptr, ptr1, ptr2, ptr3 ),
				dptr, ChangeConstraintPtr, ds );
		Logger.FunctionLeave( this, AddD3Method, rv, dn, gn1, gn2, gn3 );
		return rv;
	}
	public bool AddR( object rn, object gn )
	{
		Logger.FunctionEnter( this, AddRMethod, rn, gn );
		ThrowIfNot.GeometryOrNull( gn, Nodes );
		nint gptr = Nodes.PointerOf( gn );
		// The radius node is registered through AddRadius rather than AddDimension, but it shares
		// the constraint pointer callback with the dimension adds.
		nint rptr = Nodes.AddRadius( rn );
		bool rv = Nodes.UpdateObjectAfterAdd( DCM3_add_r( ds, rptr, gptr ), rptr,
				ChangeConstraintPtr, ds );
		Logger.FunctionLeave( this, AddRMethod, rv, rn, gn );
		return rv;
	}
	public bool AddBoundedD( object dn, object gn1, object gn2 )
	{
		// This has the same shape as the two-operand AddD, but it accepts only geometry operands
		// and calls a fixed native entry instead of one chosen by the operand kinds.
		Logger.FunctionEnter( this, AddBoundedDMethod, dn, gn1, gn2 );
		ThrowIfNot.GeometryOrNull( gn1, Nodes );
		ThrowIfNot.GeometryOrNull( gn2, Nodes );
		nint ptr1 = Nodes.PointerOf( gn1 );
		nint ptr2 = Nodes.PointerOf( gn2 );
		nint dptr = Nodes.AddDimension( dn );
		bool rv = Nodes.UpdateObjectAfterAdd( DCM3_add_bounded_d( ds, dptr, ptr1, ptr2 ),
				dptr, ChangeConstraintPtr, ds );
		Logger.FunctionLeave( this, AddBoundedDMethod, rv, dn, gn1, gn2 );
		return rv;
	}
	public bool AddInfoD( object dn, object gn1, object gn2 )
	{
		// This is identical in flow to AddBoundedD; only the native entry differs.
		Logger.FunctionEnter( this, AddInfoDMethod, dn, gn1, gn2 );
		ThrowIfNot.GeometryOrNull( gn1, Nodes );
		ThrowIfNot.GeometryOrNull( gn2, Nodes );
		nint ptr1 = Nodes.PointerOf( gn1 );
		nint ptr2 = Nodes.PointerOf( gn2 );
		nint dptr = Nodes.AddDimension( dn );
		bool rv = Nodes.UpdateObjectAfterAdd( DCM3_add_info_d( ds, dptr, ptr1, ptr2 ),
				dptr, ChangeConstraintPtr, ds );
		Logger.FunctionLeave( this, AddInfoDMethod, rv, dn, gn1, gn2 );
		return rv;
	}

	/*---------------------------------------------*/
	/* Definitions                                 */
	/*---------------------------------------------*/

	public bool MoveToSet( object gn, object setgn )
	{
		// No new node is registered here, so the native status is converted straight to bool
		// instead of going through UpdateObjectAfterAdd.
		Logger.FunctionEnter( this, MoveToSetMethod, gn, setgn );
		ThrowIfNot.GeometryOrNull( gn, Nodes );
		ThrowIfNot.GeometryOrNull( setgn, Nodes );
		nint ptr1 = Nodes.PointerOf( gn );
		nint ptr2 = Nodes.PointerOf( setgn );
		bool rv = ToBool( DCM3_move_to_set( ds, ptr1, ptr2 ) );
		Logger.FunctionLeave( this, MoveToSetMethod, rv, gn, setgn );
		return rv;
	}
	public bool ParameterNode( object ap, object gn, object dn )
	{
		// gn must be geometry and dn a dimension, each possibly null; the application parameter ap
		// is the object that gets registered, and ChangeGPtr (not the constraint callback) is
		// passed for it.
		Logger.FunctionEnter( this, ParameterNodeMethod, ap, gn, dn );
		ThrowIfNot.GeometryOrNull( gn, Nodes );
		ThrowIfNot.DimensionOrNull( dn, Nodes );
		nint gptr = Nodes.PointerOf( gn );
		nint dptr = Nodes.PointerOf( dn );
		nint appptr = Nodes.AddParameter( ap );
		bool rv = Nodes.UpdateObjectAfterAdd( DCM3_parameter_node( ds, appptr, gptr, dptr ),
				appptr, ChangeGPtr, ds );
		Logger.FunctionLeave( this, ParameterNodeMethod, rv, ap, gn, dn );
		return rv;
	}
	public void Fix( object obj )
	{
		Logger.FunctionEnter( this, FixMethod, obj );
		// obj may be a geometry or a parameter node; GeometryParameterFunctions picks the native
		// fix routine that matches its kind.
		ThrowIfNot.GeometryParameterOrNull( obj, Nodes );
		nint ptr = Nodes.PointerOf( obj );
		GeometryParameterFunctions( obj ).Fix( ds, ptr );
		Logger.FunctionLeave( this, FixMethod, null, obj );
	}
	public void Erase( object obj )
	{
		Logger.FunctionEnter( this, EraseMethod, obj );
		// Any registered node kind is accepted; TypeFunctions selects the erase routine for that
		// kind, so one public method covers every node type.
		ThrowIfNot.NodeOrNull( obj, Nodes );
		nint ptr = Nodes.PointerOf( obj );
		TypeFunctions( obj ).Erase( ds, ptr );
		Logger.FunctionLeave( this, EraseMethod, null, obj );
	}
	public void SetLabel( object obj, string label )
	{
		// This uses the same kind-based dispatch as Erase; the label string goes to the native
		// setter unchanged.
		Logger.FunctionEnter( this, SetLabelMethod, obj, label );
		ThrowIfNot.NodeOrNull( obj, Nodes );
		nint ptr = Nodes.PointerOf( obj );
		TypeFunctions( obj ).SetLabel( ds, ptr, label );
		Logger.FunctionLeave( this, SetLabelMethod, null, obj, label );
	}

	/*---------------------------------------------*/
	/* Definition Listing                          */
	/*---------------------------------------------*/

	// Common Method for *ForD, *ForR and *ForG:
	// unchecked strictly only for internal use.
	private int RetrieveManagedListOfNodes( out object[] nodes,
			ListXNodes list_x_nodes )
	{
		// The list is read in two passes: a first call with capacity 0 and null buffers returns
		// only the node count, and a second call fills a buffer of exactly that size.
		int count = list_x_nodes( ds, 0, nint.Zero, nint.Zero );
		// A count of zero or less skips the second pass and returns an empty array rather than
		// null, so callers can iterate without a null check.
		if( count > 0 ) // The debugger is OK with a 0.  Just transmits a "0" message.
		{
			// The unmanaged buffer has one slot per node and is built with Nodes, so its cast to
			// object[] can map each native pointer back to its managed object.
			DisposableUnmanagedArray<object> ptr_arr
					= new DisposableUnmanagedArray<object>( count, Nodes );
			// The returned count is taken from the second call, not the first.
			count = list_x_nodes( ds, count, (nint) ptr_arr, nint.Zero );
			nodes = ( (object[]) ptr_arr );
		}
		else
		{
			nodes = new object[ 0 ];
		}
		return count;
	}

	public int ListGNodes( out object[] gna )
	{
		// No input arguments are logged, so an empty array is passed; the filled out array is
		// logged on exit.
		Logger.FunctionEnter( this, ListGNodesMethod, new object[ 0 ] );
		// All seven list methods differ only in the native list function handed to the shared
		// two-pass helper.
		int rv = RetrieveManagedListOfNodes( out gna, DCM3_list_g_nodes );
		Logger.FunctionLeave( this, ListGNodesMethod, rv, gna );
		return rv;
	}
	public int ListDNodes( out object[] dna )
	{
		Logger.FunctionEnter( this, ListDNodesMethod, new object[ 0 ] );
		int rv = RetrieveManagedListOfNodes( out dna, DCM3_list_d_nodes );
		Logger.FunctionLeave( this, ListDNodesMethod, rv, dna );
		return rv;
	}
	public int ListRNodes( out object[] rna )
	{
		Logger.FunctionEnter( this, ListRNodesMethod, new object[ 0 ] );
		int rv = RetrieveManagedListOfNodes( out rna, DCM3_list_r_nodes );
		Logger.FunctionLeave( this, ListRNodesMethod, rv, rna );
		return rv;
	}
	public int ListVNodes( out object[] vna )
	{
		Logger.FunctionEnter( this, ListVNodesMethod, new object[ 0 ] );
		int rv = RetrieveManagedListOfNodes( out vna, DCM3_list_v_nodes );
		Logger.FunctionLeave( this, ListVNodesMethod, rv, vna );
		return rv;
	}
	public int ListENodes( out object[] ena )
	{
		Logger.FunctionEnter( this, ListENodesMethod, new object[ 0 ] );
		int rv = RetrieveManagedListOfNodes( out ena, DCM3_list_e_nodes );
		Logger.FunctionLeave( this, ListENodesMethod, rv, ena );
		return rv;
	}
	public int ListPNodes( out object[] pna )
	{
		Logger.FunctionEnter( this, ListPNodesMethod, new object[ 0 ] );
		int rv = RetrieveManagedListOfNodes( out pna, DCM3_list_p_nodes );
		Logger.FunctionLeave( this, ListPNodesMethod, rv, pna );
		return rv;
	}
	public int ListPassiveGNodes( out object[] gna )
	{
		Logger.FunctionEnter( this, ListPassiveGNodesMethod, new object[ 0 ] );
		int rv = RetrieveManagedListOfNodes( out gna, DCM3_list_passive_g_nodes );
		Logger.FunctionLeave( this, ListPassiveGNodesMethod, rv, gna );
		return rv;
	}
	
	/*---------------------------------------------*/
	/* Definition parametric                       */
	/*---------------------------------------------*/

	public DCM3.Outcome Identify( object gn, out DCM3.GType ty )
	{
		Logger.FunctionEnter( this, IdentifyMethod, gn );
		ThrowIfNot.GeometryOrNull( gn, Nodes );
		// The native call fills the geometry type through the out parameter; the returned Outcome
		// is passed back unchanged.
		DCM3.Outcome rv = DCM3_identify_g( ds, Nodes.PointerOf( gn ), out ty );
		Logger.FunctionLeave( this, IdentifyMethod, rv, gn, ty );
		return rv;
	}

	// Common Method for getting X-of-Y related definitions
	// unchecked strictly only for internal use.
	private int RetrieveManagedGetXofY( object node, out object[] nodes_array,
			GetXofY get_x_of_y )
	{
		// This repeats the two-pass pattern of RetrieveManagedListOfNodes, scoped to the relations
		// of a single node: count first, then fill.
		nint ptr = Nodes.PointerOf( node );
		int count = get_x_of_y( ds, ptr, 0, nint.Zero, nint.Zero );
		// With no related nodes, the caller receives an empty array and the count the native side
		// reported.
		if( count > 0 ) // The debugger is OK with a 0.  Just transmits a "0" message.
		{
			DisposableUnmanagedArray<object> arr
					= new DisposableUnmanagedArray<object>( count, Nodes );
			count = get_x_of_y( ds, ptr, count, (nint) arr, nint.Zero );
			nodes_array = ( (object[]) arr );
		}
		else
		{
			nodes_array = new object[ 0 ];
		}
		return count;
	}
	private int RetrieveManagedGetXofY( object node, out object[] nodes_array,
			GetUniqueXofY get_x_of_y )
	{
		// For relations with at most one result, no size query is made; a one-slot buffer is
		// passed directly, and the native return value becomes the count.
		nint ptr = Nodes.PointerOf( node );
		DisposableUnmanagedArray<object> arr
				= new DisposableUnmanagedArray<object>( 1, Nodes );
		int count = get_x_of_y( ds, ptr, (nint) arr, nint.Zero );
		nodes_array = ( (object[]) arr );
		return count;
	}

	public int GetGOfG( object gn, out object[] gna )
	{
		Logger.FunctionEnter( this, GetGOfGMethod, gn );
		ThrowIfNot.GeometryOrNull( gn, Nodes );
		// The compiler picks the RetrieveManagedGetXofY overload from the signature of the native
		// function passed here, so changing that signature can silently switch between the
		// two-pass and single-slot paths.
		int rv = RetrieveManagedGetXofY( gn, out gna, DCM3_get_g_of_g );
		Logger.FunctionLeave( this, GetGOfGMethod, rv, gn, gna );
		return rv;
	}
	public int GetDOfG( object gn, out object[] dna )
	{
		Logger.FunctionEnter( this, GetDOfGMethod, gn );
		ThrowIfNot.GeometryOrNull( gn, Nodes );
		int rv = RetrieveManagedGetXofY( gn, out dna, DCM3_get_d_of_g );
		Logger.FunctionLeave( this, GetDOfGMethod, rv, gn, dna );
		return rv;
	}
	public int GetROfG( object gn, out object[] rna )
	{
		Logger.FunctionEnter( this, GetROfGMethod, gn );
		ThrowIfNot.GeometryOrNull( gn, Nodes );
		int rv = RetrieveManagedGetXofY( gn, out rna, DCM3_get_r_of_g );
		Logger.FunctionLeave( this, GetROfGMethod, rv, gn, rna );
		return rv;
	}
	public int GetPOfG( object gn, out object[] pna )
	{
		Logger.FunctionEnter( this, GetPOfGMethod, gn );
		ThrowIfNot.GeometryOrNull( gn, Nodes );
		int rv = RetrieveManagedGetXofY( gn, out pna, DCM3_get_p_of_g );
		Logger.FunctionLeave( this, GetPOfGMethod, rv, gn, pna );
		return rv;
	}
	public int GetSOfG( object gn, out object[] gna )
	{
		Logger.FunctionEnter( this, GetSOfGMethod, gn );
		ThrowIfNot.GeometryOrNull( gn, Nodes );
		int rv = RetrieveManagedGetXofY( gn, out gna, DCM3_get_s_of_g );
		Logger.FunctionLeave( this, GetSOfGMethod, rv, gn, gna );
		return rv;
	}
	public int GetGOfD( object dn, out object[] gna )
	{
		Logger.FunctionEnter( this, GetGOfDMethod, dn );
		// The source node is checked against the kind named in the method (dimension here); only
		// the native function and the check differ between these getters.
		ThrowIfNot.DimensionOrNull( dn, Nodes );
		int rv = RetrieveManagedGetXofY( dn, out gna, DCM3_get_g_of_d );
		Logger.FunctionLeave( this, GetGOfDMethod, rv, dn, gna );
		return rv;
	}
	public int GetVOfD( object dn, out object[] vna )
	{
		Logger.FunctionEnter( this, GetVOfDMethod, dn );
		ThrowIfNot.DimensionOrNull( dn, Nodes );
		int rv = RetrieveManagedGetXofY( dn, out vna, DCM3_get_v_of_d );
		Logger.FunctionLeave( this, GetVOfDMethod, rv, dn, vna );
		return rv;
	}
	public int GetPOfD( object dn, out object[] pna )
	{
		Logger.FunctionEnter( this, GetPOfDMethod, dn );
		ThrowIfNot.DimensionOrNull( dn, Nodes );
		int rv = RetrieveManagedGetXofY( dn, out pna, DCM3_get_p_of_d );
		Logger.FunctionLeave( this, GetPOfDMethod, rv, dn, pna );
		return rv;
	}
	public int GetVOfR( object rn, out object[] vna )
	{
		Logger.FunctionEnter( this, GetVOfRMethod, rn );
		ThrowIfNot.RadiusOrNull( rn, Nodes );
		int rv = RetrieveManagedGetXofY( rn, out vna, DCM3_get_v_of_r );
		Logger.FunctionLeave( this, GetVOfRMethod, rv, rn, vna );
		return rv;
	}
	public int GetGOfR( object rn, out object[] gna )
	{
		Logger.FunctionEnter( this, GetGOfRMethod, rn );
		ThrowIfNot.RadiusOrNull( rn, Nodes );
		int rv = RetrieveManagedGetXofY( rn, out gna, DCM3_get_g_of_r );
		Logger.FunctionLeave( this, GetGOfRMethod, rv, rn, gna );
		return rv;
	}
	public int GetDOfP( object pn, out object[] dna )
	{
		Logger.FunctionEnter( this, GetDOfPMethod, pn );
		ThrowIfNot.ParameterOrNull( pn, Nodes );
		int rv = RetrieveManagedGetXofY( pn, out dna, DCM3_get_d_of_p );
		Logger.FunctionLeave( this, GetDOfPMethod, rv, pn, dna );
		return rv;
	}
	public int GetGOfP( object pn, out object[] gna )
	{
		Logger.FunctionEnter( this, GetGOfPMethod, pn );
		ThrowIfNot.ParameterOrNull( pn, Nodes );
		int rv = RetrieveManagedGetXofY( pn, out gna, DCM3_get_g_of_p );
		Logger.FunctionLeave( this, GetGOfPMethod, rv, pn, gna );
		return rv;
	}
	public int GetROfV( object vn, out object[] rna )
	{
		Logger.FunctionEnter( this, GetROfVMethod, vn );
		ThrowIfNot.VariableOrNull( vn, Nodes );
		int rv = RetrieveManagedGetXofY( vn, out rna, DCM3_get_r_of_v );
		Logger.FunctionLeave( this, GetROfVMethod, rv, vn, rna );
		return rv;
	}
	public int GetDOfV( object vn, out object[] dna )
	{
		Logger.FunctionEnter( this, GetDOfVMethod, vn );
		ThrowIfNot.VariableOrNull( vn, Nodes );
		int rv = RetrieveManagedGetXofY( vn, out dna, DCM3_get_d_of_v );
		Logger.FunctionLeave( this, GetDOfVMethod, rv, vn, dna );
		return rv;
	}
	public int GetEOfV( object vn, out object[] ena )
	{
		Logger.FunctionEnter( this, GetEOfVMethod, vn );
		ThrowIfNot.VariableOrNull( vn, Nodes );
		int rv = RetrieveManagedGetXofY( vn, out ena, DCM3_get_e_of_v );
		Logger.FunctionLeave( this, GetEOfVMethod, rv, vn, ena );
		return rv;
	}
	public int GetVOfE( object en, out object[] vna )
	{
		Logger.FunctionEnter( this, GetVOfEMethod, en );
		ThrowIfNot.EquationOrNull( en, Nodes );
		int rv = RetrieveManagedGetXofY( en, out vna, DCM3_get_v_of_e );
		Logger.FunctionLeave( this, GetVOfEMethod, rv, en, vna );
		return rv;
	}

	/*---------------------------------------------*/
	/* Exchange elements                           */
	/*---------------------------------------------*/

	public void ChangeObject( object old_object, object new_object )
	{
		Logger.FunctionEnter( this, ChangeObjectMethod, old_object, new_object );
		// old_object must already be registered and new_object must not be null; only the managed
		// registry is updated, and no native call is made.
		ThrowIfNot.ANode( old_object, Nodes );
		ThrowIf.Null( new_object );
		Nodes.SwapReferences( old_object, new_object );
		Logger.FunctionLeave( this, ChangeObjectMethod, null, old_object, new_object );
	}

	/*---------------------------------------------*/
	/* Tasks                                       */
	/*---------------------------------------------*/

	public TaskOutcome RunSingleTask( TaskManager taskManager, int n )
	{
		Logger.FunctionEnter( this, RunSingleTaskMethod, taskManager, n );
		// The native task runner receives the task manager's own native pointer plus the task
		// number, and its outcome is returned without conversion.
		TaskOutcome outcome = DCM3_run_single_task( ds, taskManager.DCMPointer, n );
		Logger.FunctionLeave( this, RunSingleTaskMethod, outcome, taskManager, n );
		return outcome;
	}

	/*---------------------------------------------*/
	/* Marshaling generalities                     */
	/*---------------------------------------------*/

	public nint NativePointerOf( object app_obj )
	{ return Nodes.PointerOf( app_obj ); }

	/// <summary>
	/// This is the inverse of NativePointerOf: it maps a native pointer issued by Nodes back to the
	/// registered managed object.
	/// </summary>
	public object ManagedObjectOf( nint app_ptr )
	{ return Nodes.ObjectOf( app_ptr ); }

	/// <summary>
	/// The native handle of this instance, the same value the logging interface exposes.
	/// </summary>
	public nint NativePointer( ) { return (nint) ds; }

#region Spline sections
	/*---------------------------------------------*/
	/* Geometry spline generators                  */
	/*---------------------------------------------*/

	public bool AddSplineG( object ag, ref BSData spline_data, out BSStatus status )
	{
		Logger.FunctionEnter( this, AddSplineGMethod, ag, spline_data );
		// The caller's spline description is checked before any registration, so invalid creation
		// data throws without adding ag to Nodes.
		ThrowIfNot.ValidCreationBSDataStruct( ref spline_data, Nodes );
		nint rv;
		bool res;
		// InternalBSData holds a marshalable copy of spline_data for the native call; the using
		// block releases it after the bad-data mask has been copied back.
		using( InternalBSData d = new InternalBSData( ref spline_data, Nodes ) )
		{
			nint ptr = Nodes.AddGeometry( ag );
			rv = DCM3_add_spline_g( ds, ptr, ref d.marshaled, out status );
			res = Nodes.UpdateObjectAfterAdd( rv, ptr, ChangeGPtr, ds );
			// After the native call, the bad-data mask is written back into the caller's struct
			// through the ref parameter, so callers can see which fields were rejected.
			d.SetExternalBadDataMask( ref spline_data );
		}
		Logger.FunctionLeave( this, AddSplineGMethod, res, ag, spline_data, status );
		return res;
	}

	/*---------------------------------------------*/
	/* Data_reporting spline functions             */
	/*---------------------------------------------*/

	public BSStatus UpdateSpline( object sgn, ref BSData spline_data )
	{
		Logger.FunctionEnter( this, UpdateSplineMethod, sgn, spline_data );
		ThrowIfNot.GeometryOrNull( sgn, Nodes );
		// Update validation takes this instance and the existing node because the new data is
		// checked against the spline already stored for sgn.
		ThrowIfNot.ValidUpdateBSDataStruct( this, sgn, ref spline_data, Nodes );
		BSStatus rv;
		using( InternalBSData d = new InternalBSData( ref spline_data, Nodes ) )
		{
			nint ptr = Nodes.PointerOf( sgn );
			rv = DCM3_update_spline( ds, ptr, ref d.marshaled );
			d.SetExternalBadDataMask( ref spline_data );
		}
		Logger.FunctionLeave( this, UpdateSplineMethod, rv, sgn, spline_data );
		return rv;
	}
	public BSStatus EnquireSpline( object sgn, ref BSData spline_data )
	{
		Logger.FunctionEnter( this, EnquireSplineMethod, sgn, spline_data );
		ThrowIfNot.GeometryOrNull( sgn, Nodes );
		BSStatus rv;
		// Enquiry runs in two rounds: a first call with empty marshaled data, then, if that
		// returns OK, buffers are allocated for every field set in the caller's mask and the
		// native enquiry is repeated to fill them.
		using( InternalBSData d = new InternalBSData( ) )
		{
			nint ptr = Nodes.PointerOf( sgn );
			rv = DCM3_enquire_spline( ds, ptr, ref d.marshaled );
			if( rv == BSStatus.OK )
			{
				d.CreateEmptyMarshalableDataForAllActiveInMask( spline_data.DataMask, Nodes );
				rv = DCM3_enquire_spline( ds, ptr, ref d.marshaled );
			}
			// The copy back runs even if the first call failed; in that case only what the empty
			// marshaled struct holds is copied into the caller's masked fields.
			d.CopyMaskedFieldsToExternal( ref spline_data );
		}
		Logger.FunctionLeave( this, EnquireSplineMethod, rv, sgn, spline_data );
		return rv;
	}

	// Geometric transformation on bspline curves and surfaces:
	public BSStatus TransformSpline( object sgn, TransformMatrix mat )
	{
		Logger.FunctionEnter( this, TransformSplineMethod, sgn, mat );
		ThrowIfNot.GeometryOrNull( sgn, Nodes );
		// The transform matrix is flattened with ToArray before marshaling; the native status is
		// returned as is.
		BSStatus rv = DCM3_transform_spline( ds, Nodes.PointerOf( sgn ), mat.ToArray( ) );
		Logger.FunctionLeave( this, TransformSplineMethod, rv, sgn, mat );
		return rv;
	}

#region Generated_surface_spline generator

	/*---------------------------------------------*/
	/* Generated_surface_spline generator          */
	/*---------------------------------------------*/

	public GeneratedSurfaceStatus GeneratedSurfaceEvaluator( object gsgn,
			double u, double v, int n_der, DiscontinuitySide side, out double[] c_array )
	{
		Logger.FunctionEnter( this, GeneratedSurfaceEvaluatorMethod,
				gsgn, u, v, n_der, side );
		ThrowIfNot.GeometryOrNull( gsgn, Nodes );
		// The buffer holds three doubles for each partial derivative of total order up to n_der,
		// which gives (n_der+1)(n_der+2)/2 entries; for example, n_der=0 gives 3, n_der=1 gives 9
		// and n_der=2 gives 18.
		int size = 3 * ( n_der + 1 ) * ( n_der + 2 ) / 2;
		c_array = new double[ size ];
		GeneratedSurfaceStatus rv = DCM3_generated_surface_evaluator( ds,
				Nodes.PointerOf( gsgn ), u, v, n_der, side, c_array );
		Logger.FunctionLeave( this, GeneratedSurfaceEvaluatorMethod,
				rv, gsgn, u, v, n_der, side, c_array );
		return rv;
	}

	public GeneratedSurfaceStatus GeneratedSurfaceDiscontinuities( object gsgn,
			int nth_der, out double[] discons )
	{
		Logger.FunctionEnter( this, GeneratedSurfaceDiscontinuitiesMethod,
				gsgn, nth_der );
		ThrowIfNot.GeometryOrNull( gsgn, Nodes );
		nint ptr = Nodes.PointerOf( gsgn );
		// discons stays null unless both native calls succeed, so a failure never hands back a
		// partly filled array.
		discons = null;
		int num_discons;
		// The first call passes a null buffer to learn how many discontinuities exist; the second
		// fills an array of that size.
		GeneratedSurfaceStatus rv = DCM3_generated_surface_discontinuities( ds,
				ptr, nth_der, out num_discons, null );
		if( rv == GeneratedSurfaceStatus.Ok )
		{
			discons = new double[ num_discons ];
			rv = DCM3_generated_surface_discontinuities( ds,
					ptr, nth_der, out num_discons, discons );
			// If the filling call fails after the count call succeeded, the allocated array is
			// dropped and null is returned with the failing status.
			if( rv != GeneratedSurfaceStatus.Ok )
				discons = null;
		}
		Logger.FunctionLeave( this, GeneratedSurfaceDiscontinuitiesMethod,
				rv, gsgn, nth_der, discons );
		return rv;
	}

#endregion // Generated_surface_spline generator
#region methods specific to dcm_bs_data

	/*--------------------------------------------*/
	/* Methods specific to dcm_bs_data           */
	/*--------------------------------------------*/

	// Much shorter array of len items required to create marshaleable BSData.
	internal BSData RetrieveBSDataForArrayLengths( object sgn )
	{
		// This sizes the arrays a caller needs before a full enquiry: the first native call is
		// made with only the Dependence and Parameterisation mask and no buffers.
		BSData external_data = new BSData( );
		using( InternalBSData internaldata = new InternalBSData( ) )
		{
			nint ptr = Nodes.PointerOf( sgn );
			internaldata.marshaled.data_mask |= BSDataMask.Dependence
					| BSDataMask.Parameterisation;
			/* First call to DCM_enquire_spline required to retrieve actual
				interpolator data lengths to allocate InternalBSData channel arrays.
				E.g. kParameterisation:    knot_n=()=0
				kOpenCubicParameterisation:knot_n=(cpn_n+degree)=12]; with corresponding
				allocation in InternalBSData structure.*/
			DCM3_enquire_spline( ds, ptr, ref internaldata.marshaled );
			// Interpolation arrays are requested only when the first call reports interpolation
			// points; otherwise the result carries only the lengths from the first call.
			if( internaldata.marshaled.interp_n > 0 )
			{
				internaldata.marshaled.data_mask |= BSDataMask.InterpParameters
					| BSDataMask.InterpTypes;
				// Buffers are allocated for every field now set in the mask, interpolation
				// included, before the second native call fills them.
				internaldata.CreateEmptyMarshalableDataForAllActiveInMask(
						internaldata.marshaled.data_mask, Nodes );
				DCM3_enquire_spline( ds, ptr, ref internaldata.marshaled );
			}
			// The caller receives the mask as widened here, so it shows whether the interpolation
			// fields were filled.
			external_data.DataMask = internaldata.marshaled.data_mask;
			internaldata.CopyMaskedFieldsToExternal( ref external_data );
		}
		return external_data;
	}

	// Based on RetrieveBSDataForArrayLengths, but specialized to BSData for
	// a GeneratorBS :
	internal BSData RetrieveBSDataForArrayLengthsFromGeneratedSurface( object gsgn )
	{
		// The seed mask asks only for counts and scalar fields (periodicity, dependence,
		// parameterisation, degree, control-point count and interpolation count), so the first
		// enquiry needs no arrays.
		BSData seed_bs_data_padding_mask = new BSData( );
		seed_bs_data_padding_mask.DataMask =
				BSDataMask.Periodicity /* is included with dependences.*/
				| BSDataMask.Dependence | BSDataMask.Parameterisation
				| BSDataMask.Degree | BSDataMask.CPN | BSDataMask.InterpN;
		GeneratedSurfaceData gsd = new GeneratedSurfaceData();
		// Only the generator B-spline part of the generated surface is requested, and the seed
		// mask is placed inside it.
		gsd.GenSurfDataMask = GeneratedSurfaceDataMask.GeneratorBS;
		gsd.GeneratorBS = seed_bs_data_padding_mask;
		using( InternalGeneratedSurfaceData internalData
				= new InternalGeneratedSurfaceData( ref gsd ) )
		{
			nint nodePtrGSgn = Nodes.PointerOf( gsgn );
			DCM3_enquire_generated_surface( ds, nodePtrGSgn,
					ref internalData.marshaled /*InternalGeneratedSurfaceData structure*/ );
			// Copies spline data from seed BSData padding mask into marhaleable
			// InternalGeneratedSurfaceData.BSData
			internalData.UpdateBSFromMarshaled();
			// Returns padded marshaled seed data.
			internalData.CopyMaskedFieldsToExternal( ref gsd, null );
			// The generator data is read back out of gsd to inspect its interpolation count.
			BSData internalGeneratorBSData = gsd.GeneratorBS.Value;
			// As in RetrieveBSDataForArrayLengths, a second enquiry with allocated interpolation
			// buffers runs only when the first reports interpolation points.
			if( internalGeneratorBSData.InterpN > 0 )
			{
				internalGeneratorBSData.DataMask |= BSDataMask.InterpParameters
						| BSDataMask.InterpTypes;
				// The widened mask is stored back into gsd so that later copies out of the
				// marshaled data include the interpolation fields.
				gsd.GeneratorBS = internalGeneratorBSData;
				internalData.CreateEmptyMarshalableBSDataForAllActiveInMask(
						internalGeneratorBSData.DataMask, Nodes );
				// Similarly, 2nd call to DCM_enquire_generated_surface copies
				// actual padded GeneratedSurface data to marshaleable
				// InternalGeneratedSurfaceData.BSData
				DCM3_enquire_generated_surface( ds, nodePtrGSgn, ref internalData.marshaled );
			}
			// The copy is repeated so that gsd reflects the second enquiry when it ran, or the
			// first one otherwise.
			internalData.CopyMaskedFieldsToExternal( ref gsd, null );
			// This final BSData from marhaled is returned as is.
			internalGeneratorBSData = gsd.GeneratorBS.Value;
			// Returning from inside the using block still disposes internalData after the return
			// value has been read.
			return internalGeneratorBSData; // as the result of inner internal method.
		}
	}
#endregion // methods specific to dcm_bs_data
#endregion // Spline sections

	#region Retrieved Arrays:Spline
	/// <summary>
	/// A single enquiry with empty internal surface data is enough here; the array lengths are read
	/// from the marshaled struct before it is disposed.
	/// </summary>
	private DCM3.BSSurfaceDataArrayLengths BSSurfaceArrayLengthsOf( object sgn )
	{
		nint ptr = Nodes.PointerOf( sgn );
		DCM3.BSSurfaceDataArrayLengths len;
		using( InternalBSSurfaceData internaldata = new InternalBSSurfaceData() )
		{
			DCM3_enquire_spline_surface( ds, ptr, ref internaldata.marshaled );
			len = new DCM3.BSSurfaceDataArrayLengths( ref internaldata.marshaled );
		}
		return len;
	}

	/// <summary>
	/// This maps an interpolation condition type to the number of degrees of freedom it removes;
	/// for example, Deriv1Dir gives 2 and Deriv1Len gives 1.
	/// </summary>
	internal static int SplineDOFRemoved( DCM3.BSIType type )
	{
		switch( type )
		{
		// Position and both derivative conditions fix a full three-component value, so all four
		// cases share the count 3.
		case DCM3.BSIType.Coi:
		case DCM3.BSIType.GCoi:
		case DCM3.BSIType.Deriv1:
		case DCM3.BSIType.Deriv2:
			return 3;

		case DCM3.BSIType.Deriv1Dir:
			return 2;
		case DCM3.BSIType.Deriv1Len:
			return 1;
		case DCM3.BSIType.Unit:
			return 2;
		// Any type not listed, including values added to the enum later, throws with the type name
		// in the message instead of returning a count.
		default:
			throw new NotImplementedException( "SplineDOFRemoved - "+ type.ToString( ) );
		}
	}
	#endregion
}
}
