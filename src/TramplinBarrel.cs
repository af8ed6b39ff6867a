using UnityEngine;

public class TramplinBarrel : MonoBehaviour {

	public Transform plane;

	public bool is_anim;
	public GameObject barrel;

	public int max_angle = 20;
	public int anim_speed = 80;

	// Use this for initialization
	void Start () {
	
	}
	
	// Update is called once per frame
	void Update () {

		if(is_anim) {

		    // Tilts down until the x euler angle reaches 300 minus max_angle, 280 for the default
		    // 20, then stops updating for good.
		    if(plane.localRotation.eulerAngles.x > 300-max_angle)
            	plane.Rotate(-Vector3.right*anim_speed*Time.deltaTime);
			else {
				enabled = false;	
			}
		}
	}
}
