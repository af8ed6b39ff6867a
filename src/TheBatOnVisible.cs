/*
 * Whenever the renderer becomes visible, enables the animator and collider and starts IDLE at a
 * random point.
 */
using UnityEngine;

public class TheBatOnVisible : MonoBehaviour {
	public Animator anim;
	public BoxCollider col;

	void OnBecameVisible(){

		anim.enabled = true;
		col.enabled = true;
		anim.Play("IDLE", -1, Random.Range(0.0f, 0.75f));
	}
}
