// Stand-in for the third-party Joystick asset (not its code): an on-screen stick whose
// Horizontal/Vertical follow the pointer's offset from where it was pressed.
using UnityEngine;
using UnityEngine.EventSystems;

public class Joystick : MonoBehaviour, IPointerDownHandler, IDragHandler, IPointerUpHandler
{
    [Tooltip("Pointer offset, in pixels, that gives full deflection.")]
    public float handleRange = 100f;

    private Vector2 origin;
    private Vector2 input;

    public float Horizontal => input.x;
    public float Vertical => input.y;

    public void OnPointerDown(PointerEventData eventData)
    {
        origin = eventData.position;
        OnDrag(eventData);
    }

    public void OnDrag(PointerEventData eventData)
    {
        Vector2 v = handleRange > 0f ? (eventData.position - origin) / handleRange : Vector2.zero;
        float m = v.magnitude;
        input = m > 1f ? v / m : v;
    }

    public void OnPointerUp(PointerEventData eventData) => input = Vector2.zero;
}
