/*
 * Checks the book's lower rules directly rather than through the host. It covers Tags.Category on
 * hand-built items, Stages.Of on recipes traced through the shared ObjectDB, and Unlocks.Load on a
 * player's custom data. It also covers the states in which the key is ignored. The Recipe helper
 * registers into whatever ObjectDB.instance holds at the time, so the stage test installs its own
 * database and calls Stages.Reset before and after.
 */
using UnityEngine;
using Xunit;
using ItemType = ItemDrop.ItemData.ItemType;

namespace RecipeBook.Tests;

/// <summary>
/// The rules under the jobs: categories, stages, the unlock log's format, and what blocks opening.
/// </summary>
public class RuleTests
{
    private static ItemDrop Item(string prefab, ItemType type = ItemType.Material, string name = "$item_x", float food = 0)
    {
        // The GameObject name gets a "(Clone)" suffix, so the prefab rows also check that Category
        // still matches a name carrying it.
        ItemDrop item = new GameObject(prefab + "(Clone)").AddComponent<ItemDrop>();
        item.m_itemData.m_shared.m_name = name;
        item.m_itemData.m_shared.m_itemType = type;
        item.m_itemData.m_shared.m_food = food;
        return item;
    }

    private static Recipe Recipe(ItemDrop item, params ItemDrop[] needs)
    {
        // Each requirement is one of the item with no station, so only which items are made of
        // which matters to Stages.
        var recipe = new Recipe { m_item = item, m_resources = new Piece.Requirement[needs.Length] };
        for (int i = 0; i < needs.Length; i++)
        {
            recipe.m_resources[i] = new Piece.Requirement { m_resItem = needs[i], m_amount = 1 };
        }

        ObjectDB.instance.m_recipes.Add(recipe);
        return recipe;
    }

    /// <summary>
    /// Each row gives the prefab, type, item name and expected category. $item_IronOre gives Ores
    /// and $item_iron gives Metals, so the ore fragment must be tried before the metal one.
    /// </summary>
    [Theory]
    // Prefab checks above the switch win over the item type.
    [InlineData("Beastkeeper_Whistle", ItemType.Consumable, "$item_x", "Tools")]
    [InlineData("CatapultRock", ItemType.Material, "$item_stone", "Ammo")]
    [InlineData("BarleyWineBase", ItemType.Material, "$item_x", "Meads")]
    [InlineData("Feast_Meadows_Material", ItemType.Material, "$item_x", "Food")]
    [InlineData("BarleyFlour", ItemType.Material, "$item_barley", "Food")]
    [InlineData("BreadUncooked", ItemType.Material, "$item_x", "Food")]
    [InlineData("KnifeUncooked", ItemType.Material, "$item_x", "Materials")]
    [InlineData("MoldSword", ItemType.Material, "$item_bronze", "Materials")]
    // Item types.
    [InlineData("X", ItemType.Shield, "$item_x", "Weapons")]
    [InlineData("X", ItemType.AmmoNonEquipable, "$item_x", "Ammo")]
    [InlineData("X", ItemType.Trinket, "$item_x", "Armor")]
    [InlineData("X", ItemType.Tool, "$item_x", "Tools")]
    [InlineData("X", ItemType.Trophy, "$item_x", "Trophies")]
    [InlineData("X", ItemType.Fish, "$item_x", "Fish")]
    [InlineData("X", ItemType.Consumable, "$item_x", "Meads")]
    [InlineData("X", ItemType.None, "$item_x", "Misc")]
    // Material names, lowercased, by the first fragment that matches.
    [InlineData("X", ItemType.Material, "$item_Amber", "Valuables")]
    [InlineData("X", ItemType.Material, "$item_pinecone", "Seeds")]
    [InlineData("X", ItemType.Material, "$item_fish_scale", "Fish")]
    [InlineData("X", ItemType.Material, "$item_trollhide", "Hides")]
    [InlineData("X", ItemType.Material, "$item_necktail", "Meat")]
    [InlineData("X", ItemType.Material, "$item_surtlingcore", "Creature")]
    [InlineData("X", ItemType.Material, "$item_blueberries", "Crops")]
    [InlineData("X", ItemType.Material, "$item_IronOre", "Ores")]
    [InlineData("X", ItemType.Material, "$item_iron", "Metals")]
    [InlineData("X", ItemType.Material, "$item_finewood", "Wood")]
    [InlineData("X", ItemType.Material, "$item_obsidian", "Stone")]
    [InlineData("X", ItemType.Material, "$item_rivets", "Materials")]
    public void Category_takes_the_prefab_then_the_type_then_the_name(string prefab, ItemType type, string name, string shelf)
    {
        // food stays 0 in these rows, which is why a plain Consumable gives Meads.
        Assert.Equal(shelf, Tags.Category(Item(prefab, type, name)));
    }

    [Fact]
    public void Category_counts_a_consumable_with_food_as_food()
    {
        // Only the food differs from the Consumable row, so food is checked before the type
        // decides Meads.
        Assert.Equal("Food", Tags.Category(Item("X", ItemType.Consumable, food: 10)));
    }

    [Fact]
    public void Stages_prefer_the_table_trace_three_levels_and_end_cycles()
    {
        ObjectDB old = ObjectDB.instance;
        ObjectDB.instance = new ObjectDB();
        Stages.Reset();
        try
        {
            ItemDrop iron = Item("Iron", name: "$item_iron");
            // In the table at 2, though made of iron here.
            Recipe(Item("Bronze", name: "$item_bronze"), iron);
            Assert.Equal(2, Stages.Of(Recipe(Item("Top1"), Item("Bronze", name: "$item_bronze"))));

            // Three recipe levels below the top are traced; a fourth is not.
            Recipe(Item("Chain3", name: "$c3"), iron);
            Recipe(Item("Chain2", name: "$c2"), Item("Chain3", name: "$c3"));
            Recipe(Item("Chain1", name: "$c1"), Item("Chain2", name: "$c2"));
            // The chain Top2 → Chain1 → Chain2 → Chain3 → iron reaches iron at the third level
            // below the top, and Top2 takes iron's stage, 3.
            Assert.Equal(3, Stages.Of(Recipe(Item("Top2"), Item("Chain1", name: "$c1"))));
            Recipe(Item("Chain0", name: "$c0"), Item("Chain1", name: "$c1"));
            Stages.Reset();
            // After Reset, Chain0 is traced afresh; iron is now four levels down, out of reach, so
            // Top3 gets the default 1.
            Assert.Equal(1, Stages.Of(Recipe(Item("Top3"), Item("Chain0", name: "$c0"))));

            // Each made of the other: the depth limit ends the trace.
            Recipe(Item("LoopA", name: "$a"), Item("LoopB", name: "$b"));
            Recipe(Item("LoopB", name: "$b"), Item("LoopA", name: "$a"));
            // A loop that never reaches a table item ends at the depth limit with the default
            // stage 1.
            Assert.Equal(1, Stages.Of(Recipe(Item("Top4"), Item("LoopA", name: "$a"))));

            Assert.Equal(1, Stages.Of(null));
        }
        finally
        {
            ObjectDB.instance = old;
            // Reset after restoring, so later tests see no stages taken from this database.
            Stages.Reset();
        }
    }

    [Fact]
    public void The_log_splits_at_the_last_tab_and_a_later_line_wins()
    {
        var player = new Player();
        // "$a\tb\t3" splits at its last tab into the name "$a\tb" and the day 3, and the later
        // "$a\tb\t8" replaces that day with 8. "no tab" and "\t4" make no entry, and "soon" is no
        // number, so $c gets day −1.
        player.m_customData["RecipeBook_unlocks"] = "$a\tb\t3\nno tab\n\t4\n$c\tsoon\n$a\tb\t8";
        var log = Unlocks.Load(player);
        Assert.Equal(2, log.Count);
        Assert.Equal((3, 8), (log["$a\tb"].Order, log["$a\tb"].Day));
        Assert.Equal((2, -1), (log["$c"].Order, log["$c"].Day));
    }

    [Theory]
    [InlineData("chat")]
    [InlineData("console")]
    [InlineData("text input")]
    [InlineData("store")]
    public void A_focused_chat_or_an_open_console_text_input_or_store_blocks_opening(string blocker)
    {
        Game.Fresh();
        // Only the row's blocker is set; the other flags are set false, clearing any left from an
        // earlier row.
        Chat.instance.Focus = blocker == "chat";
        Console.Visible = blocker == "console";
        TextInput.Visible = blocker == "text input";
        StoreGui.Visible = blocker == "store";
        Assert.Contains("-- book shut", Game.Run("key I"));
        Game.Fresh();
    }

    [Fact]
    public void The_key_closes_the_book_while_the_chat_has_focus()
    {
        Game.Fresh();
        Game.Run("key I");
        // Set after the book is open: a focused chat blocks opening but not closing.
        Chat.instance.Focus = true;
        Assert.Contains("-- book shut", Game.Run("key I"));
        Game.Fresh();
    }
}
