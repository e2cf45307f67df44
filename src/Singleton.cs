using UnityEngine;

/// <summary>
/// Base of the game's managers. Instance is set in Awake; before that, and after the instance is
/// destroyed, it falls back to the active object of type T in the loaded scenes.
/// </summary>
public class Singleton<T> : MonoBehaviour where T : MonoBehaviour
{
    private static T s_Instance;

    public static T Instance
    {
        get
        {
            if (s_Instance == null)
            {
                s_Instance = FindObjectOfType<T>();
            }
            return s_Instance;
        }
    }

    public virtual void Awake()
    {
        s_Instance = this as T;
    }

    public virtual void OnDestroy()
    {
        if (s_Instance == this)
        {
            s_Instance = null;
        }
    }
}
