// Stand-in for the Unity engine (not Unity's code): UnityEngine.EventSystems (pointer handler interfaces, event data, UIBehaviour).
namespace UnityEngine.EventSystems
{
    public interface IEventSystemHandler { }
    public interface IPointerDownHandler : IEventSystemHandler { void OnPointerDown(PointerEventData eventData); }
    public interface IPointerUpHandler : IEventSystemHandler { void OnPointerUp(PointerEventData eventData); }
    public interface IDragHandler : IEventSystemHandler { void OnDrag(PointerEventData eventData); }

    public class BaseEventData { }

    public class PointerEventData : BaseEventData
    {
        public Vector2 position { get; set; }
    }

    // Base of the UI components, as in Unity.
    public abstract class UIBehaviour : MonoBehaviour { }
}
