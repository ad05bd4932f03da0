/*
 * Reports a crash to the CrashHandler singleton whenever a collider on the layer named by
 * layerName enters this trigger.
 */
using UnityEngine;

namespace MIVATOR
{
	public class crashOnTrigger : MonoBehaviour
	{
		CrashHandler crashHandler;
		public string layerName = "Bike";
		// Start is called before the first frame update
		void Start()
		{
			crashHandler = UnitySingleton<CrashHandler>.Instance;
		}

		void OnTriggerEnter( Collider other )
		{
			if( other.gameObject.layer == LayerMask.NameToLayer( layerName ) )
			{
				crashHandler.onCrash( true );
			}
		}
	}
}
