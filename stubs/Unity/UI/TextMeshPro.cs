// Part of the Unity engine stand-in: TextMesh Pro's text components as values (TMP_Text, TextMeshProUGUI, TextMeshPro).
using UnityEngine;
using UnityEngine.UI;

namespace TMPro
{
    public abstract class TMP_Text : Graphic
    {
        string m_text = "";

        /// <summary>
        /// Only stored here; TextMesh Pro also rebuilds the text's mesh.
        /// </summary>
        public virtual string text { get => m_text; set => m_text = value; }
    }

    public class TextMeshProUGUI : TMP_Text { }

    public class TextMeshPro : TMP_Text { }
}
