/*
 * Builds the sample game data the example runs against. Build installs new ObjectDB, Localization,
 * EnvMan and Chat instances, then creates stations, items and recipes through the helpers and
 * stocks the player's inventory. Item and Station store each shown word under its token and give
 * the object the same token with a "$" prefix. Only recipes added before the known loop are marked
 * known, so the last two start unknown. Recipe finds a recipe later, and works only after Build
 * has set _db.
 */
using System.Collections.Generic;
using UnityEngine;
using ItemType = ItemDrop.ItemData.ItemType;

namespace RecipeBook.Example;

/// <summary>
/// A small world as the game would hold it: two stations, a few materials, recipes that show each of
/// the book's jobs, recipes that the book must leave out, and a player with some items.
/// </summary>
public static class World
{
    /// <summary>
    /// Set only by Build and used by every helper, so a helper called before Build throws a null
    /// reference.
    /// </summary>
    private static ObjectDB _db;
    private static Localization _words;

    public static void Build(Player player)
    {
        _db = ObjectDB.instance = new ObjectDB();
        _words = Localization.instance = new Localization();
        // Day 5 is the day the status line shows and the day an unlock in this world is logged
        // under.
        EnvMan.instance = new EnvMan { Day = 5 };
        Chat.instance = new Chat();

        CraftingStation workbench = Station("piece_workbench", "Workbench");
        CraftingStation forge = Station("piece_forge", "Forge");

        // The prefab name, the token and the shown word are kept apart. For example,
        // Item("Raspberry", "item_raspberries", "Raspberries", ...) gives a GameObject named
        // Raspberry, the item name $item_raspberries and the word Raspberries.
        ItemDrop wood = Item("Wood", "item_wood", "Wood", ItemType.Material);
        ItemDrop resin = Item("Resin", "item_resin", "Resin", ItemType.Material);
        ItemDrop leather = Item("LeatherScraps", "item_leatherscraps", "Leather scraps", ItemType.Material);
        ItemDrop feathers = Item("Feathers", "item_feathers", "Feathers", ItemType.Material);
        ItemDrop raspberries = Item("Raspberry", "item_raspberries", "Raspberries", ItemType.Material);
        ItemDrop blueberries = Item("Blueberries", "item_blueberries", "Blueberries", ItemType.Material);
        ItemDrop honey = Item("Honey", "item_honey", "Honey", ItemType.Material);
        ItemDrop copper = Item("Copper", "item_copper", "Copper", ItemType.Material);
        ItemDrop tin = Item("Tin", "item_tin", "Tin", ItemType.Material);
        ItemDrop bronze = Item("Bronze", "item_bronze", "Bronze", ItemType.Material);
        ItemDrop iron = Item("Iron", "item_iron", "Iron", ItemType.Material);
        // Not in the stage table: its stage is traced through its recipe, from iron.
        ItemDrop rivets = Item("Rivets", "item_rivets", "Rivets", ItemType.Material);

        ItemDrop torch = Item("Torch", "item_torch", "Torch", ItemType.Torch);
        torch.m_itemData.m_shared.m_description = "$item_torch_description";
        // Stored under the token without "$", the same way Item and Station store their words,
        // while the item's field keeps the "$".
        _words.Words["item_torch_description"] = "Keeps the dark at bay.";
        ItemDrop legs = Item("ArmorLeatherLegs", "item_leatherlegs", "Leather trousers", ItemType.Legs);
        // A description with no word in the table, which the book hides.
        legs.m_itemData.m_shared.m_description = "$item_leatherlegs_description";
        ItemDrop sword = Item("SwordIron", "item_swordiron", "Iron sword", ItemType.OneHandedWeapon);
        sword.m_itemData.m_shared.m_maxQuality = 3;
        ItemDrop jam = Item("QueensJam", "item_queensjam", "Queen's jam", ItemType.Consumable);
        // Food above zero makes the book file this consumable under Food rather than Meads.
        jam.m_itemData.m_shared.m_food = 14;

        // A null station is shown as made "By hand".
        Add(torch, null, Need(wood, 1), Need(resin, 1));
        // The trousers have no crafting station, so the book shows this repair station, Workbench,
        // for them.
        Add(legs, null, Need(leather, 5)).m_repairStation = workbench;
        Add(bronze, forge, Need(copper, 2), Need(tin, 1));
        Recipe rivetRecipe = Add(rivets, forge, Need(iron, 1));
        // These show as "Rivets  ×10" and "Forge lv 2" in the book.
        rivetRecipe.m_amount = 10;
        rivetRecipe.m_minStationLevel = 2;
        Add(Item("ArrowBronze", "item_arrowbronze", "Bronze arrow", ItemType.Ammo), workbench,
            Need(wood, 8), Need(bronze, 1), Need(feathers, 2)).m_amount = 20;
        // Per-level amounts grow with quality. Rivets at 2 per level come to 2 at quality 2 and 4
        // at quality 3, and wood at 1 per level to 1 and 2. Leather, at 0 per level, drops out of
        // the upgrades.
        Add(sword, forge, Need(rivets, 4, 2), Need(wood, 2, 1), Need(leather, 3));
        Add(jam, workbench, Need(raspberries, 8), Need(blueberries, 6));
        Add(Item("MeadBaseHealthMinor", "item_meadbasehealthminor", "Minor healing mead base", ItemType.Consumable), workbench,
            Need(honey, 10), Need(blueberries, 5)).m_requireOnlyOneIngredient = true;

        // Known, but left out of the book: disabled, costing nothing, or with only empty requirements.
        Add(Item("ArrowWood", "item_arrowwood", "Wooden arrow", ItemType.Ammo), workbench, Need(wood, 8)).m_enabled = false;
        Add(Item("Club", "item_club", "Club", ItemType.OneHandedWeapon), null);
        Add(Item("Hammer", "item_hammer", "Hammer", ItemType.Tool), null, new Piece.Requirement());
        // Eleven recipes are known at this point. The book lists 8 of them, because the disabled
        // arrow, the empty Club and the Hammer are left out.
        foreach (Recipe recipe in _db.m_recipes)
        {
            player.Know(recipe.m_item.m_itemData.m_shared.m_name);
        }

        // Not known yet: one to learn, one that the game adds to the known set by itself.
        Add(Item("ArmorBronzeChest", "item_bronzechest", "Bronze plate", ItemType.Chest), forge, Need(bronze, 5), Need(leather, 2));
        Add(Item("KnifeCopper", "item_knifecopper", "Copper knife", ItemType.OneHandedWeapon), forge, Need(copper, 2), Need(wood, 1));

        Inventory inventory = player.GetInventory();
        // Two stacks of wood: the detail shows "you have 15", so the stacks are summed.
        inventory.AddStack("$item_wood", 10);
        inventory.AddStack("$item_wood", 5);
        inventory.AddStack("$item_resin", 3);
        inventory.AddStack("$item_copper", 4);
        inventory.AddStack("$item_tin", 1);
        inventory.AddStack("$item_leatherscraps", 2);
    }

    // The recipe that makes the item of this prefab, or null.
    public static Recipe Recipe(string prefab)
    {
        // Matches the GameObject name that Item set. The first match wins, and no match gives
        // null, which Host reports as "no recipe makes".
        return _db.m_recipes.Find(r => r.m_item.gameObject.name == prefab);
    }

    private static CraftingStation Station(string token, string word)
    {
        _words.Words[token] = word;
        return new CraftingStation { m_name = "$" + token };
    }

    private static ItemDrop Item(string prefab, string token, string word, ItemType type)
    {
        var go = new GameObject(prefab);
        ItemDrop item = go.AddComponent<ItemDrop>();
        item.m_itemData.m_shared.m_name = "$" + token;
        item.m_itemData.m_shared.m_itemType = type;
        _words.Words[token] = word;
        _db.m_items.Add(go);
        return item;
    }

    private static Piece.Requirement Need(ItemDrop item, int amount, int perLevel = 0)
    {
        return new Piece.Requirement { m_resItem = item, m_amount = amount, m_amountPerLevel = perLevel };
    }

    private static Recipe Add(ItemDrop item, CraftingStation station, params Piece.Requirement[] needs)
    {
        // needs becomes the resource array itself; an Add with no needs gets an empty array, not
        // null.
        var recipe = new Recipe { m_item = item, m_craftingStation = station, m_resources = needs };
        _db.m_recipes.Add(recipe);
        return recipe;
    }
}
