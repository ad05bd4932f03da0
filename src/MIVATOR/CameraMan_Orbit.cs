/*
 * Orbit rig: it follows the path position with the reference object's rotation, turns swingRoot at
 * a steady rate whatever the speed, and outside a crash lifts the look-at target 0.3 units above
 * the computed look-at point.
 */
using UnityEngine;
using MIVATOR;

namespace MIVATOR
{
	public class CameraMan_Orbit : CameraMan_BaseClass
	{
		
		public float orbitAngle;
		private Vector3 lookAtOffset;
		
		
		/// <summary>
		/// Zeroes the angle and sets the look-at lift before any FixedUpdate runs.
		/// </summary>
		public void Awake ()
		{
			orbitAngle = 0;
			lookAtOffset = new Vector3 (0f, 0.3f, 0f);
		}

		public override void setSwingAngle (bool reset)
		{
			if (reset)
			{
				orbitAngle = 0f;
			}
			else
			{
				// The angle falls by 5 degrees per second of scaled time, reaching -10 two seconds
				// after a reset.
				orbitAngle += -5f * Time.deltaTime;
			}
				vars.centerGroupRotationOffsetY = orbitAngle;


			
			nodes.swingRoot.transform.localRotation    = Quaternion.Euler(new Vector3 (0f, vars.centerGroupRotationOffsetY, 0f));
		}

		public override void snapToPath (bool reset)
		{
			nodes.pathCenter.transform.position    = shared.currentPathPosition;
			nodes.pathCenter.transform.rotation    = settings.TransformReferenceObject.transform.rotation;
		}
		
		public override void setBlendingLookAtTarget (bool reset)
		{
			if (!shared.crashState)
			{
				nodes.blendLookAtTarget.transform.position = vars.cameraLookAtResultPosition + lookAtOffset;
			}
			else
			{
				nodes.blendLookAtTarget.transform.position +=  
					Vector3.Lerp(shared.deltaAtCrash * (Time.fixedDeltaTime * 0.2f), Vector3.zero, 
					             QuadraticInOut (Mathf.Clamp01(shared.timeSinceCrash/0.5f)));
			}
		}
		
	}
}
