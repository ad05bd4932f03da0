using UnityEngine;
using MIVATOR;

namespace MIVATOR
{
	public class CameraMan_Static : CameraMan_BaseClass
	{
		/// <summary>
		/// Copies the reference transform every step. setCameraRootSmooth is empty, so nothing
		/// damps it away.
		/// </summary>
		public override void	snapToPath (bool reset)
		{
			// Set the cameraRootSmooth position to local if this rig is static locked to CAMROOT.			
			nodes.cameraRootSmooth.transform.position = settings.TransformReferenceObject.transform.position;
			nodes.cameraRootSmooth.transform.rotation = settings.TransformReferenceObject.transform.rotation;
		}

		public override void setBlendingLookAtTarget (bool reset)
		{
			// The rider point is projected onto the reference object's local Z axis, at least 1
			// ahead, so the aim never turns backwards. Example: local (3, 1, -4) becomes (0, 0,
			// 1).
			vars.cameraLookAtResultPosition = settings.TransformReferenceObject.transform.InverseTransformPoint(shared.currentPathPosition);
			
			if (vars.cameraLookAtResultPosition.z < 1)
			{
				vars.cameraLookAtResultPosition.z = 1;
			}
			
			// CENTER it
			vars.cameraLookAtResultPosition.x = 0;
			vars.cameraLookAtResultPosition.y = 0;
			
			// Convert back to Local space (as used to), by recomputing CAMROOT view...
			vars.cameraLookAtResultPosition = settings.TransformReferenceObject.transform.TransformPoint(vars.cameraLookAtResultPosition);
			
			nodes.blendLookAtTarget.transform.position = vars.cameraLookAtResultPosition;

		}
		
		public override void setRuntimeOffset (bool reset)
		{
			// Do nothing on the perspective of BASECLASS 
		}	
	
		public override void setCameraRootSmooth (bool reset)
		{
			// As a static camera, the cameraRootSmooth should be identical to the reference position...
		}
		
		public override void setSwingAngle (bool reset)
		{
			// swing not used in static cameras..
		}
	}
}
