// Part of the Unity engine stand-in: UI graphics as values (Graphic, Image, RawImage, Text, CanvasGroup); nothing is drawn.
using UnityEngine.EventSystems;

namespace UnityEngine.UI
{
    public class Graphic : UIBehaviour
    {
        static Material s_DefaultMaterial;

        Color m_Color = Color.white;
        Material m_Material;

        public virtual Color color { get => m_Color; set => m_Color = value; }

        // without a material of its own a graphic uses the one default UI material, as Unity does
        public virtual Material material
        {
            get => m_Material != null ? m_Material : s_DefaultMaterial ??= new Material { name = "Default UI Material" };
            set => m_Material = value;
        }

        public virtual Material materialForRendering => material;
    }

    public class Image : Graphic
    {
        Sprite m_Sprite;
        float m_FillAmount = 1f;

        public Sprite sprite { get => m_Sprite; set => m_Sprite = value; }
        public float fillAmount { get => m_FillAmount; set => m_FillAmount = Mathf.Clamp01(value); }
    }

    public class RawImage : Graphic
    {
        Texture m_Texture;
        public Texture texture { get => m_Texture; set => m_Texture = value; }
    }

    public class Text : Graphic
    {
        string m_Text = "";
        int m_FontSize = 14;

        public virtual string text { get => m_Text; set => m_Text = value ?? ""; }
        public int fontSize { get => m_FontSize; set => m_FontSize = value; }

        // an estimate: one line of fontSize per line of text (no wrapping, no font metrics)
        public virtual float preferredHeight
        {
            get
            {
                if (string.IsNullOrEmpty(m_Text)) return 0f;
                return m_Text.Split('\n').Length * m_FontSize;
            }
        }
    }

    public class ScrollRect : UIBehaviour
    {
        Vector2 m_Velocity;
        public Vector2 velocity { get => m_Velocity; set => m_Velocity = value; }
    }

    public class GridLayoutGroup : UIBehaviour { }
}

namespace UnityEngine
{
    public sealed class CanvasGroup : Behaviour
    {
        float m_Alpha = 1f;
        bool m_Interactable = true;
        bool m_BlocksRaycasts = true;

        public float alpha { get => m_Alpha; set => m_Alpha = Mathf.Clamp01(value); }
        public bool interactable { get => m_Interactable; set => m_Interactable = value; }
        public bool blocksRaycasts { get => m_BlocksRaycasts; set => m_BlocksRaycasts = value; }
    }
}
