// Stand-in for the Steamworks.NET sample's SteamManager: a persistent object that starts SteamAPI and runs its callbacks every frame.
using Steamworks;
using UnityEngine;

[DisallowMultipleComponent]
public class SteamManager : MonoBehaviour
{
    static SteamManager s_instance;
    bool m_bInitialized;

    static SteamManager Instance
    {
        get
        {
            if (s_instance == null)
            {
                var manager = new GameObject("SteamManager").AddComponent<SteamManager>();
                if (s_instance == null) manager.Begin();
            }
            return s_instance;
        }
    }

    public static bool Initialized => Instance.m_bInitialized;

    void Awake()
    {
        if (s_instance != null && s_instance != this) { Destroy(gameObject); return; }
        Begin();
    }

    void Begin()
    {
        s_instance = this;
        DontDestroyOnLoad(gameObject);
        m_bInitialized = SteamAPI.Init();
        if (!m_bInitialized) Debug.LogError("[Steamworks.NET] SteamAPI_Init() failed.");
    }

    void Update()
    {
        if (m_bInitialized) SteamAPI.RunCallbacks();
    }

    void OnDestroy()
    {
        if (s_instance != this) return;
        s_instance = null;
        if (m_bInitialized) SteamAPI.Shutdown();
    }
}
