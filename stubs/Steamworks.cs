// Stand-in for Steamworks.NET, its SteamManager script and the Steam client, a sign-in host that is
// not rebuilt here. The signed-in client keeps stats, achievements and leaderboard scores in memory
// and answers through Callback/CallResult when SteamManager runs the callbacks.
using System;
using System.Collections.Generic;
using UnityEngine;

public class SteamManager : MonoBehaviour
{
	static SteamManager instance;

	/// <summary>
	/// This is true once any SteamManager has woken. In Steamworks.NET it is true only after
	/// SteamAPI.Init succeeds.
	/// </summary>
	public static bool Initialized { get { return instance != null; } }

	void Awake () { instance = this; }
	void Update () { Steamworks.SteamAPI.RunCallbacks(); }
}

namespace Steamworks
{
	public struct AppId_t { public uint m_AppId; }
	public struct SteamAPICall_t { public ulong m_SteamAPICall; }
	public struct SteamLeaderboardEntries_t { public ulong m_SteamLeaderboardEntries; }

	public struct CGameID
	{
		readonly ulong m_GameID;
		public CGameID (AppId_t appId) { m_GameID = appId.m_AppId; }
		public static explicit operator ulong (CGameID id) { return id.m_GameID; }
	}

	public struct SteamLeaderboard_t
	{
		public ulong m_SteamLeaderboard;
		public SteamLeaderboard_t (ulong value) { m_SteamLeaderboard = value; }
		public override string ToString () { return m_SteamLeaderboard.ToString(); }
	}

	public enum EResult { k_EResultOK = 1, k_EResultFail = 2, k_EResultInvalidParam = 8 }
	public enum ELeaderboardSortMethod { k_ELeaderboardSortMethodAscending }
	public enum ELeaderboardDisplayType { k_ELeaderboardDisplayTypeNumeric }
	public enum ELeaderboardUploadScoreMethod { k_ELeaderboardUploadScoreMethodForceUpdate }

	public struct UserStatsReceived_t { public ulong m_nGameID; public EResult m_eResult; }
	public struct UserStatsStored_t { public ulong m_nGameID; public EResult m_eResult; }

	public struct UserAchievementStored_t
	{
		public ulong m_nGameID;
		public string m_rgchAchievementName;
		public uint m_nCurProgress, m_nMaxProgress;
	}

	public struct LeaderboardFindResult_t
	{
		public const int k_iCallback = 1;
		public SteamLeaderboard_t m_hSteamLeaderboard;
		public byte m_bLeaderboardFound;
	}

	public struct LeaderboardScoreUploaded_t
	{
		public const int k_iCallback = 2;
		public byte m_bSuccess, m_bScoreChanged;
		public SteamLeaderboard_t m_hSteamLeaderboard;
		public int m_nScore, m_nGlobalRankNew, m_nGlobalRankPrevious;
	}

	public static class SteamAPI
	{
		static readonly Queue<Action> pending = new Queue<Action>();
		internal static readonly Dictionary<ulong, Action<object>> call_results = new Dictionary<ulong, Action<object>>();
		static ulong last_call;

		// The client answers later, when the callbacks run.
		public static void Post<T> (T callback) { pending.Enqueue(() => Callback<T>.Dispatch(callback)); }

		internal static SteamAPICall_t Call (object result)
		{
			ulong call = ++last_call;
			pending.Enqueue(() => { if (call_results.ContainsKey(call)) call_results[call](result); });
			return new SteamAPICall_t { m_SteamAPICall = call };
		}

		public static void RunCallbacks ()
		{
			while (pending.Count > 0)
				pending.Dequeue()();
		}
	}

	public class Callback<T>
	{
		public delegate void DispatchDelegate (T param);
		static readonly List<DispatchDelegate> handlers = new List<DispatchDelegate>();

		public static Callback<T> Create (DispatchDelegate func)
		{
			handlers.Add(func);
			return new Callback<T>();
		}

		// Scripts that were destroyed hear no more.
		internal static void Dispatch (T callback)
		{
			foreach (DispatchDelegate h in handlers.ToArray())
				if (!(h.Target is UnityEngine.Object o) || o != null)
					h(callback);
		}
	}

	public class CallResult<T>
	{
		public delegate void APIDispatchDelegate (T param, bool bIOFailure);
		APIDispatchDelegate func;
		ulong call;

		public static CallResult<T> Create (APIDispatchDelegate func) { return new CallResult<T> { func = func }; }

		// Waits for this call only: one that was set before is no longer answered.
		public void Set (SteamAPICall_t hAPICall)
		{
			call = hAPICall.m_SteamAPICall;
			SteamAPI.call_results[call] = result => { if (call == hAPICall.m_SteamAPICall) func((T)result, false); };
		}
	}

	public static class SteamUtils
	{
		/// <summary>
		/// Always gives app id 100, while Steam gives the running game's own id.
		/// </summary>
		public static AppId_t GetAppID () { return new AppId_t { m_AppId = 100 }; }
	}

	public static class SteamUserStats
	{
		static readonly Dictionary<string, int> stats = new Dictionary<string, int>();
		static readonly HashSet<string> achievements = new HashSet<string>();
		static readonly Dictionary<ulong, int> scores = new Dictionary<ulong, int>();
		static readonly List<string> leaderboards = new List<string>();
		static ulong App { get { return SteamUtils.GetAppID().m_AppId; } }

		public static bool RequestCurrentStats ()
		{
			// Always answers OK on the next RunCallbacks, while Steam may report a failure.
			SteamAPI.Post(new UserStatsReceived_t { m_nGameID = App, m_eResult = EResult.k_EResultOK });
			return true;
		}

		public static bool SetAchievement (string pchName)
		{
			// Any name is accepted and kept, while Steam returns false for an achievement the app
			// does not define.
			achievements.Add(pchName);
			return true;
		}

		public static bool GetAchievement (string pchName, out bool pbAchieved)
		{
			pbAchieved = achievements.Contains(pchName);
			return true;
		}

		public static bool SetStat (string pchName, int nData) { stats[pchName] = nData; return true; }
		public static bool GetStat (string pchName, out int pData) { return stats.TryGetValue(pchName, out pData); }

		public static bool StoreStats ()
		{
			SteamAPI.Post(new UserStatsStored_t { m_nGameID = App, m_eResult = EResult.k_EResultOK });
			return true;
		}

		public static SteamAPICall_t FindOrCreateLeaderboard (string pchLeaderboardName, ELeaderboardSortMethod eLeaderboardSortMethod, ELeaderboardDisplayType eLeaderboardDisplayType)
		{
			if (!leaderboards.Contains(pchLeaderboardName))
				leaderboards.Add(pchLeaderboardName);
			ulong id = (ulong)leaderboards.IndexOf(pchLeaderboardName) + 1;
			return SteamAPI.Call(new LeaderboardFindResult_t { m_hSteamLeaderboard = new SteamLeaderboard_t(id), m_bLeaderboardFound = 1 });
		}

		public static SteamAPICall_t UploadLeaderboardScore (SteamLeaderboard_t hSteamLeaderboard, ELeaderboardUploadScoreMethod eLeaderboardUploadScoreMethod, int nScore, int[] pScoreDetails, int cScoreDetailsCount)
		{
			int old;
			bool changed = !scores.TryGetValue(hSteamLeaderboard.m_SteamLeaderboard, out old) || old != nScore;
			scores[hSteamLeaderboard.m_SteamLeaderboard] = nScore;
			// The answer carries no ranks: both rank fields stay 0, while Steam fills in the
			// global rank.
			return SteamAPI.Call(new LeaderboardScoreUploaded_t { m_bSuccess = 1, m_hSteamLeaderboard = hSteamLeaderboard, m_nScore = nScore, m_bScoreChanged = (byte)(changed ? 1 : 0) });
		}
	}
}
