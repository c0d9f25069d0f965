// Stand-in for the Unity engine (not Unity's code): UnityEngine.UI graphics (Graphic, MaskableGraphic, Image) and LayoutRebuilder.
using UnityEngine.EventSystems;

namespace UnityEngine.UI
{
    // Nothing is drawn; a graphic only keeps its Inspector state.
    public class Graphic : UIBehaviour
    {
        [SerializeField] private Color _color = Color.white;

        public virtual Color color { get => _color; set => _color = value; }
    }

    public class MaskableGraphic : Graphic { }

    public class Image : MaskableGraphic
    {
        [SerializeField] private Sprite _sprite;
        [SerializeField] private float _fillAmount = 1f;

        public Sprite sprite { get => _sprite; set => _sprite = value; }
        public float fillAmount { get => _fillAmount; set => _fillAmount = value < 0f ? 0f : value > 1f ? 1f : value; }
    }

    // There is no layout to compute.
    public class LayoutRebuilder
    {
        public static void ForceRebuildLayoutImmediate(RectTransform layoutRoot) { }
    }
}
