/*
 * Each frame, scales a character card by its horizontal distance from centerObject and shrinks its
 * layout width to match. Cards away from the center therefore look smaller.
 */
namespace MIVATOR
{
using UnityEngine;

using UnityEngine.UI;





public class UI_CharacterSelectCardScaling : MonoBehaviour {

	public RectTransform viewport;
	public RectTransform centerObject;

	public RectTransform childCard;


	


	float distance;
	float scale;

	float preferedWidth;
	float width;



	// Use this for initialization
	void Start () {


		// The starting preferred width is kept as the base so the per-frame scaling does not
		// compound.
		preferedWidth = GetComponent<LayoutElement>().preferredWidth;
		width = GetComponent<RectTransform>().rect.width;
		


	}
	
	// Update is called once per frame
	void Update () {

		distance = Mathf.Abs(centerObject.transform.position.x - transform.position.x);
		distance = Mathf.Clamp(distance, 0, 200);

		// Distance is clamped to the 0–200 input range given to Remap, whose output ends are 1 and
		// 0.5.
		scale = distance.Remap(0f, 200f, 1f, 0.5f);

		childCard.localScale = new Vector3(scale, scale, scale);
		GetComponent<LayoutElement>().preferredWidth = preferedWidth * scale;

		
	}
}

}
