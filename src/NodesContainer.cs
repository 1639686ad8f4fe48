using System;
using System.Collections.Generic;

namespace DraveVia {
	/// <summary>
	/// Maps each node object the application adds to the pointer the solver knows it by, and
	/// back. An Add* registers the object under a pointer of its own for the solver's add;
	/// UpdateObjectAfterAdd then moves it to the node the solver made and tells the solver,
	/// through the change-pointer import, to hand that same pointer back in callbacks and lists.
	/// </summary>
	internal class NodesContainer : ITypeEnquiry, ITranslator {
		private enum Kind { Geometry, Parameter, Dimension, Radius, Variable, Equation, Coefficient }

		internal delegate void ChangePointerDelegate(Container ds, IntPtr CONPtr, IntPtr AppPtr);

		private readonly Dictionary<object, IntPtr> pointers = new Dictionary<object, IntPtr>(ReferenceEqualityComparer.Instance);
		private readonly Dictionary<object, Kind> kinds = new Dictionary<object, Kind>(ReferenceEqualityComparer.Instance);
		private readonly Dictionary<IntPtr, object> objects = new Dictionary<IntPtr, object>();
		private readonly Dictionary<Kind, TypeFunctions> functions = new Dictionary<Kind, TypeFunctions>();
		private long lastAppPointer;

		internal NodesContainer(GeometryParameterFunctions geometry, ParameterFunctions parameter,
								DimensionRadiusFunctions dimension, DimensionRadiusFunctions radius,
								VariableFunctions variable, EquationFunctions equation) {
			functions[Kind.Geometry] = geometry;
			functions[Kind.Parameter] = parameter;
			functions[Kind.Dimension] = dimension;
			functions[Kind.Radius] = radius;
			functions[Kind.Variable] = variable;
			functions[Kind.Equation] = equation;
		}

		private IntPtr Add(object obj, Kind kind) {
			IntPtr ptr = new IntPtr(++lastAppPointer);
			pointers[obj] = ptr;
			kinds[obj] = kind;
			objects[ptr] = obj;
			return ptr;
		}

		internal IntPtr AddGeometry(object obj) => Add(obj, Kind.Geometry);
		internal IntPtr AddParameter(object obj) => Add(obj, Kind.Parameter);
		internal IntPtr AddDimension(object obj) => Add(obj, Kind.Dimension);
		internal IntPtr AddRadius(object obj) => Add(obj, Kind.Radius);
		internal IntPtr AddVariable(object obj) => Add(obj, Kind.Variable);
		internal IntPtr AddEquation(object obj) => Add(obj, Kind.Equation);
		internal IntPtr AddCoefficient(object obj) => Add(obj, Kind.Coefficient);

		/// <summary>
		/// Settles an add from the solver's answer: a zero node means the add failed and the
		/// object is forgotten; otherwise the node becomes the object's pointer.
		/// </summary>
		internal bool UpdateObjectAfterAdd(IntPtr node, IntPtr appPtr, ChangePointerDelegate changePointer,
										   Container ds) {
			object obj = ObjectOf(appPtr);
			objects.Remove(appPtr);
			if (node == IntPtr.Zero) {
				pointers.Remove(obj);
				kinds.Remove(obj);
				return false;
			}
			pointers[obj] = node;
			objects[node] = obj;
			changePointer(ds, node, node);
			return true;
		}

		public IntPtr PointerOf(object obj) {
			IntPtr ptr;
			return obj != null && pointers.TryGetValue(obj, out ptr) ? ptr : IntPtr.Zero;
		}

		public object ObjectOf(IntPtr ptr) {
			object obj;
			return objects.TryGetValue(ptr, out obj) ? obj : null;
		}

		internal void Remove(object obj) {
			if (obj != null && pointers.TryGetValue(obj, out IntPtr ptr)) {
				objects.Remove(ptr);
				pointers.Remove(obj);
				kinds.Remove(obj);
			}
		}

		internal void Remove(IntPtr ptr) => Remove(ObjectOf(ptr));

		/// <summary>
		/// new_object takes over the pointer and kind of old_object, which stops being a node.
		/// </summary>
		internal void SwapReferences(object old_object, object new_object) {
			IntPtr ptr = pointers[old_object];
			Kind kind = kinds[old_object];
			Remove(old_object);
			pointers[new_object] = ptr;
			kinds[new_object] = kind;
			objects[ptr] = new_object;
		}

		private Kind? KindOf(object obj) {
			Kind kind;
			return obj != null && kinds.TryGetValue(obj, out kind) ? kind : null;
		}

		private bool IsNullOr(object obj, params Kind[] allowed) {
			if (obj == null)
				return true;
			Kind? kind = KindOf(obj);
			return kind.HasValue && Array.IndexOf(allowed, kind.Value) >= 0;
		}

		#region ITypeEnquiry
		public bool IsNodeOrNull(object obj) => IsNullOr(obj, Kind.Geometry, Kind.Parameter, Kind.Dimension,
														 Kind.Radius, Kind.Variable, Kind.Equation);
		public bool IsGeometryOrNull(object obj) => IsNullOr(obj, Kind.Geometry);
		public bool IsGeometryOrParameterOrNull(object obj) => IsNullOr(obj, Kind.Geometry, Kind.Parameter);
		public bool IsParameterOrVariableOrNull(object obj) => IsNullOr(obj, Kind.Parameter, Kind.Variable);
		public bool IsDimensionOrRadiusOrNull(object obj) => IsNullOr(obj, Kind.Dimension, Kind.Radius);
		public bool IsDimensionOrRadiusOrEquationOrNull(object obj)
			=> IsNullOr(obj, Kind.Dimension, Kind.Radius, Kind.Equation);
		public bool IsDimensionOrNull(object obj) => IsNullOr(obj, Kind.Dimension);
		public bool IsRadiusOrNull(object obj) => IsNullOr(obj, Kind.Radius);
		public bool IsParameterOrNull(object obj) => IsNullOr(obj, Kind.Parameter);
		public bool IsVariableOrNull(object obj) => IsNullOr(obj, Kind.Variable);
		public bool IsEquationOrNull(object obj) => IsNullOr(obj, Kind.Equation);
		public bool TypesAreIdenticalOrNull(object obj1, object obj2)
			=> obj1 == null || obj2 == null || KindOf(obj1) == KindOf(obj2);
		#endregion

		#region Function tables
		// A null object, which the wrappers pass on as a zero pointer, takes the table of the
		// first kind that its caller accepts.
		internal TypeFunctions TypeFunctions(object obj) => functions[KindOf(obj) ?? Kind.Geometry];

		internal GeometryParameterFunctions GeometryParameterFunctions(object obj)
			=> (GeometryParameterFunctions) TypeFunctions(obj);

		internal IVariableParameterFunctions VariableParameterFunctions(object obj)
			=> (IVariableParameterFunctions) functions[KindOf(obj) ?? Kind.Parameter];

		internal DimensionRadiusFunctions DimensionRadiusFunctions(object obj)
			=> (DimensionRadiusFunctions) functions[KindOf(obj) ?? Kind.Dimension];

		internal IDimensionRadiusEquationFunctions DimensionRadiusEquationFunctions(object obj)
			=> (IDimensionRadiusEquationFunctions) functions[KindOf(obj) ?? Kind.Dimension];
		#endregion
	}
}
