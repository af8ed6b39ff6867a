using UnityEngine;

public class ShopItem : MonoBehaviour
{
	public string id;
	public bool is_decal;
	public int max_lvl = 1;
	//
	// The level bought is kept per car in the secure prefs.
	public void Buy (int lvl, int car)
	{
		Main.SET_SecurePlayersPrefs(id + "_" + car, lvl);
	}
	//
	public int MaxLvl ()
	{
		return max_lvl;
	}
}
