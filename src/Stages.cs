/*
 * Assigns each recipe a progression stage from 1 to 7, using a fixed table keyed by prefab name
 * and, for ingredients missing from it, a recursive search through ObjectDB recipes whose
 * top-level results are kept in Cache. Of takes the highest stage among a recipe's ingredients,
 * Material resolves one ingredient by table, then cache, then tracing, and Reset empties the
 * cache. Present checks a list of Book entries for a stage. Short and Long are indexed by stage
 * number.
 */
using System;
using System.Collections.Generic;

namespace RecipeBook;

// A recipe's stage is the latest stage among its ingredients. Ingredients that
// are not in the table are traced through their own recipe, a few levels deep.
internal static class Stages
{
    /// <summary>
    /// Short and Long hold Count + 1 entries because index 0 is a blank, so stage n reads Short[n]
    /// or Long[n] directly.
    /// </summary>
    internal const int Count = 7;

    internal static readonly string[] Short =
        { "", "Meadows", "Black Forest", "Swamp", "Mountain", "Plains", "Mistlands", "Ashlands" };

    internal static readonly string[] Long =
    {
        "",
        "Meadows · start",
        "Black Forest · after Eikthyr",
        "Swamp · after The Elder",
        "Mountain · after Bonemass",
        "Plains · after Moder",
        "Mistlands · after Yagluth",
        "Ashlands · after The Queen",
    };

    /// <summary>
    /// Both dictionaries ignore case, so a prefab name with different capitalization still matches.
    /// </summary>
    private static readonly Dictionary<string, int> Table = new(StringComparer.OrdinalIgnoreCase);
    private static readonly Dictionary<string, int> Cache = new(StringComparer.OrdinalIgnoreCase);

    static Stages()
    {
        Put(1, "Wood", "Stone", "Flint", "LeatherScraps", "DeerHide", "Resin", "Feathers", "BoneFragments",
            "Raspberry", "Mushroom", "Honey", "NeckTail", "RawMeat", "Dandelion", "DeerMeat", "MushroomYellow",
            "TrophyDeer", "TrophyBoar", "TrophyNeck", "QueenBee");
        Put(2, "HardAntler", "TrophyEikthyr",
            "Copper", "CopperOre", "Tin", "TinOre", "Bronze", "BronzeNails", "FineWood", "RoundLog",
            "TrollHide", "GreydwarfEye", "SurtlingCore", "AncientSeed", "Coal", "Blueberries", "Carrot",
            "CarrotSeeds", "Thistle", "TrophyGreydwarf", "TrophyFrostTroll", "TrophySkeleton",
            "BeechSeeds", "PineCone", "FirCone", "CopperScrap",
            "Bjorn", "BjornHide", "BjornPaw");
        Put(3, "TrophyTheElder", "CryptKey",
            "Iron", "IronScrap", "IronOre", "IronNails", "ElderBark", "Guck", "Chain", "Bloodbag", "Entrails",
            "Ooze", "Root", "Chitin", "Turnip", "TurnipSeeds", "WitheredBone", "SerpentScale",
            "SerpentMeat", "TrophyDraugr", "TrophyAbomination", "TrophyLeech");
        Put(4, "TrophyBonemass", "Wishbone",
            "Silver", "SilverOre", "WolfPelt", "WolfFang", "WolfClaw", "WolfHairBundle", "WolfMeat",
            "Obsidian", "FreezeGland", "Crystal", "DragonEgg", "JuteRed", "Onion", "OnionSeeds",
            "TrophyWolf", "TrophyHatchling", "TrophyFenring", "TrophyUlv", "TrophySGolem", "TrophyCultist",
            "BearMeat", "Bjorn_sleeping");
        Put(5, "TrophyDragonQueen", "DragonTear",
            "BlackMetal", "BlackMetalScrap", "LoxPelt", "LoxMeat", "Needle", "Barley", "BarleyFlour", "Flax",
            "LinenThread", "Tar", "GoblinTotem", "Cloudberry",
            "TrophyLox", "TrophyDeathsquito", "TrophyGoblin", "TrophyGrowth", "TrophyGoblinShaman", "TrophyGoblinBrute");
        Put(6, "TrophyGoblinKing", "YagluthDrop",
            "Eitr", "BlackCore", "Carapace", "Mandible", "Softtissue", "YggdrasilWood", "ScaleHide",
            "BlackMarble", "JuteBlue", "Sap", "Wisp", "RoyalJelly", "GiantBloodSack", "Bilebag", "BugMeat",
            "HareMeat", "MushroomJotunPuffs", "MushroomMagecap",
            "TrophyGjall", "TrophySeeker", "TrophySeekerBrute", "TrophyTick", "TrophyHare",
            "TrophyDvergr", "DvergrNeedle", "DvergrKeyFragment", "ChickenMeat", "ChickenEgg", "Feaster",
            "BlackSoup");
        Put(7, "TrophySeekerQueen", "QueenDrop",
            "Flametal", "FlametalNew", "FlametalOre", "FlametalOreNew", "CharredBone", "AskHide", "AsksvinMeat",
            "Blackwood", "Grausten", "CelestialFeather", "MorgenSinew", "MorgenHeart", "CharcoalResin",
            "BellFragment", "CharredCogwheel", "MoltenCore", "ProustitePowder", "SulfurStone",
            "Fiddleheadfern", "Vineberry", "VineberrySeeds", "MushroomSmokePuff",
            "BonemawSerpentTooth", "BonemawSerpentScale", "VoltureEgg", "VoltureMeat",
            "AsksvinEgg", "PowderedDragonEgg",
            "TrophyAsksvin", "TrophyCharredMelee", "TrophyMorgen", "TrophyVolture",
            "TrophyFallenValkyrie", "TrophyBonemawSerpent", "FaderDrop", "TrophyFader");
    }

    private static void Put(int stage, params string[] names)
    {
        foreach (string name in names)
        {
            // Put overwrites, so a name listed under two stages keeps the one from the later call.
            Table[name] = stage;
        }
    }

    // Inferred values can change when a mod adds recipes, so don't let one run
    // stick around into the next world.
    internal static void Reset()
    {
        Cache.Clear();
    }

    internal static int Of(Recipe r)
    {
        return Of(r, 0);
    }

    private static int Of(Recipe r, int depth)
    {
        // Starting at 1 means a null recipe, one without resources, or one with no resolvable
        // ingredients counts as stage 1. Example: Wood (1) and Bronze (2) give max(1, 1, 2) = 2.
        int stage = 1;
        if (r == null || r.m_resources is null)
        {
            return stage;
        }

        foreach (Piece.Requirement req in r.m_resources)
        {
            // Null requirements and requirements without an item are skipped, so they neither
            // raise the stage nor throw.
            var item = req?.m_resItem;
            if (item == null)
            {
                continue;
            }

            stage = Math.Max(stage, Material(item, depth));
        }

        return stage;
    }

    private static int Material(ItemDrop item, int depth)
    {
        // The table and cache use prefab names, while the trace below matches recipes by the
        // shared name token.
        string key = Utils.GetPrefabName(item.gameObject);
        if (Table.TryGetValue(key, out int s) || Cache.TryGetValue(key, out s))
        {
            return s;
        }

        s = 1;
        // Material traces at depths 0, 1 and 2, each call going one level deeper through Of, so an
        // unlisted ingredient met at depth 3 counts as 1; this limit also ends recipe loops.
        if (depth < 3 && ObjectDB.instance != null)
        {
            string name = item.m_itemData.m_shared.m_name;
            foreach (Recipe r in ObjectDB.instance.m_recipes)
            {
                // Only the first recipe whose result has this name is traced; the break leaves any
                // others unread.
                if (r != null && r.m_item != null && r.m_item.m_itemData.m_shared.m_name == name)
                {
                    s = Math.Max(s, Of(r, depth + 1));
                    break;
                }
            }
        }

        // Only a trace begun at the top is cached: a deeper one is cut short by the depth limit, so
        // its value can be too low. The default of 1 is cached too, so untraceable items aren't
        // searched again.
        if (depth == 0) Cache[key] = s;
        return s;
    }

    internal static bool Present(int stage, List<Book.Entry> all)
    {
        // An empty list gives false.
        foreach (Book.Entry entry in all)
        {
            if (entry.Stage == stage)
            {
                return true;
            }
        }

        return false;
    }
}
