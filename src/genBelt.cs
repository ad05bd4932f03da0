/*
 * Builds a belt by spawning copies of link along the belt curve. Each copy gets its own
 * CurveAnimator with the same speed, offset by spacing times its index.
 */
using UnityEngine;
using Teldalix.SuperSplines;
using Teldalix.SuperSplines.Animators;

public class genBelt:MonoBehaviour
{
	public GameObject link;
	public OrientedCurve belt;
	private CurveAnimator anicuv;

	public float spacing = 0.17f;
	public float speed = -4f;
	public float scale_x = 0.07f;
	public float scale_y = 0.4f;
	public float scale_z = 0.05f;

	void Start()
	{
		// Example: a length of 1.0 with spacing 0.17 gives 5 + 1 = 6 links.
		int numberOfLinks = (int)( belt.Length / spacing ) + 1;

		for( int i = 0; i < numberOfLinks; i++ )
		{
			GameObject copy = Instantiate( link, new Vector3( 0f, 0f, 0f ), Quaternion.identity );

			Vector3 scale = new Vector3(scale_x, scale_y, scale_z);
			copy.transform.localScale = scale;

			anicuv = (CurveAnimator)copy.GetComponent( typeof( CurveAnimator ) );
			anicuv.Speed = speed;
			anicuv.Offset = spacing * i;
			anicuv.Curve = belt;
		}
	}

	void Update() { }
}
