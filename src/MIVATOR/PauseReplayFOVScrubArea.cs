using UnityEngine;
using System.Collections;

// This script is actually a drag position to adjust the camera FOV.

namespace MIVATOR {
/// <summary>
/// Drag area that changes the pause camera's FOV through a decaying momentum value and moves a
/// marker along a bar.
/// </summary>
public class PauseReplayFOVScrubArea : MonoBehaviour {

	// maximum and minimum FOV that can be set
	float minFOV=10;
	float maxFOV = 130;
	#region Inspector
	// this should be the height/width of marker parent rect
	RectTransform uiControl;
	
	// marker aligned along the scrub bar
	public RectTransform markerControl;

	// decay momentum module
	public MomentumValues.FloatDecay decayFloat;
	System.Collections.IEnumerator updateCoroutine;

	// store FOV here for when we pause and display to the ui
	float currentFOV;

	// input helper
	public InputHelperClass.MouseWrapperClass touchInput;

	// width enables some math to set marker.
	float markerParentWidth;
    #endregion
	// Use this for initialization
	public void OnEnable () {
		decayFloat=new MomentumValues.FloatDecay();
		// Stop the old decay coroutine so re-enabling does not leave two loops calling onChange.
		if(updateCoroutine!=null){
			StopCoroutine(updateCoroutine);
			}
		updateCoroutine=decayFloat.updateValues();
		StartCoroutine(updateCoroutine);
		// A new decay object is made on each enable; OnDisable removes this handler from it.
		decayFloat.onValueChange+= onChange;
		// Start from the handler's current FOV so drags are relative to the live camera.
		currentFOV=UnitySingleton<PauseCameraHandler>.Instance.getCurrentFOV();
		}
	
	// unsubscribe from decay value
	public void OnDisable(){
		decayFloat.onValueChange-=onChange;
		}
	
	void Start () {
		uiControl=GetComponent<RectTransform>();

		// mouse wrapper for testing touch controls
		if(Application.isEditor){
			// In the editor the mouse stands in for touch so drags can be tested.
			touchInput=new InputHelperClass.MouseWrapperClass();
			}
		else{
			touchInput=new InputHelperClass.TouchWrapperClass();
			}

		markerParentWidth=markerControl.parent.GetComponent<RectTransform>().rect.size.x;
		updateMarkers();
		}
	
	// note only accumulate data
	public void onChange(float var){
		// Decay values are deltas added to the FOV. The clamp keeps the result within 10 to 130.
		currentFOV+=var;
		// clamp within values
		currentFOV=Mathf.Clamp(currentFOV,minFOV,maxFOV);
		UnitySingleton<PauseCameraHandler>.Instance.OnSliderChangeFOV(currentFOV);
		updateMarkers();
		}

	// update marker location
	public void updateMarkers(){
		// The marker only moves while the game is fully paused, with time scale exactly zero.
		if( Time.timeScale == 0 ){

			// set marker position
			float xPos = (((currentFOV-minFOV)/(maxFOV-minFOV))-0.5f)*markerParentWidth;
			markerControl.localPosition = new Vector2( xPos , 0       );
			
			}
		}

	void Update () {
		touchInput.update();

		// The drag must begin inside this rect, be a single moving touch, and happen while paused.
		if( Time.timeScale == 0 && InputHelperClass.IsOverSwipeBounds(uiControl,(Vector2)touchInput.startPosition) &&
			touchInput.phase == TouchPhase.Moved && touchInput.touchCount==1){
			// pass the drag ratio to the decay value
			float ratioValue = (touchInput.deltaPosition.x)/uiControl.rect.width;
			decayFloat.setValue(ratioValue);
			}
		}
	}
}
