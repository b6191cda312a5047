using UnityEngine;

/// <summary>
/// A MonoBehaviour with one instance in the scene, reachable through Instance once it has woken.
/// </summary>
public class SingletonBehaviour<T> : MonoBehaviour where T : MonoBehaviour
{
    public static T
        Instance;

    protected virtual void Awake()
    {
        Instance = this as T;
    }
}
