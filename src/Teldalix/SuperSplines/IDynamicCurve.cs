namespace Teldalix.SuperSplines
{
	using System;

	/// <summary>
	/// Interface for any curve in the world that changes over time, outside of the user's control.
	/// </summary>
	public interface IDynamicCurve : ICurve
	{
		/// <summary>
		/// Raised after the curve changes; values derived from it go stale.
		/// </summary>
		event EventHandler CurveUpdated;

		bool RequestUpdate();
	}
}
