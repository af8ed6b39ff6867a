using UnityEngine;
using System.Collections.Generic;

public class BridgePHP : MonoBehaviour
{
	public static BridgePHP I;
	public static SN_PLATFORM sn = SN_PLATFORM.STORES;
	public static string save_json = string.Empty;
	public static Dictionary<string, int> save_keys_and_values = new Dictionary<string, int>();
	//
	void Awake ()
	{
		I = this;
	}
	//
	public void StartUser (WWW_MODE mode)
	{
		save_json = Menu.I.GETSaves();
		if (sn == SN_PLATFORM.PC_STEAM)
		{
			if (SteamStatsAndAchievements.I != null)
			{
				SteamStatsAndAchievements.I.Save();
				SteamStatsAndAchievements.I.SetStats();
			}
		}
		else
		{
			// The game's web server is not part of this project: the save is only logged.
			Main.DebugLog("StartUser " + mode + ": " + save_json);
		}
	}
}
