// Stand-in for the UIWidgets tooltip: keeps what it shows so the host can print it.
using UnityEngine;

namespace Unitycoding.UIWidgets
{
    public class Tooltip : MonoBehaviour
    {
        public string text;
        public bool isVisible;

        public void Show(string text, Sprite icon, float width, bool showBackground) { this.text = text; isVisible = true; }

        public void Close() { isVisible = false; }
    }
}
