/*
 * Toggles a slow-motion flag when the button is clicked, tints the button's image to show the
 * flag, and sends each new value to the PauseCameraHandler singleton; the flag starts off in
 * Awake.
 */
using UnityEngine;
using UnityEngine.UI;

// This is a simple toggle for the camera slow mo option

namespace MIVATOR {
public class PauseCameraSlowMoToggle : MonoBehaviour {
	public Color enabledColor;
	public Color disabledColor;
	public bool currentState;
	Image image;
	
	void Awake() {
		Button button = GetComponent<Button>();
		button.onClick.RemoveAllListeners();
		button.onClick.AddListener(onClick);
		image = GetComponent<Image>();
		setState(false);
		}
	
	public void OnEnable(){
		// Each re-enable resets slow motion to off, even if it was on when the object was
		// disabled.
		setState(false);
		}
	
	public void setColors(){
		image.color = currentState == false ? disabledColor : enabledColor;
		}
	
	public void setState(bool stateVar){
		currentState = stateVar;
		setColors();
		UnitySingleton<PauseCameraHandler>.Instance.setSlowMotion(currentState);
		}
	
	public void onClick(){
		setState(!currentState);
		}
	}
}
