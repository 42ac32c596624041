/*
 * On first use, finds a scene object of type T, caches it and returns it, creating a new
 * GameObject named after the type when none exists. Unity's overloaded == treats a destroyed
 * object as null, so a destroyed instance triggers a new search.
 */
using UnityEngine;

public class SingletonMono<T> : MonoBehaviour where T : MonoBehaviour
{
    static T instance;
    public static T Instance
    {
        get
        {
            if (instance == null)
            {
                //不能new
                instance = (T)FindObjectOfType(typeof(T));
                // When several objects of T exist, the first one found is cached and returned
                // without creating anything.
                if (FindObjectsOfType(typeof(T)).Length > 1)
                {
                    return instance;
                }

                if (instance == null)
                {
                    GameObject singleton = new GameObject(typeof(T).ToString());
                    instance = singleton.AddComponent<T>();
                }
            }

            return instance;
        }
        set
        {
            instance = value;
        }
    }

}
