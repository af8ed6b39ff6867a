/*
 * Activate blows up the jump ramp in one of two ways, spawning an explosion, playing a sound and
 * destroying the listed objects.
 */
using UnityEngine;

public class TramplinCircle : MonoBehaviour {

	public Transform platfrom_rotate;
	public GameObject[] objects_for_destroy;

	public Transform expl_point;

	private float cur_time;
	
	
	public int tramplin_type = 1;
	
	
	private float anim_delay = 0.05f;


	public void Activate() {

		// Type 1 enables Update to animate the platform. Type 2 snaps the platform to a fixed
		// angle.
		if(tramplin_type==1) {
			CarController.I.ShowExplosion(ObjectPullType.Expl_Plus_Big, expl_point.position, Quaternion.Euler(0,100,0));
			SoundScript.PlaySound (SoundScript.Explosion);
			enabled = true;
			for(int i=0;i<objects_for_destroy.Length;i++) {
				Destroy(objects_for_destroy[i]);
			}
			
		}
		else if(tramplin_type==2) {
			
			platfrom_rotate.rotation = Quaternion.Euler(-133.6f, 0, 0);
			CarController.I.ShowExplosion(ObjectPullType.Expl_Plus_Big, expl_point.position, Quaternion.Euler(0,100,0));
			SoundScript.PlaySound (SoundScript.Explosion);
			for(int i=0;i<objects_for_destroy.Length;i++) {
				Destroy(objects_for_destroy[i]);
			}
			
		}
	}


	// Update is called once per frame
	void Update () {

		if(platfrom_rotate!=null  && cur_time > anim_delay) {
		
			// The Lerp factor clamps at 1, so the angle reaches 105° near 0.38 s. At cur_time 0.2
			// the factor is 0.45, giving 47.25°.
			platfrom_rotate.rotation = Quaternion.Euler( Mathf.Lerp(0.0f, 105, (cur_time - anim_delay)*3) , 0, 0);
		}

		cur_time += Time.deltaTime;


		// After 2 s, Update stops running until the component is re-enabled.
		if(cur_time>2.0f)
			enabled = false;
	}
}
