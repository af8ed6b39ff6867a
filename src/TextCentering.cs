/*
 * Moves the icon's x just past the left or right edge of this object's text bounds, spaced by
 * icon_offset, on enable or from the context menu.
 */
using UnityEngine;

public class TextCentering : MonoBehaviour {
	private TextMesh tm;
	public Transform icon;
	public enum IconAlign {
		Left, Right
	}
	
	public float icon_offset;
	public IconAlign icon_align;

	
	void OnEnable() {
		Centering();
	}

	[ContextMenu ("Centering")]
	public void Centering() {
		tm = gameObject.GetComponent<TextMesh>();
		if(tm!=null && icon!=null) {
			Vector3 pos = icon.position;
			// Only x changes, so the icon keeps its y and z.
			if(icon_align==IconAlign.Left) 
				pos.x = tm.GetComponent<Renderer>().bounds.min.x - icon_offset;
			else 
				pos.x = tm.GetComponent<Renderer>().bounds.max.x + icon_offset;

			icon.position = pos;
		}
	}
}
