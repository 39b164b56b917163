/*
 * Makes a floating UI element draggable: a press stops its tween and Animator, drags move it under
 * an elastic limit, and releasing springs it back to its start position, then Reset restarts the
 * float animation.
 */
using UnityEngine;
using UnityEngine.EventSystems;
using DG.Tweening;

public class Home_Waste2D_Interaction : MonoBehaviour, IDragHandler, IEndDragHandler, IPointerDownHandler
{
    RectTransform myRectTransform;
    bool isDragging;
    Animator animator;
    [SerializeField] private int animationParameter;

    Vector2 offset;
    Vector2 initialPosition;
    Vector2 dropPos;

    void Start()
    {
        myRectTransform = GetComponent<RectTransform>();

        animator = GetComponent<Animator>();

        animator.SetInteger("FloatAnim", animationParameter);

        initialPosition = myRectTransform.anchoredPosition;

        animator.enabled = true;
    }

    /// <summary>
    /// Maps any x into the open range (-b, b), rising smoothly and slowing near the edge; with
    /// a=1000, b=500, x=1000 gives 1000/2000*500 = 250.
    /// </summary>
    float ElasticClamp(float x, float a, float b)
    {
        return x / (a + Mathf.Abs(x)) * b;
    }

    public void OnDrag(PointerEventData eventData)
    {
        if (!isDragging) return;

        RectTransformUtility.ScreenPointToLocalPointInRectangle(
            myRectTransform.parent as RectTransform, eventData.position, eventData.pressEventCamera, out var pos);

        var updatedPos = pos - offset;

        myRectTransform.anchoredPosition = new Vector2(
            ElasticClamp(updatedPos.x, 1000, 500),
            ElasticClamp(updatedPos.y, 1000, 500));
    }

    public void OnEndDrag(PointerEventData eventData)
    {
        dropPos = myRectTransform.anchoredPosition * 0.2f;
        isDragging = false;
        myRectTransform.DOAnchorPos(initialPosition, 1, true).SetEase(Ease.OutElastic).onComplete = Reset;
    }

    bool isAnimating = true;
    public void OnPointerDown(PointerEventData eventData)
    {
        // Stops a running spring-back tween so it does not fight the drag.
        DOTween.Kill(myRectTransform);
        isDragging = true;
        animator.enabled = false;

        // offset is the press point in the element's own local space, subtracted in OnDrag so the
        // grabbed point stays under the pointer.
        RectTransformUtility.ScreenPointToLocalPointInRectangle(
            myRectTransform, eventData.position, eventData.pressEventCamera, out offset);
    }

    void Reset()
    {
        animator.Rebind();
        animator.SetInteger("FloatAnim", animationParameter);
        animator.enabled = true;
    }
}
