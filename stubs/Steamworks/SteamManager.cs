// Stand-in for the usual SteamManager component: starts the Steam stand-in, keeps its object across scenes and runs the callbacks each frame.
using Steamworks;
using UnityEngine;

public class SteamManager : MonoBehaviour
{
	static SteamManager instance;

	public static bool Initialized => instance != null && SteamAPI.running;

	void Awake()
	{
		if (instance != null)
			return;
		instance = this;
		DontDestroyOnLoad(gameObject);
		SteamAPI.Init();
	}

	void Update()
	{
		if (instance == this && SteamAPI.running)
			SteamAPI.RunCallbacks();
	}
}
