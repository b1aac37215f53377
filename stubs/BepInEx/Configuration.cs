// Small working replacement for the plug-in loader's API (BepInEx): a config file of [Section] and
// Key = value lines, the entries bound to it with their ranges, and keyboard shortcuts.
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Linq;
using UnityEngine;

namespace BepInEx.Configuration;

public class ConfigFile
{
    private readonly string _path;

    public ConfigFile(string path)
    {
        _path = path;
    }

    public ConfigEntry<T> Bind<T>(string section, string key, T defaultValue, string description)
    {
        return Bind(section, key, defaultValue, new ConfigDescription(description));
    }

    // A value that is missing, or doesn't parse, gives the default; a missing one is written to the
    // file with its description, so a user finds it there.
    public ConfigEntry<T> Bind<T>(string section, string key, T defaultValue, ConfigDescription configDescription)
    {
        var entry = new ConfigEntry<T>(defaultValue, configDescription.AcceptableValues);
        List<string> lines = File.Exists(_path) ? File.ReadAllLines(_path).ToList() : new List<string>();
        int start = lines.FindIndex(l => l.Trim() == "[" + section + "]");
        int end = start < 0 ? lines.Count : lines.FindIndex(start + 1, l => l.TrimStart().StartsWith("["));
        end = end < 0 ? lines.Count : end;
        for (int i = start + 1; start >= 0 && i < end; i++)
        {
            int eq = lines[i].IndexOf('=');
            if (eq > 0 && !lines[i].TrimStart().StartsWith("#") && lines[i].Substring(0, eq).Trim() == key)
            {
                if (TryParse(typeof(T), lines[i].Substring(eq + 1).Trim(), out object value))
                {
                    entry.Value = (T)value;
                }

                return entry;
            }
        }

        var written = new List<string> { "# " + configDescription.Description, key + " = " + Text(defaultValue), "" };
        if (start < 0)
        {
            written.Insert(0, "[" + section + "]");
        }

        lines.InsertRange(end, written);
        Directory.CreateDirectory(Path.GetDirectoryName(_path));
        File.WriteAllLines(_path, lines);
        return entry;
    }

    private static string Text(object value)
    {
        return value is IFormattable f ? f.ToString(null, CultureInfo.InvariantCulture) : value.ToString();
    }

    private static bool TryParse(Type type, string text, out object value)
    {
        value = null;
        if (type == typeof(KeyboardShortcut))
        {
            value = KeyboardShortcut.Parse(text);
        }
        else if (type == typeof(float) && float.TryParse(text, NumberStyles.Float, CultureInfo.InvariantCulture, out float f))
        {
            value = f;
        }

        return value != null;
    }
}

public class ConfigEntry<T>
{
    private readonly AcceptableValueBase _acceptable;
    private T _value;

    internal ConfigEntry(T defaultValue, AcceptableValueBase acceptable)
    {
        _acceptable = acceptable;
        Value = defaultValue;
    }

    // A value outside the acceptable range is brought within it.
    public T Value
    {
        get => _value;
        set => _value = _acceptable == null ? value : (T)_acceptable.Clamp(value);
    }
}

public class ConfigDescription
{
    public ConfigDescription(string description, AcceptableValueBase acceptableValues = null)
    {
        Description = description;
        AcceptableValues = acceptableValues;
    }

    public string Description { get; }
    public AcceptableValueBase AcceptableValues { get; }
}

public abstract class AcceptableValueBase
{
    public abstract object Clamp(object value);
}

public class AcceptableValueRange<T> : AcceptableValueBase where T : IComparable
{
    private readonly T _min, _max;

    public AcceptableValueRange(T minValue, T maxValue)
    {
        _min = minValue;
        _max = maxValue;
    }

    public override object Clamp(object value)
    {
        if (_min.CompareTo(value) > 0)
        {
            return _min;
        }

        return _max.CompareTo(value) < 0 ? _max : value;
    }
}

public struct KeyboardShortcut
{
    private readonly KeyCode[] _modifiers;

    public KeyboardShortcut(KeyCode mainKey, params KeyCode[] modifiers)
    {
        MainKey = mainKey;
        _modifiers = modifiers;
    }

    public KeyCode MainKey { get; }

    // The main key went down this frame with every modifier held.
    public bool IsDown()
    {
        return Input.GetKeyDown(MainKey) && (_modifiers ?? new KeyCode[0]).All(Input.GetKey);
    }

    // Written as the modifiers, then the main key: "I" or "LeftControl + I".
    public override string ToString()
    {
        return string.Join(" + ", (_modifiers ?? new KeyCode[0]).Append(MainKey));
    }

    // Null where a part names no key.
    internal static object Parse(string text)
    {
        var keys = new List<KeyCode>();
        foreach (string part in text.Split('+'))
        {
            if (!Enum.TryParse(part.Trim(), out KeyCode key) || int.TryParse(part, out _))
            {
                return null;
            }

            keys.Add(key);
        }

        return new KeyboardShortcut(keys.Last(), keys.Take(keys.Count - 1).ToArray());
    }
}
