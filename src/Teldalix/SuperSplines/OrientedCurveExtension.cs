/*
 * Builds frames from a curve's tangent and normal, using Vector3.OrthoNormalize, which normalizes
 * the tangent and turns the normal perpendicular to it while keeping the tangent's direction.
 */
using UnityEngine;

namespace Teldalix.SuperSplines
{
	public static class OrientedCurveExtension
	{
		public static Matrix4x4 GetMatrix(this IOrientedCurve spline, float parameter, bool allowSkew = false)
		{
			var matrix = new Matrix4x4();
			var pos = spline.GetPosition(parameter);
			var tangent = spline.GetTangent(parameter);
			var normal = spline.GetNormal(parameter);
		
			// With allowSkew the normal keeps its original angle to the tangent; the columns are
			// still normalized, so the matrix can be non-orthogonal.
			if (!allowSkew) 
				Vector3.OrthoNormalize(ref tangent, ref normal);
			
			// Column layout: X is the bitangent normal × tangent, Y the normal, Z the tangent, and
			// W the position with w set to 1, so local Z maps onto the tangent.
			var biTangent = Vector3.Cross(normal, tangent);
			var col4 = (Vector4)pos;
			col4.w = 1f;
			matrix.SetColumn(0, biTangent.normalized);
			matrix.SetColumn(1, normal.normalized);
			matrix.SetColumn(2, tangent.normalized);
			matrix.SetColumn(3, col4);
		
			return matrix;
		}
	
		public static Vector3 GetOrthoNormal(this IOrientedCurve spline, float parameter) {
			var tangent = spline.GetTangent(parameter);
			var normal = spline.GetNormal(parameter);
			Vector3.OrthoNormalize(ref tangent, ref normal);
			return normal;
		}

		public static void GetTangentOrthoNormal(this IOrientedCurve spline, float parameter, out Vector3 tangent, out Vector3 normal) {
			tangent = spline.GetTangent(parameter);
			normal = spline.GetNormal(parameter);
			Vector3.OrthoNormalize(ref tangent, ref normal);
			tangent.Normalize();
			normal.Normalize();
		}

		public static void GetOrthoSystem(this IOrientedCurve spline, float parameter, out Vector3 tangent, out Vector3 normal, out Vector3 binormal) {
			tangent = spline.GetTangent(parameter);
			normal = spline.GetNormal(parameter);
			Vector3.OrthoNormalize(ref tangent, ref normal);
			tangent.Normalize();
			normal.Normalize();
			// Tangent × normal here is the opposite sign of GetMatrix's normal × tangent column.
			binormal = Vector3.Cross(tangent, normal);
		}
	}
}
