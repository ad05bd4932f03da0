/*
 * Applies a tilt-driven pivot shift to a list of layers, each with its own strength. Start records
 * every rect's pivot at the matching index and calibrates so the starting device angle reads as
 * neutral. Update feeds the filter once per frame. Then, for rect i of n, it passes the fraction
 * (i+1)/n through Remap into multiplierRange, so later entries in rectList use fractions nearer 1.
 */
using UnityEngine;
using System.Collections.Generic;

namespace MIVATOR
{
	public class TiltParallaxMultiPlane : MonoBehaviour
	{
		public List<RectTransform> rectList = new List<RectTransform>();
		List<Vector2> initialPivotList;
		public Vector3 tiltPositionTest;
		public Vector2 multiplierRange;

		float multiplier;

		Vector2 tiltPosition;
		FilterValues.VectorValues tiltPositionSmooth;
		Vector3 tiltPositionSmoothPrevious;
		Vector2 resultPivot;

		Quaternion calibrationQuaternion;

		void Start()
		{

			initialPivotList = new List<Vector2>();
			for (int i = 0; i < rectList.Count; i++)
			{
				initialPivotList.Add(rectList[i].pivot);
			}
			CalibrateAccelerometer();
			tiltPositionTest = Vector3.zero;
			tiltPositionSmoothPrevious = Vector3.zero;
			tiltPositionSmooth = new FilterValues.VectorValues();
	        tiltPositionSmooth.setCount((int)((0.25f) / Time.deltaTime));
	        tiltPositionSmooth.addValue(getCalibratedAcceleration());
		}

		void Update() 
		{
	        tiltPositionSmoothPrevious = tiltPositionSmooth.getValue();
	        tiltPositionSmooth.addValue(getCalibratedAcceleration());
			for (int i = 0; i < rectList.Count; i++)
			{
				// With three rects the fractions are 1/3, 2/3 and 1; an empty list skips the loop,
				// so the division never runs with a zero count.
				multiplier = (i + 1f) / rectList.Count;
		        multiplier = multiplier.Remap(0f,1f,multiplierRange.x, multiplierRange.y);

	        	tiltPosition = (tiltPositionSmooth.getValue() * multiplier);
		        rectList[i].pivot = initialPivotList[i] + new Vector2(-tiltPosition.x,-tiltPosition.y);
			}
		}

		void CalibrateAccelerometer()
		{
	        Vector3 accelerationSnap = getNormalizedInputAccel();
	        Quaternion rotateQuaternion = Quaternion.FromToRotation(new Vector3(0f, 0f, -1f), accelerationSnap);
	        calibrationQuaternion = Quaternion.Inverse(rotateQuaternion);
		}

		/// <summary>
		/// Caps the reading at unit length: a shake reading of (0,0,-2) becomes (0,0,-1), while
		/// (0,0,-0.5) is returned unchanged.
		/// </summary>
		private Vector3 getNormalizedInputAccel()
		{
    		Vector3 acceleration = Input.acceleration;
			if (acceleration.sqrMagnitude > 1f)
			{
				acceleration.Normalize();
			}
			return acceleration;
		}

	    private Vector3 getCalibratedAcceleration()
	    {
	    	return calibrationQuaternion * getNormalizedInputAccel();
	    }
	}
}
