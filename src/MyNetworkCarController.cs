/*
 * Every player car adds itself to the shared all_players list in Start and drops out in OnDestroy.
 * LoadLevel asks the network manager for the scene "Level_" plus the id; for example, 3 gives
 * Level_3.
 */
using UnityEngine;
using UnityEngine.Networking;
using System.Collections.Generic;

public class MyNetworkCarController : NetworkBehaviour
{
	public static List<MyNetworkCarController> all_players = new List<MyNetworkCarController>();
	//
	void Start ()
	{
		all_players.Add(this);
	}
	//
	void OnDestroy ()
	{
		all_players.Remove(this);
	}
	//
	// The host starts the level for both players.
	public void LoadLevel (short lvl_id)
	{
		Main.DebugLog("LoadLevel: " + lvl_id);
		MyNetworkManager.I.ServerChangeScene("Level_" + lvl_id);
	}
}
