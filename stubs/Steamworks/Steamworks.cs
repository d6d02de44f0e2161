// Stand-in for the Steam client library: stats and achievements kept in persistentDataPath/steam_stats.json, answers through callbacks.
using System.Collections.Generic;
using System.IO;
using System.Text.Json;
using UnityEngine;

namespace Steamworks
{
	public enum EResult { k_EResultOK = 1, k_EResultInvalidParam = 8 }

	public struct AppId_t
	{
		public uint m_AppId;
	}

	public struct CGameID
	{
		readonly ulong id;
		public CGameID(AppId_t nAppID) { id = nAppID.m_AppId; }
		public static explicit operator ulong(CGameID that) => that.id;
	}

	public struct UserStatsReceived_t
	{
		public ulong m_nGameID;
		public EResult m_eResult;
	}

	public struct UserStatsStored_t
	{
		public ulong m_nGameID;
		public EResult m_eResult;
	}

	public struct UserAchievementStored_t
	{
		public ulong m_nGameID;
		public string m_rgchAchievementName;
		public uint m_nCurProgress;
		public uint m_nMaxProgress;
	}

	public struct GameOverlayActivated_t
	{
		public byte m_bActive;
	}

	public abstract class Callback
	{
		internal abstract void Run(object data);
	}

	public sealed class Callback<T> : Callback
	{
		public delegate void DispatchDelegate(T param);
		DispatchDelegate func;

		public static Callback<T> Create(DispatchDelegate func)
		{
			Callback<T> c = new Callback<T> { func = func };
			SteamAPI.callbacks.Add(c);
			return c;
		}

		// A handler on a destroyed object is gone, as if collected.
		internal override void Run(object data)
		{
			if (data is T t && (!(func.Target is UnityEngine.Object o) || o))
				func(t);
		}
	}

	public static class SteamAPI
	{
		internal static bool running;
		internal static List<Callback> callbacks = new List<Callback>();
		internal static List<object> pending = new List<object>();
		internal static Dictionary<string, double> stats = new Dictionary<string, double>();
		internal static Dictionary<string, bool> achievements = new Dictionary<string, bool>();
		internal static Dictionary<string, double[]> rates = new Dictionary<string, double[]>();
		internal static List<string> unstored = new List<string>();

		static string FilePath => Path.Combine(Application.persistentDataPath, "steam_stats.json");

		class Saved
		{
			public Dictionary<string, double> stats { get; set; }
			public Dictionary<string, bool> achievements { get; set; }
			public Dictionary<string, double[]> rates { get; set; }
		}

		// Starts the client: forgets earlier callbacks and reads the stats the user has.
		public static bool Init()
		{
			callbacks.Clear();
			pending.Clear();
			unstored.Clear();
			Saved s = File.Exists(FilePath) ? JsonSerializer.Deserialize<Saved>(File.ReadAllText(FilePath)) : new Saved();
			stats = s.stats ?? new Dictionary<string, double>();
			achievements = s.achievements ?? new Dictionary<string, bool>();
			rates = s.rates ?? new Dictionary<string, double[]>();
			return running = true;
		}

		public static void RunCallbacks()
		{
			List<object> now = new List<object>(pending);
			pending.Clear();
			foreach (object data in now)
				foreach (Callback c in callbacks.ToArray())
					c.Run(data);
		}

		public static void Shutdown()
		{
			running = false;
			callbacks.Clear();
			pending.Clear();
		}

		// The overlay belongs to the Steam client; tests and the start open and close it here.
		public static void SetOverlayActive(bool active)
		{
			pending.Add(new GameOverlayActivated_t { m_bActive = (byte)(active ? 1 : 0) });
		}

		internal static ulong GameID => (ulong)new CGameID(SteamUtils.GetAppID());

		internal static void Save()
		{
			File.WriteAllText(FilePath, JsonSerializer.Serialize(new Saved { stats = stats, achievements = achievements, rates = rates }));
		}
	}

	public static class SteamUtils
	{
		public static AppId_t GetAppID() => new AppId_t();
	}

	public static class SteamUserStats
	{
		public static bool RequestCurrentStats()
		{
			if (SteamAPI.running)
				SteamAPI.pending.Add(new UserStatsReceived_t { m_nGameID = SteamAPI.GameID, m_eResult = EResult.k_EResultOK });
			return SteamAPI.running;
		}

		public static bool GetStat(string pchName, out int pData)
		{
			SteamAPI.stats.TryGetValue(pchName, out double v);
			pData = (int)v;
			return SteamAPI.running;
		}

		public static bool GetStat(string pchName, out float pData)
		{
			SteamAPI.stats.TryGetValue(pchName, out double v);
			pData = (float)v;
			return SteamAPI.running;
		}

		public static bool SetStat(string pchName, int nData)
		{
			if (SteamAPI.running)
				SteamAPI.stats[pchName] = nData;
			return SteamAPI.running;
		}

		// The stat becomes the count over the time of all sessions so far.
		public static bool UpdateAvgRateStat(string pchName, float flCountThisSession, double dSessionLength)
		{
			if (!SteamAPI.running || dSessionLength <= 0)
				return false;
			SteamAPI.rates.TryGetValue(pchName, out double[] r);
			r = SteamAPI.rates[pchName] = new[] { (r?[0] ?? 0) + flCountThisSession, (r?[1] ?? 0) + dSessionLength };
			SteamAPI.stats[pchName] = r[0] / r[1];
			return true;
		}

		public static bool GetAchievement(string pchName, out bool pbAchieved)
		{
			SteamAPI.achievements.TryGetValue(pchName, out pbAchieved);
			return SteamAPI.running;
		}

		// Display names live with the app's Steam configuration, which is not here.
		public static string GetAchievementDisplayAttribute(string pchName, string pchKey) => "";

		public static bool SetAchievement(string pchName)
		{
			if (!SteamAPI.running)
				return false;
			if (!SteamAPI.achievements.TryGetValue(pchName, out bool had) || !had)
				SteamAPI.unstored.Add(pchName);
			SteamAPI.achievements[pchName] = true;
			return true;
		}

		public static bool StoreStats()
		{
			if (!SteamAPI.running)
				return false;
			SteamAPI.Save();
			SteamAPI.pending.Add(new UserStatsStored_t { m_nGameID = SteamAPI.GameID, m_eResult = EResult.k_EResultOK });
			foreach (string name in SteamAPI.unstored)
				SteamAPI.pending.Add(new UserAchievementStored_t { m_nGameID = SteamAPI.GameID, m_rgchAchievementName = name });
			SteamAPI.unstored.Clear();
			return true;
		}

		// Steam stores a reset at once.
		public static bool ResetAllStats(bool bAchievementsToo)
		{
			if (!SteamAPI.running)
				return false;
			SteamAPI.stats.Clear();
			SteamAPI.rates.Clear();
			if (bAchievementsToo)
			{
				SteamAPI.achievements.Clear();
				SteamAPI.unstored.Clear();
			}
			return StoreStats();
		}
	}
}
