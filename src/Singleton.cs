using UnityEngine;

/// <summary>
/// Gives T one shared Instance: the one found in the scene, or a new "(singleton) T" object when
/// there is none, and null once the application is quitting.
/// </summary>
public class Singleton<T> : MonoBehaviour where T : MonoBehaviour
{
    private static T _instance;
    private static object _lock = new object();
    private static bool applicationIsQuitting = false;

    public static T Instance {
        get {
            if (applicationIsQuitting) {
                Debug.LogWarning("[Singleton] Instance '" + typeof(T) +
                    "' already destroyed on application quit. Won't create again - returning null.");
                return null;
            }

            lock(_lock) {
                if (_instance == null) {
                    _instance = (T) FindObjectOfType(typeof(T));
                    if (FindObjectsOfType(typeof(T)).Length > 1) {
                        Debug.LogError("[Singleton] Something went really wrong  " +
                                   " - there should never be more than 1 singleton!" +
                                   " Assigning singleton to the first instance.");
                        return _instance;
                    }
                    if (_instance == null) {
                        GameObject newInstance = new GameObject();
                        _instance = newInstance.AddComponent<T>();
                        newInstance.name = "(singleton) " + typeof(T).ToString();
                        DontDestroyOnLoad(newInstance);
                        Debug.Log("[Singleton] An instance of " + typeof(T) +
                                  " is needed in the scene, so '" + newInstance +
                                  "' was created with DontDestroyOnLoad.");
                    }
                }
                return _instance;
            }
        }
    }

    public void OnDestroy() {
        applicationIsQuitting = true;
    }
}
