using BeautifyEffect;
using UnityEngine;
using UnityEngine.SceneManagement;
using UnityEngine.UI;

namespace MIVATOR {
	public class LooksSetTextureLUT : MonoBehaviour { // Use on image. Click it and the LUT is set to beautify "beautify.lutTexture".
		public RenderTexture sourceRT;
		public Texture2D LookupTexture;
		public BeautifyEffect.Beautify lutImageEffect;
		public BeautifyEffect.BeautifyProfile imageEffectProfile;
		public RawImage rImage;
		private Material material;
		public void Start () {
			Button button = GetComponent<Button> ();
			// Clears listeners set in the inspector, so a click runs onClick exactly once.
			button.onClick.RemoveAllListeners ();
			button.onClick.AddListener (() => onClick ());
			material = new Material (Shader.Find ("Amplify Color/Preview"));
			material.hideFlags = HideFlags.HideAndDontSave;

			// The preview material shows the LUT on the RawImage; the same texture goes to
			// Beautify on click.
			material.SetTexture ("_RgbTex", LookupTexture);
			rImage.material = material;
			material.SetTexture ("_LUT", LookupTexture);
		}
		public void OnDestroy () {
			// HideAndDontSave keeps the material past a scene change, so it goes with its button.
			Destroy (material);
		}
		public void onClick () {
			Debug.Log ("Setting LUT");
			// This sets the shared Beautify instance, not the lutImageEffect field.
			Beautify.instance.lutTexture = LookupTexture;
		}
	}
}
