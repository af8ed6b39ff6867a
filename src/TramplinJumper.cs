/*
 * Activate destroys the bombs, then gives the platform an interpolated 100-mass Rigidbody and
 * launches it with an upward impulse of 500.
 */
using UnityEngine;

public class TramplinJumper : MonoBehaviour {

	public GameObject platform;
	public Transform expl_pivot_1;
	public Transform expl_pivot_2;

	public GameObject[] bombs;
	
	public void Activate() {

		for(int i=0;i<bombs.Length;i++) {
			Destroy(bombs[i]);
		}

		// AddComponent adds a new Rigidbody on each call.
		Rigidbody rb = platform.AddComponent<Rigidbody>();
		rb.mass = 100.0f;
		rb.interpolation = RigidbodyInterpolation.Interpolate;
		rb.AddForce(Vector3.up*500.0f, ForceMode.Impulse);

	}
}
