using System.Text.RegularExpressions;
using UnityEngine;

/// <summary>
/// Base of components that show text: Parse turns "#color=text#" spans into rich text and fills
/// "{key}" placeholders from data, then from AdditionalData.
/// </summary>
public class MonoParser : MonoBehaviour
{
    public ParserInterface data;
    public ParserInterface AdditionalData;

    private static readonly Regex ColorSpan = new Regex("#([A-Za-z]+)=(.*?)#", RegexOptions.Singleline);
    private static readonly Regex Placeholder = new Regex(@"\{([A-Za-z0-9_.]+)\}");

    /// <summary>
    /// Null or empty text gives null, which callers take as "show nothing". Unresolved keys stay as
    /// they are.
    /// </summary>
    public string Parse(string text)
    {
        if (string.IsNullOrEmpty(text))
        {
            return null;
        }
        text = ColorSpan.Replace(text, m => "<color=" + m.Groups[1].Value + ">" + m.Groups[2].Value + "</color>");
        return Placeholder.Replace(text, m =>
        {
            string value = Ask(data, m.Groups[1].Value);
            if (string.IsNullOrEmpty(value))
            {
                value = Ask(AdditionalData, m.Groups[1].Value) ?? value;
            }
            return value ?? m.Value;
        });
    }

    /// <summary>
    /// A destroyed component (such as the GameMaster of a finished battle) counts as no source.
    /// </summary>
    private static string Ask(ParserInterface source, string key)
    {
        if (source == null || (source is UnityEngine.Object o && o == null))
        {
            return null;
        }
        return source.GetString(key);
    }
}
