using UnityEngine;

public class TheBat : MonoBehaviour {
	
	public Transform trans;
	public Animator anim;

	private float timer;

	// Use this for initialization
	void Start () {

		if(anim!=null)
			anim.CrossFade("FLY", 0.2f);

	}
	
	// Update is called once per frame
	void Update () {

		// Flies upward at 3 units per second and turns itself off after 7 seconds, about 21 units.
		if(timer>7.0f) {
			gameObject.SetActive(false);
			enabled = false;
			return;
		}
		trans.Translate(Vector3.up * 3.0f * Time.deltaTime);
		timer += Time.deltaTime;
	}
}
