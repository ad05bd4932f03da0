namespace Teldalix.SuperSplines
{
	using UnityEngine;

	/// <summary>
	/// Delegate measuring the distance between a generic input and a curve.
	/// </summary>
	/// <param name="input">Any sort of input expressed in the same space as the curve (e.g. an intersection point)</param>
	/// <returns>Distance (non-negative)</returns>
	public delegate float CurveMetric(Vector3 input);

	/// <summary>
	/// Distance between a curve and special inputs like points, rays or planes.
	/// </summary>
	public interface ICurveMetric
	{
		/// <summary>
		/// Returns the normalized parameter of the curve point closest to the input, like the
		/// metric overload below.
		/// </summary>
		float GetClosestPointParameter(Vector3 point);

		float GetClosestPointParameter(Ray ray);

		float GetClosestPointParameter(Plane plane);

		/// <summary>
		/// Find the point on the curve that is closest to the given generic input criterium.
		/// </summary>
		/// <returns>Normalized parameter</returns>
		float GetClosestPointParameter(CurveMetric metric, float start, float end);
	}
}
