/*
 * Tests the Steam statistics and achievements component together with its profile.sav file. Each
 * test runs in a new temporary working directory, so the relative profile.sav starts absent, and
 * the menu holds a zombie achievement with count 10. StartSteam adds SteamManager before the stats
 * component and runs two frames, after which stats, achievements and leaderboards have arrived.
 * Callbacks queued with SteamAPI.Post are delivered by the next frame.
 */
using System.IO;
using Steamworks;
using UnityEngine;
using Xunit;

public class SteamTests : Scene
{
	Achievement zombies = new Achievement { id = AchivType.KILL_MANY_ZOMBIE_SIMPLE, count = 10 };

	public SteamTests ()
	{
		// A new empty directory per instance keeps profile files from other tests out.
		Directory.SetCurrentDirectory(Directory.CreateTempSubdirectory().FullName);
		menu.achievements = new[] { zombies };
	}

	static SteamStatsAndAchievements StartSteam ()
	{
		Add<SteamManager>();
		SteamStatsAndAchievements stats = Add<SteamStatsAndAchievements>();
		Frames(2, 0.1f);
		return stats;
	}

	/// <summary>
	/// Reads the unlocked flag of an achievement by its enum name.
	/// </summary>
	static bool OnSteam (AchivType a)
	{
		bool achieved;
		SteamUserStats.GetAchievement(a.ToString(), out achieved);
		return achieved;
	}

	static int Stat (string name)
	{
		int value;
		SteamUserStats.GetStat(name, out value);
		return value;
	}

	[Fact]
	public void WithoutSteamNothingStarts_WithSteamStatsAndLeaderboardsArrive ()
	{
		// Without SteamManager the stats component does nothing, so the saved count 50 is not
		// loaded; with Steam it is loaded once the leaderboards and stats arrive.
		File.WriteAllText("profile.sav", "{\"a1c\": 50}");
		Add<SteamStatsAndAchievements>();
		Frames(2, 0.1f);
		Assert.Equal(10, zombies.count);

		StartSteam();
		Assert.Contains("LeaderboardFindResult] - 4 -- 1", Scene.Log);
		Assert.Contains("Received stats and achievements from Steam", Scene.Log);
		Assert.Equal(50, zombies.count);
	}

	[Fact]
	public void LocalAchievementsAreUnlockedOnSteam_ButNotForAnotherApp_NorWinGhost ()
	{
		Achievement birds = new Achievement { id = AchivType.KILL_MANY_BIRDS, status = true };
		Achievement ghost = new Achievement { id = AchivType.WIN_GHOST, status = true };
		menu.achievements = new[] { zombies, ghost };
		StartSteam();
		// WIN_GHOST is not unlocked on Steam even though it is achieved locally.
		Assert.False(OnSteam(AchivType.WIN_GHOST));

		menu.achievements = new[] { birds };
		// A stats callback for another game id is ignored; one for this app id unlocks the locally
		// achieved birds achievement.
		SteamAPI.Post(new UserStatsReceived_t { m_nGameID = 7, m_eResult = EResult.k_EResultOK });
		Frames(1, 0.1f);
		Assert.False(OnSteam(AchivType.KILL_MANY_BIRDS));
		SteamAPI.Post(new UserStatsReceived_t { m_nGameID = SteamUtils.GetAppID().m_AppId, m_eResult = EResult.k_EResultOK });
		Frames(1, 0.1f);
		Assert.True(OnSteam(AchivType.KILL_MANY_BIRDS));
	}

	[Fact]
	public void StatsAreSentOnlyWhenAllAreUnderTheirCaps ()
	{
		SteamStatsAndAchievements stats = StartSteam();
		// grand_total is the sum of best points, 100 + 20 = 120.
		Level.levels = new[] { new Level { best_points = 100 }, new Level { best_points = 20 } };
		stats.SetStats();
		Frames(1, 0.1f);
		Assert.Equal(120, Stat("grand_total"));
		Assert.Equal(10, Stat("zombies_killed"));
		Assert.Contains("StoreStats - success", Scene.Log);
		Assert.Contains("LeaderboardScoreUploaded] - 1 -- 2330349 -- 0", Scene.Log);

		// A count of 100000 exceeds a cap, so nothing is sent and the stored stat stays 10;
		// Level.levels is static and is emptied afterwards.
		zombies.count = 100000;
		stats.SetStats();
		Assert.Equal(10, Stat("zombies_killed"));
		Level.levels = new Level[0];
	}

	[Fact]
	public void StoredStatsInvalidParamResyncsAchievements_OtherResultsFail ()
	{
		StartSteam();
		menu.achievements = new[] { new Achievement { id = AchivType.FLIP_IN_LOCATION, status = true } };
		ulong app = SteamUtils.GetAppID().m_AppId;
		// InvalidParam on a store resyncs and pushes the local achievements; Fail is only logged.
		SteamAPI.Post(new UserStatsStored_t { m_nGameID = app, m_eResult = EResult.k_EResultInvalidParam });
		SteamAPI.Post(new UserStatsStored_t { m_nGameID = app, m_eResult = EResult.k_EResultFail });
		Frames(1, 0.1f);
		Assert.True(OnSteam(AchivType.FLIP_IN_LOCATION));
		Assert.Contains("StoreStats - failed, k_EResultFail", Scene.Log);
	}

	[Fact]
	public void ProfileLoadsOnlyAHigherZombieCount_AndNotABrokenFile ()
	{
		SteamStatsAndAchievements stats = StartSteam();
		// No profile exists yet in the new directory, so starting logs that it cannot be opened.
		Assert.Contains("Could not Open the file", Scene.Log);
		stats.Save();
		zombies.count = 20;
		// Load keeps the higher of the saved 10 and the current count: 20 stays 20, and 5 rises to
		// 10.
		stats.Load();
		Assert.Equal(20, zombies.count);
		zombies.count = 5;
		stats.Load();
		Assert.Equal(10, zombies.count);

		zombies.count = 5;
		// A non-numeric count and an empty object both leave 5 in place, and the run must log the
		// SETSaves error.
		File.WriteAllText("profile.sav", "{\"a1c\":\"many\"}");
		stats.Load();
		File.WriteAllText("profile.sav", "{}");
		stats.Load();
		Assert.Equal(5, zombies.count);
		Assert.Contains("Error in SETSaves", Scene.Log);
	}

	[Fact]
	public void SavingResultsOnSteamSavesTheProfileAndStats ()
	{
		StartSteam();
		BridgePHP.sn = SN_PLATFORM.PC_STEAM;
		zombies.count = 33;
		// On Steam, saving results writes the count to profile.sav and to zombies_killed; the
		// platform is set back to STORES straight after.
		BridgePHP.I.StartUser(WWW_MODE.SAVE_RESULTS);
		BridgePHP.sn = SN_PLATFORM.STORES;
		Assert.Contains("\"a1c\":33", File.ReadAllText("profile.sav"));
		Assert.Equal(33, Stat("zombies_killed"));
	}
}
