namespace Teldalix.SuperSplines
{
	using UnityEngine;

	/// <summary>
	/// Represent a curve in global space.
	/// </summary>
	public interface ICurve
	{
		/// <summary>
		/// The length of the curve.
		/// </summary>
		/// <value>A non negative value.</value>
		float Length { get; }

		/// <summary>
		/// Get the position of the curve for a given parameter.
		/// </summary>
		/// <param name="parameter">The parameter normalized in [0, 1].</param>
		Vector3 GetPosition(float parameter);

		/// <summary>
		/// Get the tangent of the curve for a given parameter. The magnitude of the tangent is proportional to its length.
		/// </summary>
		/// <param name="parameter">The parameter normalized in [0, 1].</param>
		Vector3 GetTangent(float parameter);

		/// <summary>
		/// Get the dirction of curvature at the given parameter. The magnitude of curvature at any point is 1 divided by the radius of curvature.
		/// When the spline is straight, this value is zero.
		/// </summary>
		/// <param name="parameter">The parameter normalized in [0, 1].</param>
		Vector3 GetCurvature(float parameter);


		/// <summary>
		/// Maps a distance along the curve to the normalized parameter that GetPosition takes. The
		/// conversion exists because equal parameter steps need not cover equal lengths along the
		/// curve.
		/// </summary>
		float ConvertDistanceToParameter(float distance);

		/// <summary>
		/// Inverse of ConvertDistanceToParameter. The result is measured in the same units as
		/// Length.
		/// </summary>
		float ConvertParameterToDistance(float parameter);

		/// <summary>
		/// Whether the curve ends connect with each other.
		/// </summary>
		/// <value><c>true</c> if this instance is closed; otherwise, <c>false</c>.</value>
		bool IsClosed { get; }

	}
}
