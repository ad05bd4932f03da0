using UnityEngine;
using MIVATOR;

namespace MIVATOR
{
	public class CameraMan_Nodal : CameraMan_BaseClass
	{
		/// <summary>
		/// Only position follows the reference object. Rotation is left as it is.
		/// </summary>
		public override void snapToPath (bool reset)
		{
			nodes.pathCenter.transform.position    = settings.TransformReferenceObject.transform.position;
		}
	
		/// <summary>
		/// Left empty, so cameraRoot keeps its authored local position.
		/// </summary>
		public override void setRuntimeOffset (bool reset)
		{
			// As if path was close ended already.
		}
			
	}
}
