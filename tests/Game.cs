using System;
using System.IO;
using System.Linq;
using System.Reflection;
using RecipeBook.Example;
using UnityEngine;
using Xunit;

// The plug-in and the stand-ins keep static state, as the game does, so the tests run one at a time.
[assembly: CollectionBehavior(DisableTestParallelization = true)]

namespace RecipeBook.Tests;

/// <summary>
/// The plug-in loaded once, as the loader does, in the start's world; each test begins with Fresh.
/// </summary>
internal static class Game
{
    internal static readonly string ConfigPath = Path.Combine(AppContext.BaseDirectory, "BepInEx", "config", "dalvolin.RecipeBook.cfg");
    internal static readonly float LoadedScale;

    static Game()
    {
        // A scale out of range and no key, so that loading shows the range and the default.
        Directory.CreateDirectory(Path.GetDirectoryName(ConfigPath)!);
        File.WriteAllText(ConfigPath, "[General]\nScale = 7\n");
        Host.Start();
        LoadedScale = Plugin.Scale.Value;
    }

    // A shut book with no filters, no panel up, and a player with no unlock log yet.
    internal static void Fresh()
    {
        Plugin.Open = false;
        Plugin.Scale.Value = 1f;
        InventoryGui.Visible = Minimap.Visible = Menu.Visible = StoreGui.Visible = Console.Visible = TextInput.Visible = false;
        Chat.instance.Focus = false;
        Host.Player.Dead = false;
        Host.Player.m_customData.Clear();
        Player.m_localPlayer = Host.Player;
        EnvMan.instance.Day = 5;
        Screen.width = 1920;
        Screen.height = 1080;
        GUI.FocusControl(null);
        foreach ((string field, object value) in new (string, object)[]
                 {
                     ("_search", ""), ("_recent", false), ("_stage", 0), ("_tag", null), ("_tagPop", false), ("_material", null), ("_sel", null),
                 })
        {
            typeof(Book).GetField(field, BindingFlags.NonPublic | BindingFlags.Static)!.SetValue(null, value);
        }
    }

    // Runs a frame for each command and returns the last frame's screen; a frame with an error fails the test.
    internal static string Run(params string[] commands)
    {
        string screen = "";
        foreach (string command in commands)
        {
            screen = Host.Run(command);
            Assert.DoesNotContain("error:", screen);
        }

        return screen;
    }

    // The screen has these lines one after the other, indentation aside.
    internal static void Shows(string screen, params string[] run)
    {
        string[] lines = screen.Split('\n').Select(l => l.Trim()).ToArray();
        for (int i = 0; i + run.Length <= lines.Length; i++)
        {
            if (lines.Skip(i).Take(run.Length).SequenceEqual(run))
            {
                return;
            }
        }

        Assert.Fail("not on the screen:\n" + string.Join("\n", run) + "\n--- screen:\n" + screen);
    }
}
