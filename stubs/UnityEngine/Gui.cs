// Stand-in for the game's engine (UnityEngine), plain: immediate-mode GUI drawn to a text screen.
// Each label, button, box and text field writes a line to Engine.Drawn: a button as [text], a text
// field as <text>, with | where it has the focus, and a box as its rectangle on the real screen.
using System;
using System.Collections.Generic;

namespace UnityEngine;

public static class GUI
{
    internal static string ClickText, Typed, Pointed;
    internal static int ClickLeft;
    internal static readonly List<string> Open = new List<string>();
    private static string _nextName, _focused = "";

    public static GUISkin skin { get; } = new GUISkin();
    public static Matrix4x4 matrix { get; set; } = Matrix4x4.identity;
    public static string tooltip { get; set; } = "";

    public static void Box(Rect position, GUIContent content, GUIStyle style)
    {
        Rect r = matrix.Apply(position);
        Write($"box {r.x},{r.y} {r.width}x{r.height} {content.text}".TrimEnd());
    }

    public static bool Button(Rect position, GUIContent content, GUIStyle style)
    {
        return Button(content);
    }

    public static void Label(Rect position, string text, GUIStyle style)
    {
        Write(text);
    }

    /// <summary>
    /// Draws nothing here, unlike Unity, which draws the given part of the texture into the
    /// rectangle.
    /// </summary>
    public static void DrawTextureWithTexCoords(Rect position, Texture2D image, Rect texCoords)
    {
    }

    public static void SetNextControlName(string name)
    {
        _nextName = name;
    }

    public static string GetNameOfFocusedControl()
    {
        return _focused;
    }

    public static void FocusControl(string name)
    {
        _focused = name ?? "";
    }

    internal static void Write(string line)
    {
        Engine.Drawn.Add(new string(' ', 2 * Open.Count) + line);
    }

    // True for the control that the host clicked; pointing at it shows its tooltip.
    internal static bool Button(GUIContent content)
    {
        Write("[" + content.text + "]");
        if (content.text == Pointed && !string.IsNullOrEmpty(content.tooltip))
        {
            tooltip = content.tooltip;
        }

        return content.text == ClickText && --ClickLeft == 0;
    }

    internal static string TextField(string text, int maxLength)
    {
        string name = _nextName;
        _nextName = null;
        if (Typed != null)
        {
            text = Typed.Length > maxLength ? Typed.Substring(0, maxLength) : Typed;
            _focused = name ?? "";
            Typed = null;
        }

        Write("<" + text + (name != null && name == _focused ? "|" : "") + ">");
        return text;
    }

    internal static void Begin(string kind)
    {
        Open.Add(kind);
    }

    // As the engine demands, an End closes the group that the last Begin opened.
    internal static void End(string kind)
    {
        if (Open.Count == 0 || Open[Open.Count - 1] != kind)
        {
            throw new InvalidOperationException("End" + kind + " with no Begin" + kind);
        }

        Open.RemoveAt(Open.Count - 1);
    }
}

public static class GUILayout
{
    public static void BeginArea(Rect screenRect)
    {
        GUI.Begin("Area");
    }

    public static void EndArea()
    {
        GUI.End("Area");
    }

    public static void BeginHorizontal(params GUILayoutOption[] options)
    {
        GUI.Begin("Horizontal");
    }

    public static void EndHorizontal()
    {
        GUI.End("Horizontal");
    }

    public static void BeginVertical(params GUILayoutOption[] options)
    {
        GUI.Begin("Vertical");
    }

    public static void BeginVertical(GUIStyle style, params GUILayoutOption[] options)
    {
        GUI.Begin("Vertical");
    }

    public static void EndVertical()
    {
        GUI.End("Vertical");
    }

    /// <summary>
    /// Returns the position it was given, so the view never scrolls in this stub; Unity returns the
    /// position after the user scrolls.
    /// </summary>
    public static Vector2 BeginScrollView(Vector2 scrollPosition, params GUILayoutOption[] options)
    {
        GUI.Begin("ScrollView");
        return scrollPosition;
    }

    public static Vector2 BeginScrollView(Vector2 scrollPosition, bool alwaysShowHorizontal, bool alwaysShowVertical,
        GUIStyle horizontalScrollbar, GUIStyle verticalScrollbar, GUIStyle background, params GUILayoutOption[] options)
    {
        return BeginScrollView(scrollPosition);
    }

    public static void EndScrollView()
    {
        GUI.End("ScrollView");
    }

    public static void Label(string text, GUIStyle style, params GUILayoutOption[] options)
    {
        GUI.Write(text);
    }

    public static bool Button(string text, GUIStyle style, params GUILayoutOption[] options)
    {
        return GUI.Button(new GUIContent(text));
    }

    public static bool Button(GUIContent content, GUIStyle style, params GUILayoutOption[] options)
    {
        return GUI.Button(content);
    }

    public static string TextField(string text, int maxLength, params GUILayoutOption[] options)
    {
        return GUI.TextField(text, maxLength);
    }

    /// <summary>
    /// Reserves no room here, unlike Unity, which adds the given pixels between controls.
    /// </summary>
    public static void Space(float pixels)
    {
    }

    public static void FlexibleSpace()
    {
    }

    /// <summary>
    /// The option carries no width here, while Unity's GUILayout.Width fixes the control's width.
    /// </summary>
    public static GUILayoutOption Width(float width)
    {
        return new GUILayoutOption();
    }

    public static GUILayoutOption Height(float height)
    {
        return new GUILayoutOption();
    }
}

// Nothing is laid out on a text screen, so a reserved rectangle has only the size asked for.
public static class GUILayoutUtility
{
    public static Rect GetRect(float width, float height, params GUILayoutOption[] options)
    {
        return new Rect(0, 0, width, height);
    }

    /// <summary>
    /// Always an empty rectangle here; Unity reserves one sized to fit the content in that style.
    /// </summary>
    public static Rect GetRect(GUIContent content, GUIStyle style, params GUILayoutOption[] options)
    {
        return new Rect();
    }
}

public class GUILayoutOption
{
}

public class GUIContent
{
    public GUIContent(string text, string tooltip = "")
    {
        this.text = text;
        this.tooltip = tooltip;
    }

    public static GUIContent none => new GUIContent("");
    public string text { get; }
    public string tooltip { get; }
}

public class GUIStyleState
{
    public Texture2D background { get; set; }
    public Color textColor { get; set; }
}

public class GUIStyle
{
    public GUIStyle()
    {
    }

    // A copy has states of its own, so changing them leaves the original as it was.
    public GUIStyle(GUIStyle other)
    {
        normal = new GUIStyleState { background = other.normal.background, textColor = other.normal.textColor };
        hover = new GUIStyleState { background = other.hover.background, textColor = other.hover.textColor };
        fontSize = other.fontSize;
        fontStyle = other.fontStyle;
        wordWrap = other.wordWrap;
        alignment = other.alignment;
        padding = other.padding;
    }

    public static GUIStyle none { get; } = new GUIStyle();
    public GUIStyleState normal { get; } = new GUIStyleState();
    public GUIStyleState hover { get; } = new GUIStyleState();
    public int fontSize { get; set; }
    public FontStyle fontStyle { get; set; }
    public bool wordWrap { get; set; }
    public TextAnchor alignment { get; set; }
    public RectOffset padding { get; set; }
}

public class GUISkin
{
    public GUIStyle box { get; } = new GUIStyle();
    public GUIStyle label { get; } = new GUIStyle();
    public GUIStyle button { get; } = new GUIStyle();
    public GUIStyle verticalScrollbar { get; } = new GUIStyle();
}

public class Event
{
    public static Event current { get; } = new Event();
    /// <summary>
    /// Always zero here, while Unity reports the mouse's position.
    /// </summary>
    public Vector2 mousePosition { get; }
}
