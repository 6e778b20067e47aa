/*
 * Finds and caches the scene's component of type T the first time Instance is read.
 */
using UnityEngine;

public class Singleton<T> : MonoBehaviour where T : MonoBehaviour
{
    protected static T _instance;

    public static T Instance
    {
        get
        {
            if (_instance == null)
            {
                _instance = (T)FindObjectOfType((typeof(T)));
            }

            return _instance;
        }
    }
}
