using UnityEngine;

/// <summary>
/// On first access this finds an existing T in the scene, or creates a GameObject holding one.
/// </summary>
public class AutoCleanupSingleton<T> : MonoBehaviour where T : MonoBehaviour
{
    private static T _instance;

    public static T Instance
    {
        get
        {
            if (_instance == null)
            {
                _instance = FindObjectOfType<T>(); 
                if (_instance == null)
                {
                    _instance = new GameObject("Instance of " + typeof(T)).AddComponent<T>();
                }
            }
                
            return _instance;
        }
    }

    void Awake()
    {
        // An object whose Awake runs after _instance is set to another object is destroyed along
        // with its GameObject.
        if (_instance != null && _instance != this)
            Destroy(this.gameObject);
    }
}
