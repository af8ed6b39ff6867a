/*
 * Links game progress to Steam stats, achievements and four leaderboards, and reads and writes a
 * local save file. Start runs only when Steam is initialized: it publishes the instance through I,
 * registers the callbacks and call results, looks up the leaderboards, requests the current stats
 * and then loads the save. When the stats arrive, achievements earned locally but not yet unlocked
 * on Steam are unlocked. SetStats pushes four counters both as stats and as leaderboard scores. If
 * Steam rejects stored values, the achievement sync runs again.
 */
using UnityEngine;
using System.Collections.Generic;

using Steamworks;
using System.IO;


public class SteamStatsAndAchievements : MonoBehaviour {
	/// <summary>
	/// Assigned only in Start and only after Steam has initialized, so it stays null when Steam is
	/// unavailable.
	/// </summary>
	public static SteamStatsAndAchievements I;


	/// <summary>
	/// A relative path shared by Save and Load, resolved against the process working directory.
	/// </summary>
	private string file_name = "profile.sav";

	private CGameID m_GameID;
	private SteamLeaderboard_t leaderboard_grand_total;
	private SteamLeaderboard_t leaderboard_zombies_killed;
	private SteamLeaderboard_t leaderboard_birds_killed;
	private SteamLeaderboard_t leaderboard_flips;

	SteamLeaderboardEntries_t m_SteamLeaderboardEntries;
	/// <summary>
	/// Kept in fields so the created handlers stay referenced for the component's lifetime.
	/// </summary>
	protected Callback<UserStatsReceived_t> m_UserStatsReceived = null;
	protected Callback<UserStatsStored_t> m_UserStatsStored = null;
	protected Callback<UserAchievementStored_t> m_UserAchievementStored = null;

	/// <summary>
	/// One call-result object serves all four leaderboard lookups and all four uploads.
	/// </summary>
	CallResult< LeaderboardFindResult_t > OnLeaderboardFindResultCallResult;
	CallResult< LeaderboardScoreUploaded_t > OnLeaderboardScoreUploadedCallResult;


	private void Start() {

		if (!SteamManager.Initialized) {
			return;
		}
		I = this;

		//Cache the GameID for use in the Callbacks
		m_GameID = new CGameID(SteamUtils.GetAppID());
		
		m_UserStatsReceived = Callback<UserStatsReceived_t>.Create(OnUserStatsReceived);

		OnLeaderboardScoreUploadedCallResult = CallResult<LeaderboardScoreUploaded_t>.Create(OnLeaderboardScoreUploaded);
		OnLeaderboardFindResultCallResult = CallResult<LeaderboardFindResult_t>.Create(OnLeaderboardFindResult);
		
		m_UserStatsStored = Callback<UserStatsStored_t>.Create(OnUserStatsStored);
		m_UserAchievementStored = Callback<UserAchievementStored_t>.Create(OnAchievementStored);
		

		// The handles are built straight from fixed numeric ids. The lookup results in
		// OnLeaderboardFindResult are only logged and are never stored here.
		leaderboard_grand_total = new SteamLeaderboard_t(2330240);//E_GRAND_TOTAL
		leaderboard_zombies_killed = new SteamLeaderboard_t(2330345);//E_ZOMBIES_KILLED
		leaderboard_birds_killed = new SteamLeaderboard_t(2330347);//E_BIRDS_KILLED
		leaderboard_flips = new SteamLeaderboard_t(2330349);//FLIPS


		InitLeaderboards();

		// The reply comes back through OnUserStatsReceived.
		SteamUserStats.RequestCurrentStats();

		Load();
	}

	/// <summary>
	/// The enum name is used as the Steam achievement name. WIN_GHOST is never sent, and this
	/// method does not call StoreStats.
	/// </summary>
	public void UnlockAchievement(AchivType achieve_type) { 
		if (!SteamManager.Initialized) {
			return;
		}
		
		if(achieve_type!=AchivType.WIN_GHOST) {
			SteamUserStats.SetAchievement(achieve_type.ToString());
			Main.DebugLog("UnlockAchievement: "+achieve_type.ToString());
		} 
	}

	//-----------------------------------------------------------------------------
	// Purpose: Find or create all leaderboards
	//-----------------------------------------------------------------------------
	void InitLeaderboards() {             

		if (!SteamManager.Initialized) {
			return;
		}

		FindLeaderboard("Grand total");
		FindLeaderboard("Zombies killed");
		FindLeaderboard("Birds killed");
		FindLeaderboard("Flips");
	}

	void FindLeaderboard(string leaderboard_name) {

		if (!SteamManager.Initialized) {
			return;
		}

		// A board that is created here sorts ascending and shows plain numbers.
		SteamAPICall_t hSteamAPICall = SteamUserStats.FindOrCreateLeaderboard(
			leaderboard_name,
			ELeaderboardSortMethod.k_ELeaderboardSortMethodAscending,
			ELeaderboardDisplayType.k_ELeaderboardDisplayTypeNumeric
			);
		OnLeaderboardFindResultCallResult.Set(hSteamAPICall);
	}

	public void SetStats() {

		if (!SteamManager.Initialized) {
			return;
		}

		int grand_total 		= Level.GrandTotalPoints(true);
		int zombies_killed 	= Achievement.GetCount(AchivType.KILL_MANY_ZOMBIE_SIMPLE);
		int birds_killed 		= Achievement.GetCount(AchivType.KILL_MANY_BIRDS);
		int flips 			= Achievement.GetCount(AchivType.FLIP_IN_LOCATION); 
		
		// The stats are set and uploaded only when all four values are under their limits. For
		// example, a grand_total of 15000 alone blocks every stat and every upload.
		if(grand_total<15000 && zombies_killed<100000 && birds_killed<1000 && flips<1000) {
			SteamUserStats.SetStat("grand_total", grand_total);
			SteamUserStats.SetStat("zombies_killed", zombies_killed);
			SteamUserStats.SetStat("birds_killed", birds_killed);
			SteamUserStats.SetStat("flips", flips);
			SteamUserStats.StoreStats();


			UploadScore(leaderboard_grand_total, grand_total);
			UploadScore(leaderboard_zombies_killed, zombies_killed);
			UploadScore(leaderboard_birds_killed, birds_killed);
			UploadScore(leaderboard_flips, flips);
		}

	}

	void UploadScore(SteamLeaderboard_t leaderboard, int score) {
		// ForceUpdate replaces the stored score even when the new score is lower.
		SteamAPICall_t hLeaderboard = SteamUserStats.UploadLeaderboardScore(leaderboard, ELeaderboardUploadScoreMethod.k_ELeaderboardUploadScoreMethodForceUpdate, score, null, 0);
		OnLeaderboardScoreUploadedCallResult.Set(hLeaderboard);
	}


	private void OnUserStatsReceived(UserStatsReceived_t pCallback) {
		
		if (!SteamManager.Initialized) {
			return;
		}

		// This ignores stats callbacks that belong to other app ids.
		if ((ulong)m_GameID == pCallback.m_nGameID) {
			if (pCallback.m_eResult == EResult.k_EResultOK) {
				Main.DebugLog("Received stats and achievements from Steam\n");
				foreach(Achievement a in Menu.I.achievements) {
					bool ret = false;
					bool bSuccess = SteamUserStats.GetAchievement(a.id.ToString(), out ret);

					if (bSuccess) {
						// An achievement marked earned locally but reported as locked by Steam is
						// unlocked now. Achievements unlocked on Steam but not locally are left
						// alone.
						if(a.status && !ret)
						{
							UnlockAchievement(a.id);
						}
					}
					else {

						// This is reached when Steam cannot read the achievement under that name.
						Debug.LogWarning("SteamUserStats.GetAchievement failed" + " for Achievement " + a.id + "\nIs it registered in the Steam Partner site?");
					}
				}
			}
			else {
				Main.DebugLog("RequestStats - failed, " + pCallback.m_eResult);
			}
		}
	}
	
	private void OnAchievementStored(UserAchievementStored_t pCallback) {
		
		if ((ulong)m_GameID == pCallback.m_nGameID) {
			// A max progress of 0 is reported as a full unlock. Anything else is logged as a
			// progress update.
			if (pCallback.m_nMaxProgress == 0) {
				Main.DebugLog("Achievement '" + pCallback.m_rgchAchievementName + "' unlocked!");
			}
			else {
				Main.DebugLog("Achievement '" + pCallback.m_rgchAchievementName + "' progress callback, (" + pCallback.m_nCurProgress + "," + pCallback.m_nMaxProgress + ")");
			}
		}
	}
	
	private void OnUserStatsStored(UserStatsStored_t pCallback) {
		
		if ((ulong)m_GameID == pCallback.m_nGameID) {
			if (pCallback.m_eResult == EResult.k_EResultOK) {
				Main.DebugLog("StoreStats - success");
			}
			else if (pCallback.m_eResult == EResult.k_EResultInvalidParam) {
				Main.DebugLog("StoreStats - some failed to validate");

				// One or more stats we set broke a constraint. They've been reverted,
				// and we should re-iterate the values now to keep in sync.
				UserStatsReceived_t callback = new UserStatsReceived_t();
				// The OK result and our own game id let the made-up callback pass both checks in
				// OnUserStatsReceived.
				callback.m_eResult = EResult.k_EResultOK;
				callback.m_nGameID = (ulong)m_GameID;
				OnUserStatsReceived(callback);
			}
			else {
				Main.DebugLog("StoreStats - failed, " + pCallback.m_eResult);
			}
		}
	}
	
	/// <summary>
	/// Only logs the lookup. The returned handle is not kept.
	/// </summary>
	private void OnLeaderboardFindResult(LeaderboardFindResult_t pCallback, bool bIOFailure) {

		Main.DebugLog("[" + LeaderboardFindResult_t.k_iCallback + " - LeaderboardFindResult] - " + pCallback.m_hSteamLeaderboard
			+ " -- " + pCallback.m_bLeaderboardFound);
	}

	private void OnLeaderboardScoreUploaded(LeaderboardScoreUploaded_t pCallback, bool bIOFailure) {
		
		Main.DebugLog("[" + LeaderboardScoreUploaded_t.k_iCallback + " - LeaderboardScoreUploaded] - " + pCallback.m_bSuccess
			+ " -- " + pCallback.m_hSteamLeaderboard
			+ " -- " + pCallback.m_nScore
			+ " -- " + pCallback.m_bScoreChanged
			+ " -- " + pCallback.m_nGlobalRankNew
			+ " -- " + pCallback.m_nGlobalRankPrevious);
	}

	public void Save(){
		// CreateText creates the file or overwrites it with the string from Menu.GETSaves.
		using (StreamWriter wr = File.CreateText(file_name)) 
        {
            wr.WriteLine(Menu.I.GETSaves());
            wr.Close();
        }

	}

	public void Load(){
        // When the file is missing, the music preferences are not loaded either, and only a
        // message is logged.
        if(File.Exists(file_name)) {

			 Menu.LoadMusicPrefs();

				using(StreamReader r = File.OpenText(file_name))
				{
					BridgePHP.save_json = r.ReadToEnd();
			        Main.DebugLog(BridgePHP.save_json);

			        // Contents of five characters or fewer are kept in save_json but not parsed.
			        if(!string.IsNullOrEmpty(BridgePHP.save_json) && BridgePHP.save_json.Length>5) {
				    	try {
							int local_zombies_value = Achievement.GetCount(AchivType.KILL_MANY_ZOMBIE_SIMPLE);

							int server_zombies_value = 0;
						    // The whole file is parsed as string-to-int pairs. An exception from
						    // parsing or from SETSaves is caught and logged below.
						    BridgePHP.save_keys_and_values = JsonFx.Json.JsonReader.Deserialize<Dictionary<string, int>>(BridgePHP.save_json);
				            if(BridgePHP.save_keys_and_values.ContainsKey("a1c")){
				            	server_zombies_value = BridgePHP.save_keys_and_values["a1c"];
							}
							Main.DebugLog("server_zombies_value: " + server_zombies_value + ", local_zombies_value: " + local_zombies_value);
							// If the file holds 120 under "a1c" and the local count is 80,
							// SETSaves(true) runs. Equal or lower values leave the local state
							// unchanged.
							if(server_zombies_value > local_zombies_value){
				        		Menu.I.SETSaves(true);
				            }
						}
						catch(System.Exception ex) {
							Main.DebugLogError("Error in SETSaves: "+ex.Message);

						}

			        }

		        }
			} else {
				Debug.Log("Could not Open the file: " + file_name + " for reading.");
				return;
			}
	}
	
}
