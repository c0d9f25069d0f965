// The example host's building kit: what the Unity Editor gives a scene (objects, components,
// Inspector values, placeholder assets). Scene builders in Scenes/ use it.
using System;
using System.Reflection;
using TMPro;
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.UI;
using UnityEngine.Video;

public static class Kit
{
    public static GameObject Obj(string name, Transform parent = null, bool active = true)
    {
        var go = new GameObject(name);
        if (parent != null) go.transform.SetParent(parent, false);
        if (!active) go.SetActive(false);
        return go;
    }

    public static T Add<T>(string name, Transform parent = null, bool active = true) where T : Component
        => Obj(name, parent, active).AddComponent<T>();

    /// <summary>An Inspector value: sets a public or [SerializeField] field by name.</summary>
    public static T Set<T>(T target, string field, object value)
    {
        for (Type t = target.GetType(); t != null; t = t.BaseType)
        {
            FieldInfo f = t.GetField(field, BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.Instance | BindingFlags.DeclaredOnly);
            if (f != null) { f.SetValue(target, value); return target; }
        }
        throw new ArgumentException($"{target.GetType().Name} has no field {field}");
    }

    public static TextMeshProUGUI Text(string name, Transform parent, string text = "", bool active = true)
    {
        var t = Add<TextMeshProUGUI>(name, parent, active);
        t.text = text;
        return t;
    }

    /// <summary>A button with an Image and a label, its click wired as in the Inspector.</summary>
    public static Button Button(string name, Transform parent, UnityAction onClick = null, bool active = true)
    {
        GameObject go = Obj(name, parent, active);
        go.AddComponent<Image>();
        var b = go.AddComponent<Button>();
        Text("Label", go.transform, name);
        if (onClick != null) b.onClick.AddListener(onClick);
        return b;
    }

    public static TMP_InputField Input(string name, Transform parent) => Add<TMP_InputField>(name, parent);
    public static Slider Slider(string name, Transform parent) => Add<Slider>(name, parent);
    public static Image Image(string name, Transform parent, bool active = true) => Add<Image>(name, parent, active);

    public static Sprite Sprite(string name) => UnityEngine.Sprite.Create(name);
}
