using UnityEngine;

public class objDestructor : MonoBehaviour
{
	public float delay = 3.0f;
	private float timer;
	//
	// Enabled from outside; removes its object once the delay has passed.
	void Update ()
	{
		timer += Time.deltaTime;
		if (timer > delay)
			Destroy(gameObject);
	}
}
