/*
 * Holds item identifiers and item records behind anti-cheat obscured types. It defines four
 * category bases spaced 1000 apart, a block of special IDs from 9001 to 9023, and a shared static
 * dictionary from ID to ItemData that starts empty. ItemList builds its per-rarity ID arrays by
 * adding offsets to the category bases. Its static initializers therefore read ItemData's statics,
 * so changing a base shifts every list built from it.
 */
using CodeStage.AntiCheat.ObscuredTypes;
using System.Collections.Generic;
using UnityEngine;

public class ItemData{


	/// <summary>
	/// The four category bases line up in order with the four real ItemType values: weapons at 0,
	/// cloth at 1000, pets at 2000 and etc at 3000.
	/// </summary>
	static public ObscuredInt nWeaponID = 0;
	static public ObscuredInt nClothID 	= 1000;
	static public ObscuredInt nPetID	= 2000;
	static public ObscuredInt nEtcID	= 3000;

	/// <summary>
	/// Special IDs are numbered consecutively from 9001 through 9023, above every category base.
	/// </summary>
	static public ObscuredInt nCoinID = 9001;
	static public ObscuredInt nLoonID = 9002;
	static public ObscuredInt nPetRStone = 9003;
	static public ObscuredInt nRnd_Common = 9004;
	static public ObscuredInt nRnd_UnCommon = 9005;
	static public ObscuredInt nRnd_Rear = 9006;
	static public ObscuredInt nRnd_Unique = 9007;
	static public ObscuredInt nRnd_Legend = 9008;

	static public ObscuredInt nStatusLoon_Lv1 = 9009;
	static public ObscuredInt nStatusLoon_Lv2 = 9010;
	static public ObscuredInt nStatusLoon_Lv3 = 9011;

	static public ObscuredInt nRnd_Common_Weapon = 9012;
	static public ObscuredInt nRnd_UnCommon_Weapon = 9013;
	static public ObscuredInt nRnd_Rear_Weapon = 9014;
	static public ObscuredInt nRnd_Unique_Weapon = 9015;
	static public ObscuredInt nRnd_Legend_Weapon = 9016;
	static public ObscuredInt nRnd_Cloth 		 = 9017;
	static public ObscuredInt nRnd_Weapon 		 = 9018;
	static public ObscuredInt nRubyID 			= 9019;

	static public ObscuredInt nStatusPointID 		 = 9020;
	static public ObscuredInt nNickname 		 = 9021;

	static public ObscuredInt nRnd_Cloth_Normal  = 9022;
	static public ObscuredInt nRnd_Weapon_Normal = 9023;



	/// <summary>
	/// This is one static table for the whole program, keyed by the obscured ID, and it begins
	/// empty.
	/// </summary>
	static public Dictionary<ObscuredInt,ItemData> dicItemDB = new Dictionary<ObscuredInt, ItemData>();

	public enum ItemType
	{
		Item_None = -1,

		Item_Weapon = 0,	
		Item_Cloth,
		Item_Pet,	
		Item_Etc,

		/// <summary>
		/// ItemType_END equals 4, one past the last real category, so it can bound loops over
		/// categories.
		/// </summary>
		ItemType_END,
	}


	/// <summary>
	/// A new record starts as Item_None with zero price, level and stats and the name Item until
	/// these are assigned.
	/// </summary>
	public ItemType eType = ItemType.Item_None;
	public ObscuredInt nProductID = 0;
	public ObscuredString strName = "Item";
	public ObscuredInt nPrice = 0;
	public ObscuredInt nLevel = 0;
	public ObscuredFloat fAttack = 0.0f;
	public ObscuredFloat fMaxHP = 0.0f;
	public ObscuredFloat  fCritical = 0.0f;
	
}
public class ItemList
{
	/// <summary>
	/// Each rarity takes the next five offsets from the base, so weapon IDs run from 1 to 25:
	/// Common gets 1 to 5 and Legend gets 21 to 25.
	/// </summary>
	public static int[] CommonWeaponList 	= {ItemData.nWeaponID+1,ItemData.nWeaponID+2,ItemData.nWeaponID+3,ItemData.nWeaponID+4,ItemData.nWeaponID+5};
	public static int[] UnCommonWeaponList 	= {ItemData.nWeaponID+6,ItemData.nWeaponID+7,ItemData.nWeaponID+8,ItemData.nWeaponID+9,ItemData.nWeaponID+10};
	public static int[] RearWeaponList 		= {ItemData.nWeaponID+11,ItemData.nWeaponID+12,ItemData.nWeaponID+13,ItemData.nWeaponID+14,ItemData.nWeaponID+15};
	public static int[] UniqueWeaponList 	= {ItemData.nWeaponID+16,ItemData.nWeaponID+17,ItemData.nWeaponID+18,ItemData.nWeaponID+19,ItemData.nWeaponID+20};
	public static int[] LegendWeaponList 	= {ItemData.nWeaponID+21,ItemData.nWeaponID+22,ItemData.nWeaponID+23,ItemData.nWeaponID+24,ItemData.nWeaponID+25};
	                                                                                                            
	/// <summary>
	/// Cloth uses the same layout on its base, so UnCommon cloth is 1000+6 through 1000+10, giving
	/// 1006 to 1010.
	/// </summary>
	public static int[] CommonClothList 	= {ItemData.nClothID+1,ItemData.nClothID+2,ItemData.nClothID+3,ItemData.nClothID+4,ItemData.nClothID+5};
	public static int[] UnCommonClothList 	= {ItemData.nClothID+6,ItemData.nClothID+7,ItemData.nClothID+8,ItemData.nClothID+9,ItemData.nClothID+10};
	public static int[] RearClothList 		= {ItemData.nClothID+11,ItemData.nClothID+12,ItemData.nClothID+13,ItemData.nClothID+14,ItemData.nClothID+15};
	public static int[] UniqueClothList 	= {ItemData.nClothID+16,ItemData.nClothID+17,ItemData.nClothID+18,ItemData.nClothID+19,ItemData.nClothID+20};
	public static int[] LegendClothList 	= {ItemData.nClothID+21,ItemData.nClothID+22,ItemData.nClothID+23,ItemData.nClothID+24,ItemData.nClothID+25};
}
