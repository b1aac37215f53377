// Stand-in for the game's engine (UnityEngine), plain: objects, components and the frame. Engine is
// the host's handle on it: it runs one frame over every live component and keeps what the frame drew.
using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;

namespace UnityEngine;

public class Object
{
    // There are no scenes to unload here; the engine holds such objects for the rest of the run.
    public static void DontDestroyOnLoad(Object target)
    {
        Engine.Kept.Add(target);
    }
}

public class Component : Object
{
    public GameObject gameObject { get; internal set; }
}

public class MonoBehaviour : Component
{
}

public class GameObject : Object
{
    private readonly List<Component> _components = new List<Component>();

    public GameObject(string name)
    {
        this.name = name;
    }

    public string name { get; }

    // As the engine does, a new component's Awake runs at once, and from then on it lives in every frame.
    public T AddComponent<T>() where T : Component, new()
    {
        var component = new T { gameObject = this };
        _components.Add(component);
        Engine.Live.Add(component);
        Engine.Call(component, "Awake");
        return component;
    }

    public T GetComponent<T>() where T : class
    {
        return _components.OfType<T>().FirstOrDefault();
    }
}

public static class Engine
{
    internal static readonly List<Component> Live = new List<Component>();

    // What the last frame drew, a line a control, indented by its layout depth.
    public static List<string> Drawn { get; } = new List<string>();

    // What went wrong in the last frame: exceptions, unpaired layout groups, a click or typing that found no control.
    public static List<string> Errors { get; } = new List<string>();

    // Objects kept across scene loads, which only destroying them would free.
    public static List<Object> Kept { get; } = new List<Object>();

    // A pressed key is down for the next frame only.
    public static void Press(KeyCode key)
    {
        Input.Down.Add(key);
    }

    public static void Hold(KeyCode key)
    {
        Input.Down.Add(key);
        Input.Held.Add(key);
    }

    public static void Release(KeyCode key)
    {
        Input.Held.Remove(key);
    }

    // Clicks the n-th control with this text in the next frame.
    public static void Click(string text, int n = 1)
    {
        GUI.ClickText = text;
        GUI.ClickLeft = n;
    }

    // The next frame's text field returns this text and takes the focus.
    public static void Type(string text)
    {
        GUI.Typed = text;
    }

    // The pointer rests on the control with this text, so its tooltip shows.
    public static void Point(string text)
    {
        GUI.Pointed = text;
    }

    // Every live component's Update, then every OnGUI, as the engine calls them.
    public static void Frame(float seconds = 0.02f)
    {
        Time.time += seconds;
        Drawn.Clear();
        Errors.Clear();
        Component[] live = Live.ToArray();
        foreach (Component component in live)
        {
            Call(component, "Update");
        }

        GUI.tooltip = "";
        foreach (Component component in live)
        {
            Call(component, "OnGUI");
            if (GUI.Open.Count > 0)
            {
                Errors.Add(component.GetType().Name + ".OnGUI left " + string.Join(", ", GUI.Open) + " open");
                GUI.Open.Clear();
            }
        }

        if (GUI.ClickText != null && GUI.ClickLeft > 0)
        {
            Errors.Add("nothing to click: " + GUI.ClickText);
        }

        if (GUI.Typed != null)
        {
            Errors.Add("no text field to type in");
        }

        Input.Down.Clear();
        GUI.ClickText = GUI.Typed = GUI.Pointed = null;
    }

    // The engine finds these methods by name, private ones too.
    internal static void Call(Component component, string method)
    {
        MethodInfo info = component.GetType().GetMethod(method, BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic);
        try
        {
            info?.Invoke(component, null);
        }
        catch (TargetInvocationException e)
        {
            Errors.Add(component.GetType().Name + "." + method + ": " + e.InnerException?.Message);
        }
    }
}
