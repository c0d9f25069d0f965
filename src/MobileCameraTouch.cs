/*
 * Turns drags on this UI element into per-event pointer deltas written into ThirdPersonCamera's
 * touch fields, which the camera consumes and zeroes each Update.
 */
using UnityEngine;
using UnityEngine.EventSystems;

public class MobileCameraTouch : MonoBehaviour, IDragHandler, IPointerDownHandler
{
    public ThirdPersonCamera camScript;
    private Vector2 lastPointerPosition;

    public void OnPointerDown(PointerEventData eventData)
    {
        // Seeding on press makes the first drag delta measure from the touch point, not from an
        // earlier gesture's end.
        lastPointerPosition = eventData.position;
    }

    public void OnDrag(PointerEventData eventData)
    {
        if (camScript == null) return;

        Vector2 currentPointerPosition = eventData.position;
        Vector2 delta = currentPointerPosition - lastPointerPosition;

        camScript.touchInputX = delta.x;
        camScript.touchInputY = delta.y;

        lastPointerPosition = currentPointerPosition;
    }
}
