/*
 * Slows time once, the first time an object on the Bike layer enters this trigger.
 */
using UnityEngine;
using System.Collections;

namespace MIVATOR
{
public class TrailerSlowMotionTrigger : MonoBehaviour
{
	public bool isFresh = true;
	private string layerName = "Bike";
	// Use this for initialization
	void Start()
	{
		isFresh = true;
	}

	// Update is called once per frame
	void Update()
	{

	}

	IEnumerator slowMo(float t, float speed)
	{
		float timeStep = Time.fixedDeltaTime;
		Time.timeScale = speed;
		// fixedDeltaTime is scaled along with timeScale so physics keeps stepping at the same rate
		// in real time.
		Time.fixedDeltaTime = timeStep * speed;

		// WaitForSeconds counts scaled time. The 5 × 0.2 = 1 scaled second therefore lasts about 5
		// real seconds at a time scale of 0.2.
		yield return new WaitForSeconds(t * speed);

		Time.timeScale = 1f;
		Time.fixedDeltaTime = timeStep;

	}


	void OnTriggerEnter(Collider c)
	{
		if (isFresh && c.gameObject.layer == LayerMask.NameToLayer(layerName))
		{
			// Cleared before the coroutine starts so later entries do not restart the effect.
			isFresh = false;
			StartCoroutine(slowMo(5f, 0.2f));
        }
	}
}
}
