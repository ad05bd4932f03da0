/*
 * Rig that uses every base-class camera stage unchanged, with no overrides.
 */
using UnityEngine;
using MIVATOR;

namespace MIVATOR
{
	public class CameraMan_Default : CameraMan_BaseClass
	{


		
	}
}
