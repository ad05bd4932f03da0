/*
 * Holds camera settings for stretches of a spline attached to the same object. Each entry covers a
 * spline parameter span from its in value to its out value, and lookup returns the first entry
 * whose span contains a parameter. Awake places invisible cubes on the Ground layer at both spline
 * ends. Gizmos draw each span with its endpoints and the facing of the entry's reference object.
 */
using UnityEngine;
using System;
using System.Collections.Generic;
using System.Linq;

namespace MIVATOR {
	public class CameraDirector : MonoBehaviour {
		/// <summary>
		/// Starts with one default entry, so a new component already has a span to edit.
		/// </summary>
		public List<CameraMan.CameraDirectorCollection> CameraVarsCollection = new List<CameraMan.CameraDirectorCollection> ()
		{
			new CameraMan.CameraDirectorCollection ()
		};

		/// <summary>
		/// Returns null when the list is empty or no span matches.
		/// </summary>
		public CameraMan.CameraDirectorCollection getCameraVarsCollectionForParameter (float p) {
			if (CameraVarsCollection.Count == 0) {
				return null;
			}

			for (int i = 0; i < CameraVarsCollection.Count; i++) {
				var range = new List<float> ();
				range.Add (CameraVarsCollection [i].inParameter);
				range.Add (CameraVarsCollection [i].outParameter);
				// Sorting the two ends makes a span work whichever end is larger; for example, in
				// 0.6 and out 0.4 still matches p 0.5. Both ends are inclusive, and the first
				// match in list order wins.
				range.Sort ();
				if (p >= range [0] && p <= range [1]) {
					return CameraVarsCollection [i];
				}
			}
			return null;
		}
		public void sortListData () {
			// Sorting by inParameter ascending makes first-match lookups favor the span that
			// starts earliest.
			CameraVarsCollection.Sort ((x, y) => x.inParameter.CompareTo (y.inParameter));
			foreach (CameraMan.CameraDirectorCollection playerCam in CameraVarsCollection) {
				Debug.Log (playerCam.description + ",  " + playerCam.inParameter);
			}
		}

		public void Awake () {
			GameObject startCollider = createBoxCollider ();
			startCollider.name = "StartCollider";
			// The spline component must be on this object, or GetComponent returns null and this
			// call throws.
			startCollider.transform.position = GetComponent<Teldalix.SuperSplines.Spline> ().GetPosition (0);

			GameObject endCollider = createBoxCollider ();
			endCollider.name = "EndCollider";
			endCollider.transform.position = GetComponent<Teldalix.SuperSplines.Spline> ().GetPosition (1);
		}
		public GameObject createBoxCollider () {
			// A primitive cube comes with a BoxCollider, so hiding only the renderer leaves an
			// invisible 1×300×1 collider.
			GameObject colliderGo = GameObject.CreatePrimitive (PrimitiveType.Cube);
			colliderGo.GetComponent<MeshRenderer> ().enabled = false;
			colliderGo.layer = LayerMask.NameToLayer ("Ground");
			colliderGo.transform.localScale = new Vector3 (1f, 300f, 1f);
			return colliderGo;
		}

		public void OnDrawGizmos () {
			if (CameraVarsCollection.Count > 0) {
				for (int i = 0; i < CameraVarsCollection.Count; i++) {
					Vector3 inPos = GetComponent<Teldalix.SuperSplines.Spline> ().GetPosition (CameraVarsCollection [i].inParameter);
					Vector3 outPos = GetComponent<Teldalix.SuperSplines.Spline> ().GetPosition (CameraVarsCollection [i].outParameter);
					Gizmos.color = new Color (100 / 255f, 149 / 255f, 237 / 255f, 0.75f); // cornflower blue from web
					Gizmos.DrawSphere (inPos, 0.5f);
					Gizmos.color = new Color (250 / 255f, 128 / 255f, 114 / 255f, 0.75f); // salmon from web
					Gizmos.DrawSphere (outPos, 0.5f);
					Gizmos.color = new Color (1f, 1f, 1f, 0.75f);
					Gizmos.DrawLine (inPos, outPos);
					// The arrow is drawn only when a reference object is assigned; it points three
					// units along that object's forward axis.
					GameObject arrow = CameraVarsCollection [i].cameraVars.TransformReferenceObject;
					if (arrow != null)
						DrawArrow.ForGizmo (arrow.transform.position, arrow.transform.forward * 3f, Color.white, 0.5f, 30f);
				}
			}
		}
	}
}
