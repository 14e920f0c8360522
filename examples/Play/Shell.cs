/*
 * Turns one typed command into simulated player input on the live scene. Execute splits the line
 * into words and resolves a slash path to an active object. It then clicks, hovers, types into,
 * sets or calls a method on that object's enabled components, sends keys to Host, or advances
 * time. Every command except wait, frames and quit ends with one Host.Step, so each input is
 * followed by a frame. lastClick carries the object clicked by the previous command, so a repeated
 * click becomes a double click. Errors become "error:" lines on Out, and the run goes on.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Reflection;
using TMPro;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;
using Unitycoding.UIWidgets;

/// <summary>Typed commands standing in for the player's mouse and keyboard (see jobs.md, "The start").</summary>
public class Shell
{
    /// <summary>
    /// Output defaults to standard output; the full exception text goes to standard error.
    /// </summary>
    public TextWriter Out = System.Console.Out;
    public bool Quit;
    GameObject lastClick;

    public void Execute(string line)
    {
        line = line.Trim();
        // A trimmed non-empty line starts with a non-space, so Split returns at least one word and
        // a[0] is valid.
        if (line.Length == 0 || line.StartsWith("#")) return;
        List<string> a = Split(line);
        string cmd = a[0];
        // Only the click command sets this. Any other command therefore clears lastClick at the
        // end of Execute.
        GameObject clicked = null;
        try
        {
            switch (cmd)
            {
                case "click": clicked = Target(a, 1); if (clicked != null) Click(clicked); break;
                case "hover": Pointer(Target(a, 1), true); break;
                case "leave": Pointer(Target(a, 1), false); break;
                // Target(a, 2) makes sure a method name follows the path. Any further words become
                // the method's arguments.
                case "press": { GameObject go = Target(a, 2); if (go != null) Press(go, a[2], a.Skip(3).ToList()); break; }
                // The remaining words are joined with single spaces, so "type Canvas/NewGame/Name
                // my  save" enters "my save". Quotes keep runs of spaces.
                case "type": { GameObject go = Target(a, 1); if (go != null) Type(go, a.Count > 2 ? string.Join(" ", a.Skip(2)) : ""); break; }
                case "set": { GameObject go = Target(a, 2); if (go != null) Set(go, a[2]); break; }
                // The key is held down for one frame and released before the closing Step, so
                // polling code sees it pressed for exactly one frame. Use hold and release to keep
                // it down across commands.
                case "key": if (Key(a) is KeyCode k) { Host.KeyDown(k); Host.Step(); Host.KeyUp(k); } break;
                case "hold": if (Key(a) is KeyCode h) Host.KeyDown(h); break;
                case "release": if (Key(a) is KeyCode r) Host.KeyUp(r); break;
                // Invariant parsing makes "0.5" work in any locale. The early return skips the
                // closing Step because Host has already run frames, and clearing lastClick makes a
                // following click a single click.
                case "wait": Host.RunSeconds(float.Parse(a[1], CultureInfo.InvariantCulture)); lastClick = null; return;
                case "frames": Host.RunFrames(int.Parse(a[1])); lastClick = null; return;
                case "load": Host.LoadScene(a[1]); break;
                case "show": Walk(a, Show); break;
                case "tree": Walk(a, go => Out.WriteLine(PathOf(go))); break;
                case "quit": Quit = true; return;
                default: Out.WriteLine("error: unknown command " + cmd); break;
            }
        }
        catch (Exception e)
        {
            // Reflection calls such as Press wrap thrown exceptions, so the inner one is reported
            // to show the real type and message.
            if (e is TargetInvocationException t && t.InnerException != null) e = t.InnerException;
            Out.WriteLine("error: " + e.GetType().Name + ": " + e.Message);
            System.Console.Error.WriteLine(e);
        }
        lastClick = clicked;
        Host.Step();
    }

    // Words split on spaces; "double quotes" keep spaces inside one word.
    static List<string> Split(string line)
    {
        var r = new List<string>();
        var cur = new System.Text.StringBuilder();
        bool quoted = false, any = false;
        foreach (char c in line)
        {
            // A quote toggles quoting and counts as word content, so "" yields an empty word and
            // ab"c d" yields one word, abc d. Runs of unquoted spaces yield no empty words.
            if (c == '"') { quoted = !quoted; any = true; }
            else if (c == ' ' && !quoted) { if (any) r.Add(cur.ToString()); cur.Clear(); any = false; }
            else { cur.Append(c); any = true; }
        }
        if (any) r.Add(cur.ToString());
        return r;
    }

    // The object at a[1]; words is how many words the command needs after its name.
    GameObject Target(List<string> a, int words)
    {
        if (a.Count < words + 1) { Out.WriteLine("error: " + a[0] + " needs " + (words > 1 ? "PATH and a value" : "a PATH")); return null; }
        GameObject go = Find(a[1]);
        if (go == null) Out.WriteLine("error: no active object at " + a[1]);
        return go;
    }

    /// <summary>The active object at a scene path of names separated by '/', starting at a root; "Name#2" is the second active one of that name.</summary>
    public static GameObject Find(string path)
    {
        GameObject go = null;
        foreach (string part in path.Trim('/').Split('/'))
        {
            // The hash must come after the first character, so "#x" is a plain name. In "A#b" the
            // suffix is not a number, so the whole part is the name and n is reset to 1, since
            // TryParse left it at 0.
            int hash = part.LastIndexOf('#'), n = 1;
            bool indexed = hash > 0 && int.TryParse(part.Substring(hash + 1), out n);
            string name = indexed ? part.Substring(0, hash) : part;
            if (!indexed) n = 1;
            // Only activeSelf siblings are counted, so "Save#2" is the second active Save. Because
            // every step walks down from an active root, the result is active in the hierarchy.
            go = Siblings(go).Where(g => g.name == name).Skip(n - 1).FirstOrDefault();
            if (go == null) return null;
        }
        return go;
    }

    static IEnumerable<GameObject> Siblings(GameObject parent) => (parent == null ? Host.Roots()
        : parent.transform.Cast<Transform>().Select(t => t.gameObject)).Where(g => g.activeSelf);

    /// <summary>
    /// Inverse of Find for active objects: a "#k" suffix is added only when active siblings share
    /// the name, and k is the object's position among them.
    /// </summary>
    static string PathOf(GameObject go)
    {
        GameObject parent = go.transform.parent == null ? null : go.transform.parent.gameObject;
        var same = Siblings(parent).Where(g => g.name == go.name).ToList();
        string name = same.Count > 1 ? go.name + "#" + (same.IndexOf(go) + 1) : go.name;
        return parent == null ? name : PathOf(parent) + "/" + name;
    }

    /// <summary>
    /// Components that are not Behaviours, such as Transform, are always included. Behaviours count
    /// only while enabled.
    /// </summary>
    static IEnumerable<Component> Live(GameObject go) => go.GetComponents<Component>().Where(c => !(c is Behaviour b) || b.enabled);

    void Click(GameObject go)
    {
        var data = new PointerEventData { clickCount = go == lastClick ? 2 : 1 };
        // The component list is copied first, so handlers that add or destroy components do not
        // change this loop.
        foreach (Component c in Live(go).ToArray())
        {
            // One component may get several calls in this order: pointer down, pointer click,
            // HitBehavior.Click, Button.onClick if interactable, and a Toggle flip. Setting isOn
            // raises the Toggle's onValueChanged.
            if (c is IPointerDownHandler d) d.OnPointerDown(data);
            if (c is IPointerClickHandler h) h.OnPointerClick(data);
            if (c is HitBehavior hb) hb.Click();
            if (c is Button b && b.interactable) b.onClick.Invoke();
            if (c is Toggle t && t.interactable) t.isOn = !t.isOn;
        }
    }

    void Pointer(GameObject go, bool enter)
    {
        if (go == null) return;
        // The mouse message comes first, for scripts that use OnMouseEnter or OnMouseExit, and
        // then the UI pointer handlers.
        Host.Message(go, enter ? "OnMouseEnter" : "OnMouseExit");
        var data = new PointerEventData();
        foreach (Component c in Live(go).ToArray())
        {
            if (enter && c is IPointerEnterHandler e) e.OnPointerEnter(data);
            if (!enter && c is IPointerExitHandler x) x.OnPointerExit(data);
        }
    }

    /// <summary>Calls a public method of a component on the object, as a UI event wired in the scene would.</summary>
    void Press(GameObject go, string method, List<string> args)
    {
        // The first public method, across enabled components in order, that matches the name and
        // argument count and whose arguments all convert is invoked. Overloads whose conversion
        // fails are skipped.
        foreach (Component c in Live(go))
            foreach (MethodInfo m in c.GetType().GetMethods(BindingFlags.Public | BindingFlags.Instance))
            {
                if (m.Name != method || m.GetParameters().Length != args.Count) continue;
                object[] values = m.GetParameters().Select((p, i) => Arg(args[i], p.ParameterType)).ToArray();
                if (values.Contains(Missing.Value)) continue;
                m.Invoke(c, values);
                return;
            }
        Out.WriteLine("error: no public method " + method + "(" + args.Count + " args) on " + PathOf(go));
    }

    /// <summary>
    /// Conversion is tried in this order: string, int, invariant float, bool, enum
    /// (case-sensitive), then a scene path giving a GameObject or a component on it. Missing.Value
    /// marks a failed conversion.
    /// </summary>
    static object Arg(string s, Type t)
    {
        if (t == typeof(string)) return s;
        if (t == typeof(int) && int.TryParse(s, out int i)) return i;
        if (t == typeof(float) && float.TryParse(s, NumberStyles.Float, CultureInfo.InvariantCulture, out float f)) return f;
        if (t == typeof(bool) && bool.TryParse(s, out bool b)) return b;
        if (t.IsEnum && Enum.TryParse(t, s, out object e)) return e;
        GameObject go = Find(s);
        if (go != null && t == typeof(GameObject)) return go;
        if (go != null && typeof(Component).IsAssignableFrom(t) && go.GetComponent(t) != null) return go.GetComponent(t);
        return Missing.Value;
    }

    void Type(GameObject go, string text)
    {
        InputField f = go.GetComponent<InputField>();
        if (f == null) { Out.WriteLine("error: no InputField at " + PathOf(go)); return; }
        // Setting the text and then raising onEndEdit stands in for a user who finishes editing
        // the field.
        f.text = text;
        f.onEndEdit.Invoke(text);
    }

    void Set(GameObject go, string v)
    {
        // Slider, Toggle and Dropdown are tried in that order. For a toggle only "1", "on" and
        // "true" switch it on, and any other word switches it off.
        if (go.GetComponent<Slider>() is Slider s) s.value = float.Parse(v, CultureInfo.InvariantCulture);
        else if (go.GetComponent<Toggle>() is Toggle t) t.isOn = v == "1" || v == "on" || v == "true";
        else if (go.GetComponent<Dropdown>() is Dropdown d) d.value = int.Parse(v);
        else Out.WriteLine("error: no Slider, Toggle or Dropdown at " + PathOf(go));
    }

    KeyCode? Key(List<string> a)
    {
        // Key names are matched ignoring case, so "escape" gives KeyCode.Escape.
        if (a.Count > 1 && Enum.TryParse(a[1], true, out KeyCode k)) return k;
        Out.WriteLine("error: unknown key " + (a.Count > 1 ? a[1] : ""));
        return null;
    }

    void Walk(List<string> a, Action<GameObject> visit)
    {
        if (a.Count > 1)
        {
            GameObject go = Find(a[1]);
            if (go == null) Out.WriteLine("error: no active object at " + a[1]);
            else Visit(go, visit);
        }
        else foreach (GameObject root in Host.Roots()) if (root.activeSelf) Visit(root, visit);
    }

    /// <summary>
    /// Depth-first pre-order walk that skips inactive children together with their subtrees.
    /// </summary>
    static void Visit(GameObject go, Action<GameObject> visit)
    {
        visit(go);
        foreach (Transform c in go.transform) if (c.gameObject.activeSelf) Visit(c.gameObject, visit);
    }

    /// <summary>
    /// Newlines are escaped so each shown object stays on one output line.
    /// </summary>
    static string Q(string s) => "\"" + (s ?? "").Replace("\n", "\\n") + "\"";

    void Show(GameObject go)
    {
        var parts = new List<string>();
        foreach (Component c in Live(go))
        {
            // The else-if chain lets each component add at most one part. Empty texts and images
            // filled to 1 add nothing.
            if (c is Text t && t.text.Length > 0) parts.Add(Q(t.text));
            else if (c is TextMeshPro tm && tm.text.Length > 0) parts.Add(Q(tm.text));
            else if (c is InputField f) parts.Add("input " + Q(f.text));
            else if (c is Slider s) parts.Add("slider " + s.value.ToString(CultureInfo.InvariantCulture) + "/" + s.maxValue.ToString(CultureInfo.InvariantCulture));
            else if (c is Toggle tg) parts.Add(tg.isOn ? "[x]" : "[ ]");
            else if (c is Dropdown d) parts.Add("dropdown " + d.value + (d.value < d.options.Count ? " " + Q(d.options[d.value].text) : ""));
            else if (c is Image i && i.fillAmount < 1) parts.Add("fill " + i.fillAmount.ToString("0.##", CultureInfo.InvariantCulture));
            else if (c is Button b) parts.Add(b.interactable ? "[button]" : "[button disabled]");
            else if (c is Tooltip tip && tip.isVisible) parts.Add("tooltip " + Q(tip.text));
        }
        // Objects with nothing to show print no line.
        if (parts.Count > 0) Out.WriteLine(PathOf(go) + ": " + string.Join(" ", parts));
    }
}
