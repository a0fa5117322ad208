// Headless stand-in for TextMesh Pro's TMP_ColorGradient asset (TMPro): a text gradient asset; the game only holds references to it.
using UnityEngine;

namespace TMPro
{
    public class TMP_ColorGradient : ScriptableObject
    {
    }
}
