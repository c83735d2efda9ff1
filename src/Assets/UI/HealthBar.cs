/*
 * Keeps a UI fill image over a world object and shrinks the fill when health changes.
 * SetHealthBarData supplies the target, canvas, moved RectTransform and offset. After that, each
 * Update converts the target's world position into canvas coordinates.
 */
using UnityEngine;
using UnityEngine.UI;

public class HealthBar : MonoBehaviour
{
    private Image healthBar;
    private RectTransform canvasRect;
    private RectTransform parent;
    public Transform objectToFollow;
    private Vector2 offset;

    private void Start()
    {
        healthBar = GetComponent<Image>();
    }

    private void Update()
    {
        RepositionHealthBar();
    }

    public void SetHealthBarData(Transform targetTransform, GameObject canvas, RectTransform parent, Vector2 offset)
    {
        this.objectToFollow = targetTransform;
        this.canvasRect = canvas.GetComponent<RectTransform>();
        this.parent = parent;
        this.offset = offset;
        // Positions the bar at once, so it does not sit in the wrong place until the next Update.
        RepositionHealthBar();
    }

    public void HpChanged(float percent)
    {
        // Lowers the fill relative to its current value: a percent of 25 takes a full bar from 1
        // to 0.75, so repeated calls add up.
        healthBar.fillAmount -= percent / 100f;
    }

    void RepositionHealthBar()
    {
        // Unity's boolean check is also false once the target has been destroyed, so the bar stops
        // moving instead of failing.
        if (!objectToFollow)
        {
            return;
        }

        Vector2 ViewportPosition = Camera.main.WorldToViewportPoint(objectToFollow.transform.position);
        // Maps viewport 0..1 to coordinates centred on the canvas. With a width of 800, viewport x
        // 0.75 gives 600 - 400 = 200.
        Vector2 WorldObject_ScreenPosition = new Vector2(
        ((ViewportPosition.x * canvasRect.sizeDelta.x) - (canvasRect.sizeDelta.x * 0.5f)),
        ((ViewportPosition.y * canvasRect.sizeDelta.y) - (canvasRect.sizeDelta.y * 0.5f)));

        WorldObject_ScreenPosition += offset;
        parent.anchoredPosition = WorldObject_ScreenPosition;
    }
}
