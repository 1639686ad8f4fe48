/*
 * Validates B-spline curve, generated-surface and B-spline surface data before it is created or
 * updated, throwing on the first problem found. Each curve entry point first checks that node
 * arrays hold only geometry or null, then compares array lengths against expected sizes. For curve
 * data the interpolation arrays are checked first, and the control-point lengths derived from them
 * are then checked against the control-point arrays. Only arrays whose flag is set in the data
 * mask are checked, and a null array passes any length check. The TypeChecks region turns
 * ITypeEnquiry predicates into throwing guards.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Security.Cryptography;

namespace DraveVia {
	internal class ThrowIfNot
	{
		internal static void ValidCreationBSDataStruct(ref DCM3.BSData bsData,
													   ITypeEnquiry typeEnquiry) {
			// Reuses the update path with null dcm and sgn, so newly created data gets the same
			// node and length checks as an update.
			ValidUpdateBSDataStruct(null, null, ref bsData, typeEnquiry);
		}

		internal static void ValidUpdateBSDataStruct(DCM3 dcm, object sgn, ref DCM3.BSData newBSData,
													 ITypeEnquiry typeEnquiry) {

			// Node types are checked before lengths, so a wrong node type is reported even when a
			// length is also wrong.
			ValidBSDataGNodes(ref newBSData, typeEnquiry);

			ValidBSArrayLengths(dcm, sgn, ref newBSData);
		}

		/// <summary>
		/// Same two-stage check as for curve data, applied to a generated surface's generator node
		/// and its optional generator B-spline.
		/// </summary>
		internal static void ValidUpdateGenSurfDataStruct(DCM3 dcm, object gsgn,
														  ref DCM3.GeneratedSurfaceData newGenSurfData,
													  	  ITypeEnquiry typeEnquiry) {

			ValidGenSurfDataGNodes(ref newGenSurfData, typeEnquiry);

			ValidGenSurfArrayLengths(dcm, gsgn, ref newGenSurfData);
		}

		private static void ValidGenSurfDataGNodes(ref DCM3.GeneratedSurfaceData genSurfData,
													  ITypeEnquiry typeEnquiry) {

			// GeneratorGNode is checked only when its mask flag is set.
			if (genSurfData.GenSurfDataMask.HasFlag(
				DCM3.GeneratedSurfaceDataMask.GeneratorGNode)) {
				GeometryOrNull(genSurfData.GeneratorGNode, typeEnquiry);
			}

			// Without the GeneratorBS flag there are no generator node arrays to check.
			if (!genSurfData.GenSurfDataMask.HasFlag(
				DCM3.GeneratedSurfaceDataMask.GeneratorBS)) {
				return;
			}
				
			// If the flag is set but GeneratorBS holds no value, .Value throws
			// InvalidOperationException instead of a RALTARIO exception.
			DCM3.BSData GeneratorBS = genSurfData.GeneratorBS.Value;
			if (GeneratorBS.DataMask.HasFlag(DCM3.BSDataMask.CPGNodes)) {
				GeometryOrNullElements(GeneratorBS.CPGNodes, typeEnquiry);
			}

			if (GeneratorBS.DataMask.HasFlag(DCM3.BSDataMask.InterpGNodes)) {
				GeometryOrNullElements(GeneratorBS.InterpGNodes, typeEnquiry);
			}
		}

		private static void ValidGenSurfArrayLengths(DCM3 dcm, object gsgn,
													 ref DCM3.GeneratedSurfaceData genSurfData) {
			// Here the presence of a value decides, not the mask flag, so a generator B-spline is
			// length-checked even when its flag is clear.
			if (!genSurfData.GeneratorBS.HasValue) {
				return;
			}

			DCM3.InterpolationBSSplineDataArrayLengths interpolationArrayLengths =
				new DCM3.InterpolationBSSplineDataArrayLengths(dcm, gsgn, ref genSurfData);

			// GeneratorBS is a nullable struct, so this is a copy; the checks below work on the
			// copy by reference.
			DCM3.BSData GeneratorBS = genSurfData.GeneratorBS.Value;
			ValidControlPointBSArrayLengths(
				ValidInterpolationBSArrayLengths(interpolationArrayLengths,
												 ref GeneratorBS),
				ref GeneratorBS
			);
            // Writes the copy back so any change made through the by-ref calls is kept in
            // genSurfData.
            genSurfData.GeneratorBS = GeneratorBS;
		}

		private static void ValidBSDataGNodes(ref DCM3.BSData bsData,
											  ITypeEnquiry typeEnquiry) {

			if (bsData.DataMask.HasFlag(DCM3.BSDataMask.CPGNodes)) {
				GeometryOrNullElements(bsData.CPGNodes, typeEnquiry);
			}

			if (bsData.DataMask.HasFlag(DCM3.BSDataMask.InterpGNodes)) {
				GeometryOrNullElements(bsData.InterpGNodes, typeEnquiry);
			}
		}

		private static void ValidBSArrayLengths(DCM3 dcm, object sgn, ref DCM3.BSData newBSData)
		{

			// The expected lengths are built from dcm and sgn together with the new data.
			DCM3.InterpolationBSSplineDataArrayLengths interpolationArrayLengths =
					new DCM3.InterpolationBSSplineDataArrayLengths(dcm, sgn, ref newBSData);

			// The inner call checks the interpolation arrays and returns the control-point
			// lengths, which the outer call then checks; the order is fixed because the second
			// check needs the first one's result.
			ValidControlPointBSArrayLengths(
				ValidInterpolationBSArrayLengths(interpolationArrayLengths, ref newBSData),
				ref newBSData
			);
		}

		/// <summary>
		/// Checks each flagged interpolation array against its expected count and, if none throws,
		/// returns the control-point lengths derived from the same lengths object.
		/// </summary>
		private static DCM3.ControlPointBSSplineDataArrayLengths
			ValidInterpolationBSArrayLengths(
				DCM3.InterpolationBSSplineDataArrayLengths interpolationArrayLengths,
				ref DCM3.BSData newBSData
		)
		{
			// With no interpolation count known, all interpolation checks are skipped.
			if (interpolationArrayLengths.HasInterpN) {
				// Vectors are compared with InterpNVectors and parameters with InterpNParameters;
				// every other interpolation array must have InterpN entries.
				if (newBSData.DataMask.HasFlag(DCM3.BSDataMask.InterpVectors)) {
					NullAndBSLengthDiffers(
						interpolationArrayLengths.InterpNVectors,
						newBSData.InterpVectors,
						DCM3.BSDataMask.InterpVectors
					);
				}
				if (newBSData.DataMask.HasFlag(DCM3.BSDataMask.InterpStatuses)) {
					NullAndBSLengthDiffers(
						interpolationArrayLengths.InterpN,
						newBSData.InterpStatuses,
						DCM3.BSDataMask.InterpStatuses
					);
				}
				if (newBSData.DataMask.HasFlag(DCM3.BSDataMask.InterpGNodes)) {
					NullAndBSLengthDiffers(
						interpolationArrayLengths.InterpN,
						newBSData.InterpGNodes,
						DCM3.BSDataMask.InterpGNodes
					);
				}
				if (newBSData.DataMask.HasFlag(DCM3.BSDataMask.InterpDStatuses)) {
					NullAndBSLengthDiffers(
						interpolationArrayLengths.InterpN,
						newBSData.InterpDStatuses,
						DCM3.BSDataMask.InterpDStatuses
					);
				}
				if (newBSData.DataMask.HasFlag(DCM3.BSDataMask.InterpDurations)) {
					NullAndBSLengthDiffers(
						interpolationArrayLengths.InterpN,
						newBSData.InterpDurations,
						DCM3.BSDataMask.InterpDurations
					);
				}
				if (newBSData.DataMask.HasFlag(DCM3.BSDataMask.InterpWeights)) {
					NullAndBSLengthDiffers(
						interpolationArrayLengths.InterpN,
						newBSData.InterpWeights,
						DCM3.BSDataMask.InterpWeights
					);
				}
				if (newBSData.DataMask.HasFlag(DCM3.BSDataMask.InterpTypes)) {
					NullAndBSLengthDiffers(
						interpolationArrayLengths.InterpN,
						newBSData.InterpTypes,
						DCM3.BSDataMask.InterpTypes
					);
				}
				if (newBSData.DataMask.HasFlag(DCM3.BSDataMask.InterpParameters)) {
					NullAndBSLengthDiffers(
						interpolationArrayLengths.InterpNParameters,
						newBSData.InterpParameters,
						DCM3.BSDataMask.InterpParameters
					);
				}
			}

			return interpolationArrayLengths.ControlPointArrayLengths();
		}

		//ControlPointBSSplineDataArrayLengths
		private static void ValidControlPointBSArrayLengths(
			DCM3.ControlPointBSSplineDataArrayLengths controlPointArrayLengths,
			ref DCM3.BSData newBSData)
		{
			// Without a control-point count nothing is checked; node, freedom and weight arrays
			// need CPN entries, while vectors and knots have their own expected sizes.
			if (controlPointArrayLengths.HasCPN) {
				if (newBSData.DataMask.HasFlag(DCM3.BSDataMask.CPGNodes)) {
					NullAndBSLengthDiffers(
						controlPointArrayLengths.CPN,
						newBSData.CPGNodes,
						DCM3.BSDataMask.CPGNodes
					);
				}
				if (newBSData.DataMask.HasFlag(DCM3.BSDataMask.CPFreedoms)) {
					NullAndBSLengthDiffers(
						controlPointArrayLengths.CPN,
						newBSData.CPFreedoms,
						DCM3.BSDataMask.CPFreedoms
					);
				}
				if (newBSData.DataMask.HasFlag(DCM3.BSDataMask.CPWeights)) {
					NullAndBSLengthDiffers(
						controlPointArrayLengths.CPN,
						newBSData.CPWeights,
						DCM3.BSDataMask.CPWeights
					);
				}
				if (newBSData.DataMask.HasFlag(DCM3.BSDataMask.CPVectors)) {
					NullAndBSLengthDiffers(
						controlPointArrayLengths.CPVectors,
						newBSData.CPVectors,
						DCM3.BSDataMask.CPVectors
					);
				}
				if (newBSData.DataMask.HasFlag(DCM3.BSDataMask.KnotVector)) {
					NullAndBSLengthDiffers(
						controlPointArrayLengths.CPKnotVector,
						newBSData.KnotVector,
						DCM3.BSDataMask.KnotVector
					);
				}
			}
		}

		/// <summary>
		/// A null array passes whatever the expected length; only a non-null array of another
		/// length throws, naming the mask flag of the field. With expected 5, a length-6 array
		/// throws and null passes.
		/// </summary>
		private static void NullAndBSLengthDiffers(int expected_length, Array array, DCM3.BSDataMask mask) {
			if (array != null && array.Length != expected_length)
				throw new InvalidBSArraySizeRALTARIOException(mask, array, expected_length);
		}

		//BSSurfaceData
		internal static void ValidCreationBSSurfaceDataStruct(ref DCM3.BSSurfaceData bsSurfaceData) {
			// For creation the expected lengths are taken from the new surface data alone.
			DCM3.BSSurfaceDataArrayLengths arrayLengths =
					new DCM3.BSSurfaceDataArrayLengths(ref bsSurfaceData);
			ValidBSSurfaceArraysLengths(ref bsSurfaceData, arrayLengths);
		}

		internal static void ValidUpdateBSSurfaceDataStruct(ref DCM3.BSSurfaceData bsSurfaceData,
			DCM3.BSSurfaceDataArrayLengths arrayLengths)
		{
			// AddAndUpdateData runs first, so the checks below use the lengths as that call leaves
			// them after taking in the new data.
			arrayLengths.AddAndUpdateData(ref bsSurfaceData);
			ValidBSSurfaceArraysLengths(ref bsSurfaceData, arrayLengths);
		}

		/// <summary>
		/// Expected sizes come from arrayLengths and its mask, but which arrays are checked depends
		/// on the mask of bsSurfaceData.
		/// </summary>
		private static void ValidBSSurfaceArraysLengths(ref DCM3.BSSurfaceData bsSurfaceData,
			DCM3.BSSurfaceDataArrayLengths arrayLengths) {

			// Both counts are needed because the control net is UCPN by VCPN: UCPN 4 and VCPN 5
			// expect 60 vector entries, three per point, and 20 weights. The products use
			// unchecked int arithmetic.
			if (arrayLengths.SurfaceDataMask.HasFlag(DCM3.BSSurfaceDataMask.UCPN) &&
				arrayLengths.SurfaceDataMask.HasFlag(DCM3.BSSurfaceDataMask.VCPN)) {
				if (bsSurfaceData.SurfaceDataMask.HasFlag(DCM3.BSSurfaceDataMask.CPVectors)) {
					NullAndLengthsDiffer(
						arrayLengths.UCPN*arrayLengths.VCPN*3,
						new Array[] {bsSurfaceData.CPVectors});
				}
				if (bsSurfaceData.SurfaceDataMask.HasFlag(DCM3.BSSurfaceDataMask.CPWeights)) {
					NullAndLengthsDiffer(
						arrayLengths.UCPN*arrayLengths.VCPN,
						new Array[] {bsSurfaceData.CPWeights});
				}
			}
			// A knot vector needs count plus degree plus one entries; UCPN 4 with UDegree 3
			// expects 8 knots.
			if (arrayLengths.SurfaceDataMask.HasFlag(DCM3.BSSurfaceDataMask.UCPN) &&
				arrayLengths.SurfaceDataMask.HasFlag(DCM3.BSSurfaceDataMask.UDegree) &&
				bsSurfaceData.SurfaceDataMask.HasFlag(DCM3.BSSurfaceDataMask.UKnotVector)) {
				NullAndLengthsDiffer(
					arrayLengths.UCPN+arrayLengths.UDegree+1,
					new Array[] {bsSurfaceData.UKnotVector});
			}
			// Same knot rule in the V direction.
			if (arrayLengths.SurfaceDataMask.HasFlag(DCM3.BSSurfaceDataMask.VCPN) &&
				arrayLengths.SurfaceDataMask.HasFlag(DCM3.BSSurfaceDataMask.VDegree) &&
				bsSurfaceData.SurfaceDataMask.HasFlag(DCM3.BSSurfaceDataMask.VKnotVector)) {
				NullAndLengthsDiffer(
					arrayLengths.VCPN+arrayLengths.VDegree+1,
					new Array[] {bsSurfaceData.VKnotVector});
			}
		}
		#region TypeChecks (throw exception if invalid)
		internal static void ANode(object obj, ITypeEnquiry typeEnquiry) {
			// Null is rejected explicitly here, before the enquiry is consulted.
			if (obj == null || !typeEnquiry.IsNodeOrNull(obj))
				throw new InvalidArgumentRALTARIOException(obj);
		}
		/// <summary>
		/// Each guard below passes its object to one ITypeEnquiry predicate and throws
		/// InvalidArgumentRALTARIOException carrying that object when the predicate returns false.
		/// </summary>
		internal static void NodeOrNull(object obj, ITypeEnquiry typeEnquiry) {
			if (!typeEnquiry.IsNodeOrNull(obj))
				throw new InvalidArgumentRALTARIOException(obj);
		}
		internal static void GeometryParameterOrNull(object obj, ITypeEnquiry typeEnquiry) {
			if (!typeEnquiry.IsGeometryOrParameterOrNull(obj))
				throw new InvalidArgumentRALTARIOException(obj);
		}
		internal static void ParameterVariableOrNull(object obj, ITypeEnquiry typeEnquiry) {
			if (!typeEnquiry.IsParameterOrVariableOrNull(obj))
				throw new InvalidArgumentRALTARIOException(obj);
		}
		internal static void DimensionRadiusOrNull(object obj, ITypeEnquiry typeEnquiry) {
			if (!typeEnquiry.IsDimensionOrRadiusOrNull(obj))
				throw new InvalidArgumentRALTARIOException(obj);
		}
		internal static void DimensionRadiusEquationOrNull(object obj, ITypeEnquiry typeEnquiry) {
			if (!typeEnquiry.IsDimensionOrRadiusOrEquationOrNull(obj))
				throw new InvalidArgumentRALTARIOException(obj);
		}
		internal static void GeometryOrNull(object obj, ITypeEnquiry typeEnquiry) {
			if (!typeEnquiry.IsGeometryOrNull(obj))
				throw new InvalidArgumentRALTARIOException(obj);
		}
		internal static void DimensionOrNull(object obj, ITypeEnquiry typeEnquiry) {
			if (!typeEnquiry.IsDimensionOrNull(obj))
				throw new InvalidArgumentRALTARIOException(obj);
		}
		internal static void RadiusOrNull(object obj, ITypeEnquiry typeEnquiry) {
			if (!typeEnquiry.IsRadiusOrNull(obj))
				throw new InvalidArgumentRALTARIOException(obj);
		}
		internal static void ParameterOrNull(object obj, ITypeEnquiry typeEnquiry) {
			if (!typeEnquiry.IsParameterOrNull(obj))
				throw new InvalidArgumentRALTARIOException(obj);
		}
		internal static void VariableOrNull(object obj, ITypeEnquiry typeEnquiry) {
			if (!typeEnquiry.IsVariableOrNull(obj))
				throw new InvalidArgumentRALTARIOException(obj);
		}
		internal static void EquationOrNull(object obj, ITypeEnquiry typeEnquiry) {
			if (!typeEnquiry.IsEquationOrNull(obj))
				throw new InvalidArgumentRALTARIOException(obj);
		}
		internal static void IdenticalTypes(object obj1, object obj2, ITypeEnquiry typeEnquiry) {
			// Throws a different exception carrying both objects when the enquiry rejects the
			// pair.
			if (!typeEnquiry.TypesAreIdenticalOrNull(obj1, obj2))
				throw new InvalidNodeCombinationRALTARIOException(obj1, obj2);
		}
		#endregion

		internal static void GeometryOrNullElements(object[] array_g_nodes, ITypeEnquiry typeEnquiry) {
			// A null array is skipped; elements are checked in order, and the first rejected one
			// throws, leaving later elements unchecked.
			if (array_g_nodes != null) {
				foreach (var gn in array_g_nodes) {
					GeometryOrNull(gn, typeEnquiry);
				}
			}
		}

		internal static void NullAndLengthsDiffer(int expected_length, IEnumerable<Array> array_of_references) {
			// Null entries are skipped, but the sequence itself must not be null, since foreach
			// over null throws NullReferenceException. Callers in this file wrap a single array.
			foreach (var l in array_of_references) {
				if (l != null && l.Length != expected_length)
					throw new InvalidArraySizeRALTARIOException(l, expected_length);
			}
		}
	}
}
