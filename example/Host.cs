/*
 * Runs the plug-in inside a text-only imitation of the game. Start creates the main game object
 * with its panels, then the plug-in, then the player with its controller, the camera and the
 * world, and sets the local player last. Run turns one command into a change of input or world
 * state, then advances the engine by one frame. It returns what was drawn, any errors and a status
 * line. Start must run before Run, because Run and Status use the player, controller and camera it
 * keeps.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using UnityEngine;

namespace RecipeBook.Example;

/// <summary>
/// Does the host's part: builds the world, loads the plug-in as the loader does, and runs one frame
/// of the stand-in engine for each command.
/// </summary>
public static class Host
{
    public const string Commands = "key K · hold K · release K · click TEXT · click N TEXT · type TEXT · point TEXT · "
                                   + "learn PREFAB · know PREFAB · scroll N · wait SECONDS · screen W H · die · quit";

    public static Player Player { get; private set; }
    private static PlayerController _controller;
    private static GameCamera _camera;

    public static void Start()
    {
        var game = new GameObject("_GameMain");
        game.AddComponent<InventoryGui>();
        game.AddComponent<Menu>();
        game.AddComponent<Minimap>();

        // The loader creates the plug-in as the game starts, before the player and the camera exist.
        new GameObject("RecipeBook").AddComponent<Plugin>();

        var player = new GameObject("Player");
        Player = player.AddComponent<Player>();
        _controller = player.AddComponent<PlayerController>();
        _camera = new GameObject("Main Camera").AddComponent<GameCamera>();
        World.Build(Player);
        Player.m_localPlayer = Player;
    }

    // Runs one frame for the command and returns what it drew and the status line, or says why it can't.
    public static string Run(string command)
    {
        // Splits at the first space only, so the argument keeps its own spaces: "click 1 2 ×
        // Copper" gives "click" and "1 2 × Copper".
        string[] words = command.Trim().Split(' ', 2);
        string arg = words.Length > 1 ? words[1].Trim() : "";
        float seconds = 0.02f;
        switch (words[0])
        {
            case "key" or "hold" or "release":
                // Enum.TryParse also accepts a number such as "5" and ignores case, so numbers are
                // refused here while "i" still gives KeyCode.I.
                if (!Enum.TryParse(arg, true, out KeyCode key) || int.TryParse(arg, out _))
                {
                    return "no such key: " + arg;
                }

                Action<KeyCode> act = words[0] == "key" ? Engine.Press : words[0] == "hold" ? Engine.Hold : Engine.Release;
                act(key);
                break;
            case "click":
                string[] parts = arg.Split(' ', 2);
                // Only a positive whole number followed by more text counts as a count. "click 2
                // All" presses the second button labelled All, while "click 0 All" looks for a
                // control labelled "0 All".
                bool nth = parts.Length == 2 && int.TryParse(parts[0], out int n) && n > 0;
                Engine.Click(nth ? parts[1] : arg, nth ? int.Parse(parts[0]) : 1);
                break;
            case "type":
                Engine.Type(arg);
                break;
            case "point":
                Engine.Point(arg);
                break;
            case "learn" or "know":
                Recipe recipe = World.Recipe(arg);
                if (recipe == null)
                {
                    return "no recipe makes " + arg;
                }

                if (words[0] == "learn")
                {
                    Player.AddKnownRecipe(recipe);
                }
                else
                {
                    // know hands Player.Know only the item's name, while learn passes the whole
                    // recipe to AddKnownRecipe.
                    Player.Know(recipe.m_item.m_itemData.m_shared.m_name);
                }

                break;
            // An argument that fails one of these guards falls through to default and is reported
            // as an unknown command, with no frame run; a negative wait does too.
            case "scroll" when float.TryParse(arg, NumberStyles.Float, CultureInfo.InvariantCulture, out float wheel):
                ZInput.Wheel = wheel;
                break;
            // Parses straight into seconds, so "wait 2.5" runs one frame 2.5 seconds long in place
            // of the 0.02 default.
            case "wait" when float.TryParse(arg, NumberStyles.Float, CultureInfo.InvariantCulture, out seconds) && seconds >= 0:
                break;
            // Needs exactly two numbers split by single spaces: "screen 3840 2160" passes, while
            // "screen 3840" or a doubled space does not.
            case "screen" when arg.Split(' ') is [var w, var h] && int.TryParse(w, out int width) && int.TryParse(h, out int height):
                Screen.width = width;
                Screen.height = height;
                break;
            case "die":
                Player.Dead = true;
                break;
            default:
                return "unknown command: " + command.Trim() + "\ncommands: " + Commands;
        }

        Engine.Frame(seconds);
        // Cleared after the frame, so one scroll command acts on that frame only.
        ZInput.Wheel = 0;
        var lines = new List<string>(Engine.Drawn);
        Engine.Errors.ForEach(e => lines.Add("error: " + e));
        lines.Add(Status());
        return string.Join("\n", lines);
    }

    /// <summary>
    /// Each part reads state after the frame has run; the tests match on this exact wording and its
    /// separators.
    /// </summary>
    private static string Status()
    {
        var panels = new List<string>();
        if (InventoryGui.IsVisible()) panels.Add("inventory");
        if (Minimap.IsOpen()) panels.Add("map");
        if (Menu.IsVisible()) panels.Add("menu");
        if (StoreGui.IsVisible()) panels.Add("store");
        return "-- book " + (Plugin.Open ? "open" : "shut")
               + " · cursor " + (ZCursor.LockState == CursorLockMode.None ? "free" : "locked") + (ZCursor.visible ? ", shown" : ", hidden")
               + " · movement " + (_controller.TookInput ? "on" : "off")
               + " · hotkeys " + (Player.TookInput ? "on" : "off")
               + " · wheel " + _camera.WheelRead.ToString(CultureInfo.InvariantCulture)
               + " · panels: " + (panels.Count > 0 ? string.Join(", ", panels) : "none")
               + " · day " + EnvMan.instance.GetDay();
    }
}
