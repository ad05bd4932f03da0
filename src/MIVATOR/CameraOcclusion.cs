/*
 * Swaps swapInMaterial onto renderers that block the view from cameraNode to the tracked point,
 * and restores their own materials once they stop blocking. Each physics step first retries
 * finding the path and character singletons until both exist. It then casts a ray toward the path
 * position, or toward the ragdoll root during a crash, and collects the distinct occluders. It
 * swaps their materials and restores any remembered object that was not hit this time.
 */
using MIVATOR;
using System.Collections.Generic;
using UnityEngine;

namespace MIVATOR
{
	public class CameraOcclusion : MonoBehaviour
	{
		public Transform cameraNode;
		public LayerMask mask = 8;

		private Vector3                               target;
		private float                                 distance;
		private Vector3                               lookAtDirection;
		private RaycastHit[]                          hits;
		/// <summary>
		/// Maps objects now showing swapInMaterial to the material they had before.
		/// </summary>
		private Dictionary<GameObject, Material>      materialLookup = new Dictionary<GameObject, Material>();
		public  Material                              swapInMaterial;
		/// <summary>
		/// Distinct occluders found this step; cleared and rebuilt on each call.
		/// </summary>
		private List<GameObject>                      hitsGameObjects = new List<GameObject>();
		private PathComponent                         pathComponent;
		private CharacterLookup                       c;
		private Renderer                              rendererLookup;
		private bool                                  verifySetup;

		private void FixedUpdate()
		{
			if (verifySetup)
			{
				CheckOcclusion();
			}
			else
			{
				SetupLinks();
			}
		}

		private void CheckOcclusion()
		{
			if (! c.GetCrashState())
			{
				pathComponent.GetPosition (out target);
			}
			else
			{
				target = c.RagdollRootRider.transform.position;
			}
			
			lookAtDirection = target - cameraNode.transform.position;
			// The ray stops 0.5 short of the target, so a target 10 units away gets a 9.5-unit
			// cast.
			distance = lookAtDirection.magnitude - 0.5f;
			
			hitsGameObjects.Clear();

			// Only layers in mask are hit.
			foreach (RaycastHit hit in Physics.RaycastAll (cameraNode.transform.position, lookAtDirection.normalized, distance, mask))
			{
				GameObject overlappedGameObject = hit.transform.gameObject;
				
				// Objects carrying CameraOcclusionIgnore or no Renderer are skipped. Repeat hits on
				// one object count once.
				if (overlappedGameObject.GetComponent<CameraOcclusionIgnore>() == null && overlappedGameObject.GetComponent<Renderer>() != null && ! hitsGameObjects.Contains (overlappedGameObject))
				{
					hitsGameObjects .Add (overlappedGameObject);
				}
			}
			
			foreach (GameObject hitGameObject in hitsGameObjects)
			{
				Material originalMaterial;
				rendererLookup  = hitGameObject.GetComponent<Renderer>();  
				
				// The original is read and stored only on the first hit. Later steps would read
				// swapInMaterial, and reading a renderer's material makes a copy of it.
				if ( ! materialLookup.ContainsKey (hitGameObject))
				{
					originalMaterial    = rendererLookup.material;
					materialLookup.Add(hitGameObject, originalMaterial);
				}
				rendererLookup.material = swapInMaterial;
			}

			// Iterates over a copy of the keys because entries are removed inside the loop, which
			// a live key view would not allow.
			foreach(GameObject hitGameObject in new List<GameObject>(materialLookup.Keys))
			{
				if ( ! hitsGameObjects.Contains (hitGameObject) && materialLookup.ContainsKey (hitGameObject))
				{
					rendererLookup = hitGameObject.GetComponent<Renderer>();
					// Restores the remembered material and forgets the object, so a later hit
					// stores its original again.
					rendererLookup.material = materialLookup[hitGameObject];
					materialLookup.Remove (hitGameObject);
				}
			}
		}

		private void SetupLinks ()
		{
			// Starts true, and any failed lookup clears it, so FixedUpdate keeps retrying until
			// both links exist.
			verifySetup = true;
			
			// Get a ref to the PathComponent
			if (pathComponent == null)
			{
				try {pathComponent = UnitySingleton<PathComponent>.Instance;}
				catch (System.Exception e) {Debug.Log(e); verifySetup = false;}
			}
			
			// Get a Ref to the Character
			if (c == null)
			{
				try {c = UnitySingleton<CharacterLookup>.Instance;}
				catch (System.Exception e) {Debug.Log(e); verifySetup = false;}
			}

			// A lookup that finds no instance fails too.
			if (pathComponent == null || c == null) verifySetup = false;
		}
	}
}
