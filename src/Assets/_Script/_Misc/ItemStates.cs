/*
 * Keeps the game's equipment catalogue and the lookups from string keys to prefabs and icons. Init
 * sets a starting state for each named weapon and cloth through AppData.SetItemState, then clears
 * ItemData.dicItemDB and refills it with one basic and 25 tiered entries for each of weapons and
 * clothes. The four serialized dictionaries are filled in the Inspector and read by the
 * GetXFromDictionary methods, each of which returns null for an unknown key.
 * GetDivCell_InventoryList splits stacked inventory cells into single-count cells, and RandomBox
 * picks one ID from a list by weighted chance. Awake only publishes the static Instance; Init must
 * run separately before the catalogue exists or the object survives a scene change.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using CodeStage.AntiCheat.ObscuredTypes;

// 아이템 보관
public class ItemStates : MonoBehaviour
{
	#region Var

	/// <summary>
	/// Cloth prefabs keyed by name, read only through GetClothFromDictionary; its values are stored
	/// as UnityEngine.Object and cast on the way out.
	/// </summary>
	[SerializeField]
    SerializeableDictionary dicClothes = new SerializeableDictionary();
	/// <summary>
	/// Weapon prefabs keyed by name, read through GetWeaponFromDictionary.
	/// </summary>
	[SerializeField]
    SerializeableDictionary dicWeapons = new SerializeableDictionary();
	/// <summary>
	/// Pet prefabs keyed by name, read through GetPetFromDictionary.
	/// </summary>
	[SerializeField]
    SerializeableDictionary dicPet = new SerializeableDictionary();
	/// <summary>
	/// Sprite icons keyed by name, read through GetEtcIconFromDictionary, which casts to Sprite
	/// rather than GameObject.
	/// </summary>
	[SerializeField]
    SerializeableDictionary dicEtcIcons = new SerializeableDictionary();

    /// <summary>
    /// Static handle to the component. Each Awake overwrites it, so with several ItemStates in a
    /// scene the last one to wake is the one reached here. It stays null until some Awake has run.
    /// </summary>
    public static ItemStates Instance = null;

    /// <summary>
    /// Static list, so a single list is shared by every instance and keeps its contents across
    /// scene loads.
    /// </summary>
    public static List<UserInventory.Inventory.InventoryCell> liInven = new List<UserInventory.Inventory.InventoryCell>();

    /// <summary>
    /// Range test used by RandomBox: given an entry index and a random value, it says whether the
    /// value falls inside that entry's interval.
    /// </summary>
    private delegate bool RndCheck(int _idx, float _value);

    #endregion Var

    #region Awake Init

    /// <summary>
    /// Only sets Instance. The catalogue, item states and DontDestroyOnLoad all wait until Init is
    /// called.
    /// </summary>
    void Awake()
    {
		// Assigned in Awake so that other components can reach Instance from their Start or later.
		Instance = this;
	}

	/// <summary>
	/// Order matters here: states are written first, then dicItemDB is cleared before any Add.
	/// Dictionary.Add throws ArgumentException on a duplicate key, so without the Clear a second
	/// call to Init would fail on the first entry.
	/// </summary>
	public void Init()
	{
		// 아이템 
		AppData.SetItemState("basicWeapon", 1);
		AppData.SetItemState("basicCloth", 1);

		// The order of these calls does not match the ID order below; ids are assigned by tier
		// further down, not by this list.
		AppData.SetItemState("oldWeapon", 0);
		AppData.SetItemState("mopWeapon", 0);
		AppData.SetItemState("milestoneWeapon", 0);
		AppData.SetItemState("naturalWeapon", 0);
		AppData.SetItemState("shovelWeapon", 0);
		AppData.SetItemState("morningstarWeapon", 0);
		AppData.SetItemState("ddongWeapon", 0);
		AppData.SetItemState("featherWeapon", 0);
		AppData.SetItemState("goodWeapon", 0);
		AppData.SetItemState("whiteWeapon", 0);
		AppData.SetItemState("boneWeapon", 0);
		AppData.SetItemState("stickcandyWeapon", 0);
		AppData.SetItemState("darkWeapon", 0);
		AppData.SetItemState("fishWeapon", 0);
		AppData.SetItemState("loveWeapon", 0);
		AppData.SetItemState("moonlightWeapon", 0);
		AppData.SetItemState("demonWeapon", 0);
		AppData.SetItemState("deathWeapon", 0);
		AppData.SetItemState("devilWeapon", 0);
		AppData.SetItemState("manaWeapon", 0);
		AppData.SetItemState("kingspiritWeapon", 0);
		AppData.SetItemState("sfmanaWeapon", 0);
		AppData.SetItemState("castlemgcWeapon", 0);
		AppData.SetItemState("poseidonWeapon", 0);
		AppData.SetItemState("angelWeapon", 0);
		
		// Cloth states follow the same rule as the weapons: one SetItemState call per catalogue
		// name, all set to 0.
		AppData.SetItemState("oldCloth", 0);
		AppData.SetItemState("blackwhiteCloth", 0);
		AppData.SetItemState("wyvernCloth", 0);
		AppData.SetItemState("naturalCloth", 0);
		AppData.SetItemState("featherCloth", 0);
		AppData.SetItemState("lowdemonCloth", 0);
		AppData.SetItemState("ddongCloth", 0);
		AppData.SetItemState("blingCloth", 0);
		AppData.SetItemState("druidCloth", 0);
		AppData.SetItemState("whiteCloth", 0);
		AppData.SetItemState("boneCloth", 0);
		AppData.SetItemState("cupidCloth", 0);
		AppData.SetItemState("darkCloth", 0);
		AppData.SetItemState("aquaCloth", 0);
		AppData.SetItemState("redCloth", 0);
		AppData.SetItemState("deathCloth", 0);
		AppData.SetItemState("castlemgcCloth", 0);
		AppData.SetItemState("magicwrrCloth", 0);
		AppData.SetItemState("sfmanalv2Cloth", 0);
		AppData.SetItemState("middemonCloth", 0);
		AppData.SetItemState("angelCloth", 0);
		AppData.SetItemState("sfmanaCloth", 0);
		AppData.SetItemState("demonCloth", 0);
		AppData.SetItemState("kordeathCloth", 0);
		AppData.SetItemState("dragonianCloth", 0);

		// Empties the shared catalogue so the Adds below can be repeated without duplicate-key
		// exceptions. Anything else that other code put in dicItemDB is lost too.
		ItemData.dicItemDB.Clear();

		#region 기본무기
		// 기본무기
		ItemData.dicItemDB.Add(ItemData.nWeaponID, new ItemData()
		{
			eType = ItemData.ItemType.Item_Weapon,
			nProductID = ItemData.nWeaponID,
			strName = "basicWeapon",
			fAttack = 0,
			fMaxHP = 0,
			fCritical = 0,
			nPrice = 0,
			nLevel = 0
		});
        #endregion 기본무기

        #region 기본옷
        // 기본옷
        ItemData.dicItemDB.Add(ItemData.nClothID, new ItemData()
		{
			eType = ItemData.ItemType.Item_Cloth,
			nProductID = ItemData.nClothID,
			strName = "basicCloth",
			fAttack = 0,
			fMaxHP = 0,
			fCritical = 0,
			nPrice = 0,
			nLevel = 0
		});
        #endregion 기본옷

        #region weapons
		// Weapons are keyed nWeaponID + 1 … + 25, and nProductID repeats the key so an entry
		// carries its own ID. They come in five tiers of five. For tier level L, price is 1000 ×
		// (L + 1) and critical is 4 × (L + 1); attack runs 3, 5, 8, 12, 17.5. For example, ID
		// offset 11 has level 2, price 3000, critical 12 and attack 8. Max HP is 0 for every
		// weapon.
		ItemData.dicItemDB.Add(ItemData.nWeaponID + (ObscuredInt)1, new ItemData()
		{
			eType = ItemData.ItemType.Item_Weapon,
			nProductID = ItemData.nWeaponID + (ObscuredInt)1,
			strName = "oldWeapon",
			fAttack = 3,
			fMaxHP = 0,
			fCritical = 4,
			nPrice = 1000,
			nLevel = 0
		});

		ItemData.dicItemDB.Add(ItemData.nWeaponID + (ObscuredInt)2, new ItemData()
		{
			eType = ItemData.ItemType.Item_Weapon,
			nProductID = ItemData.nWeaponID + (ObscuredInt)2,
			strName = "naturalWeapon",
			fAttack = 3,
			fMaxHP = 0,
			fCritical = 4,
			nPrice = 1000,
			nLevel = 0
		});

		ItemData.dicItemDB.Add(ItemData.nWeaponID + (ObscuredInt)3, new ItemData()
		{
			eType = ItemData.ItemType.Item_Weapon,
			nProductID = ItemData.nWeaponID + (ObscuredInt)3,
			strName = "ddongWeapon",
			fAttack = 3,
			fMaxHP = 0,
			fCritical = 4,
			nPrice = 1000,
			nLevel = 0
		});

		ItemData.dicItemDB.Add(ItemData.nWeaponID + (ObscuredInt)4, new ItemData()
		{
			eType = ItemData.ItemType.Item_Weapon,
			nProductID = ItemData.nWeaponID + (ObscuredInt)4,
			strName = "whiteWeapon",
			fAttack = 3,
			fMaxHP = 0,
			fCritical = 4,
			nPrice = 1000,
			nLevel = 0
		});

		ItemData.dicItemDB.Add(ItemData.nWeaponID + (ObscuredInt)5, new ItemData()
		{
			eType = ItemData.ItemType.Item_Weapon,
			nProductID = ItemData.nWeaponID + (ObscuredInt)5,
			strName = "darkWeapon",
			fAttack = 3,
			fMaxHP = 0,
			fCritical = 4,
			nPrice = 1000,
			nLevel = 0
		});

		// Offsets 6–10 form tier 1: attack 5, critical 8, price 2000.
		ItemData.dicItemDB.Add(ItemData.nWeaponID + (ObscuredInt)6, new ItemData()
		{
			eType = ItemData.ItemType.Item_Weapon,
			nProductID = ItemData.nWeaponID + (ObscuredInt)6,
			strName = "mopWeapon",
			fAttack = 5,
			fMaxHP = 0,
			fCritical = 8,
			nPrice = 2000,
			nLevel = 1
		});

		ItemData.dicItemDB.Add(ItemData.nWeaponID + (ObscuredInt)7, new ItemData()
		{
			eType = ItemData.ItemType.Item_Weapon,
			nProductID = ItemData.nWeaponID + (ObscuredInt)7,
			strName = "shovelWeapon",
			fAttack = 5,
			fMaxHP = 0,
			fCritical = 8,
			nPrice = 2000,
			nLevel = 1
		});

		ItemData.dicItemDB.Add(ItemData.nWeaponID + (ObscuredInt)8, new ItemData()
		{
			eType = ItemData.ItemType.Item_Weapon,
			nProductID = ItemData.nWeaponID + (ObscuredInt)8,
			strName = "featherWeapon",
			fAttack = 5,
			fMaxHP = 0,
			fCritical = 8,
			nPrice = 2000,
			nLevel = 1
		});

		ItemData.dicItemDB.Add(ItemData.nWeaponID + (ObscuredInt)9, new ItemData()
		{
			eType = ItemData.ItemType.Item_Weapon,
			nProductID = ItemData.nWeaponID + (ObscuredInt)9,
			strName = "boneWeapon",
			fAttack = 5,
			fMaxHP = 0,
			fCritical = 8,
			nPrice = 2000,
			nLevel = 1
		});

		ItemData.dicItemDB.Add(ItemData.nWeaponID + (ObscuredInt)10, new ItemData()
		{
			eType = ItemData.ItemType.Item_Weapon,
			nProductID = ItemData.nWeaponID + (ObscuredInt)10,
			strName = "fishWeapon",
			fAttack = 5,
			fMaxHP = 0,
			fCritical = 8,
			nPrice = 2000,
			nLevel = 1
		});

		// Offsets 11–15 form tier 2: attack 8, critical 12, price 3000.
		ItemData.dicItemDB.Add(ItemData.nWeaponID + (ObscuredInt)11, new ItemData()
		{
			eType = ItemData.ItemType.Item_Weapon,
			nProductID = ItemData.nWeaponID + (ObscuredInt)11,
			strName = "milestoneWeapon",
			fAttack = 8,
			fMaxHP = 0,
			fCritical = 12,
			nPrice = 3000,
			nLevel = 2
		});

		ItemData.dicItemDB.Add(ItemData.nWeaponID + (ObscuredInt)12, new ItemData()
		{
			eType = ItemData.ItemType.Item_Weapon,
			nProductID = ItemData.nWeaponID + (ObscuredInt)12,
			strName = "morningstarWeapon",
			fAttack = 8,
			fMaxHP = 0,
			fCritical = 12,
			nPrice = 3000,
			nLevel = 2
		});

		ItemData.dicItemDB.Add(ItemData.nWeaponID + (ObscuredInt)13, new ItemData()
		{
			eType = ItemData.ItemType.Item_Weapon,
			nProductID = ItemData.nWeaponID + (ObscuredInt)13,
			strName = "goodWeapon",
			fAttack = 8,
			fMaxHP = 0,
			fCritical = 12,
			nPrice = 3000,
			nLevel = 2
		});

		ItemData.dicItemDB.Add(ItemData.nWeaponID + (ObscuredInt)14, new ItemData()
		{
			eType = ItemData.ItemType.Item_Weapon,
			nProductID = ItemData.nWeaponID + (ObscuredInt)14,
			strName = "stickcandyWeapon",
			fAttack = 8,
			fMaxHP = 0,
			fCritical = 12,
			nPrice = 3000,
			nLevel = 2
		});

		ItemData.dicItemDB.Add(ItemData.nWeaponID + (ObscuredInt)15, new ItemData()
		{
			eType = ItemData.ItemType.Item_Weapon,
			nProductID = ItemData.nWeaponID + (ObscuredInt)15,
			strName = "loveWeapon",
			fAttack = 8,
			fMaxHP = 0,
			fCritical = 12,
			nPrice = 3000,
			nLevel = 2
		});

		// Offsets 16–20 form tier 3: attack 12, critical 16, price 4000.
		ItemData.dicItemDB.Add(ItemData.nWeaponID + (ObscuredInt)16, new ItemData()
		{
			eType = ItemData.ItemType.Item_Weapon,
			nProductID = ItemData.nWeaponID + (ObscuredInt)16,
			strName = "moonlightWeapon",
			fAttack = 12,
			fMaxHP = 0,
			fCritical = 16,
			nPrice = 4000,
			nLevel = 3
		});

		ItemData.dicItemDB.Add(ItemData.nWeaponID + (ObscuredInt)17, new ItemData()
		{
			eType = ItemData.ItemType.Item_Weapon,
			nProductID = ItemData.nWeaponID + (ObscuredInt)17,
			strName = "deathWeapon",
			fAttack = 12,
			fMaxHP = 0,
			fCritical = 16,
			nPrice = 4000,
			nLevel = 3
		});

		ItemData.dicItemDB.Add(ItemData.nWeaponID + (ObscuredInt)18, new ItemData()
		{
			eType = ItemData.ItemType.Item_Weapon,
			nProductID = ItemData.nWeaponID + (ObscuredInt)18,
			strName = "manaWeapon",
			fAttack = 12,
			fMaxHP = 0,
			fCritical = 16,
			nPrice = 4000,
			nLevel = 3
		});

		ItemData.dicItemDB.Add(ItemData.nWeaponID + (ObscuredInt)19, new ItemData()
		{
			eType = ItemData.ItemType.Item_Weapon,
			nProductID = ItemData.nWeaponID + (ObscuredInt)19,
			strName = "sfmanaWeapon",
			fAttack = 12,
			fMaxHP = 0,
			fCritical = 16,
			nPrice = 4000,
			nLevel = 3
		});

		ItemData.dicItemDB.Add(ItemData.nWeaponID + (ObscuredInt)20, new ItemData()
		{
			eType = ItemData.ItemType.Item_Weapon,
			nProductID = ItemData.nWeaponID + (ObscuredInt)20,
			strName = "poseidonWeapon",
			fAttack = 12,
			fMaxHP = 0,
			fCritical = 16,
			nPrice = 4000,
			nLevel = 3
		});

		// Offsets 21–25 form tier 4, the top weapon tier, and the only one with a fractional
		// attack value of 17.5.
		ItemData.dicItemDB.Add(ItemData.nWeaponID + (ObscuredInt)21, new ItemData()
		{
			eType = ItemData.ItemType.Item_Weapon,
			nProductID = ItemData.nWeaponID + (ObscuredInt)21,
			strName = "demonWeapon",
			fAttack = 17.5f,
			fMaxHP = 0,
			fCritical = 20,
			nPrice = 5000,
			nLevel = 4
		});

		ItemData.dicItemDB.Add(ItemData.nWeaponID + (ObscuredInt)22, new ItemData()
		{
			eType = ItemData.ItemType.Item_Weapon,
			nProductID = ItemData.nWeaponID + (ObscuredInt)22,
			strName = "devilWeapon",
			fAttack = 17.5f,
			fMaxHP = 0,
			fCritical = 20,
			nPrice = 5000,
			nLevel = 4
		});

		ItemData.dicItemDB.Add(ItemData.nWeaponID + (ObscuredInt)23, new ItemData()
		{
			eType = ItemData.ItemType.Item_Weapon,
			nProductID = ItemData.nWeaponID + (ObscuredInt)23,
			strName = "kingspiritWeapon",
			fAttack = 17.5f,
			fMaxHP = 0,
			fCritical = 20,
			nPrice = 5000,
			nLevel = 4
		});

		ItemData.dicItemDB.Add(ItemData.nWeaponID + (ObscuredInt)24, new ItemData()
		{
			eType = ItemData.ItemType.Item_Weapon,
			nProductID = ItemData.nWeaponID + (ObscuredInt)24,
			strName = "castlemgcWeapon",
			fAttack = 17.5f,
			fMaxHP = 0,
			fCritical = 20,
			nPrice = 5000,
			nLevel = 4
		});

		ItemData.dicItemDB.Add(ItemData.nWeaponID + (ObscuredInt)25, new ItemData()
		{
			eType = ItemData.ItemType.Item_Weapon,
			nProductID = ItemData.nWeaponID + (ObscuredInt)25,
			strName = "angelWeapon",
			fAttack = 17.5f,
			fMaxHP = 0,
			fCritical = 20,
			nPrice = 5000,
			nLevel = 4
		});
		#endregion weapons

		#region clothes
		// Clothes mirror the weapon layout: keys nClothID + 1 … + 25, five tiers of five, with the
		// same price per level. Clothes give only max HP, which runs 7.5, 12, 18.5, 27, 37.5
		// across levels 0–4; attack and critical are 0. If the nWeaponID and nClothID ranges ever
		// overlapped, these Adds would throw on the shared key.
		ItemData.dicItemDB.Add(ItemData.nClothID + (ObscuredInt)1, new ItemData()
		{
			eType = ItemData.ItemType.Item_Cloth,
			nProductID = ItemData.nClothID + (ObscuredInt)1,
			strName = "oldCloth",
			fAttack = 0,
			fMaxHP = 7.5f,
			fCritical = 0,
			nPrice = 1000,
			nLevel = 0
		});

		ItemData.dicItemDB.Add(ItemData.nClothID + (ObscuredInt)2, new ItemData()
		{
			eType = ItemData.ItemType.Item_Cloth,
			nProductID = ItemData.nClothID + (ObscuredInt)2,
			strName = "naturalCloth",
			fAttack = 0,
			fMaxHP = 7.5f,
			fCritical = 0,
			nPrice = 1000,
			nLevel = 0
		});

		ItemData.dicItemDB.Add(ItemData.nClothID + (ObscuredInt)3, new ItemData()
		{
			eType = ItemData.ItemType.Item_Cloth,
			nProductID = ItemData.nClothID + (ObscuredInt)3,
			strName = "ddongCloth",
			fAttack = 0,
			fMaxHP = 7.5f,
			fCritical = 0,
			nPrice = 1000,
			nLevel = 0
		});

		ItemData.dicItemDB.Add(ItemData.nClothID + (ObscuredInt)4, new ItemData()
		{
			eType = ItemData.ItemType.Item_Cloth,
			nProductID = ItemData.nClothID + (ObscuredInt)4,
			strName = "whiteCloth",
			fAttack = 0,
			fMaxHP = 7.5f,
			fCritical = 0,
			nPrice = 1000,
			nLevel = 0
		});

		ItemData.dicItemDB.Add(ItemData.nClothID + (ObscuredInt)5, new ItemData()
		{
			eType = ItemData.ItemType.Item_Cloth,
			nProductID = ItemData.nClothID + (ObscuredInt)5,
			strName = "darkCloth",
			fAttack = 0,
			fMaxHP = 7.5f,
			fCritical = 0,
			nPrice = 1000,
			nLevel = 0
		});

		// Offsets 6–10 form cloth tier 1: max HP 12, price 2000.
		ItemData.dicItemDB.Add(ItemData.nClothID + (ObscuredInt)6, new ItemData()
		{
			eType = ItemData.ItemType.Item_Cloth,
			nProductID = ItemData.nClothID + (ObscuredInt)6,
			strName = "blackwhiteCloth",
			fAttack = 0,
			fMaxHP = 12,
			fCritical = 0,
			nPrice = 2000,
			nLevel = 1
		});

		ItemData.dicItemDB.Add(ItemData.nClothID + (ObscuredInt)7, new ItemData()
		{
			eType = ItemData.ItemType.Item_Cloth,
			nProductID = ItemData.nClothID + (ObscuredInt)7,
			strName = "featherCloth",
			fAttack = 0,
			fMaxHP = 12,
			fCritical = 0,
			nPrice = 2000,
			nLevel = 1
		});

		ItemData.dicItemDB.Add(ItemData.nClothID + (ObscuredInt)8, new ItemData()
		{
			eType = ItemData.ItemType.Item_Cloth,
			nProductID = ItemData.nClothID + (ObscuredInt)8,
			strName = "blingCloth",
			fAttack = 0,
			fMaxHP = 12,
			fCritical = 0,
			nPrice = 2000,
			nLevel = 1
		});

		ItemData.dicItemDB.Add(ItemData.nClothID + (ObscuredInt)9, new ItemData()
		{
			eType = ItemData.ItemType.Item_Cloth,
			nProductID = ItemData.nClothID + (ObscuredInt)9,
			strName = "boneCloth",
			fAttack = 0,
			fMaxHP = 12,
			fCritical = 0,
			nPrice = 2000,
			nLevel = 1
		});

		ItemData.dicItemDB.Add(ItemData.nClothID + (ObscuredInt)10, new ItemData()
		{
			eType = ItemData.ItemType.Item_Cloth,
			nProductID = ItemData.nClothID + (ObscuredInt)10,
			strName = "aquaCloth",
			fAttack = 0,
			fMaxHP = 12,
			fCritical = 0,
			nPrice = 2000,
			nLevel = 1
		});

		// Offsets 11–15 form cloth tier 2: max HP 18.5, price 3000.
		ItemData.dicItemDB.Add(ItemData.nClothID + (ObscuredInt)11, new ItemData()
		{
			eType = ItemData.ItemType.Item_Cloth,
			nProductID = ItemData.nClothID + (ObscuredInt)11,
			strName = "wyvernCloth",
			fAttack = 0,
			fMaxHP = 18.5f,
			fCritical = 0,
			nPrice = 3000,
			nLevel = 2
		});

		ItemData.dicItemDB.Add(ItemData.nClothID + (ObscuredInt)12, new ItemData()
		{
			eType = ItemData.ItemType.Item_Cloth,
			nProductID = ItemData.nClothID + (ObscuredInt)12,
			strName = "lowdemonCloth",
			fAttack = 0,
			fMaxHP = 18.5f,
			fCritical = 0,
			nPrice = 3000,
			nLevel = 2
		});

		ItemData.dicItemDB.Add(ItemData.nClothID + (ObscuredInt)13, new ItemData()
		{
			eType = ItemData.ItemType.Item_Cloth,
			nProductID = ItemData.nClothID + (ObscuredInt)13,
			strName = "druidCloth",
			fAttack = 0,
			fMaxHP = 18.5f,
			fCritical = 0,
			nPrice = 3000,
			nLevel = 2
		});

		ItemData.dicItemDB.Add(ItemData.nClothID + (ObscuredInt)14, new ItemData()
		{
			eType = ItemData.ItemType.Item_Cloth,
			nProductID = ItemData.nClothID + (ObscuredInt)14,
			strName = "cupidCloth",
			fAttack = 0,
			fMaxHP = 18.5f,
			fCritical = 0,
			nPrice = 3000,
			nLevel = 2
		});

		ItemData.dicItemDB.Add(ItemData.nClothID + (ObscuredInt)15, new ItemData()
		{
			eType = ItemData.ItemType.Item_Cloth,
			nProductID = ItemData.nClothID + (ObscuredInt)15,
			strName = "kordeathCloth",
			fAttack = 0,
			fMaxHP = 18.5f,
			fCritical = 0,
			nPrice = 3000,
			nLevel = 2
		});

		// Offsets 16–20 form cloth tier 3: max HP 27, price 4000.
		ItemData.dicItemDB.Add(ItemData.nClothID + (ObscuredInt)16, new ItemData()
		{
			eType = ItemData.ItemType.Item_Cloth,
			nProductID = ItemData.nClothID + (ObscuredInt)16,
			strName = "deathCloth",
			fAttack = 0,
			fMaxHP = 27,
			fCritical = 0,
			nPrice = 4000,
			nLevel = 3
		});

		ItemData.dicItemDB.Add(ItemData.nClothID + (ObscuredInt)17, new ItemData()
		{
			eType = ItemData.ItemType.Item_Cloth,
			nProductID = ItemData.nClothID + (ObscuredInt)17,
			strName = "magicwrrCloth",
			fAttack = 0,
			fMaxHP = 27,
			fCritical = 0,
			nPrice = 4000,
			nLevel = 3
		});

		ItemData.dicItemDB.Add(ItemData.nClothID + (ObscuredInt)18, new ItemData()
		{
			eType = ItemData.ItemType.Item_Cloth,
			nProductID = ItemData.nClothID + (ObscuredInt)18,
			strName = "middemonCloth",
			fAttack = 0,
			fMaxHP = 27,
			fCritical = 0,
			nPrice = 4000,
			nLevel = 3
		});

		ItemData.dicItemDB.Add(ItemData.nClothID + (ObscuredInt)19, new ItemData()
		{
			eType = ItemData.ItemType.Item_Cloth,
			nProductID = ItemData.nClothID + (ObscuredInt)19,
			strName = "sfmanaCloth",
			fAttack = 0,
			fMaxHP = 27,
			fCritical = 0,
			nPrice = 4000,
			nLevel = 3
		});

		ItemData.dicItemDB.Add(ItemData.nClothID + (ObscuredInt)20, new ItemData()
		{
			eType = ItemData.ItemType.Item_Cloth,
			nProductID = ItemData.nClothID + (ObscuredInt)20,
			strName = "redCloth",
			fAttack = 0,
			fMaxHP = 27,
			fCritical = 0,
			nPrice = 4000,
			nLevel = 3
		});

		// Offsets 21–25 form the top cloth tier: max HP 37.5, price 5000.
		ItemData.dicItemDB.Add(ItemData.nClothID + (ObscuredInt)21, new ItemData()
		{
			eType = ItemData.ItemType.Item_Cloth,
			nProductID = ItemData.nClothID + (ObscuredInt)21,
			strName = "castlemgcCloth",
			fAttack = 0,
			fMaxHP = 37.5f,
			fCritical = 0,
			nPrice = 5000,
			nLevel = 4
		});

		ItemData.dicItemDB.Add(ItemData.nClothID + (ObscuredInt)22, new ItemData()
		{
			eType = ItemData.ItemType.Item_Cloth,
			nProductID = ItemData.nClothID + (ObscuredInt)22,
			strName = "sfmanalv2Cloth",
			fAttack = 0,
			fMaxHP = 37.5f,
			fCritical = 0,
			nPrice = 5000,
			nLevel = 4
		});

		ItemData.dicItemDB.Add(ItemData.nClothID + (ObscuredInt)23, new ItemData()
		{
			eType = ItemData.ItemType.Item_Cloth,
			nProductID = ItemData.nClothID + (ObscuredInt)23,
			strName = "angelCloth",
			fAttack = 0,
			fMaxHP = 37.5f,
			fCritical = 0,
			nPrice = 5000,
			nLevel = 4
		});

		ItemData.dicItemDB.Add(ItemData.nClothID + (ObscuredInt)24, new ItemData()
		{
			eType = ItemData.ItemType.Item_Cloth,
			nProductID = ItemData.nClothID + (ObscuredInt)24,
			strName = "demonCloth",
			fAttack = 0,
			fMaxHP = 37.5f,
			fCritical = 0,
			nPrice = 5000,
			nLevel = 4
		});

		ItemData.dicItemDB.Add(ItemData.nClothID + (ObscuredInt)25, new ItemData()
		{
			eType = ItemData.ItemType.Item_Cloth,
			nProductID = ItemData.nClothID + (ObscuredInt)25,
			strName = "dragonianCloth",
			fAttack = 0,
			fMaxHP = 37.5f,
			fCritical = 0,
			nPrice = 5000,
			nLevel = 4
		});
		#endregion clothes

		// This runs only inside Init, so an ItemStates whose Init was never called is destroyed
		// with its scene like any other object.
		DontDestroyOnLoad(gameObject);
	}

	#endregion Awake Init

	#region Data

	#region Dictionary

	/// <summary>
	/// TryGetValue fills tempData only when the key exists. A missing key returns null. A value
	/// that is not a GameObject makes the explicit cast throw InvalidCastException.
	/// </summary>
	public GameObject GetClothFromDictionary(string _key)
	{
		// Initialised because the out argument is overwritten anyway; null is the result if the
		// key is absent.
		UnityEngine.Object tempData = null;
		if (dicClothes.TryGetValue(_key, out tempData))
		{
			return (GameObject)tempData;
		}

		return null;
	}

	/// <summary>
	/// Same lookup pattern as the cloth getter, applied to dicWeapons.
	/// </summary>
	public GameObject GetWeaponFromDictionary(string _key)
	{
		UnityEngine.Object tempData = null;
		if (dicWeapons.TryGetValue(_key, out tempData))
		{
			return (GameObject)tempData;
		}

		return null;
	}

	/// <summary>
	/// Same lookup pattern, applied to dicPet.
	/// </summary>
	public GameObject GetPetFromDictionary(string _key)
	{
		UnityEngine.Object tempData = null;
		if (dicPet.TryGetValue(_key, out tempData))
		{
			return (GameObject)tempData;
		}

		return null;
	}

	/// <summary>
	/// Same lookup pattern, but the cast is to Sprite, so the entries in dicEtcIcons must be
	/// sprites, not GameObjects.
	/// </summary>
	public Sprite GetEtcIconFromDictionary(string _key)
	{
		UnityEngine.Object tempData = null;
		if (dicEtcIcons.TryGetValue(_key, out tempData))
		{
			return (Sprite)tempData;
		}

		return null;
	}

	#endregion Dictionary

	#region Inventory

	/// <summary>
	/// Builds a new list with one cell per unit of stock. For example, a cell with nCount 3 becomes
	/// three cells with nCount 1 that share its nIdx, nID, Upgrade, UserID, Critical and dtGet.
	/// Cells with nCount 0 or less add nothing. The input list and its cells are not changed.
	/// </summary>
	public List<UserInventory.Inventory.InventoryCell> GetDivCell_InventoryList(List<UserInventory.Inventory.InventoryCell> _items)
	{
		List<UserInventory.Inventory.InventoryCell> newInven = new List<UserInventory.Inventory.InventoryCell>();
		for (int i = 0; i < _items.Count; i++)
		{
			// Each copy copies fields from this cell into a newly created cell, so later edits to
			// the copies do not touch the originals.
			UserInventory.Inventory.InventoryCell cell = _items[i];

			// 돈일경우 패스
			if(cell.nID == ItemData.nEtcID || cell.nID >= ItemData.nCoinID)
			{
				// Skips entries whose ID equals nEtcID or is at or above nCoinID. These are never
				// split and are left out of the result entirely.
				continue;
			}

			// The count is read once, before the loop, and sets how many single cells this entry
			// produces.
			int cnt = cell.nCount;

			for (int x = 0; x < cnt; x++)
			{
				// 개수 1로 변경.
				UserInventory.Inventory.InventoryCell tempCell = new UserInventory.Inventory.InventoryCell();
				tempCell.nIdx = cell.nIdx;
				tempCell.nID = cell.nID;
				tempCell.Upgrade = cell.Upgrade;
				tempCell.UserID = cell.UserID;
				// Fields not copied here keep whatever default the InventoryCell constructor gives
				// them.
				tempCell.nCount = 1;
				tempCell.Critical = cell.Critical;
				tempCell.dtGet = cell.dtGet;

				// 정해진 수 만큼 나누기.
				newInven.Add(tempCell);
			}
		}
		// An empty input, or one holding only skipped IDs, gives an empty list, never null.
		return newInven;
	}

    /// <summary>
    /// 상자아이템 난수
    /// </summary>
    /// <param name="_list">상자에서 뽑힐 수 있는 모든 아이템리스트</param>
    /// <param name="_ratios">각 아이템별 획득확률(일일히 손으로 맞추기엔 너무 귀찮음. 생략 가능)</param>
    /// <returns></returns>
    public int RandomBox(int[]_list, float[]_ratios=null)
    {
        // One range test for each entry in _list. The length of _list drives every loop below, so
        // _ratios must have at least that many elements.
        RndCheck[] rndCheck = new RndCheck[_list.Length];
        // Returned as is when no interval matches the random value, so 0 is the fallback result.
        int nResult = 0;

        // This aliases the caller's array rather than copying it, so the adjustment to ratios[0]
        // below changes the array the caller passed in.
        float[] ratios = _ratios;
        float sum = 0;
        if(_ratios == null)
        {// 각 아이템에 대한 확률을 균등분배.
            // With 4 entries each gets 0.25. With an empty list this gives infinity, the arrays
            // are empty, and the method returns 0.
            float each = 1.0f / _list.Length;
            ratios = new float[_list.Length];
            for (int i = 0; i < ratios.Length; i++)
            {
                ratios[i] = each;
            }
        }

        if (_ratios != null)
        {// 확률이 입력됬을 때.
            for (int i = 0; i < ratios.Length; i++)
            {// 각 아이템별 입력된 확률을 모두 더 함.
                sum += ratios[i];
            }
            // The sum is turned into the shortfall from 1, which is then folded into the first
            // entry. For example, ratios {0.2, 0.3} sum to 0.5, so ratios[0] becomes 0.7. Ratios
            // {0.6, 0.6} sum to 1.2, so ratios[0] drops to 0.4.
            sum = 1-sum; // 값을 반대로 한다. 
            // Only entry 0 absorbs the difference, so after this line the ratios cover the range 0
            // to 1 end to end.
            ratios[0] += sum; // 아이템 별 확률의 총합이 1이 넘거나 딱 맞지 않을 경우에만 상자의 첫 번째 아이템 확률을 조정한다.
        }

        // min and max hold the half-open interval of each entry on the 0–1 line.
        float[] min = new float[rndCheck.Length];
        float[] max = new float[rndCheck.Length];
        for (int i = 0; i < rndCheck.Length; i++)
        {
            // Each interval starts where the previous one ended, so the intervals are cumulative.
            // With {0.7, 0.3} the intervals are [0, 0.7) and [0.7, 1.0].
            min[i] = (i > 0) ? min[i-1] + ratios[i-1] : 0;
            max[i] = min[i] + ratios[i];
            if (i < rndCheck.Length - 1)
            {
                // The lambda reads its bounds through the idx argument rather than capturing i. A
                // captured for-loop variable is shared in C#, and every lambda would see its final
                // value. The upper bound is excluded, so a value on a boundary belongs to the next
                // entry.
                rndCheck[i] = (idx, value) => min[idx] <= value && value < max[idx];
            }
            else
            {// 마지막 아이템은 포함.
                // Only the last entry includes its upper bound, so a random value of exactly 1
                // still maps to an entry.
                rndCheck[i] = (idx, value) => min[idx] <= value && value <= max[idx];
            }
        }
        // UnityEngine.Random.value is in 0 to 1 with both ends inclusive, which is why the last
        // interval is closed at the top.
        float random = UnityEngine.Random.value; // 0~1
        // Tests run in list order and the first match wins. An entry with a zero or negative ratio
        // has an empty interval and is never chosen.
        for (int i = 0; i < rndCheck.Length; i++)
        {
            if (rndCheck[i](i,random))
            {//모든 람다식 돌아가면서 값 꺼내옴.
                nResult = _list[i];
                break;
            }
        }
        // This is the ID from _list, not its index.
        return nResult;
    }

    #endregion Inventory

    #endregion Data
}
