/*
 * Checks the book end to end, as a user drives it. Each test starts with Game.Fresh, then sends
 * Host command strings through Game.Run and checks the text that comes back. The checks look
 * either for a fragment of the status line or, with Game.Shows, for expected lines. The expected
 * counts and names rest on the world that World.Build creates. Tests that change shared objects,
 * such as the local player, call Game.Fresh again in finally so later tests start clean.
 */
using System.IO;
using System.Linq;
using HarmonyLib;
using RecipeBook.Example;
using UnityEngine;
using Xunit;

namespace RecipeBook.Tests;

/// <summary>
/// One test for each job of the book, driven through the start as a user drives it.
/// </summary>
public class JobTests
{
    /// <summary>
    /// The detail pane's text while no recipe is picked; a check that ends with it shows that
    /// nothing is selected.
    /// </summary>
    private const string Placeholder = "Pick a recipe on the left.";

    [Fact]
    public void Load_reads_the_config_and_applies_every_patch()
    {
        Game.Fresh();
        Assert.Equal(2f, Game.LoadedScale);
        Assert.Equal("I", Plugin.Key.Value.ToString());
        // Reads the written file as text, so the check depends on the comment line, the "\n"
        // ending and the key written as I.
        Assert.Contains("# Opens and closes the recipe book.\nKey = I\n", File.ReadAllText(Game.ConfigPath));
        // Counts every method patched in the process, so one more patch anywhere in the test run
        // changes this number.
        Assert.Equal(8, Harmony.GetAllPatchedMethods().Count());
    }

    [Fact]
    public void The_key_opens_and_closes_the_book_but_not_while_typing_or_with_no_player()
    {
        Game.Fresh();
        Assert.Contains("8 recipes known", Game.Run("key I"));
        Assert.Contains("-- book shut", Game.Run("key I"));
        Assert.Contains("-- book open", Game.Run("key I", "type torch", "key I"));

        Game.Fresh();
        Player.m_localPlayer = null;
        Assert.Contains("-- book shut", Game.Run("key I"));
    }

    [Fact]
    public void A_panel_death_escape_or_the_close_button_shuts_the_book()
    {
        Game.Fresh();
        // Tab opens the inventory, and the book shuts, handing the cursor and input back to the
        // game.
        Assert.Contains("-- book shut · cursor locked, hidden · movement on · hotkeys on · wheel 0 · panels: inventory", Game.Run("key I", "key Tab"));
        Game.Fresh();
        Assert.Contains("-- book shut", Game.Run("key I", "die"));
        Game.Fresh();
        Assert.Contains("-- book shut · cursor locked, hidden · movement on · hotkeys on · wheel 0 · panels: none", Game.Run("key I", "key Escape"));
        Game.Fresh();
        // ✕ is the close button's text, and click finds a button by its exact label.
        Assert.Contains("-- book shut", Game.Run("key I", "click ✕"));
    }

    [Fact]
    public void The_open_book_keeps_the_game_from_taking_input()
    {
        Game.Fresh();
        // The wheel reads 0 though scroll 3 was sent, so the camera got no scroll while the book
        // was open. After Escape, the same scroll reaches it as 3.
        Assert.Contains("-- book open · cursor free, shown · movement off · hotkeys off · wheel 0 ·", Game.Run("key I", "scroll 3"));
        // key M opens no map while the book is open, so the panels stay none.
        Assert.Contains("-- book open · cursor free, shown · movement off · hotkeys off · wheel 0 · panels: none", Game.Run("type m", "key M"));
        Assert.Contains("-- book shut · cursor locked, hidden · movement on · hotkeys on · wheel 3 ·", Game.Run("key Escape", "scroll 3"));
    }

    [Fact]
    public void The_list_holds_each_known_recipe_that_makes_and_costs_something_by_stage_then_name()
    {
        Game.Fresh();
        string screen = Game.Run("key I");
        Assert.Contains("8 recipes known", screen);
        // Within a stage, rows go by name, with Leather trousers before Torch. Rivets sit in Swamp
        // through their iron.
        Game.Shows(screen, "Meadows · start", "[Leather trousers]", "Workbench", "[Torch]", "By hand",
            "Black Forest · after Eikthyr", "[Bronze]", "Forge", "[Bronze arrow]", "Workbench",
            "[Minor healing mead base]", "Workbench", "[Queen's jam]", "Workbench",
            "Swamp · after The Elder", "[Iron sword]", "Forge", "[Rivets]", "Forge lv 2", Placeholder);
    }

    [Fact]
    public void Search_finds_a_recipe_by_its_name_or_a_material_case_ignored()
    {
        Game.Fresh();
        // COPPER finds Bronze through its Copper requirement, though Bronze's own name does not
        // contain it.
        Game.Shows(Game.Run("key I", "type COPPER"), "Black Forest · after Eikthyr", "[Bronze]", "Forge", Placeholder);
        Game.Shows(Game.Run("type sword"), "Swamp · after The Elder", "[Iron sword]", "Forge", Placeholder);
        Game.Shows(Game.Run("type zzz"), "Nothing here.", Placeholder);
    }

    [Fact]
    public void Recent_puts_the_last_unlocked_first_and_unrecorded_recipes_last()
    {
        Game.Fresh();
        // Each log line is an item name, a tab and a day. Torch, on the later line, leads; recipes
        // with no line follow in the order shown.
        Host.Player.m_customData["RecipeBook_unlocks"] = "$item_bronze\t3\n$item_torch\t4";
        Game.Shows(Game.Run("key I", "click Recent"), "[Torch]", "day 4", "[Bronze]", "day 3", "[Iron sword]", "[Rivets]",
            "[Bronze arrow]", "[Minor healing mead base]", "[Queen's jam]", "[Leather trousers]", Placeholder);
    }

    [Fact]
    public void A_category_chip_filters_the_list_and_All_lifts_it()
    {
        Game.Fresh();
        Game.Shows(Game.Run("key I", "click Filter: All"), "[Filter: All]", "[All]", "[Weapons]", "[Ammo]", "[Armor]", "[Tools]",
            "[Food]", "[Meads]", "[Metals]", "[Materials]", "[Any stage]");
        // The chip is drawn after the filter button, so the button shows the chip from the next frame on.
        Game.Shows(Game.Run("click Ammo", "wait 0"), "[Filter: Ammo]", "[Any stage]");
        Game.Shows(Game.Run("wait 0"), "Black Forest · after Eikthyr", "[Bronze arrow]", "Workbench", Placeholder);
        // Two buttons are labelled All on that frame, and the count picks the second; Torch back
        // in the list shows the filter lifted.
        Assert.Contains("[Torch]", Game.Run("click Filter: Ammo", "click 2 All"));
    }

    [Fact]
    public void A_stage_button_filters_the_list_and_a_second_click_lifts_it()
    {
        Game.Fresh();
        string screen = Game.Run("key I", "point Swamp");
        Game.Shows(screen, "[Any stage]", "[Meadows]", "[Black Forest]", "[Swamp]", "[Copper]");
        Game.Shows(screen, "Swamp · after The Elder", "-- book open · cursor free, shown · movement off · hotkeys off · wheel 0 · panels: none · day 5");
        // A tooltip held over many frames builds nothing that is kept for good.
        int kept = Engine.Kept.Count;
        Game.Run("point Swamp", "point Swamp");
        Assert.Equal(kept, Engine.Kept.Count);
        Game.Shows(Game.Run("click Swamp"), "[Rivets]", "Forge lv 2", Placeholder);
        // The filter lasts past the frame of the click, so a later frame still leaves Torch out.
        Assert.DoesNotContain("[Torch]", Game.Run("wait 0"));
        Assert.Contains("[Torch]", Game.Run("click Swamp"));
    }

    [Fact]
    public void A_metal_or_a_material_shows_the_recipes_that_use_it_and_its_maker()
    {
        Game.Fresh();
        // Bronze is both a material button and a made item, so the look-up shows its forge recipe
        // under "Made by:" above the recipes that use it.
        Game.Shows(Game.Run("key I", "click Bronze"), "[Copper]", "[Tin]", "[Bronze]", "[Iron]", "Recipes that use Bronze", "[clear]",
            "Made by:", "[Bronze  (Forge)]", "Black Forest · after Eikthyr", "[Bronze arrow]", "Workbench", Placeholder);
        // The maker's label has two spaces before the station, and click needs that exact text.
        Game.Shows(Game.Run("click Bronze  (Forge)"), "Needs", "[2 × Copper]");
        // A material in the detail is drawn after the list, which shows the look-up from the next frame on.
        Game.Shows(Game.Run("click 1 2 × Copper", "wait 0"), "Recipes that use Copper", "[clear]", "Black Forest · after Eikthyr", "[Bronze]");
        Assert.DoesNotContain("Recipes that use", Game.Run("click clear", "wait 0"));
        Assert.Contains("Recipes that use Iron", Game.Run("click Iron"));
        // A second click on the same material clears the look-up.
        Assert.DoesNotContain("Recipes that use", Game.Run("click Iron"));
    }

    [Fact]
    public void A_row_shows_the_recipe_in_detail_with_its_upgrades()
    {
        Game.Fresh();
        // "you have 15" sums the two wood stacks, and rivets, never given to the player, show 0.
        // The upgrade rows use the sword's per-level amounts.
        Game.Shows(Game.Run("key I", "click Iron sword"), "Iron sword", "Weapons   ·   Forge   ·   Swamp · after The Elder",
            "Needs", "[4 × Rivets]", "you have 0", "[2 × Wood]", "you have 15", "[3 × Leather scraps]", "you have 2",
            "Upgrades (up to quality 3)",
            "Quality 2  ·  Forge level 2", "[2 × Rivets]", "you have 0", "[1 × Wood]", "you have 15",
            "Quality 3  ·  Forge level 3", "[4 × Rivets]", "you have 0", "[2 × Wood]", "you have 15");
        Game.Shows(Game.Run("click Rivets"), "Rivets  ×10", "Materials   ·   Forge lv 2   ·   Swamp · after The Elder", "Needs", "[1 × Iron]");
        // The torch's description token resolves through the localization table to its word.
        Game.Shows(Game.Run("click Torch"), "Tools   ·   By hand   ·   Meadows · start", "Keeps the dark at bay.", "Needs");
        Game.Shows(Game.Run("click Leather trousers"), "Armor   ·   Workbench   ·   Meadows · start", "Needs", "[5 × Leather scraps]");
        Game.Shows(Game.Run("click Minor healing mead base"), "Needs one of", "[10 × Honey]");
    }

    [Fact]
    public void Unlocks_are_logged_with_the_day_past_the_first_check()
    {
        Game.Fresh();
        Player player = new GameObject("Player2").AddComponent<Player>();
        Player.m_localPlayer = player;
        try
        {
            player.Know("$item_torch");
            // The first check finds Torch already known, so Torch is taken as held from the start
            // and never enters the log.
            Game.Run("wait 3");
            EnvMan.instance.Day = 7;
            player.AddKnownRecipe(World.Recipe("ArmorBronzeChest"));
            EnvMan.instance.Day = 9;
            player.Know("$item_knifecopper");
            Game.Run("wait 1");
            // The plate, added through AddKnownRecipe, is logged with day 7, the day of that call.
            // The knife, known only by name, is missing after one more second. It appears with day
            // 9 only after a further 2.5 seconds.
            Assert.Equal("$item_bronzechest\t7", player.m_customData["RecipeBook_unlocks"]);
            Game.Run("wait 2.5");
            Assert.Equal("$item_bronzechest\t7\n$item_knifecopper\t9", player.m_customData["RecipeBook_unlocks"]);
            Game.Shows(Game.Run("key I", "click Recent"), "[Copper knife]", "day 9", "[Bronze plate]", "day 7", "[Torch]", Placeholder);
            Game.Shows(Game.Run("click Bronze plate"), "Bronze plate", "Armor   ·   Forge   ·   Black Forest · after Eikthyr", "Unlocked on day 7");
        }
        finally
        {
            // This test replaced the local player, so Fresh runs even when an assertion fails.
            Game.Fresh();
        }
    }

    [Fact]
    public void The_window_scales_with_the_screen_height()
    {
        Game.Fresh();
        // The box is centred: (3840 − 2240) / 2 = 800 and (2160 − 1400) / 2 = 380.
        Assert.Contains("box 800,380 2240x1400", Game.Run("screen 3840 2160", "key I"));
    }
}
