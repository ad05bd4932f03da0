using UnityEngine;

public class disappearOnTrigger:MonoBehaviour
{

	public float reappear_x; //location of next platform
	public float reappear_y;
	public float reappear_z;
	public Rigidbody rb;
	public GameObject disappear;
	public GameObject reappear;
	Vector3 translatePos;

	void Start()
	{
		rb = GetComponent<Rigidbody>();
		translatePos = reappear.transform.position - disappear.transform.position; // offset from the disappearing platform to the reappearing one
	}

	void OnTriggerEnter( Collider other )
	{
		// The match is by name, so any object named like disappear triggers the move.
		if( other.gameObject.name == disappear.gameObject.name )
		{
			// Kinematic bodies shift by the offset fixed in Start. Other bodies jump to reappear's
			// current position.
			if( rb.isKinematic )
			{
				transform.Translate( translatePos, Space.World );
			}
			else
			{
				print( translatePos );
				rb.MovePosition( reappear.transform.position ); // moves platform up
			}
		}
	}

	void Update() { }
}
