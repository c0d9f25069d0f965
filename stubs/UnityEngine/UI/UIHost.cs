// Stand-in for the Unity engine (not Unity's code): host-side UI input (clicks and pointer presses/drags).
using System;
using System.Collections.Generic;
using UnityEngine.EventSystems;

namespace UnityEngine.UI
{
    public static class UIHost
    {
        // One pointer per object, from PointerDown to PointerUp.
        private static readonly Dictionary<GameObject, PointerEventData> pointers = new Dictionary<GameObject, PointerEventData>();

        // Clicks the first enabled control on the object (Button: onClick; Toggle: flips isOn).
        // Returns false when the object is inactive or no enabled, interactable control takes the click.
        public static bool Click(GameObject go)
        {
            if (go == null || !go.activeInHierarchy) return false;
            foreach (Selectable s in go.GetComponents<Selectable>())
            {
                if (s == null || !s.TakesClicks || !s.enabled || !s.IsInteractable()) continue;
                Deliver(s.HostClick);
                return true;
            }
            return false;
        }

        public static void PointerDown(GameObject go, Vector2 position)
        {
            var data = new PointerEventData { position = position };
            if (go != null) pointers[go] = data;
            Send<IPointerDownHandler>(go, h => h.OnPointerDown(data));
        }

        public static void Drag(GameObject go, Vector2 position)
        {
            PointerEventData data = Pointer(go, position);
            data.position = position;
            Send<IDragHandler>(go, h => h.OnDrag(data));
        }

        public static void PointerUp(GameObject go, Vector2 position)
        {
            PointerEventData data = Pointer(go, position);
            data.position = position;
            if (go != null) pointers.Remove(go);
            Send<IPointerUpHandler>(go, h => h.OnPointerUp(data));
        }

        private static PointerEventData Pointer(GameObject go, Vector2 position)
        {
            if (go != null && pointers.TryGetValue(go, out PointerEventData data)) return data;
            return new PointerEventData { position = position };
        }

        // Events reach active objects only, and of those only components that are not disabled behaviours.
        private static void Send<T>(GameObject go, Action<T> call) where T : class, IEventSystemHandler
        {
            if (go == null || !go.activeInHierarchy) return;
            foreach (Component c in go.GetComponents<Component>())
            {
                if (c == null || !(c is T handler)) continue;
                if (c is Behaviour b && !b.isActiveAndEnabled) continue;
                Deliver(() => call(handler));
            }
        }

        // As Unity's event system does, an exception in a handler is logged and the host goes on.
        private static void Deliver(Action action)
        {
            try { action(); }
            catch (Exception e) { Debug.LogException(e); }
        }
    }
}
