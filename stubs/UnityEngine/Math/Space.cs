// Stand-in for the Unity engine (not Unity's code): Space, the frame for Transform.Translate/Rotate.
namespace UnityEngine
{
    public enum Space { World = 0, Self = 1 }
}
