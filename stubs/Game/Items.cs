// Plain stand-in for the game's classes: the recipe database, recipes, stations and items, in the
// global namespace as the plug-in calls them. Fields named m_* are the game's; the host fills them.
using System.Collections.Generic;
using UnityEngine;

public class ObjectDB
{
    public static ObjectDB instance;
    public List<Recipe> m_recipes = new List<Recipe>();
    public List<GameObject> m_items = new List<GameObject>();

    public GameObject GetItemPrefab(string name)
    {
        return m_items.Find(item => item.name == name);
    }
}

public class Recipe
{
    public ItemDrop m_item;
    public int m_amount = 1;
    public bool m_enabled = true;
    public CraftingStation m_craftingStation;
    public CraftingStation m_repairStation;
    public int m_minStationLevel = 1;
    public bool m_requireOnlyOneIngredient;
    public Piece.Requirement[] m_resources = new Piece.Requirement[0];

    // Each quality step above 1 needs one station level more.
    public int GetRequiredStationLevel(int quality)
    {
        return m_minStationLevel + quality - 1;
    }
}

public class Piece
{
    public class Requirement
    {
        public ItemDrop m_resItem;
        public int m_amount;
        public int m_amountPerLevel;
    }
}

public class CraftingStation
{
    public string m_name;
}

public class ItemDrop : MonoBehaviour
{
    public ItemData m_itemData = new ItemData();

    public class ItemData
    {
        public SharedData m_shared = new SharedData();

        public enum ItemType
        {
            None,
            OneHandedWeapon, Bow, Shield, TwoHandedWeapon, Attach_Atgeir, TwoHandedWeaponLeft,
            Ammo, AmmoNonEquipable,
            Helmet, Chest, Legs, Hands, Shoulder, Utility, Trinket,
            Torch, Tool, Trophy, Fish, Consumable, Material,
        }

        public class SharedData
        {
            public string m_name;
            public string m_description;
            public Sprite[] m_icons = new Sprite[0];
            public int m_maxQuality = 1;
            public ItemType m_itemType;
            public float m_food, m_foodStamina, m_foodEitr;
        }
    }
}

public static class Utils
{
    public static string GetPrefabName(GameObject gameObject)
    {
        return gameObject.name.Replace("(Clone)", "");
    }
}
