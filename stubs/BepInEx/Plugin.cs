// Small working replacement for the plug-in loader's API (BepInEx): the plug-in attribute, and the base
// class that gives each plug-in its config file and its log.
using System;
using System.IO;
using System.Reflection;
using BepInEx.Configuration;
using BepInEx.Logging;
using UnityEngine;

namespace BepInEx;

[AttributeUsage(AttributeTargets.Class)]
public class BepInPlugin : Attribute
{
    public BepInPlugin(string GUID, string Name, string Version)
    {
        this.GUID = GUID;
    }

    public string GUID { get; }
}

public abstract class BaseUnityPlugin : MonoBehaviour
{
    // The config file is named by the plug-in's GUID, under the folder that the program runs from.
    protected BaseUnityPlugin()
    {
        BepInPlugin info = GetType().GetCustomAttribute<BepInPlugin>();
        Config = new ConfigFile(Path.Combine(AppContext.BaseDirectory, "BepInEx", "config", info.GUID + ".cfg"));
        Logger = new ManualLogSource();
    }

    public ConfigFile Config { get; }
    protected ManualLogSource Logger { get; }
}
