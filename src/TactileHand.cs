using UnityEngine;

/// <summary>
/// Gestion de la main de l'utilisateur
/// </summary>
public class TactileHand : MonoBehaviour
{
    /// <summary>
    /// Bone qui indique la position de l'objet dans la main
    /// </summary>
    [SerializeField] private Transform objectSnap;
  
    /// <summary>
    /// recuperation pour avoir la reference a l'objectSnap de la main
    /// </summary>
    /// <returns></returns>
    public Transform GetObjectSnap()
    {
        return objectSnap;
    }

    #region Getter & Setter

    /// <summary>
    /// L'objet qui se trouve dans la main
    /// </summary>
    private Actionable actionableInHand;
    public Actionable ActionableInHand => actionableInHand;
    #endregion

    #region Event

    /// <summary>
    /// Deplacement de la main
    /// </summary>
    public event System.Action<Transform> onHandMoved;
    public void handMoved(Transform valeur)
    {
        if (onHandMoved != null)
        {
            onHandMoved(valeur);
        }
    }
    #endregion

    private void Awake()
    {
        // With no bone assigned, the snap point is this hand's own transform.
        if (objectSnap == null)
        {
            objectSnap = this.transform;
        }
    }

    private void Update()
    {
        // Raises the move event every frame, whether or not the hand moved.
        handMoved(this.transform);
    }

    /// <summary>
    /// Permet d'attraper des objets qui ont l'interface d'action "Actionable"
    /// </summary>
    /// <param name="actionable">Objet qui a l'interface "Actionable"</param>
    public void catchObject(Actionable actionable)
    {
        // What the hand already holds is let go first: a hand holds one object at a time.
        releaseObject();
        if (actionable.IsCatched)
        {
            actionable.CatcherHand.releaseObject();
        }
        actionableInHand = actionable;
        actionableInHand.catchedBy(this);
    }

    /// <summary>
    /// Permet de lacher l'objet(qui a l'interface d'action "Actionable") contenue dans la main si il y en un
    /// </summary>
    public void releaseObject()
    {
        if (actionableInHand != null)
        {
            actionableInHand.released();
            actionableInHand = null;
        }
    }

    /// <summary>
    /// Methode pour renvoyer si la main en question a un objet dedans.
    /// </summary>
    /// <returns>retourne si la main est vide</returns>
    public bool isEmpty()
    {
        return actionableInHand == null;
    }

    public bool isLeftHand()
    {
        return false;
    }

    /// <summary>
    /// Detruit l'objet dans la main
    /// </summary>
    public void destroyObjectInHand()
    {
        if (!isEmpty())
        {
            // The reference is not cleared; it stays until releaseObject or the hand's
            // destruction.
            Object.Destroy(actionableInHand.gameObject);
        }
    }
}
