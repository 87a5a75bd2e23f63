using UnityEngine;
using Zensator;

/// <summary>
/// One component of type T per game, found in the scene on first use. Scenes here are switched
/// on one root, never unloaded, so the instance lives as long as the game.
/// </summary>
public class SingletonDontDestroyMono<T> : JSingleton<T> where T : MonoBehaviour
{
}
