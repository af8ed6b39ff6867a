using UnityEngine;

public class CarController : MonoBehaviour
{
	public static CarController I;
	public GameObject[] pull_expl_plus_big;
	//
	void Awake ()
	{
		I = this;
	}
	//
	// Takes a free (inactive) pooled object of the type, places and activates it.
	public void ShowExplosion (ObjectPullType type, Vector3 position, Quaternion rotation)
	{
		foreach (GameObject go in pull_expl_plus_big)
		{
			if (!go.activeSelf)
			{
				go.transform.position = position;
				go.transform.rotation = rotation;
				go.SetActive(true);
				return;
			}
		}
		Main.DebugLogError("ShowExplosion: no free object of " + type);
	}
}
