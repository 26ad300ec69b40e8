// Stands in for EasyFontTextMesh, the third-party text-mesh component (EasyFont plug-in).
using UnityEngine;

public class EasyFontTextMesh : MonoBehaviour
{
    public string Text;
    public Color FontColorTop;
    public Color FontColorBottom;
    public Color OutlineColor;
}
