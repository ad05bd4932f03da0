/*
 * Rig with a fixed direction. pathCenter copies the reference object's full rotation instead of
 * the path's heading. The swing ignores facing and the 180-degree turn. The near and far offsets
 * are mirrored along z before use.
 */
using UnityEngine;
using MIVATOR;

namespace MIVATOR
{
	public class CameraMan_FixedDirection : CameraMan_BaseClass
	{
		public override void snapToPath (bool reset)
		{
			nodes.pathCenter.transform.position    = shared.currentPathPosition;
			nodes.pathCenter.transform.rotation    = settings.TransformReferenceObject.transform.rotation;
			
		}

		public override void setSwingAngle (bool reset)
		{
			
			if (reset)
			{
				vars.centerGroupRotationOffsetY = 0f;
			}
			else
			{
				vars.centerGroupRotationOffsetY = shared.cameraVelocityNormalized * settings.swing;
			}
			
			// Blends from 0 toward the speed-based offset by the same speed: swing 20 at speed 0.5
			// gives an offset of 10 and a 5-degree turn.
			nodes.swingRoot.transform.localRotation    = Quaternion.Euler(new Vector3 (0f, Mathf.Lerp(	0f, 
			                                                                                           vars.centerGroupRotationOffsetY, shared.cameraVelocityNormalized), 0f));
		}
		public override void setRuntimeOffset (bool reset)
		{
			
			// Assume Forward line is parallel to movement velocity with velocity pushing/pulling camera closer/farther 
			// Set Near and Far offsets to suggested default offsets
			
			Vector3 nearOffset = new Vector3 (settings.cameraOffsetNear.x, settings.cameraOffsetNear.y, -settings.cameraOffsetNear.z);
			// Both offsets have z negated, so (0, 2, -5) becomes (0, 2, 5), on the opposite side
			// along local z.
			Vector3 farOffset  = new Vector3 (settings.cameraOffsetFar.x,   settings.cameraOffsetFar.y, -settings.cameraOffsetFar.z);
			
			if (reset)
			{
				vars.cameraOffsetRuntime = nearOffset;
				nodes.cameraRoot.transform.localPosition = vars.cameraOffsetRuntime;
			}
			else
			{
				vars.refVelocity = Vector3.zero;
				vars.cameraOffsetRuntime = Vector3.SmoothDamp(
					nodes.cameraRoot.transform.localPosition, Vector3.Lerp(nearOffset, farOffset,shared.cameraVelocityNormalized),
					ref vars.refVelocity, (settings.positionDampening * Time.deltaTime));
				
				nodes.cameraRoot.transform.localPosition = vars.cameraOffsetRuntime;
			}
			
		}
	}
}
