/*
 * Shifts a RectTransform's pivot opposite to device tilt to give a parallax effect. Start stores
 * the starting pivot and a calibration rotation that turns the current acceleration into (0,0,-1),
 * so the starting holding angle counts as neutral. Each Update feeds the calibrated reading into a
 * filter sized from 0.25 s of frames (about 15 at 60 fps). It then scales the filtered value by
 * multiplier, adds tiltPositionTest and offsets the pivot by the negated x and y.
 */
using UnityEngine;

namespace MIVATOR
{
	public class TiltParallax : MonoBehaviour
	{
		public RectTransform rect;
		public Vector3 tiltPositionTest;
		public float multiplier;
		Vector2 initialPivot;

		Vector2 tiltPosition;
		FilterValues.VectorValues tiltPositionSmooth;
		Vector3 tiltPositionSmoothPrevious;
		Vector2 resultPivot;

		Quaternion calibrationQuaternion;

		void Start()
		{
			initialPivot = rect.pivot;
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
	        tiltPosition = (tiltPositionSmooth.getValue() * multiplier) + tiltPositionTest;

	        rect.pivot = initialPivot + new Vector2(-tiltPosition.x,-tiltPosition.y);
		}

		void CalibrateAccelerometer()
		{
	        Vector3 accelerationSnap = Input.acceleration;
	        Quaternion rotateQuaternion = Quaternion.FromToRotation(new Vector3(0f, 0f, -1f), accelerationSnap);
	        calibrationQuaternion = Quaternion.Inverse(rotateQuaternion);
		}

	    private Vector3 getCalibratedAcceleration()
	    {
	    	return calibrationQuaternion * Input.acceleration;
	    }
	}
}
