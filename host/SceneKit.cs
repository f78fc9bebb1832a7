// Builds scene objects by code: a script on its own object, its Inspector fields filled with child objects named after the fields.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Reflection;
using UnityEngine;
using UnityEngine.UI;
using Object = UnityEngine.Object;

public static class SceneKit
{
    /// <summary> A field answer: leave the field empty. </summary>
    public static readonly object Skip = new object();

    /// <summary>
    /// A new object NAME (default: the class name, with a RectTransform as all objects made here) under PARENT with the script T; its empty Inspector fields are filled (see Fill).
    /// </summary>
    public static T Make<T>(string name = null, Transform parent = null, Func<string, object> fields = null) where T : Component
    {
        T c = UIObject(name ?? typeof(T).Name, parent).AddComponent<T>();
        Fill(c, fields);
        return c;
    }

    /// <summary> A child NAME of PARENT with the component T (a Button also gets a child "Text"). </summary>
    public static T Child<T>(Transform parent, string name) where T : Component
    {
        return (T)Child(typeof(T), parent, name);
    }

    static Component Child(Type type, Transform parent, string name)
    {
        GameObject go = UIObject(name, parent);
        if (typeof(Transform).IsAssignableFrom(type)) return go.transform;
        Component c = go.AddComponent(type);
        if (c is Button) Child<Text>(go.transform, "Text");
        if (c is Dropdown drop) drop.captionText = Child<Text>(go.transform, "Label");
        return c;
    }

    /// <summary> Objects of these scenes are UI objects: they have a RectTransform, as scripts expect. </summary>
    static GameObject UIObject(string name, Transform parent)
    {
        GameObject go = new GameObject(name);
        go.AddComponent<RectTransform>();
        if (parent != null) go.transform.SetParent(parent, false);
        return go;
    }

    /// <summary>
    /// Fills every empty serialized field (public or [SerializeField]) of C that holds Unity Objects: a child named after the field
    /// with the component the field needs (a GameObject field gets a plain child, a script field a child filled the same way,
    /// a Sprite a placeholder named after the field, an array or List N children "field[i]"). FIELDS(path) is asked first, path
    /// being "field" or "field/sub" for fields of filled children: null = as above, an int = N items, Skip = leave empty,
    /// a Type = a child with that component, anything else = the value itself (a GameObject or a Component is converted to what the field holds).
    /// </summary>
    public static void Fill(Component c, Func<string, object> fields = null)
    {
        Fill(c, fields, "", new List<Component> { c });
    }

    static void Fill(Component owner, Func<string, object> ask, string path, List<Component> chain)
    {
        foreach (FieldInfo f in Serialization.Fields(owner.GetType()))
        {
            Type type = f.FieldType, item = Serialization.ElementType(type);
            if (!typeof(Object).IsAssignableFrom(item ?? type)) continue;
            object now = f.GetValue(owner);
            if (now is Object o ? o != null : now is ICollection list && list.Count > 0) continue;
            object answer = ask?.Invoke(path + f.Name);
            if (answer == Skip) continue;
            if (item == null)
            {
                f.SetValue(owner, Convert(answer == null || answer is Type ? Create(answer as Type ?? type, f.Name, owner, ask, path + f.Name, chain) : answer, type));
                continue;
            }
            IList given = answer as IList;
            int n = given?.Count ?? (answer is int count ? count : 1);
            Array items = Array.CreateInstance(item, n);
            for (int i = 0; i < n; i++)
            {
                string name = f.Name + "[" + i + "]";
                items.SetValue(Convert(given != null ? given[i] : Create(answer as Type ?? item, name, owner, ask, path + name, chain), item), i);
            }
            f.SetValue(owner, type.IsArray ? items : Activator.CreateInstance(type, items));
        }
    }

    static Object Create(Type type, string name, Component owner, Func<string, object> ask, string path, List<Component> chain)
    {
        if (type == typeof(Sprite)) return new Sprite(name);
        if (typeof(ScriptableObject).IsAssignableFrom(type) && !type.IsAbstract)
        {
            ScriptableObject so = ScriptableObject.CreateInstance(type);
            so.name = name;
            return so;
        }
        if (type == typeof(GameObject)) return Child(typeof(Transform), owner.transform, name).gameObject;
        if (!typeof(Component).IsAssignableFrom(type) || type.IsAbstract) return null;
        bool script = type.Assembly != typeof(Object).Assembly;
        Component up = chain.Find(type.IsInstanceOfType);
        if (script && up != null) return up; // a script that points back at its owner (or the owner's owner) gets that one
        Component c = Child(type, owner.transform, name);
        if (script && chain.Count < 8)
        {
            chain.Add(c);
            Fill(c, ask, path + "/", chain);
            chain.RemoveAt(chain.Count - 1);
        }
        return c;
    }

    static object Convert(object value, Type type)
    {
        if (value == null || type.IsInstanceOfType(value)) return value;
        GameObject go = value as GameObject ?? (value as Component)?.gameObject;
        if (go != null) return type == typeof(GameObject) ? go : go.GetComponent(type);
        return value;
    }
}
