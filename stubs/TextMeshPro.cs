// Stand-in for TextMeshPro, not the package: a text in the scene with its sorting order and colour.
using UnityEngine;

namespace TMPro
{
    public class TextMeshPro : Component
    {
        public string text = "";
        public int sortingOrder;
        public Color32 color = new Color32(255, 255, 255, 255);
    }
}
