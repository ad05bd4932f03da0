/*
 * Each frame, while the cached main camera is active and enabled, samples the TOD_Sky atmosphere
 * color in the camera's facing direction. That color goes to RenderSettings.fogColor, so the fog
 * tint follows the sky where the view points. The camera is cached once in Awake.
 */
using UnityEngine;

namespace MIVATOR
{
public class TOD_diffuseFogShaderSetup : MonoBehaviour {	
	
	public TOD_Sky sky;


	private Texture2D texture;

	private Vector3 direction;
	private Color skyColor;


	//https://docs.unity3d.com/ScriptReference/RenderSettings-fogColor.html

	private Camera cam;


	private int width = 10;
	private int height = 10;

	private bool directLight = true;




	// Use this for initialization
	public void Awake() {
		
		cam = Camera.main;

	}


	



	private void Update() {
        
		// constation skylight update
		if (cam.isActiveAndEnabled) {
			direction = cam.gameObject.transform.forward;
        	skyColor = sky.SampleAtmosphere(direction, true);
            RenderSettings.fogColor=skyColor;
		}

	}
	
}

}
