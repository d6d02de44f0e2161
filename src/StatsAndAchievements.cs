using UnityEngine;
using Steamworks;

class StatsAndAchievements : MonoBehaviour
{
	/// <summary>
	/// Member names are sent through ToString() as the Steam API names, so renaming one changes
	/// which achievement is read or set.
	/// </summary>
	private enum Achievement : int
    {
		ACH_COLLECT_ALL_CUBES,
		ACH_DONT_FALL_OFF,
		ACH_TRAVEL_100_TILES,
        ACH_TRAVEL_1000_TILES,
        ACH_TRAVEL_10000_TILES,
		ACH_COLLECT_ALL_RELICS,
		ACH_DIE_5_TIMES,
        ACH_DIE_27_TIMES,
        ACH_DROP_OFF_EDGE,
        ACH_RED_RELICS,
        ACH_FINISH_GAME,
        ACH_RED_CUBE
    };

    #region Achievements and Stats
    // Our GameID
    private CGameID m_GameID;

	// Did we get the stats from Steam?
	private bool m_bRequestedStats;
	private bool m_bStatsValid;

	// Should we store stats this frame?
	private bool m_bStoreStats;

	// Current Level Relics Collected
	private int m_nCurrentLevelRelicsCollected;

	// Game in Progress Variables
	private int m_nTilesTraveled;

	// Game
	private float m_ulTickCountGameStart;
	private double m_flGameDurationSeconds;

	// Achievements
	private int m_nTotalCubesCollected;
	private int m_nTotalRelicsCollected;
    private int m_nTotalRedRelicsCollected;

    // Stats
    private int m_nTotalGamesPlayed;
	private int m_nTotalTilesTraveled;
    private int oldMaxTilesTraveled;
	private int m_nMaxTilesTraveled;
    private int m_nTotalDeaths;
    private int m_nTotalLevelsFinished;
    private int m_nTotalCubesPlaced;
    private int m_nTotalCubeChanges;
    private int m_nTotalCubeSwaps;
    private int m_nTotalButtonsPressed;
    private int m_nTotalPortalsUsed;
    private float m_flAverageSpeed;

    // Special
    private bool droppedCubeOffEdge = false;
    private bool finishedGame = false;

    private Achievement_t[] m_Achievements = new Achievement_t[] {

		#region Level 1
		new Achievement_t(Achievement.ACH_COLLECT_ALL_CUBES, "Are these yours?", "Collect all four cubes"),
        new Achievement_t(Achievement.ACH_DONT_FALL_OFF, "Don't fall off.", "Complete a level without dying."),
        #endregion Level 1
        new Achievement_t(Achievement.ACH_TRAVEL_100_TILES, "Follow the path.", "Travel across 100 tiles."),
        new Achievement_t(Achievement.ACH_TRAVEL_1000_TILES, "Wanderer.", "Travel across 1000 tiles."),
        new Achievement_t(Achievement.ACH_TRAVEL_10000_TILES, "Don't stop.", "Travel across 10,000 tiles."),
        new Achievement_t(Achievement.ACH_COLLECT_ALL_RELICS, "You already have these.", "Collect all relics."),
        new Achievement_t(Achievement.ACH_DIE_5_TIMES, "It's just a scratch.", "Die 5 times."),
        new Achievement_t(Achievement.ACH_DIE_27_TIMES, "You forgot something.", "Die 27 times."),
        #region Special
        new Achievement_t(Achievement.ACH_DROP_OFF_EDGE, "Really?", "Not even one chance?"),
        new Achievement_t(Achievement.ACH_RED_RELICS, "It's all in your head!", "Who's are these memories?"),
        new Achievement_t(Achievement.ACH_FINISH_GAME, "This isn't the end.", "You're finished."),
        new Achievement_t(Achievement.ACH_RED_CUBE, "You found it.", "But what for?")
        #endregion Special
    };

	protected Callback<UserStatsReceived_t> m_UserStatsReceived;
	protected Callback<UserStatsStored_t> m_UserStatsStored;
	protected Callback<UserAchievementStored_t> m_UserAchievementStored;
    #endregion


    #region Unity Functions

    void OnEnable()
	{
		if (!SteamManager.Initialized)
			return;

		// Cache the GameID for use in the Callbacks
		m_GameID = new CGameID(SteamUtils.GetAppID());

		// These are kept in fields so the handlers stay registered while this component lives.
		m_UserStatsReceived = Callback<UserStatsReceived_t>.Create(OnUserStatsReceived);
		m_UserStatsStored = Callback<UserStatsStored_t>.Create(OnUserStatsStored);
		m_UserAchievementStored = Callback<UserAchievementStored_t>.Create(OnAchievementStored);

		// These need to be reset to get the stats upon an Assembly reload in the Editor.
		m_bRequestedStats = false;
		m_bStatsValid = false;
	}

	private void Update()
	{
		if (!SteamManager.Initialized)
			return;

		// Get info from Steam
		if (!m_bRequestedStats)
		{
			if (!SteamManager.Initialized)
			{
				m_bRequestedStats = true;
				return;
			}

			bool bSuccess = SteamUserStats.RequestCurrentStats();
			// A false return leaves the flag clear, so the request is sent again next frame.
			m_bRequestedStats = bSuccess;
		}

		// Nothing is evaluated or stored until OnUserStatsReceived has loaded the saved values, so
		// thresholds compare against the real totals.
		if (!m_bStatsValid)
			return;

		// Evaluate achievements
		foreach (Achievement_t achievement in m_Achievements)
		{
			if (achievement.m_bAchieved)
				continue;

			switch (achievement.m_eAchievementID)
			{
				case Achievement.ACH_COLLECT_ALL_CUBES:
					if (m_nTotalCubesCollected == 4)
					{
						UnlockAchievement(achievement);
					}
					break;
				case Achievement.ACH_DONT_FALL_OFF:
					// This needs four relics counted in one zone. Any death or change of zone sets
					// the count back to zero.
					if (m_nCurrentLevelRelicsCollected == 4)
					{
                        UnlockAchievement(achievement);
                    }
                    break;
				case Achievement.ACH_TRAVEL_100_TILES:
					// The totals are compared as at least the threshold, so a total that passes
					// it between two checks still unlocks.
					if (m_nTotalTilesTraveled >= 100)
					{
                        UnlockAchievement(achievement);
                    }
                    break;
                case Achievement.ACH_TRAVEL_1000_TILES:
                    if (m_nTotalTilesTraveled >= 1000)
                    {
                        UnlockAchievement(achievement);
                    }
                    break;
                case Achievement.ACH_TRAVEL_10000_TILES:
                    if (m_nTotalTilesTraveled >= 10000)
                    {
                        UnlockAchievement(achievement);
                    }
                    break;
                case Achievement.ACH_COLLECT_ALL_RELICS:
					if (m_nTotalRelicsCollected == 38)
					{
                        UnlockAchievement(achievement);
                    }
                    break;
                case Achievement.ACH_DIE_5_TIMES:
                    if (m_nTotalDeaths == 5)
                    {
                        UnlockAchievement(achievement);
                    }
                    break;
                case Achievement.ACH_DIE_27_TIMES:
                    if (m_nTotalDeaths == 27)
                    {
                        UnlockAchievement(achievement);
                    }
                    break;
                case Achievement.ACH_DROP_OFF_EDGE:
                    if (droppedCubeOffEdge)
                    {
                        UnlockAchievement(achievement);
                    }
                    break;
                case Achievement.ACH_RED_RELICS:
                    if (m_nTotalRedRelicsCollected == 2)
                    {
                        UnlockAchievement(achievement);
                    }
                    break;
                case Achievement.ACH_RED_CUBE:
                    // A count of 5 is reachable only through the last step of
                    // RegisterCubeCollected, with a colour outside the first four.
                    if (m_nTotalCubesCollected == 5)
                    {
                        UnlockAchievement(achievement);
                    }
                    break;
                case Achievement.ACH_FINISH_GAME:
                    if (finishedGame)
                    {
                        UnlockAchievement(achievement);
                    }
                    break;
            }
		}

		//Store stats in the Steam database if necessary
		if (m_bStoreStats)
		{
			// already set any achievements in UnlockAchievement

			// set stats
			SteamUserStats.SetStat("CubesCollected", m_nTotalCubesCollected);
			SteamUserStats.SetStat("NumGames", m_nTotalGamesPlayed);
			SteamUserStats.SetStat("TilesTraveled", m_nTotalTilesTraveled);
            // MaxTilesTraveled is sent only when it is larger than oldMaxTilesTraveled, the value
            // loaded from Steam.
            if (m_nMaxTilesTraveled > oldMaxTilesTraveled)
                SteamUserStats.SetStat("MaxTilesTraveled", m_nMaxTilesTraveled);
            SteamUserStats.SetStat("NumDeaths", m_nTotalDeaths);
            SteamUserStats.SetStat("NumLevelsFinished", m_nTotalLevelsFinished);

            SteamUserStats.SetStat("RelicsCollected", m_nTotalRelicsCollected);
            SteamUserStats.SetStat("CubesPlaced", m_nTotalCubesPlaced);
            SteamUserStats.SetStat("CubeChanges", m_nTotalCubeChanges);
            SteamUserStats.SetStat("CubeSwaps", m_nTotalCubeSwaps);
            SteamUserStats.SetStat("ButtonsPressed", m_nTotalButtonsPressed);
            SteamUserStats.SetStat("PortalsUsed", m_nTotalPortalsUsed);
            SteamUserStats.SetStat("RedRelicsCollected", m_nTotalRedRelicsCollected);
            // Steam folds the finished game's tiles over its duration into a running average once,
            // and reading it back gives the updated value. The next game counts its tiles from 0.
            if (m_flGameDurationSeconds > 0)
            {
                SteamUserStats.UpdateAvgRateStat("AverageSpeed", m_nTilesTraveled, m_flGameDurationSeconds);
                m_nTilesTraveled = 0;
                m_flGameDurationSeconds = 0;
            }
			SteamUserStats.GetStat("AverageSpeed", out m_flAverageSpeed);

			// A false return means nothing was sent; keeping the flag set makes the next frame try
			// again.
			bool bSuccess = SteamUserStats.StoreStats();
			// If this failed, we never sent anything to the server, try again later.
			m_bStoreStats = !bSuccess;
		}
	}
    #endregion


    #region Public Functions
    public void RegisterGameFinished()
    {
        // The flag only ever turns on, so later calls do nothing and do not request another store.
        if (!finishedGame)
        {
            finishedGame = true;
            m_bStoreStats = true;
        }
    }

    public void AddDistanceTraveled(int nDistance)
    {
        // These additions do not request a store; they are sent with the next store triggered by
        // another event.
        m_nTilesTraveled += nDistance; // stat: tiles traveled in a game
        m_nTotalTilesTraveled += nDistance; // stat: total tiles traveled
        if (m_nTilesTraveled > m_nMaxTilesTraveled)
            m_nMaxTilesTraveled = m_nTilesTraveled; // stat: max tiles traveled in a game
    }

    public void RegisterButtonPressed()
    {
        m_nTotalButtonsPressed += 1;
        m_bStoreStats = true;
    }

    public void RegisterCubeCollected(string color)
    {
        // Each step counts a cube only if its colour differs from the ones expected earlier, so
        // the counter follows Green, Pink, Blue, Yellow in that order. For example, at 2 a Pink
        // cube adds nothing but a Blue one makes 3. Once it reaches 5, nothing more is added.
        switch (m_nTotalCubesCollected) // achievement: all cubes
        {
            case 0:
                m_nTotalCubesCollected += 1;
                break;
            case 1:
                if (color != "Green")
                    m_nTotalCubesCollected += 1;
                break;
            case 2:
                if (color != "Green" && color != "Pink")
                    m_nTotalCubesCollected += 1;
                break;
            case 3:
                if (color != "Green" && color != "Pink" && color != "Blue")
                    m_nTotalCubesCollected += 1;
                break;
            case 4:
                if (color != "Green" && color != "Pink" && color != "Blue" && color != "Yellow")
                    m_nTotalCubesCollected += 1;
                break;
            default:
                break;
        }
        m_bStoreStats = true;
    }

    public void RegisterCubePlaced()
    {
        m_nTotalCubesPlaced += 1;
        m_bStoreStats = true;
    }

    public void RegisterCubeChanged()
    {
        m_nTotalCubeChanges += 1;
        m_bStoreStats = true;
    }

    public void RegisterCubeSwap()
    {
        m_nTotalCubeSwaps += 1;
        m_bStoreStats = true;
    }

    public void RegisterCubeDroppedOffEdge()
    {
        if (!droppedCubeOffEdge)
        {
            droppedCubeOffEdge = true;
            m_bStoreStats = true;
        }
    }

    public void RegisterRelicCollected(bool currentLevel, int zone)
    {
        if (currentLevel)
            m_nCurrentLevelRelicsCollected += 1; // achievement: level no death stat: count for each level
        if (zone > 6) // relics displayed on end panel screens
        {
            // The cap grows by four per zone: zone 7 allows up to 9, zone 8 up to 13 and zone 10
            // up to 21. Each call adds at most one.
            if (m_nTotalRelicsCollected < (((zone - 5) * 4) + 1))
            {
                m_nTotalRelicsCollected += 1; // achievement: get all level relics
                m_bStoreStats = true;
            }
        }
        else if (zone == 5)
        {
            // Zones 5, 3 and 1 cap the total at 5, 2 and 1. Zones 0, 2, 4 and 6 never add to it.
            if (m_nTotalRelicsCollected < 5)
            {
                m_nTotalRelicsCollected += 1; // achievement: get all level relics
                m_bStoreStats = true;
            }
        }
        else if (zone == 3)
        {
            if (m_nTotalRelicsCollected < 2)
            {
                m_nTotalRelicsCollected += 1; // achievement: get all level relics
                m_bStoreStats = true;
            }
        }
        else if (zone == 1)
        {
            if (m_nTotalRelicsCollected == 0)
            {
                m_nTotalRelicsCollected += 1; // achievement: get all level relics
                m_bStoreStats = true;
            }
        }

    }

    public void ResetRelicCollectedCount()
    {
        m_nCurrentLevelRelicsCollected = 0; // for no death achievement
    }

    public void RegisterRedRelicCollected()
    {
        m_nTotalRedRelicsCollected += 1;
        m_bStoreStats = true;
    }

	public void RegisterWhiteCubeDeath()
	{
		// Deaths before the stats are loaded are not counted, since loading would overwrite the
		// counters anyway.
		if (!m_bStatsValid)
			return;
		
        m_nTotalDeaths += 1; // achievement: die 27 times stat: count
		m_nCurrentLevelRelicsCollected = 0; // for no death achievement
		m_nTilesTraveled = 0; // stat: tiles traveled this game
		m_bStoreStats = true;
	}

	public void RegisterLevelFinished()
	{
		if (!m_bStatsValid)
			return;

        m_nTotalLevelsFinished += 1;
        m_bStoreStats = true;
	}

	public void OnGameStateChange()
	{
		if (!m_bStatsValid)
			return;

		m_nTotalGamesPlayed += 1;
		// A change ends the game that began at the last one and starts the next. The duration is
		// measured in seconds of Time.time and is the divisor in the AverageSpeed update.
		if (m_ulTickCountGameStart > 0)
			m_flGameDurationSeconds = Time.time - m_ulTickCountGameStart;
		m_ulTickCountGameStart = Time.time;
		m_bStoreStats = true;
	}
    #endregion


    #region Steamworks Functions
    private void UnlockAchievement(Achievement_t achievement)
	{
		// The flag is set locally first so Update stops checking this achievement before Steam
		// confirms it.
		achievement.m_bAchieved = true;

		// mark it down
		SteamUserStats.SetAchievement(achievement.m_eAchievementID.ToString());

		// Store stats end of frame
		m_bStoreStats = true;
	}

	// Implement Callbacks
	private void OnUserStatsReceived(UserStatsReceived_t pCallback)
	{
		if (!SteamManager.Initialized)
			return;

		// we may get callbacks for other games' stats arriving, ignore them
		if ((ulong)m_GameID == pCallback.m_nGameID)
		{
			// On success, the local achievement flags and counters are replaced with Steam's
			// values.
			if (EResult.k_EResultOK == pCallback.m_eResult)
			{
				Debug.Log("Received stats and achievements from Steam\n");

				m_bStatsValid = true;

				// load achievements
				foreach (Achievement_t ach in m_Achievements)
				{
					// If this fails, the name and description keep the text given to the
					// constructor.
					bool ret = SteamUserStats.GetAchievement(ach.m_eAchievementID.ToString(), out ach.m_bAchieved);
					if (ret)
					{
						ach.m_strName = SteamUserStats.GetAchievementDisplayAttribute(ach.m_eAchievementID.ToString(), "name");
						ach.m_strDescription = SteamUserStats.GetAchievementDisplayAttribute(ach.m_eAchievementID.ToString(), "desc");
					}
					else
					{
						Debug.LogWarning("SteamUserStats.GetAchievement failed for Achievement " + ach.m_eAchievementID + "\nIs it registered in the Steam Partner site?");
					}
				}

				//Get Stat values
				SteamUserStats.GetStat("CubesCollected", out m_nTotalCubesCollected);
				SteamUserStats.GetStat("NumGames", out m_nTotalGamesPlayed);
				SteamUserStats.GetStat("TilesTraveled", out m_nTotalTilesTraveled);
				SteamUserStats.GetStat("MaxTilesTraveled", out oldMaxTilesTraveled);
				SteamUserStats.GetStat("NumDeaths", out m_nTotalDeaths);
				SteamUserStats.GetStat("NumLevelsFinished", out m_nTotalLevelsFinished);

                SteamUserStats.GetStat("RelicsCollected", out m_nTotalRelicsCollected);
                SteamUserStats.GetStat("CubesPlaced", out m_nTotalCubesPlaced);
                SteamUserStats.GetStat("CubeChanges", out m_nTotalCubeChanges);
                SteamUserStats.GetStat("CubeSwaps", out m_nTotalCubeSwaps);
                SteamUserStats.GetStat("ButtonsPressed", out m_nTotalButtonsPressed);
                SteamUserStats.GetStat("PortalsUsed", out m_nTotalPortalsUsed);
                SteamUserStats.GetStat("RedRelicsCollected", out m_nTotalRedRelicsCollected);
            }
            else
			{
				Debug.Log("RequestStats - failed, " + pCallback.m_eResult);
			}
		}
	}

	private void OnUserStatsStored(UserStatsStored_t pCallback)
	{
		// we may get callbacks for other games' stats arriving, ignore them
		if ((ulong)m_GameID == pCallback.m_nGameID)
		{
			if (EResult.k_EResultOK == pCallback.m_eResult)
			{
				Debug.Log("StoreStats - success");
			}
			else if (EResult.k_EResultInvalidParam == pCallback.m_eResult)
			{
				// One or more stats we set broke a constraint. They've been reverted,
				// and we should re-iterate the values now to keep in sync.
				Debug.Log("StoreStats - some failed to validate");
				// Fake up a callback here so that we re-load the values.
				UserStatsReceived_t callback = new UserStatsReceived_t();
				callback.m_eResult = EResult.k_EResultOK;
				callback.m_nGameID = (ulong)m_GameID;
				OnUserStatsReceived(callback);
			}
			else
			{
				Debug.Log("StoreStats - failed, " + pCallback.m_eResult);
			}
		}
	}

	private void OnAchievementStored(UserAchievementStored_t pCallback)
	{
		// we may get callbacks for other games' stats arriving, ignore them
		if ((ulong)m_GameID == pCallback.m_nGameID)
		{
			// A max progress of zero marks a full unlock; otherwise this only reports progress
			// toward one.
			if (0 == pCallback.m_nMaxProgress)
			{
				Debug.Log("Achievement '" + pCallback.m_rgchAchievementName + "' unlocked!");
			}
			else
			{
				Debug.Log("Achievement '" + pCallback.m_rgchAchievementName + "' progress callback, (" + pCallback.m_nCurProgress + "," + pCallback.m_nMaxProgress + ")");
			}
		}
	}

	//-----------------------------------------------------------------------------
	// Purpose: Our achievement data
	//-----------------------------------------------------------------------------
	private class Achievement_t
	{
		public Achievement m_eAchievementID;
		public string m_strName;
		public string m_strDescription;
		public bool m_bAchieved;

		/// <summary>
		/// Creates an Achievement. You must also mirror the data provided here in https://partner.steamgames.com/apps/achievements/yourappid
		/// </summary>
		/// <param name="achievementID">The "API Name Progress Stat" used to uniquely identify the achievement.</param>
		/// <param name="name">The "Display Name" that will be shown to players in game and on the Steam Community.</param>
		/// <param name="description">The "Description" that will be shown to players in game and on the Steam Community.</param>
		public Achievement_t(Achievement achievementID, string name, string description)
		{
			m_eAchievementID = achievementID;
			m_strName = name;
			m_strDescription = description;
			m_bAchieved = false;
		}
	}
    #endregion
}
