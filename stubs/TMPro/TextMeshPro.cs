// Stand-in for TextMeshPro's 3D text component: the text and colour only.
namespace TMPro
{
    public class TextMeshPro : UnityEngine.UI.Graphic
    {
        public string text = "";
    }
}
