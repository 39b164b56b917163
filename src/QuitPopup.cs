/*
 * Opens the quit menu after a press is held on this element for _pressDuration seconds (2 by
 * default). Releasing resets the count. ModeUIManager's _activeMenu flag keeps a continued hold
 * from reopening the menu on each frame.
 */
using UnityEngine;
using UnityEngine.EventSystems;

public class QuitPopup : MonoBehaviour, IPointerDownHandler, IPointerUpHandler
{
    [SerializeField] private float _pressDuration = 2f;
    private float _timer;
    private bool _pressing;

    private bool _menuActive;

    //Ajout de ca pour fonctionner sur tablette, éviter les artefacts de positionnement
    [SerializeField] private RectTransform _parent;

    public void OnPointerDown(PointerEventData eventData)
    {
        _pressing = true;
    }

    public void OnPointerUp(PointerEventData eventData)
    {
        _pressing = false;
        _timer = 0;
    }

    private void Update()
    {
        if (_pressing)
        {
            // The timer grows only while pressed, so a release before 2 s never reaches the menu.
            _timer += Time.deltaTime;
            if (_timer >= _pressDuration && !ModeUIManager.Instance._activeMenu)
            {
                ModeUIManager.Instance.showQuitMenu(_parent);
            }
        }
    }
}
