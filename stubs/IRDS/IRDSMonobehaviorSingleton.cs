// Stand-in for iRDS's IRDSMonobehaviorSingleton<T>: base of the one-per-scene iRDS components; Instance is the awoken object of T or the one found in the scene (null when there is none, as the callers check).
using UnityEngine;

public class IRDSMonobehaviorSingleton<T> : MonoBehaviour where T : MonoBehaviour
{
    protected static T _instance;

    public static T Instance
    {
        get
        {
            if (_instance == null) _instance = FindObjectOfType<T>();
            return _instance;
        }
    }

    protected virtual void Awake()
    {
        if (_instance == null) _instance = this as T;
    }
}
