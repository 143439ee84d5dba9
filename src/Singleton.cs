using UnityEngine;

/// <summary>
/// Base of the app-wide components. Instance is the one in the scene, or a new GameObject named
/// after T with T added, so its Awake sets the defaults. It is looked up on each call, so a
/// destroyed or reset scene never leaves a stale instance behind.
/// </summary>
public class Singleton<T> : MonoBehaviour where T : MonoBehaviour
{
    public static T Instance
    {
        get
        {
            T instance = FindObjectOfType<T>();
            if (instance == null)
            {
                instance = new GameObject(typeof(T).Name).AddComponent<T>();
            }
            return instance;
        }
    }
}
