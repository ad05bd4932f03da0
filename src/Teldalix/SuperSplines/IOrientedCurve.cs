namespace Teldalix.SuperSplines
{
	using UnityEngine;

	/// <summary>
	/// A curve that also knows which way is up along it.
	/// </summary>
	public interface IOrientedCurve : ICurve
	{
		/// <summary>
		/// The normal at the given parameter; it need not be orthogonal to the tangent.
		/// </summary>
		Vector3 GetNormal(float parameter);

		Quaternion GetOrientation(float parameter);
	}
}
