using UnityEngine;

public class WindowGUI : MonoBehaviour
{
	public static WindowGUI current;
	public WindowGUI back;
	//
	// Hides the current window and shows this one; is_remember_back keeps the hidden one to go back to.
	public void Show (bool is_remember_back)
	{
		if (current != null)
			current.gameObject.SetActive(false);
		back = is_remember_back ? current : null;
		current = this;
		gameObject.SetActive(true);
	}
}
