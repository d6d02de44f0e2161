/*
 * Passes game events from gameplay code to the StatsAndAchievements component found when this
 * component is enabled. Each public handler forwards to that component, so OnEnable must have run
 * before any handler is called. The only state kept here is the zone of the last relic collected
 * and a no-death flag, which the relic and death handlers share.
 */
using UnityEngine;

public class PersoClient : MonoBehaviour
{
    #region Public Properties

    public static PersoClient Instance { get; protected set; }

    /// <summary>
    /// Looks up the controlled cube through CubeController on every access, so it follows cube
    /// switches without caching.
    /// </summary>
    private Cube currentCube { get { return CubeController.Instance.CurrentCube; } }

    #endregion Public Properties

    #region Private Variables

    private StatsAndAchievements m_StatsAndAchievements;
    private bool levelWithoutDeath = false;
    private int locationIndex = 0;

    #endregion Private Variables

    #region Unity Functions

    private void OnEnable()
    {
        // A second instance logs an error and returns before assigning anything, so Instance keeps
        // pointing at the first one.
        if (PersoClient.Instance != null)
        {
            Debug.LogError("-- PersoClient -- You cannot have two of these");
            return;
        }

        PersoClient.Instance = this;
        m_StatsAndAchievements = FindObjectOfType<StatsAndAchievements>();
    }

    #endregion Unity Functions

    #region Public Functions

    public void ResetAllStatsAndAchievements()
    {
        // The true argument makes Steamworks reset achievements as well as stats.
        Steamworks.SteamUserStats.ResetAllStats(true);
    }

    public void OnQuit()
    {
        Steamworks.SteamAPI.Shutdown();
    }

    public void ChangeState()
    {
        m_StatsAndAchievements.OnGameStateChange();
    }

    public void OnCubeReachedDestination(Cube cube, System.Collections.Generic.List<Tile> tiles)
    {
        // Each arrival of the controlled cube adds one tile of distance, and arrivals of other
        // cubes are ignored.
        if (cube == currentCube)
            m_StatsAndAchievements.AddDistanceTraveled(1);

        // Only the controlled cube's arrivals on a button count a press.
        if (cube == currentCube && currentCube.CurrTile.VisibleType == TileType.Button)
            m_StatsAndAchievements.RegisterButtonPressed();
    }

    public void OnInstalledObjectCollected(InstalledObject obj)
    {
        if (obj.ObjectType == "Cube")
        {
            m_StatsAndAchievements.RegisterCubeCollected(obj.ObjectColor);
        }
        else if (obj.ObjectType == "Relic")
        {
            // Zones below 7 pass false, so they add only to the lifetime relic total and not to
            // the per-level count that the no-death achievement checks.
            if (obj.ZoneIndex < 7)
                m_StatsAndAchievements.RegisterRelicCollected(false, obj.ZoneIndex);
            else
            {
                // Red relics go to their own counter and skip the per-level count.
                if (obj.ObjectColor == "Red")
                {
                    m_StatsAndAchievements.RegisterRedRelicCollected();
                    return;
                }

                // A relic from a new zone clears the per-level count first, so the first relic in
                // zone 8 after four in zone 7 leaves the count at 1, not 5.
                if (obj.ZoneIndex != locationIndex)
                {
                    m_StatsAndAchievements.ResetRelicCollectedCount();
                    locationIndex = obj.ZoneIndex;
                    m_StatsAndAchievements.RegisterRelicCollected(true, obj.ZoneIndex);
                    levelWithoutDeath = true;
                }
                else
                {
                    m_StatsAndAchievements.RegisterRelicCollected(true, obj.ZoneIndex);
                    levelWithoutDeath = true;
                }
            }
        }
    }

    public void OnCubePlaced()
    {
        m_StatsAndAchievements.RegisterCubePlaced();
    }

    public void OnCubeChanged()
    {
        m_StatsAndAchievements.RegisterCubeChanged();
    }

    public void OnCubeSwap()
    {
        m_StatsAndAchievements.RegisterCubeSwap();
    }

    public void OnCubeDroppedOffEdge()
    {
        m_StatsAndAchievements.RegisterCubeDroppedOffEdge();
    }

    public void OnWhiteCubeDeath()
    {
        levelWithoutDeath = false;
        m_StatsAndAchievements.RegisterWhiteCubeDeath();
        m_StatsAndAchievements.ResetRelicCollectedCount();
    }

    /// <summary>
    /// Unlike OnWhiteCubeDeath, this resets the per-level relic count without adding a death.
    /// </summary>
    public void OnCubeDeath()
    {
        levelWithoutDeath = false;
        m_StatsAndAchievements.ResetRelicCollectedCount();
    }

    public void OnLevelFinished()
    {
        m_StatsAndAchievements.RegisterLevelFinished();
    }

    public void OnGameFinished()
    {
        m_StatsAndAchievements.RegisterGameFinished();
    }

    #endregion Public Functions
}
