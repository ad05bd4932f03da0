/*
 * Makes the Camera on this object render a depth texture from Start.
 */
using UnityEngine;

public class TurnOnDepthBuffer : MonoBehaviour {
	public TurnOnDepthBuffer()
	{
	}



	// Use this for initialization
	void Start () {
		GetComponent<Camera>().depthTextureMode = DepthTextureMode.Depth;
		
	}

}
