/*
 * Pauses game time while the Steam overlay is open and restores a time scale of 1 when it closes.
 * It subscribes only if SteamManager reports initialized.
 */
using UnityEngine;
using Steamworks;

  public class SteamControl : MonoBehaviour
  {
    protected Callback<GameOverlayActivated_t> m_GameOverlayActivated;

    void OnEnable()
    {
      if (SteamManager.Initialized)
        m_GameOverlayActivated = Callback<GameOverlayActivated_t>.Create(OnGameOverlayActivated);
    }

    private void OnGameOverlayActivated(GameOverlayActivated_t pCallback)
    {
      if (pCallback.m_bActive != 0)
        Time.timeScale = 0f;
      else
        Time.timeScale = 1f;
    }
  }
