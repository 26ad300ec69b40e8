// Part of the Unity engine stand-in: rendering objects as values (materials, renderers, textures, sprites, meshes, text mesh).
using System;
using System.Collections.Generic;

namespace UnityEngine
{
    // shader properties by name; "_Color" and "_MainTex" back color and mainTexture
    public class Material : Object
    {
        readonly Dictionary<string, Color> m_Colors = new Dictionary<string, Color>();
        readonly Dictionary<string, float> m_Floats = new Dictionary<string, float>();
        readonly Dictionary<string, Texture> m_Textures = new Dictionary<string, Texture>();

        // for the host: a blank material
        public Material() { }

        public Material(Material source)
        {
            if (source == null) return;
            name = source.name;
            m_Colors = new Dictionary<string, Color>(source.m_Colors);
            m_Floats = new Dictionary<string, float>(source.m_Floats);
            m_Textures = new Dictionary<string, Texture>(source.m_Textures);
        }

        public Color color { get => GetColor("_Color"); set => SetColor("_Color", value); }
        public Texture mainTexture { get => GetTexture("_MainTex"); set => SetTexture("_MainTex", value); }

        public void SetColor(string name, Color value) => m_Colors[name] = value;
        public Color GetColor(string name) => m_Colors.TryGetValue(name, out Color c) ? c : Color.white;
        public void SetFloat(string name, float value) => m_Floats[name] = value;
        public float GetFloat(string name) => m_Floats.TryGetValue(name, out float f) ? f : 0f;
        public void SetTexture(string name, Texture value) => m_Textures[name] = value;
        public Texture GetTexture(string name) => m_Textures.TryGetValue(name, out Texture t) ? t : null;
    }

    public class Renderer : Component
    {
        bool m_Enabled = true;
        Material m_Material;                 // the shared material (serialized)
        [NonSerialized] Material m_Instance; // this renderer's own copy, made by the first use of material

        public bool enabled { get => m_Enabled; set => m_Enabled = value; }

        public Material sharedMaterial { get => m_Material; set { m_Material = value; m_Instance = null; } }

        // as in Unity, the first use gives this renderer a copy of its shared material, which then replaces it
        public Material material
        {
            get
            {
                if (m_Instance == null)
                {
                    m_Instance = m_Material != null ? new Material(m_Material) : new Material();
                    m_Instance.name = (m_Material != null ? m_Material.name : "Default-Material") + " (Instance)";
                    m_Material = m_Instance;
                }
                return m_Instance;
            }
            set { m_Material = value; m_Instance = value; }
        }

        // one material per renderer here
        public Material[] materials { get => new[] { material }; set => material = value != null && value.Length > 0 ? value[0] : null; }
    }

    public class SpriteRenderer : Renderer
    {
        Sprite m_Sprite;
        Color m_Color = Color.white;

        public Sprite sprite { get => m_Sprite; set => m_Sprite = value; }
        public Color color { get => m_Color; set => m_Color = value; }
    }

    public class MeshRenderer : Renderer { }

    public class ParticleSystemRenderer : Renderer { }

    public class Texture : Object
    {
        protected Texture() { }
        public int width { get; protected set; }
        public int height { get; protected set; }
    }

    public class Texture2D : Texture
    {
        /// <summary>
        /// Only the size is kept here; unlike Unity, no pixel data is allocated.
        /// </summary>
        public Texture2D(int width, int height) { this.width = width; this.height = height; }
    }

    public class Sprite : Object
    {
        // for the host: a blank sprite stands in for missing art
        public Sprite() { }
        public Sprite(Texture2D texture) { this.texture = texture; }

        public Texture2D texture { get; }
    }

    public class Mesh : Object { }

    // what a UI element draws with; kept, not drawn
    public class CanvasRenderer : Component
    {
        Material m_Material;
        Texture m_Texture;
        Mesh m_Mesh;

        public void Clear() { m_Material = null; m_Texture = null; m_Mesh = null; }
        public void SetMaterial(Material material, Texture texture) { m_Material = material; m_Texture = texture; }
        public void SetMesh(Mesh mesh) => m_Mesh = mesh;
    }

    public class TextMesh : Component
    {
        string m_Text = "";
        public string text { get => m_Text; set => m_Text = value; }
    }
}
