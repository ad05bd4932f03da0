namespace Teldalix.SuperSplines
{
	using System.Collections.Generic;

	#region Interface: ICurveDistanceMinimizer

	/// <summary>
	/// Find the point on a curve that is closest based on a metric (euclidean distance or any other metric).
	/// </summary>
	public interface ICurveDistanceMinimizer
	{
		/// <summary>
		/// Returns the parameter between startParam and endParam where metric is smallest.
		/// </summary>
		float Minimize(ICurve curve, CurveMetric metric, float startParam, float endParam);

		/// <summary>
		/// The two lists pair by index, one range per entry.
		/// </summary>
		float Minimize(ICurve curve, CurveMetric metric, IList<float> segmentStarts, IList<float> segmentEnds);
	}

	#endregion
}
