/*
 * Keeps a per-character log of learned recipe names and the day each was learned in
 * Player.m_customData, plus a separate base list of names that stay out of the log. Watch looks at
 * most every three seconds and calls Check only when the player or the size of the private
 * m_knownRecipes set changes. Check and the learn hook both end in Add, which appends one record,
 * and Load parses the records back.
 */
using System.Collections.Generic;
using System.Reflection;
using HarmonyLib;
using UnityEngine;

namespace RecipeBook;

// Newly learned recipes are logged with the in-game day. Besides the hook on
// learning, the known recipes are compared every few seconds. The first check
// sets what the player already knows aside as their base, so those stay out of
// the log.
internal static class Unlocks
{
    internal class Info
    {
        public int Order;
        public int Day;
    }

    private const string SaveKey = "RecipeBook_unlocks";
    private const string BaseKey = "RecipeBook_base";
    private static readonly FieldInfo KnownField = AccessTools.Field(typeof(Player), "m_knownRecipes");
    /// <summary>
    /// Starting at -1 makes the first Watch that reaches the count test always run Check.
    /// </summary>
    private static int _lastCount = -1;
    private static Player? _lastPlayer;
    private static float _next;

    internal static Dictionary<string, Info> Load(Player p)
    {
        var d = new Dictionary<string, Info>();
        if (p == null || !p.m_customData.TryGetValue(SaveKey, out string? raw) || string.IsNullOrEmpty(raw))
        {
            return d;
        }

        int order = 0;
        foreach (string line in raw.Split('\n'))
        {
            // Records are name, tab, day; splitting at the last tab and skipping lines where it is
            // missing or first drops blank and malformed lines. Order is the 1-based record
            // position, and a repeated name keeps its later position.
            int tab = line.LastIndexOf('\t');
            if (tab <= 0)
            {
                continue;
            }

            if (!int.TryParse(line.Substring(tab + 1), out int day))
            {
                // An unreadable day is kept as -1, the same value Add writes when there is no
                // EnvMan.
                day = -1;
            }

            d[line.Substring(0, tab)] = new Info { Order = ++order, Day = day };
        }

        return d;
    }

    internal static void Watch(Player p)
    {
        if (p == null || Time.time < _next || ObjectDB.instance == null)
        {
            return;
        }

        _next = Time.time + 3f;

        if (KnownField?.GetValue(p) is not HashSet<string> known)
        {
            return;
        }

        if (p == _lastPlayer && known.Count == _lastCount)
        {
            return;
        }

        _lastPlayer = p;
        _lastCount = known.Count;
        Check(p);
    }

    internal static void Check(Player p)
    {
        var current = new List<string>();
        foreach (Recipe r in ObjectDB.instance.m_recipes)
        {
            if (r != null && r.m_item != null && p.IsRecipeKnown(r.m_item.m_itemData.m_shared.m_name))
            {
                current.Add(r.m_item.m_itemData.m_shared.m_name);
            }
        }

        // The absence of the base key, not its contents, marks the first check, so an empty base
        // still counts as set.
        if (!p.m_customData.TryGetValue(BaseKey, out string? raw))
        {
            // Everything known now that isn't logged yet becomes the base.
            var have = Load(p);
            var fresh = new List<string>();
            foreach (string n in current)
            {
                if (!have.ContainsKey(n) && !fresh.Contains(n))
                {
                    fresh.Add(n);
                }
            }

            // The base is stored as names joined by '|', which the split below reads back.
            p.m_customData[BaseKey] = string.Join("|", fresh.ToArray());
            return;
        }

        var known = new HashSet<string>(raw.Split('|'));
        var logged = Load(p);
        foreach (string n in current)
        {
            // A recipe already logged keeps its record across a relog.
            if (!known.Contains(n) && !logged.ContainsKey(n))
            {
                Add(p, n);
                // Reloading keeps logged in step with the saved records, so a name that appears
                // twice in current is added only once.
                logged = Load(p);
            }
        }
    }

    internal static void Add(Player p, string name)
    {
        if (p == null || string.IsNullOrEmpty(name) || Load(p).ContainsKey(name))
        {
            return;
        }

        int day = EnvMan.instance != null ? EnvMan.instance.GetDay() : -1;
        p.m_customData.TryGetValue(SaveKey, out string? cur);
        var sb = new System.Text.StringBuilder(cur ?? "");
        if (sb.Length > 0)
        {
            sb.Append('\n');
        }

        // Tabs and newlines are stripped so a name can't add fields or lines when Load parses it;
        // a name learned on day 12 is stored as the name, a tab, then 12.
        sb.Append(name.Replace("\n", "").Replace("\t", "")).Append('\t').Append(day);
        p.m_customData[SaveKey] = sb.ToString();
    }
}
