// Stand-in for Steamworks.NET's SteamManager component: its first use makes a DontDestroyOnLoad
// object that starts the Steam API and, each frame, runs its callbacks.
using Steamworks;
using UnityEngine;

public class SteamManager : MonoBehaviour
{
    static SteamManager instance;
    bool initialized;

    public static bool Initialized
    {
        get
        {
            if (instance == null)
            {
                GameObject go = new GameObject("SteamManager");
                DontDestroyOnLoad(go);
                instance = go.AddComponent<SteamManager>();
                instance.initialized = SteamAPI.Init();
                if (!instance.initialized)
                {
                    Debug.LogError("[Steamworks.NET] SteamAPI.Init() failed: Steam is not running or does not own this game.");
                }
            }
            return instance.initialized;
        }
    }

    void Update()
    {
        if (initialized) SteamAPI.RunCallbacks();
    }
}
