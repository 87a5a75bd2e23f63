using UnityEngine;

/// <summary>
/// One component of type T per game. Instance is the one that woke last, or the first one found
/// in the scene when none has woken yet. Scenes here are switched on one root, never unloaded, so
/// the instance lives as long as the game.
/// </summary>
public class SingletonDonDestoryMono<T> : MonoBehaviour where T : MonoBehaviour
{
    private static T _instance;

    public static T Instance
    {
        get
        {
            if (_instance == null)
                _instance = FindObjectOfType<T>();
            return _instance;
        }
    }

    public virtual void Awake()
    {
        _instance = this as T;
    }
}
