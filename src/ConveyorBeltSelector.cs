/*
 * Chooses which of two conveyor belts is active when a game is started from the configuration
 * panel.
 */
using UnityEngine;

public class ConveyorBeltSelector : MonoBehaviour
{
    [SerializeField] private GameObject[] conveyorBelts;
    // Start is called before the first frame update
    void Start()
    {
        PanelConfiguration.onPlay += changeConveyorNumber;
    }

    void OnDestroy()
    {
        PanelConfiguration.onPlay -= changeConveyorNumber;
    }

    private void changeConveyorNumber(GameSettings gs)
    {
        // One player activates the second belt. Any other count, including zero, activates the
        // first.
        if(gs.nbPlayers == 1){
            conveyorBelts[0].SetActive(false);
            conveyorBelts[1].SetActive(true);
        }
        else{
            conveyorBelts[0].SetActive(true);
            conveyorBelts[1].SetActive(false);
        }
    }
}
