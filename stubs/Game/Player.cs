// Plain stand-in for the game's classes: the player, its inventory, the words of the game's language
// and the day. Fields named m_* are the game's; the PascalCase members are how the host drives them.
using System.Collections.Generic;
using System.Runtime.CompilerServices;
using System.Text.RegularExpressions;
using UnityEngine;

public class Player : MonoBehaviour
{
    public static Player m_localPlayer;
    public Dictionary<string, string> m_customData = new Dictionary<string, string>();
    private HashSet<string> m_knownRecipes = new HashSet<string>();
    private readonly Inventory m_inventory = new Inventory();

    public bool Dead { get; set; }

    // Whether the player's hotkeys took input in the last frame.
    public bool TookInput { get; private set; }

    public bool IsRecipeKnown(string name)
    {
        return m_knownRecipes.Contains(name);
    }

    [MethodImpl(MethodImplOptions.NoInlining)]
    public void AddKnownRecipe(Recipe recipe)
    {
        m_knownRecipes.Add(recipe.m_item.m_itemData.m_shared.m_name);
    }

    // The game also fills the known set without AddKnownRecipe, as when a character loads.
    public void Know(string name)
    {
        m_knownRecipes.Add(name);
    }

    public bool IsDead()
    {
        return Dead;
    }

    public Inventory GetInventory()
    {
        return m_inventory;
    }

    private void Update()
    {
        TookInput = TakeInput();
    }

    [MethodImpl(MethodImplOptions.NoInlining)]
    private bool TakeInput()
    {
        return true;
    }
}

public class Inventory
{
    private readonly List<KeyValuePair<string, int>> _stacks = new List<KeyValuePair<string, int>>();

    public void AddStack(string name, int count)
    {
        _stacks.Add(new KeyValuePair<string, int>(name, count));
    }

    // Every stack of that shared name counts, whatever its quality.
    public int CountItems(string name, int quality = -1, bool matchWorldLevel = true)
    {
        int count = 0;
        foreach (KeyValuePair<string, int> stack in _stacks)
        {
            count += stack.Key == name ? stack.Value : 0;
        }

        return count;
    }
}

public class Localization
{
    public static Localization instance;

    // Words by token, without the $; the host fills it.
    public Dictionary<string, string> Words { get; } = new Dictionary<string, string>();

    // Each $token becomes its word, or [token] where it has none.
    public string Localize(string text)
    {
        return Regex.Replace(text, @"\$(\w+)", m => Words.TryGetValue(m.Groups[1].Value, out string word) ? word : "[" + m.Groups[1].Value + "]");
    }
}

public class EnvMan
{
    public static EnvMan instance;

    public int Day { get; set; }

    public int GetDay()
    {
        return Day;
    }
}
