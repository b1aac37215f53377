// Stand-in for the game's engine (UnityEngine), plain: keys, time and the screen's size, as the host sets them.
using System.Collections.Generic;

namespace UnityEngine;

public enum KeyCode
{
    None,
    A, B, C, D, E, F, G, H, I, J, K, L, M, N, O, P, Q, R, S, T, U, V, W, X, Y, Z,
    Alpha0, Alpha1, Alpha2, Alpha3, Alpha4, Alpha5, Alpha6, Alpha7, Alpha8, Alpha9,
    F1, F2, F3, F4, F5, F6, F7, F8, F9, F10, F11, F12,
    Escape, Tab, Return, Space,
    LeftShift, RightShift, LeftControl, RightControl, LeftAlt, RightAlt,
}

public enum CursorLockMode
{
    None,
    Locked,
}

public static class Input
{
    internal static readonly HashSet<KeyCode> Down = new HashSet<KeyCode>();
    internal static readonly HashSet<KeyCode> Held = new HashSet<KeyCode>();

    public static bool GetKeyDown(KeyCode key)
    {
        return Down.Contains(key);
    }

    public static bool GetKey(KeyCode key)
    {
        return Down.Contains(key) || Held.Contains(key);
    }
}

public static class Time
{
    public static float time { get; internal set; }
}

public static class Screen
{
    /// <summary>
    /// Settable here; Unity's Screen.width is read-only and reports the real window.
    /// </summary>
    public static int width { get; set; } = 1920;
    public static int height { get; set; } = 1080;
}
