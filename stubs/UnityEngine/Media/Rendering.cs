// Stand-in for the Unity engine (not Unity's code): textures, sprites, materials, renderers, Camera
// and Canvas. Nothing is drawn; the state the game sets and reads is kept.
using System;
using System.Collections.Generic;

namespace UnityEngine
{
    public class Texture : Object
    {
        [SerializeField] private int m_Width;
        [SerializeField] private int m_Height;

        public virtual int width { get => m_Width; set => m_Width = value; }
        public virtual int height { get => m_Height; set => m_Height = value; }
    }

    public class Texture2D : Texture
    {
        private Texture2D() { } // for reflective cloning

        public Texture2D(int width, int height)
        {
            this.width = width;
            this.height = height;
        }
    }

    public class Sprite : Object
    {
        // Host side: a blank sprite with a name.
        public static Sprite Create(string name) => new Sprite { name = name };
    }

    public class Material : Object
    {
        [SerializeField] private List<string> m_TextureNames = new List<string>();
        [SerializeField] private List<Texture> m_Textures = new List<Texture>();

        private Material() { } // for reflective cloning

        // Host side: a material with a name (there are no shaders here).
        public Material(string name) { this.name = name; }

        public Material(Material source)
        {
            if (source == null) throw new ArgumentNullException(nameof(source));
            name = source.name;
            m_TextureNames.AddRange(source.m_TextureNames);
            m_Textures.AddRange(source.m_Textures);
        }

        public Texture GetTexture(string name)
        {
            int i = m_TextureNames.IndexOf(name);
            return i < 0 ? null : m_Textures[i];
        }

        public void SetTexture(string name, Texture value)
        {
            int i = m_TextureNames.IndexOf(name);
            if (i < 0) { m_TextureNames.Add(name); m_Textures.Add(value); }
            else m_Textures[i] = value;
        }
    }

    public class Renderer : Component
    {
        [SerializeField] private bool m_Enabled = true;
        [SerializeField] private Material[] m_Materials = new Material[0];

        // Materials this renderer copied for itself; a clone's renderer does not own them.
        [NonSerialized] private HashSet<Material> owned = new HashSet<Material>();

        public bool enabled { get => m_Enabled; set => m_Enabled = value; }

        private Material Own(Material m)
        {
            if (m == null || owned.Contains(m)) return m;
            var copy = new Material(m) { name = m.name + " (Instance)" };
            owned.Add(copy);
            return copy;
        }

        public Material sharedMaterial
        {
            get => m_Materials.Length > 0 ? m_Materials[0] : null;
            set
            {
                if (m_Materials.Length == 0) m_Materials = new Material[1];
                m_Materials[0] = value;
            }
        }

        public Material[] sharedMaterials
        {
            get => (Material[])m_Materials.Clone();
            set => m_Materials = value == null ? new Material[0] : (Material[])value.Clone();
        }

        // This renderer's own copy of its first material, made on first access.
        public Material material
        {
            get
            {
                if (m_Materials.Length == 0) return null;
                return m_Materials[0] = Own(m_Materials[0]);
            }
            set => sharedMaterial = value;
        }

        // This renderer's own copies of all its materials, in a new array.
        public Material[] materials
        {
            get
            {
                for (int i = 0; i < m_Materials.Length; i++) m_Materials[i] = Own(m_Materials[i]);
                return (Material[])m_Materials.Clone();
            }
            set => sharedMaterials = value;
        }
    }

    public class MeshRenderer : Renderer { }

    public class SpriteRenderer : Renderer
    {
        [SerializeField] private Sprite m_Sprite;

        public Sprite sprite { get => m_Sprite; set => m_Sprite = value; }
    }

    public class Camera : Behaviour
    {
        [SerializeField] private float[] m_LayerCullDistances = new float[32];

        // One distance per layer (0 = the far clip plane); read and assigned as a whole copy.
        public float[] layerCullDistances
        {
            get => (float[])m_LayerCullDistances.Clone();
            set
            {
                if (value == null || value.Length != 32)
                {
                    Debug.LogError("Array needs to contain exactly 32 floats for layerCullDistances.");
                    return;
                }
                m_LayerCullDistances = (float[])value.Clone();
            }
        }
    }

    public class Canvas : Behaviour { }
}
