/*
 * Sets the end-of-game label each time the felicitation panel event fires, choosing one of two
 * messages from the current player's score; subscribes on Awake and unsubscribes on destroy.
 */
using TMPro;
using UnityEngine;

public class DisplayEndText : MonoBehaviour
{
    private TextMeshProUGUI endText;

    private void Awake()
    {
        endText = GetComponent<TextMeshProUGUI>();
        ModeUIManager.OnShowFelicitationPanel += updateText;
    }

    private void OnDestroy()
    {
        ModeUIManager.OnShowFelicitationPanel -= updateText;
    }

    private void updateText()
    {
        string text;
        // A score of 100 or less gets the first message; 101 and above gets the second.
        if ( GameManager.Instance.CurrentGame.PlayerData.Score <= 100)
        {
            text = "Fin de partie";
        }
        else
        {
            text = "Bien joué !";
        }
        
        endText.text = text;
    }
}
