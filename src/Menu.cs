/*
 * Menu is the singleton other scripts reach through Menu.I. It holds the achievements, donate
 * items and windows, and keeps coins in the secure prefs. GETSaves writes coins and each
 * achievement's count and status under keys built from the achievement's id. SETSaves reads the
 * same keys from BridgePHP.save_keys_and_values, so the two key schemes must stay in step. A key
 * that is absent leaves its value as it was.
 */
using UnityEngine;
using System.Collections.Generic;

public class Menu : MonoBehaviour
{
	public static Menu I;
	public static bool is_starter_pack, is_starter_pack_show_popup, is_special_pack_2, is_special_pack_2_show_popup;
	public static bool is_music = true, is_sound = true;
	//
	public GameObject multiplayer_create_butt, multiplayer_connect_butt, multiplayer_disconnect_but;
	public GameObject multiplayer_screen_1, multiplayer_screen_levels;
	public Achievement[] achievements;
	public DonateItem[] donate_items;
	public ShopItem[] shop_items, decals_items;
	public WindowGUI w_garage, w_starter_pack, w_special_pack_2, w_halloween_pack, w_restore_ok, w_restore_fail;
	//
	void Awake ()
	{
		I = this;
	}
	//
	public void AddCoins (int count, string reason, string item)
	{
		Main.SET_SecurePlayersPrefs("coins", Main.GET_SecurePlayersPrefs("coins") + count);
		Main.DebugLog("AddCoins: " + count + ", " + reason + ", " + item);
	}
	//
	// A donate item hides once its pack is bought (d2 .. d8).
	public void CheckDonateItems ()
	{
		// For id "donate_pack_3" the key is "d3". An item stays shown while its key reads 0, which
		// is also what an unset key gives.
		foreach (DonateItem i in donate_items)
			i.gameObject.SetActive(Main.GET_SecurePlayersPrefs(i.id.Replace("donate_pack_", "d")) == 0);
	}
	//
	public void ShowRestorePurchasesWindow (bool is_restored)
	{
		(is_restored ? w_restore_ok : w_restore_fail).Show(true);
	}
	//
	public void GoToBackWindow ()
	{
		if (WindowGUI.current != null && WindowGUI.current.back != null)
			WindowGUI.current.back.Show(false);
	}
	//
	// Coins, and per achievement "a<id>c" its count and "a<id>s" its status.
	public string GETSaves ()
	{
		Dictionary<string, int> saves = new Dictionary<string, int>();
		saves["coins"] = Main.GET_SecurePlayersPrefs("coins");
		foreach (Achievement a in achievements)
		{
			saves["a" + (int)a.id + "c"] = a.count;
			saves["a" + (int)a.id + "s"] = a.status ? 1 : 0;
		}
		return JsonFx.Json.JsonWriter.Serialize(saves);
	}
	//
	// Applies BridgePHP.save_keys_and_values.
	public void SETSaves (bool is_from_file)
	{
		Dictionary<string, int> saves = BridgePHP.save_keys_and_values;
		int value;
		if (saves.TryGetValue("coins", out value))
			Main.SET_SecurePlayersPrefs("coins", value);
		foreach (Achievement a in achievements)
		{
			if (saves.TryGetValue("a" + (int)a.id + "c", out value))
				a.count = value;
			if (saves.TryGetValue("a" + (int)a.id + "s", out value))
				a.status = value == 1;
		}
	}
	//
	public static void LoadMusicPrefs ()
	{
		// Both default to 1, so music and sound start on until they are set otherwise.
		is_music = PlayerPrefs.GetInt("music", 1) == 1;
		is_sound = PlayerPrefs.GetInt("sound", 1) == 1;
	}
}
