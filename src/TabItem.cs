/*
 * A component whose only content is a public integer id.
 */
using UnityEngine;

public class TabItem : MonoBehaviour {
	
	public int id;
}
