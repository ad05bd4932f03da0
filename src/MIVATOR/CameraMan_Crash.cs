/*
 * Crash rig: pathCenter takes the path position with the reference object's full rotation, swing
 * is skipped, and the look-at target is set each step from the look-at point plus a crash drift
 * that eases to zero over two seconds.
 */
using UnityEngine;
using MIVATOR;

namespace MIVATOR
{
	public class CameraMan_Crash : CameraMan_BaseClass
	{
		public override void snapToPath (bool reset)
		{
			nodes.pathCenter.transform.position    = shared.currentPathPosition;
			nodes.pathCenter.transform.rotation    = settings.TransformReferenceObject.transform.rotation;

		}
		
		public override void setSwingAngle (bool reset)
		{
			return;
		}
		
		public override void setBlendingLookAtTarget (bool reset)
		{
			
			nodes.blendLookAtTarget.transform.position =  vars.cameraLookAtResultPosition + 
				Vector3.Lerp(shared.deltaAtCrash * (Time.fixedDeltaTime * 0.2f), Vector3.zero, 
				             QuadraticInOut (Mathf.Clamp01(shared.timeSinceCrash/2)));


		}
	}
}
