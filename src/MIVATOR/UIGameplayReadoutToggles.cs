/*
 * Once at Start, shows or hides three readout objects according to the active challenge type. The
 * timer is shown for Xtreme and Time, the tricks readout for Trick, and the Xtreme readout only
 * for Xtreme. Any other type, such as Reverse, hides all three.
 */
using TMPro;
using UnityEngine;
using UnityEngine.SceneManagement;


namespace MIVATOR
{
public class UIGameplayReadoutToggles : MonoBehaviour {

	public GameObject 		TimerObj;
	public GameObject 		TricksObj;	
	public GameObject 		XtremeObj;

	private StoryManagerCoreClasses.ChallengeParameters activeChallenge;

	void Start()
	{
		//set timer enabled
		activeChallenge = UnitySingleton<StoryManager>.Instance.getActiveChallenge();
		bool enabledToggle = false;

		if(activeChallenge.challengeType == StoryManagerCoreClasses.ChallengeTypes.Xtreme 
                        || activeChallenge.challengeType == StoryManagerCoreClasses.ChallengeTypes.Time)
		{
			enabledToggle = true;
		}
		TimerObj.SetActive(enabledToggle);

		//set tricks enabled
		enabledToggle = false;
		if(activeChallenge.challengeType == StoryManagerCoreClasses.ChallengeTypes.Trick )
		{
			enabledToggle = true;
		}
		TricksObj.SetActive(enabledToggle);

		//set xtreme enabled
		enabledToggle = false;
		if(activeChallenge.challengeType == StoryManagerCoreClasses.ChallengeTypes.Xtreme )
		{
			enabledToggle = true;
		}
		XtremeObj.SetActive(enabledToggle);
	}

}
}
