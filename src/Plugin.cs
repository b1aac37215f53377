/*
 * Runs a recipe book window for the local player that a configurable key toggles, keeping its
 * state in the static Open flag that every Harmony patch here reads. Update feeds Unlocks.Watch
 * each frame, closes the book when another panel opens or the player dies, and calls Book.Refresh
 * when it opens. OnGUI calls Book.Draw while it is open. While open, prefixes block movement,
 * hotkeys and scroll zoom, a postfix frees the cursor, and Escape is used up before Menu sees it.
 * A prefix and postfix pair on AddKnownRecipe logs first-time learns.
 */
using BepInEx;
using BepInEx.Configuration;
using HarmonyLib;
using UnityEngine;
using Logger = BepInEx.Logging.Logger;

namespace RecipeBook;

[BepInPlugin("dalvolin.RecipeBook", "Recipe Book", "1.0.0")]
[HarmonyPatch]
public class Plugin : BaseUnityPlugin
{
    internal static ConfigEntry<KeyboardShortcut> Key = null!;
    internal static ConfigEntry<float> Scale = null!;
    internal static BepInEx.Logging.ManualLogSource Log = null!;
    internal static bool Open;

    private void Awake()
    {
        Log = Logger;
        Key = Config.Bind("General", "Key", new KeyboardShortcut(KeyCode.I), "Opens and closes the recipe book.");
        Scale = Config.Bind("General", "Scale", 1.0f,
            new ConfigDescription("Size of the recipe book window (1 = normal).",
                new AcceptableValueRange<float>(0.6f, 2.0f)));

        // Applies every [HarmonyPatch] in this assembly, including the static methods below;
        // without it the game would keep moving, zooming and opening menus under the book.
        new Harmony("dalvolin.RecipeBook").PatchAll(typeof(Plugin).Assembly);
    }

    private void Update()
    {
        Player player = Player.m_localPlayer;
        if (player == null)
        {
            // With no local player, such as in the main menu, the flag is cleared so the book is
            // closed once a player exists again.
            Open = false;
            return;
        }

        Unlocks.Watch(player);

        // This runs before the key check, so a panel that opens this frame closes the book, and
        // the later guard then keeps the key from reopening it over that panel.
        if (Open && (InventoryGui.IsVisible() || Minimap.IsOpen() || Menu.IsVisible() || StoreGui.IsVisible() || player.IsDead()))
        {
            Open = false;
        }

        // While typing in the search box, the key doesn't toggle the book.
        if (Open && Book.SearchFocused)
        {
            return;
        }

        // Binding the key to None turns the toggle off entirely.
        if (Key.Value.MainKey == KeyCode.None || !Key.Value.IsDown())
        {
            return;
        }

        // Only opening is guarded here, so the key can't open the book while chat, the console or
        // another panel is taking input.
        if (!Open && ((Chat.instance != null && Chat.instance.HasFocus()) ||
                      Console.IsVisible() || TextInput.IsVisible() ||
                      InventoryGui.IsVisible() || Minimap.IsOpen() ||
                      Menu.IsVisible() || StoreGui.IsVisible()))
        {
            return;
        }

        Open = !Open;
        if (Open)
        {
            Book.Refresh(player);
        }
    }

    private void OnGUI()
    {
        if (Open && Player.m_localPlayer != null)
        {
            Book.Draw();
        }
    }

    // The cursor stays free while the book is open.
    [HarmonyPatch(typeof(GameCamera), "UpdateMouseCapture")]
    [HarmonyPostfix]
    private static void FreeCursor()
    {
        if (!Open)
        {
            return;
        }

        ZCursor.LockState = CursorLockMode.None;
        ZCursor.Show();
    }

    [HarmonyPatch(typeof(PlayerController), "TakeInput")]
    [HarmonyPrefix]
    private static bool NoControl(ref bool __result)
    {
        if (!Open)
        {
            return true;
        }

        // Returning false skips the game's method and reports no input, so the character stands
        // still.
        __result = false;
        return false;
    }

    [HarmonyPatch(typeof(Player), "TakeInput")]
    [HarmonyPrefix]
    private static bool NoHotkeys(ref bool __result)
    {
        if (!Open)
        {
            return true;
        }

        __result = false;
        return false;
    }

    [HarmonyPatch(typeof(ZInput), "GetMouseScrollWheel")]
    [HarmonyPrefix]
    private static bool NoZoom(ref float __result)
    {
        if (!Open)
        {
            return true;
        }

        // Zeroing scroll input keeps the camera from zooming while the book is scrolled; the
        // internal getter is patched too, through NoZoomInner.
        __result = 0f;
        return false;
    }

    [HarmonyPatch(typeof(ZInput), "Internal_GetMouseScrollWheel")]
    [HarmonyPrefix]
    private static bool NoZoomInner(ref float __result)
    {
        return NoZoom(ref __result);
    }

    [HarmonyPatch(typeof(Minimap), "Update")]
    [HarmonyPrefix]
    private static bool NoMapWhileTyping()
    {
        // Skipping Minimap.Update while the search box has focus keeps typed letters from acting
        // as map keys.
        return !(Open && Book.SearchFocused);
    }

    // Escape closes the book, but leaves the usual menus alone.
    [HarmonyPatch(typeof(Menu), "Update")]
    [HarmonyPrefix]
    private static bool EscCloses()
    {
        if (Open && ZInput.GetKeyDown(KeyCode.Escape, true))
        {
            Open = false;
            // Skipping Menu.Update for this frame keeps the same Escape press from also opening
            // the pause menu.
            return false;
        }

        return true;
    }

    [HarmonyPatch(typeof(Player), nameof(Player.AddKnownRecipe))]
    [HarmonyPrefix]
    private static void BeforeLearn(Player __instance, Recipe recipe, out bool __state)
    {
        // __state carries from prefix to postfix whether the item's recipe was unknown before the
        // call, so the postfix only logs a real first learn.
        __state = recipe != null && recipe.m_item != null
                                 && !__instance.IsRecipeKnown(recipe.m_item.m_itemData.m_shared.m_name);
    }

    [HarmonyPatch(typeof(Player), nameof(Player.AddKnownRecipe))]
    [HarmonyPostfix]
    private static void AfterLearn(Player __instance, Recipe recipe, bool __state)
    {
        if (__state && __instance == Player.m_localPlayer)
        {
            Unlocks.Add(__instance, recipe.m_item.m_itemData.m_shared.m_name);
        }
    }
}
