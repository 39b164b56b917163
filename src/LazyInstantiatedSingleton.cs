using UnityEngine;

/**
 * LazyInstantiatedSingleon est un singleton appelé
 * lors d'une utilisation de l'instance.
 *
 * De plus, il assure la multi-thread-safety. 
 */
public class LazyInstantiatedSingleton<T> : MonoBehaviour where T : MonoBehaviour
{
    private static T _instance = null;
    private static readonly object padlock = new object();

    #region "Méthodes d'accès à l'instance"

    /// <summary>
    /// Never creates an object. Returns null when no T exists, and searches again on the next
    /// access.
    /// </summary>
    public static T Instance
    {
        get
        {
            lock (padlock)
            {
                if (_instance == null)
                    _instance = FindObjectOfType<T>();
                return _instance;
            }
        }
    }

    #endregion
}
