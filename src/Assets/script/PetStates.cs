/*
 * Registers the twelve pet items at startup: each name gets a zero entry in AppData.dicItemState
 * and an ItemData record in ItemData.dicItemDB. Awake stores the instance in a static field, and
 * Init fills both dictionaries, then keeps this object alive across scene loads. The names match
 * the strings the pet controllers use, such as FairyLv2Pet.
 */
using CodeStage.AntiCheat.ObscuredTypes;
using UnityEngine;

public class PetStates : MonoBehaviour
{
    /// <summary>
    /// Set by Awake and overwritten by each later instance that wakes up.
    /// </summary>
    public static PetStates Instance = null;

    private void Awake()
    {
        Instance = this;
    }

    /// <summary>
    /// Keys are added rather than assigned, so Init expects none of these names or IDs to be
    /// present yet.
    /// </summary>
    public void Init()
    {
        // Every pet starts at state 0; the three levels of each of the four kinds are listed in a
        // fixed order.
        AppData.dicItemState.Add("FireDragonLv1Pet", 0);
        AppData.dicItemState.Add("FireDragonLv2Pet", 0);
        AppData.dicItemState.Add("FireDragonLv3Pet", 0);

        AppData.dicItemState.Add("IceSpiritLv1Pet", 0);
        AppData.dicItemState.Add("IceSpiritLv2Pet", 0);
        AppData.dicItemState.Add("IceSpiritLv3Pet", 0);

        AppData.dicItemState.Add("FairyLv1Pet", 0);
        AppData.dicItemState.Add("FairyLv2Pet", 0);
        AppData.dicItemState.Add("FairyLv3Pet", 0);

        AppData.dicItemState.Add("GoldPigLv1Pet", 0);
        AppData.dicItemState.Add("GoldPigLv2Pet", 0);
        AppData.dicItemState.Add("GoldPigLv3Pet", 0);

        // IDs are ItemData.nPetID plus an offset: 0-2 FireDragon, 3-5 IceSpirit, 6-8 Fairy, 9-11
        // GoldPig, in the same order as the state entries above; nProductID repeats the dictionary
        // key.
        ItemData.dicItemDB.Add(ItemData.nPetID, new ItemData()
        {
            eType = ItemData.ItemType.Item_Pet,
            nProductID = ItemData.nPetID,

            strName = "FireDragonLv1Pet",
            fAttack = 1f,
            fMaxHP = 0f,
            fCritical = 0f,
            nLevel = 0,
            nPrice = 1000,
        });

        // All twelve records share the same values (attack 1, no max HP or critical, level 0,
        // price 1000); only the name and ID differ.
        ItemData.dicItemDB.Add(ItemData.nPetID + 1, new ItemData()
        {
            eType = ItemData.ItemType.Item_Pet,
            nProductID = ItemData.nPetID + 1,

            strName = "FireDragonLv2Pet",
            fAttack = 1f,
            fMaxHP = 0f,
            fCritical = 0f,
            nLevel = 0,
            nPrice = 1000,
        });

        ItemData.dicItemDB.Add(ItemData.nPetID + 2, new ItemData()
        {
            eType = ItemData.ItemType.Item_Pet,
            nProductID = ItemData.nPetID + 2,

            strName = "FireDragonLv3Pet",
            fAttack = 1f,
            fMaxHP = 0f,
            fCritical = 0f,
            nLevel = 0,
            nPrice = 1000,
        });

        ItemData.dicItemDB.Add(ItemData.nPetID + 3, new ItemData()
        {
            eType = ItemData.ItemType.Item_Pet,
            nProductID = ItemData.nPetID + 3,

            strName = "IceSpiritLv1Pet",
            fAttack = 1f,
            fMaxHP = 0f,
            fCritical = 0f,
            nLevel = 0,
            nPrice = 1000,
        });

        ItemData.dicItemDB.Add(ItemData.nPetID + 4, new ItemData()
        {
            eType = ItemData.ItemType.Item_Pet,
            nProductID = ItemData.nPetID + 4,

            strName = "IceSpiritLv2Pet",
            fAttack = 1f,
            fMaxHP = 0f,
            fCritical = 0f,
            nLevel = 0,
            nPrice = 1000,
        });

        ItemData.dicItemDB.Add(ItemData.nPetID + 5, new ItemData()
        {
            eType = ItemData.ItemType.Item_Pet,
            nProductID = ItemData.nPetID + 5,

            strName = "IceSpiritLv3Pet",
            fAttack = 1f,
            fMaxHP = 0f,
            fCritical = 0f,
            nLevel = 0,
            nPrice = 1000,
        });

        // Fairy levels use offsets 6 to 8; offsets 7 and 8 carry the names that FairyLv1PetCtrl
        // and FairyLv2PetCtrl set as strNextPet.
        ItemData.dicItemDB.Add(ItemData.nPetID + 6, new ItemData()
        {
            eType = ItemData.ItemType.Item_Pet,
            nProductID = ItemData.nPetID + 6,

            strName = "FairyLv1Pet",
            fAttack = 1f,
            fMaxHP = 0f,
            fCritical = 0f,
            nLevel = 0,
            nPrice = 1000,
        });

        ItemData.dicItemDB.Add(ItemData.nPetID + 7, new ItemData()
        {
            eType = ItemData.ItemType.Item_Pet,
            nProductID = ItemData.nPetID + 7,

            strName = "FairyLv2Pet",
            fAttack = 1f,
            fMaxHP = 0f,
            fCritical = 0f,
            nLevel = 0,
            nPrice = 1000,
        });

        ItemData.dicItemDB.Add(ItemData.nPetID + 8, new ItemData()
        {
            eType = ItemData.ItemType.Item_Pet,
            nProductID = ItemData.nPetID + 8,

            strName = "FairyLv3Pet",
            fAttack = 1f,
            fMaxHP = 0f,
            fCritical = 0f,
            nLevel = 0,
            nPrice = 1000,
        });

        ItemData.dicItemDB.Add(ItemData.nPetID + 9, new ItemData()
        {
            eType = ItemData.ItemType.Item_Pet,
            nProductID = ItemData.nPetID + 9,

            strName = "GoldPigLv1Pet",
            fAttack = 1f,
            fMaxHP = 0f,
            fCritical = 0f,
            nLevel = 0,
            nPrice = 1000,
        });

        ItemData.dicItemDB.Add(ItemData.nPetID + 10, new ItemData()
        {
            eType = ItemData.ItemType.Item_Pet,
            nProductID = ItemData.nPetID + 10,

            strName = "GoldPigLv2Pet",
            fAttack = 1f,
            fMaxHP = 0f,
            fCritical = 0f,
            nLevel = 0,
            nPrice = 1000,
        });
        // Offset 11 is the last pet ID used here, so other keys in dicItemDB must stay clear of
        // nPetID through nPetID + 11.
        ItemData.dicItemDB.Add(ItemData.nPetID + 11, new ItemData()
        {
            eType = ItemData.ItemType.Item_Pet,
            nProductID = ItemData.nPetID + 11,

            strName = "GoldPigLv3Pet",
            fAttack = 1f,
            fMaxHP = 0f,
            fCritical = 0f,
            nLevel = 0,
            nPrice = 1000,
        });
        // Called after both dictionaries are filled, keeping this object, and so Instance, alive
        // across scene loads.
        DontDestroyOnLoad(gameObject);
    }
}
