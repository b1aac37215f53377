/*
 * Maps an ItemDrop to one of the shelf names in All: prefab id checks run first, then the item
 * type, and for materials a chain of lowercase substring tests on the name token through Has. The
 * first matching rule returns, so wherever two rules overlap the earlier one wins. Gear keeps gear
 * prefabs whose id ends in Uncooked off the Food shelf.
 */
namespace RecipeBook;

// Sorts items onto the catalog's shelves. A few prefab names are checked
// first; after that the item type decides, and materials go by their name.
internal static class Tags
{
    /// <summary>
    /// Returns true when any part occurs in name; the match is case-sensitive, so callers pass a
    /// lowercased name and lowercase parts. With no parts it returns false.
    /// </summary>
    private static bool Has(string name, params string[] parts)
    {
        foreach (string p in parts)
        {
            if (name.Contains(p))
            {
                return true;
            }
        }

        return false;
    }

    // What shelf the catalog puts an item on.
    internal static string Category(ItemDrop item)
    {
        ItemDrop.ItemData.SharedData s = item.m_itemData.m_shared;
        // A null name becomes empty, so the substring tests below find nothing instead of
        // throwing.
        string name = (s.m_name ?? "").ToLowerInvariant();
        // The id checks below compare with case, unlike the lowercased name tests.
        string id = Utils.GetPrefabName(item.gameObject);

        // Prefab prefixes that some mods use for their own items.
        if (id.StartsWith("Beastkeeper_"))
        {
            return "Tools";
        }

        if (id.StartsWith("Catapult") || id.StartsWith("BombSiege"))
        {
            return "Ammo";
        }
        if (id.StartsWith("MeadBase") || id == "BarleyWineBase")
        {
            return "Meads";
        }
        if ((id.StartsWith("Feast") && id.EndsWith("_Material")) || id.StartsWith("Spice") ||
            id.EndsWith("Flour") || id == "BreadDough")
        {
            return "Food";
        }
        // Uncooked ingredients, unless the prefab is gear.
        if (id.EndsWith("Uncooked") && !Gear(id))
        {
            return "Food";
        }
        // Molds, orbs and staves filed as materials stay materials.
        if (s.m_itemType == ItemDrop.ItemData.ItemType.Material &&
            (id.StartsWith("Mold") || id.StartsWith("Orb") || id.StartsWith("Staff") || id.EndsWith("Uncooked")))
        {
            // This also takes Uncooked ids that Gear sent past the Food rule, if they are filed as
            // materials.
            return "Materials";
        }

        switch (s.m_itemType)
        {
            case ItemDrop.ItemData.ItemType.OneHandedWeapon:
            case ItemDrop.ItemData.ItemType.Bow:
            case ItemDrop.ItemData.ItemType.Shield:
            case ItemDrop.ItemData.ItemType.TwoHandedWeapon:
            case ItemDrop.ItemData.ItemType.Attach_Atgeir:
            case ItemDrop.ItemData.ItemType.TwoHandedWeaponLeft:
                return "Weapons";
            case ItemDrop.ItemData.ItemType.Ammo:
            case ItemDrop.ItemData.ItemType.AmmoNonEquipable:
                return "Ammo";
            case ItemDrop.ItemData.ItemType.Helmet:
            case ItemDrop.ItemData.ItemType.Chest:
            case ItemDrop.ItemData.ItemType.Legs:
            case ItemDrop.ItemData.ItemType.Hands:
            case ItemDrop.ItemData.ItemType.Shoulder:
            case ItemDrop.ItemData.ItemType.Utility:
            case ItemDrop.ItemData.ItemType.Trinket:
                return "Armor";
            case ItemDrop.ItemData.ItemType.Torch:
            case ItemDrop.ItemData.ItemType.Tool:
                return "Tools";
            case ItemDrop.ItemData.ItemType.Trophy:
                return "Trophies";
            case ItemDrop.ItemData.ItemType.Fish:
                return "Fish";
            case ItemDrop.ItemData.ItemType.Consumable:
                // Any food, stamina or eitr value makes a consumable Food; every other consumable,
                // including one with all three at zero, goes to Meads.
                if (s.m_food > 0f || s.m_foodStamina > 0f || s.m_foodEitr > 0f)
                {
                    return "Food";
                }

                return "Meads";
            case ItemDrop.ItemData.ItemType.Material:
                // Because the first hit wins, a name holding both "carrot" and "seed" lands on
                // Seeds, not Crops, and one holding "ore" never reaches the metal words.
                if (Has(name, "coin", "amber", "ruby", "pearl", "necklace", "gemstone", "jewel"))
                {
                    return "Valuables";
                }

                if (Has(name, "seed", "sapling", "cone", "acorn"))
                {
                    return "Seeds";
                }

                if (name.StartsWith("$item_fish"))
                {
                    return "Fish";
                }

                if (Has(name, "hide", "pelt", "leather"))
                {
                    return "Hides";
                }

                if (Has(name, "meat", "entrails", "necktail", "neck_tail", "chicken"))
                {
                    return "Meat";
                }

                // Creature parts are tested before crops, ores and metals, so a name holding both
                // "bone" and "scrap" goes to Creature.
                if (Has(name, "feather", "gland", "bone", "claw", "fang", "tooth", "horn", "antler", "carapace",
                        "mandible", "chitin", "tissue", "ooze", "guck", "bile", "ectoplasm", "scale", "blood", "wing",
                        "hair", "core", "eye", "needle", "skull", "tail", "bladder", "carrion", "paw", "sinew",
                        "heart", "blubber", "ribcage", "larva"))
                {
                    return "Creature";
                }

                if (Has(name, "barley", "flax", "turnip", "onion", "thistle", "dandelion", "fiddlehead", "mushroom",
                        "berr", "carrot", "smokepuff", "jotunpuff", "magecap", "vineberry", "seaweed"))
                {
                    return "Crops";
                }

                if (Has(name, "ore", "scrap"))
                {
                    return "Ores";
                }

                if (Has(name, "copper", "tin", "bronze", "iron", "silver", "blackmetal", "flametal", "ingot", "metal"))
                {
                    return "Metals";
                }

                if (Has(name, "wood", "roundlog", "elderbark", "log"))
                {
                    return "Wood";
                }

                if (Has(name, "stone", "marble", "obsidian", "flint", "grausten", "crystal"))
                {
                    return "Stone";
                }

                // Materials matching no word list fall back to the general Materials shelf, and
                // item types not handled above go to Misc.
                return "Materials";
            default:
                return "Misc";
        }
    }

    private static bool Gear(string id)
    {
        // Returns true when the id starts with any of these prefixes, compared with case; the
        // array is built anew on each call.
        foreach (string p in new[]
                 {
                     "Armor", "Atgeir", "Axe", "Battleaxe", "Bow", "Crossbow", "Fist", "Keys", "Knife", "Mace",
                     "Shield", "Sledge", "SmallParts", "Spear", "Staff", "Sword", "THSword", "Generic", "Mold",
                 })
        {
            if (id.StartsWith(p))
            {
                return true;
            }
        }

        return false;
    }

    /// <summary>
    /// Holds every string Category can return, all 20 of them, in this order.
    /// </summary>
    internal static readonly string[] All =
    {
        "Weapons", "Ammo", "Armor", "Tools", "Food", "Meads", "Meat", "Fish", "Crops", "Seeds", "Ores",
        "Metals", "Wood", "Stone", "Hides", "Creature", "Valuables", "Trophies", "Materials", "Misc",
    };
}
