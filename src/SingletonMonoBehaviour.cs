/*
 * Generic base that gives each subclass T one shared instance. Instance returns the cached object,
 * or else looks up the first loaded T in the scene and caches it, logging a warning if none
 * exists. Awake destroys any further component that is not the object Instance returns.
 */
using UnityEngine;

/// <summary>
/// staticなデータを扱いたいクラスに継承させるためのクラス
/// </summary>
/// <typeparam name="T">シングルトンにしたいクラス名</typeparam>
public class SingletonMonoBehaviour<T> : MonoBehaviour where T : SingletonMonoBehaviour<T>
{
    public static T Instance
    {
        get
        {
            if (instance != null)
            {
                return instance;
            }
            else
            {
                var type = typeof(T);
                // FindObjectOfType looks only at loaded, active objects; when nothing is found the
                // static stays null and the search repeats on the next access.
                instance = (T)FindObjectOfType(type);

                if (instance == null)
                {
                    Debug.LogWarning(string.Format("{0} is nothing.", type));
                }
            }
            return instance;
        }
    }

    private static T instance;

    protected virtual void Awake()
    {
        if (this != Instance)
        {
            // Destroy(this) removes only the duplicate component, leaving its GameObject in place.
            Destroy(this);
            Debug.LogWarning(string.Format("{0} is duplicate.", typeof(T)));
        }
    }

}
