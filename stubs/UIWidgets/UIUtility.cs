// Stand-in for the UIWidgets helper statics: find a widget by object name, wrap text in a rich-text colour tag.
using UnityEngine;

namespace Unitycoding.UIWidgets
{
    public static class UIUtility
    {
        public static T Find<T>(string name) where T : Component
        {
            GameObject go = GameObject.Find(name);
            return go == null ? null : go.GetComponent<T>();
        }

        public static string ColorString(string text, Color color)
        {
            return "<color=#" + ColorUtility.ToHtmlStringRGB(color) + ">" + text + "</color>";
        }
    }
}
