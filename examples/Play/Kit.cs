using System;
using System.Collections;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using Assets.HeroEditor.Common.CharacterScripts;
using System.Reflection;
using TMPro;
using UnityEngine;
using UnityEngine.UI;
using Unitycoding.UIWidgets;

/// <summary>Compact helpers for building scenes in code, as the Unity editor would have.</summary>
public static class Kit
{
    public static readonly Sprite Sprite = new Sprite { name = "blank" };
    public static readonly AudioClip Clip = new AudioClip { name = "blank" };
    public static readonly UnityEngine.Audio.AudioMixer Mixer = new UnityEngine.Audio.AudioMixer { name = "Mixer" };
    static readonly List<(GameObject go, bool active)> roots = new List<(GameObject, bool)>();
    static GameObject prefabs;

    /// <summary>Runs a scene builder; roots stay inactive while it wires fields, then wake (Awake) in creation order.</summary>
    public static void Build(Action builder)
    {
        roots.Clear();
        prefabs = null;
        Music();
        builder();
        foreach (var (go, active) in roots.ToArray()) if (active) go.SetActive(true);
        roots.Clear();
    }

    /// <summary>The music master every scene holds, with one blank clip per named track and sound set.</summary>
    static void Music()
    {
        GameObject go = Obj("Music");
        MusicMaster m = go.AddComponent<MusicMaster>();
        m.musicSource = go.AddComponent<AudioSource>();
        m.soundSource = go.AddComponent<AudioSource>();
        m.music = Sets("MainMenu Campain Combat");
        m.sounds = Sets("battle_lost battle_win book build click coin die error heal heal_item hit recrut shout success window");
    }

    static List<MusicMaster.ClipSet> Sets(string names) =>
        names.Split(' ').Select(n => new MusicMaster.ClipSet { name = n, clips = new List<AudioClip> { new AudioClip { name = n } } }).ToList();

    public static GameObject Obj(string name, GameObject parent = null, bool active = true, string tag = null)
    {
        GameObject go = new GameObject(name);
        if (tag != null) go.tag = tag;
        if (parent == null) { go.SetActive(false); roots.Add((go, active)); }
        else { go.transform.SetParent(parent.transform, false); if (!active) go.SetActive(false); }
        return go;
    }

    /// <summary>A prefab: an active template kept under an inactive holder, so it never runs and clones come out active.</summary>
    public static GameObject Prefab(string name, string tag = null)
    {
        if (prefabs == null) prefabs = Obj("Prefabs", null, false);
        return Obj(name, prefabs, true, tag);
    }

    public static T Add<T>(GameObject go) where T : Component => go.AddComponent<T>();

    /// <summary>A child object carrying one component.</summary>
    public static T Child<T>(string name, GameObject parent, bool active = true) where T : Component => Obj(name, parent, active).AddComponent<T>();

    public static Text Text(string name, GameObject parent, string text = "")
    {
        Text t = Child<Text>(name, parent);
        t.text = text;
        return t;
    }

    public static TextMeshPro Tmp(string name, GameObject parent) => Child<TextMeshPro>(name, parent);

    public static Image Image(string name, GameObject parent)
    {
        Image i = Child<Image>(name, parent);
        i.sprite = Sprite;
        return i;
    }

    /// <summary>A button whose onClick calls the given callback (the Inspector wiring).</summary>
    public static Button Button(string name, GameObject parent, Action onClick = null, string label = null)
    {
        Button b = Child<Button>(name, parent);
        b.targetGraphic = b.gameObject.AddComponent<Image>();
        if (onClick != null) b.onClick.AddListener(() => onClick());
        if (label != null) Text("Text", b.gameObject, label);
        return b;
    }

    /// <summary>A button wired to target.method() through a Wire component, which survives Instantiate (for prefabs).</summary>
    public static Button Button(string name, GameObject parent, Component target, string method, string label = null)
    {
        Button b = Button(name, parent, null, label);
        Wire w = b.gameObject.AddComponent<Wire>();
        w.target = target;
        w.method = method;
        return b;
    }

    /// <summary>A slider with a handle graphic and a value label child (Options reads it with GetComponentInChildren).</summary>
    public static Slider Slider(string name, GameObject parent, float max, Action<float> onChange = null)
    {
        Slider s = Child<Slider>(name, parent);
        s.maxValue = max;
        s.targetGraphic = Image("Handle", s.gameObject);
        Text("Value", s.gameObject);
        if (onChange != null) s.onValueChanged.AddListener(v => onChange(v));
        return s;
    }

    public static Toggle Toggle(string name, GameObject parent, Action<bool> onChange = null)
    {
        Toggle t = Child<Toggle>(name, parent);
        if (onChange != null) t.onValueChanged.AddListener(v => onChange(v));
        return t;
    }

    public static Dropdown Dropdown(string name, GameObject parent, Action<int> onChange = null)
    {
        Dropdown d = Child<Dropdown>(name, parent);
        d.captionText = Text("Label", d.gameObject);
        if (onChange != null) d.onValueChanged.AddListener(v => onChange(v));
        return d;
    }

    public static InputField Input(string name, GameObject parent, Action<string> onEndEdit = null)
    {
        InputField f = Child<InputField>(name, parent);
        if (onEndEdit != null) f.onEndEdit.AddListener(v => onEndEdit(v));
        return f;
    }

    /// <summary>The root "Canvas" (RectTransform) with the shared "Tooltip" widget.</summary>
    public static GameObject Canvas()
    {
        GameObject canvas = Obj("Canvas");
        canvas.AddComponent<RectTransform>();
        canvas.AddComponent<Canvas>();
        Child<Tooltip>("Tooltip", canvas);
        return canvas;
    }

    /// <summary>The "Main Camera" tagged MainCamera that every scene holds.</summary>
    public static Camera Camera()
    {
        GameObject cam = Obj("Main Camera", null, true, "MainCamera");
        cam.AddComponent<AudioSource>();
        return cam.AddComponent<Camera>();
    }

    /// <summary>An art-only prefab (effect, smoke, puff): an object with an Animator.</summary>
    public static GameObject Blank(string name)
    {
        GameObject go = Prefab(name);
        go.AddComponent<Animator>();
        return go;
    }

    /// <summary>The unit look sprites: every UnitLook part with 70 blank sprites (indices 0..69).</summary>
    public static UnitLookDatabase Looks(GameObject go)
    {
        UnitLookDatabase db = go.AddComponent<UnitLookDatabase>();
        db.parts = new List<UnitLookDatabase.Part>();
        foreach (FieldInfo f in typeof(UnitLook).GetFields())
            db.parts.Add(new UnitLookDatabase.Part { type = f.Name, sprites = Enumerable.Repeat(Sprite, 70).ToList() });
        return db;
    }

    /// <summary>The hero character prefab: Animator, one renderer per UnitLook part, armour and helmet renderers.</summary>
    public static GameObject Character(string name)
    {
        GameObject go = Prefab(name);
        Character c = go.AddComponent<Character>();
        c.Animator = go.AddComponent<Animator>();
        UnitLookAssigner looks = go.AddComponent<UnitLookAssigner>();
        looks.parts = new List<SpriteRenderer>();
        foreach (FieldInfo f in typeof(UnitLook).GetFields())
        {
            SpriteRenderer part = Child<SpriteRenderer>(f.Name, go);
            looks.parts.Add(part);
            if (f.Name == "Helmet") c.HelmetRenderer = part;
            else if ("ArmL ArmR ForearmL ForearmR HandL HandR Leg Pelvis Shin Torso".Split(' ').Contains(f.Name)) c.ArmorRenderers.Add(part);
        }
        return go;
    }

    /// <summary>Reads Data/database.json into the component like the serialized scene, then fills the art.</summary>
    public static void LoadDatabase(Database db)
    {
        JsonUtility.FromJsonOverwrite(File.ReadAllText(Path.Combine(AppContext.BaseDirectory, "Data", "database.json")), db);
        for (int i = 0; i < db.effects.Count; i++)
        {
            Database.EffectByName e = db.effects[i];
            if (e.prefab == null) e.prefab = Blank(e.effectName);
            db.effects[i] = e;
        }
        FillArt(db, 0);
    }

    // Null Sprite and AudioClip fields (also inside lists and serializable classes) get the blank placeholders.
    static void FillArt(object o, int depth)
    {
        if (o == null || depth > 4) return;
        if (o is IList list)
        {
            for (int i = 0; i < list.Count; i++)
            {
                if (list[i] == null && list.GetType().IsGenericType && list.GetType().GetGenericArguments()[0] == typeof(Sprite)) list[i] = Sprite;
                else if (list[i] != null && !list[i].GetType().IsValueType) FillArt(list[i], depth + 1);
            }
            return;
        }
        foreach (FieldInfo f in o.GetType().GetFields(BindingFlags.Public | BindingFlags.Instance | BindingFlags.DeclaredOnly))
        {
            if (f.FieldType == typeof(Sprite) && (Sprite)f.GetValue(o) == null) f.SetValue(o, Sprite);
            else if (f.FieldType == typeof(AudioClip) && (AudioClip)f.GetValue(o) == null) f.SetValue(o, Clip);
            else if (typeof(IList).IsAssignableFrom(f.FieldType) || (f.FieldType.IsClass && f.FieldType.IsDefined(typeof(SerializableAttribute), false)))
                FillArt(f.GetValue(o), depth + 1);
        }
    }
}

/// <summary>An Inspector-wired onClick: calls target.method() when the Button on this object is clicked.</summary>
public class Wire : MonoBehaviour
{
    public Component target;
    public string method;

    void Awake()
    {
        GetComponent<Button>().onClick.AddListener(() => target.GetType().GetMethod(method, Type.EmptyTypes).Invoke(target, null));
    }
}

/// <summary>Closes its object after the scene's first Start calls, as a window that the scene holds open for them and then closes.</summary>
public class CloseAfterStart : MonoBehaviour
{
    void Update()
    {
        enabled = false;
        gameObject.SetActive(false);
    }
}
