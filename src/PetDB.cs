/*
 * Holds the pet database: a serializable record per pet level, a static upgrade chain in dicNexts,
 * and the default records that InitPetInfos registers in AppData. Live data sits in
 * AppData.liPets, and the datas field is a staging copy, so each save first pulls from AppData and
 * each load pushes the parsed records back into it. Records persist as an XML file or as a Base64
 * BinaryFormatter string kept through AppData, and an older binary file can still be read. Start
 * fills the chain once and keeps the object across scenes.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using System.IO;
using System.Text;
using System.Xml.Serialization;

using System.Runtime.Serialization.Formatters.Binary;
using CodeStage.AntiCheat.ObscuredTypes;

// Pet DataBase
public class PetDB : MonoBehaviour
{
    /// <summary>
    /// Both paths are appended to Application.persistentDataPath.
    /// </summary>
    string strFile_xml = "/PetDatas.xml";
    string strFile_bin = "/PetDatas.pet";

    /// <summary>
    /// Base pet names; each has Lv1 to Lv3 keys in dicNexts.
    /// </summary>
    public static string[] strPets = new string[] { "FireDragon", "IceSpirit", "Fairy", "GoldPig" };
    /// <summary>
    /// Static map from each pet level key to the next level's key; the Lv3 keys map to an empty
    /// string. Shared by all instances, so Start fills it only while it is empty.
    /// </summary>
    public static Dictionary<string, string> dicNexts = new Dictionary<string, string>();

    [System.Serializable]
    [XmlRoot("PetDatas")]
    public class PetDatas
    {
        /// <summary>
        /// Pet records keyed by name and kept sorted by key; this is what the serializers write and
        /// read.
        /// </summary>
        public SortedList<string, PetData> liPets = new SortedList<string, PetData>();

        [System.Serializable]
        public class PetData
        {
            public int nType;
            /// <summary>
            /// Initializers apply to records built in code or read by XmlSerializer, which runs the
            /// constructor; BinaryFormatter does not run them.
            /// </summary>
            public int nLevel = 1;
            public int nStep = 1;

            public float fNormalRatio = 0.1f;
            public float fSkillRatio = 0.5f;
            public float fCooltime;
            public string strNext = string.Empty;
            public string strSkill = string.Empty;
            public string strSkillDst = string.Empty;

            public int nAddAttackStep;
            public int nAddNormalRatioStep;
            public int nAddCooldownStep;

            public float fSkillRatioStep;
            public float fCooltimeStep;
        }
    }

    /// <summary>
    /// Working copy that the save and load methods serialize; AppData.liPets holds the live
    /// records.
    /// </summary>
    public PetDatas datas = new PetDatas();

    private void Start()
    {
        // Dictionary.Add throws on a duplicate key, so a later PetDB instance, for example after a
        // scene reload, must not run Init again.
        if (dicNexts.Count == 0)
        {
            Init();
        }

        // Keeps this object alive across scene loads.
        DontDestroyOnLoad(this.gameObject);
    }

    public void Init()
    {
        dicNexts.Add("FireDragonLv1Pet", "FireDragonLv2Pet");
        dicNexts.Add("FireDragonLv2Pet", "FireDragonLv3Pet");
        dicNexts.Add("FireDragonLv3Pet", string.Empty);

        dicNexts.Add("IceSpiritLv1Pet", "IceSpiritLv2Pet");
        dicNexts.Add("IceSpiritLv2Pet", "IceSpiritLv3Pet");
        dicNexts.Add("IceSpiritLv3Pet", string.Empty);

        dicNexts.Add("FairyLv1Pet", "FairyLv2Pet");
        dicNexts.Add("FairyLv2Pet", "FairyLv3Pet");
        dicNexts.Add("FairyLv3Pet", string.Empty);

        dicNexts.Add("GoldPigLv1Pet", "GoldPigLv2Pet");
        dicNexts.Add("GoldPigLv2Pet", "GoldPigLv3Pet");
        dicNexts.Add("GoldPigLv3Pet", string.Empty);

        InitPetInfos();
    }

    /// <summary>
    /// Registers the default record for every pet level through AppData.SetPetInfo. Each record
    /// reads strNext from dicNexts by key, so the chain must already be filled or the lookup throws
    /// KeyNotFoundException.
    /// </summary>
    public static void InitPetInfos()
    {
        // Pet Name = FireDragon,fNormalRatio = 0.05f,fSkillRatio = 0.10f,fCooltime = 10f
        // strNext = FireDragonLvx,strSkill = disc_FireBall
        AppData.SetPetInfo("FireDragonLv1Pet", new PetDatas.PetData()
        {
            nType = 0,
            nLevel = 1,
            nStep = 1,

            fNormalRatio = 0.05f,
            fSkillRatio = 0.10f,
            fCooltime = 10f,

            fSkillRatioStep = 0.005f,
            fCooltimeStep = 0f,

            strNext = dicNexts["FireDragonLv1Pet"],
            strSkill = "disc_FireBall",
            strSkillDst = "disc_UserAttackRatio"
        });

        // FireDragon levels differ in ratios: fNormalRatio rises 0.05, 0.10, 0.15 and fSkillRatio
        // 0.10, 0.20, 0.30, while fCooltime stays 10.
        AppData.SetPetInfo("FireDragonLv2Pet", new PetDatas.PetData()
        {
            nType = 0,
            nLevel = 2,
            nStep = 1,

            fNormalRatio = 0.10f,
            fSkillRatio = 0.20f,
            fCooltime = 10f,

            fSkillRatioStep = 0.005f,
            fCooltimeStep = 0f,

            strNext = dicNexts["FireDragonLv2Pet"],
            strSkill = "disc_FireBall",
            strSkillDst = "disc_UserAttackRatio"
        });

        AppData.SetPetInfo("FireDragonLv3Pet", new PetDatas.PetData()
        {
            nType = 0,
            nLevel = 3,
            nStep = 1,

            fNormalRatio = 0.15f,
            fSkillRatio = 0.30f,
            fCooltime = 10f,

            fSkillRatioStep = 0.005f,
            fCooltimeStep = 0f,

            strNext = dicNexts["FireDragonLv3Pet"],
            strSkill = "disc_FireBall",
            strSkillDst = "disc_UserAttackRatio"
        });

        // Pet Name = IceSpirit,fNormalRatio = 0.05f,fSkillRatio = 0f,fCooltime = 14f
        // strNext = IceSpiritLvx,strSkill = disc_IceShield
        AppData.SetPetInfo("IceSpiritLv1Pet", new PetDatas.PetData()
        {
            nType = 1,
            nLevel = 1,
            nStep = 1,

            fNormalRatio = 0.05f,
            fSkillRatio = 0f,
            fCooltime = 14f,

            fSkillRatioStep = 0f,
            fCooltimeStep = 0.5f,

            strNext = dicNexts["IceSpiritLv1Pet"],
            strSkill = "disc_IceShield",
            strSkillDst = "disc_Gaurd"
        });

        // IceSpirit has a skill ratio of 0; its cooldown falls by 1.5 per level instead (14, 12.5,
        // 11), and fCooltimeStep is 0.5.
        AppData.SetPetInfo("IceSpiritLv2Pet", new PetDatas.PetData()
        {
            nType = 1,
            nLevel = 2,
            nStep = 1,

            fNormalRatio = 0.1f,
            fSkillRatio = 0f,
            fCooltime = 12.5f,

            fSkillRatioStep = 0f,
            fCooltimeStep = 0.5f,

            strNext = dicNexts["IceSpiritLv2Pet"],
            strSkill = "disc_IceShield",
            strSkillDst = "disc_Gaurd"
        });

        AppData.SetPetInfo("IceSpiritLv3Pet", new PetDatas.PetData()
        {
            nType = 1,
            nLevel = 3,
            nStep = 1,

            fNormalRatio = 0.15f,
            fSkillRatio = 0f,
            fCooltime = 11f,

            fSkillRatioStep = 0f,
            fCooltimeStep = 0.5f,

            strNext = dicNexts["IceSpiritLv3Pet"],
            strSkill = "disc_IceShield",
            strSkillDst = "disc_Gaurd"
        });

        // Pet Name = Fairy,fNormalRatio = 0.05f,fSkillRatio = 0.05f,fCooltime = 15f
        // strNext = FairyLvx,strSkill = disc_Heal
        AppData.SetPetInfo("FairyLv1Pet", new PetDatas.PetData()
        {
            nType = 2,
            nLevel = 1,
            nStep = 1,

            fNormalRatio = 0.05f,
            fSkillRatio = 0.05f,
            fCooltime = 15f,

            fSkillRatioStep = 0.005f,
            fCooltimeStep = 0f,

            strNext = dicNexts["FairyLv1Pet"],
            strSkill = "disc_Heal",
            strSkillDst = "disc_UserMaxHPRatio"
        });

        AppData.SetPetInfo("FairyLv2Pet", new PetDatas.PetData()
        {
            nType = 2,
            nLevel = 2,
            nStep = 1,

            fNormalRatio = 0.1f,
            fSkillRatio = 0.15f,
            fCooltime = 15f,

            fSkillRatioStep = 0.005f,
            fCooltimeStep = 0f,

            strNext = dicNexts["FairyLv2Pet"],
            strSkill = "disc_Heal",
            strSkillDst = "disc_UserMaxHPRatio"
        });

        AppData.SetPetInfo("FairyLv3Pet", new PetDatas.PetData()
        {
            nType = 2,
            nLevel = 3,
            nStep = 1,

            fNormalRatio = 0.15f,
            fSkillRatio = 0.25f,
            fCooltime = 15f,

            fSkillRatioStep = 0.005f,
            fCooltimeStep = 0f,

            strNext = dicNexts["FairyLv3Pet"],
            strSkill = "disc_Heal",
            strSkillDst = "disc_UserMaxHPRatio"
        });

        // Pet Name = GoldPig,fNormalRatio = 0.05f,fSkillRatio = 0.1f,fCooltime = 10f
        // strNext = GoldPigLvx,strSkill = Empty
        AppData.SetPetInfo("GoldPigLv1Pet", new PetDatas.PetData()
        {
            nType = 0,
            nLevel = 1,
            nStep = 1,

            fNormalRatio = 0.05f,
            fSkillRatio = 0.1f,
            fCooltime = 10f,

            fSkillRatioStep = 0f,
            fCooltimeStep = 0f,

            strNext = dicNexts["GoldPigLv1Pet"],
            strSkill = string.Empty,
            strSkillDst = string.Empty
        });

        // GoldPig records carry no skill keys and zero step values, yet still have ratios and a
        // 10-second cooldown.
        AppData.SetPetInfo("GoldPigLv2Pet", new PetDatas.PetData()
        {
            nType = 0,
            nLevel = 2,
            nStep = 1,

            fNormalRatio = 0.1f,
            fSkillRatio = 0.2f,
            fCooltime = 10f,

            fSkillRatioStep = 0f,
            fCooltimeStep = 0f,

            strNext = dicNexts["GoldPigLv2Pet"],
            strSkill = string.Empty,
            strSkillDst = string.Empty
        });

        AppData.SetPetInfo("GoldPigLv3Pet", new PetDatas.PetData()
        {
            nType = 0,
            nLevel = 3,
            nStep = 1,

            fNormalRatio = 0.15f,
            fSkillRatio = 0.3f,
            fCooltime = 10f,

            fSkillRatioStep = 0f,
            fCooltimeStep = 0f,

            strNext = dicNexts["GoldPigLv3Pet"],
            strSkill = string.Empty,
            strSkillDst = string.Empty
        });

    }

    public void GetDataFromPets()
    {
        // Pushes every AppData record into datas, adding new keys and overwriting existing ones;
        // records found only in datas are kept. AppData keys are ObscuredString and convert
        // implicitly to the string keys used here.
        foreach(KeyValuePair<ObscuredString, PetDatas.PetData> liPet in AppData.liPets)
        {
            PetDatas.PetData petdata = null;
            if (!datas.liPets.TryGetValue(liPet.Key, out petdata))
            {
                datas.liPets.Add(liPet.Key, liPet.Value);
            }
            else
            {
                datas.liPets[liPet.Key] = liPet.Value;
            }
        }
    }

    public void SetPetsFromData()
    {
        // Reverse of GetDataFromPets: copies every record from datas into AppData.liPets,
        // overwriting matching keys and leaving other AppData entries in place.
        foreach (KeyValuePair<string, PetDatas.PetData> liPet in datas.liPets)
        {
            PetDatas.PetData petdata = null;
            if (!AppData.liPets.TryGetValue(liPet.Key, out petdata))
            {
                AppData.liPets.Add(liPet.Key, liPet.Value);
            }
            else
            {
                AppData.liPets[liPet.Key] = liPet.Value;
            }
        }
    }

    public void Save_XML()
    {
        // Syncs from AppData first so the file holds the current live records.
        GetDataFromPets();

        // Save XML
        XmlSerializer xs = new XmlSerializer(typeof(PetDatas));
        // FileMode.Create overwrites any existing file.
        FileStream fs = new FileStream(Application.persistentDataPath + strFile_xml, FileMode.Create);
        StreamWriter sw = new StreamWriter(fs, Encoding.UTF8);
        xs.Serialize(sw, datas);
        fs.Close();
    }

    public void Load_XML()
    {
        // Without a file nothing changes; otherwise datas is replaced by the file contents, which
        // are then copied into AppData.
        if (File.Exists(Application.persistentDataPath + strFile_xml))
        {
            // Load XML
            XmlSerializer xs = new XmlSerializer(typeof(PetDatas));
            FileStream fs = new FileStream(Application.persistentDataPath + strFile_xml, FileMode.Open);
            StreamReader sr = new StreamReader(fs, Encoding.UTF8);
            datas = xs.Deserialize(sr) as PetDatas;
            fs.Close();

            SetPetsFromData();
        }
    }

    public void Save_Bin()
    {
        // Same sync as Save_XML, but the BinaryFormatter output is stored as a Base64 string under
        // the LittleMagePetDB key through AppData.SaveString rather than in a file.
        GetDataFromPets();

        // Save Binary
        BinaryFormatter formatBi = new BinaryFormatter();
        MemoryStream stream = new MemoryStream();

        formatBi.Serialize(stream, datas);
        AppData.SaveString("LittleMagePetDB", System.Convert.ToBase64String(stream.GetBuffer()));
    }

    public void Load_Bin()
    {
        // A missing or empty stored string leaves both datas and AppData untouched.
        string b64 = AppData.LoadString("LittleMagePetDB");
        if (!string.IsNullOrEmpty(b64))
        {
            // Load Binary
            BinaryFormatter formatBi = new BinaryFormatter();

            // The stored Base64 text is decoded back to bytes before deserializing.
            MemoryStream stream = new MemoryStream(System.Convert.FromBase64String(b64));
            datas = formatBi.Deserialize(stream) as PetDatas;

            SetPetsFromData();
        }
    }

    // Load from old version(*.pet)
    public void Load_PrevBin()
    {
        // Reads the older .pet binary file from persistentDataPath and merges it into AppData the
        // same way as Load_Bin.
        if (File.Exists(string.Format("{0}/{1}", Application.persistentDataPath, strFile_bin)))
        {
            // Load Binary
            BinaryFormatter formatBi = new BinaryFormatter();
            FileStream fileStream = new FileStream(string.Format("{0}/{1}", Application.persistentDataPath, strFile_bin), FileMode.Open);
            datas = formatBi.Deserialize(fileStream) as PetDatas;
            fileStream.Close();

            SetPetsFromData();
        }
    }

    public static void Clear(string _filename)
    {
        // Erases the saved Base64 string and registers the default records again; this needs
        // dicNexts to be filled already.
        AppData.ReSetString("LittleMagePetDB");
        InitPetInfos();
    }
}
