using UnityEngine;
using UnityEngine.UI;

// Plays back a clip around the current time for a gif recording

namespace MIVATOR {
/// <summary>
/// Works out a five second window around the current time and asks the pause camera to play it back
/// for a GIF.
/// </summary>
public class PauseCameraTakeGIf : MonoBehaviour {
	#region Inspector
	public Button button;
    #endregion

	#region Control Access

	// Use this for initialization
	void Start () {
		button.onClick.RemoveAllListeners();
		button.onClick.AddListener(onClick);
		}
	
	// callback
	public void onClick(){
		var player = UnitySingleton<PlayerObserver>.Instance;

		// variables
		float playerTime = player.getAltTime();
		float lapTime = player.getMaxTime();
		float gifRecordingDuration = 5f;
		float playbackRate = 1;

		float gifRecordingTimeMin=playerTime;
		float gifRecordingTimeMax=playerTime;

		// Step 1
		gifRecordingTimeMin = Mathf.Max( 0, playerTime - gifRecordingDuration/2f);
		// Clamp the window to the lap. At time 1 on a 60 second lap this gives 0 to 3.5 instead of
		// -1.5 to 3.5.
		gifRecordingTimeMax = Mathf.Min(lapTime, playerTime + gifRecordingDuration/2f);

		// Step 2 
		float gifRecordingTimeLength = gifRecordingTimeMax-gifRecordingTimeMin;

		// Give any lost length to the other side. For 0 to 3.5 the 1.5 shortfall moves max to 5.
		// Near the lap end, min moves back instead.
		if( gifRecordingTimeLength < gifRecordingDuration ){
			// Time to redo the calculation for min and max
			float difference = gifRecordingDuration - gifRecordingTimeLength;

			// ensure it's within the bounds of min and max
			gifRecordingTimeMax = Mathf.Min(lapTime, gifRecordingTimeMax + difference);

			// recalculate
			gifRecordingTimeLength = gifRecordingTimeMax - gifRecordingTimeMin;
			difference = gifRecordingDuration - gifRecordingTimeLength;

			if( gifRecordingTimeLength < gifRecordingDuration ){
				// If both clamps apply, as on a lap under five seconds, the window is the whole
				// lap.
				gifRecordingTimeMin = Mathf.Max(0, gifRecordingTimeMin - difference);
				}
			}

		// playback recording
		UnitySingleton<PauseCameraHandler>.Instance.playbackForGifRecording( playerTime, gifRecordingTimeMin, gifRecordingTimeMax, playbackRate);
		}
	
	// Update is called once per frame
	void Update () {
		
		}
	#endregion
	}
}
