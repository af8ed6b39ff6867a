/*
 * On enable, sets the background's x scale to the text length times scale_multiplier. For example,
 * 5 characters at 0.2 give 1.0.
 */
using UnityEngine;

public class TextScaler : MonoBehaviour {
	
	private TextMesh tm;
	public Transform bg_for_scale;
	public float scale_multiplier;

	void OnEnable() {
		tm = gameObject.GetComponent<TextMesh>();
		if(tm!=null && bg_for_scale!=null) {
			Vector3 scale = bg_for_scale.localScale;
			scale.x = tm.text.Length * scale_multiplier;
			bg_for_scale.localScale = scale;
		}
	}
}
