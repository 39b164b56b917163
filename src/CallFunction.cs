using UnityEngine;
using UnityEngine.Events;

public class CallFunction : MonoBehaviour
{
    [SerializeField]
    private UnityEvent functionToCall;
    
    //Pour simuler le touché, appeler la fonction depuis la vue/le setactive, etc...
    public void callFunction()
    {
        // Runs whatever listeners were wired in the inspector, so a touch can be simulated from
        // another view or component.
        functionToCall.Invoke();
    }
}
