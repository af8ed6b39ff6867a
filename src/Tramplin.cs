/*
 * StartCrush acts only while the plane is still kinematic. It releases the plane and the listed
 * bodies to physics, pushes them away from this object, enables the destructor, plays a crack
 * sound and activates an object.
 */
using UnityEngine;

public class Tramplin : MonoBehaviour {
	
	public Rigidbody plane;
	public Rigidbody[] for_destroy;

	public objDestructor palki_destructor;

	public GameObject for_activate;


	public void StartCrush() {

		// Setting isKinematic false inside the block makes later calls do nothing.
		if(plane.isKinematic){
			plane.isKinematic = false;
			palki_destructor.enabled = true;
			for(int i = 0; i < for_destroy.Length; i++){
				for_destroy[i].isKinematic = false;
				for_destroy[i].AddExplosionForce(100.0f, transform.position, 100.0f);
			}
			SoundScript.PlaySound(SoundScript.WoodCrack);
			for_activate.SetActive(true);
		}
	}
}
