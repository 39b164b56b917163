/*
 * Drives a heart icon that beats endlessly and fills according to the player's remaining life.
 */
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.UI;
using DG.Tweening;
using TMPro;

public class TableHeartAnim : MonoBehaviour
{
    [SerializeField] RectTransform _heart;
    [SerializeField] Image _heartFilling;
    [SerializeField] TMP_Text _text;
    Color _textColor;

    private void Start()
    {
        _textColor = _text.color;
        BeatIn();
    }

    private void Update()
    {
        if (GameManager.Instance != null && GameManager.Instance.CurrentGame != null && GameManager.Instance.CurrentGame.PlayerData != null)
        {
            // Life is read on a 0 to 3 scale, so 2 lives fill two thirds.
            _heartFilling.fillAmount = GameManager.Instance.CurrentGame.PlayerData.Life / 3f;

            // Text turns white at 1 life or fewer and reverts otherwise.
            if (GameManager.Instance.CurrentGame.PlayerData.Life < 2)
            {
                _text.color = Color.white;
            }
            else
            {
                _text.color = _textColor;
            }
        }
    }
    #region Anim

    private void BeatIn()
    {
        // BeatIn and BeatOut chain each other, so the pulse, 0.605 scale over 0.15 s then 0.55
        // over 0.7 s, never stops.
        _heart.DOScale(Vector3.one * 0.55f * 1.1f, 0.15f).OnComplete(BeatOut);
    }

    private void BeatOut()
    {
        _heart.DOScale(Vector3.one * 0.55f, 0.7f).OnComplete(BeatIn);
    }

    #endregion
}
