/*
 * Moves the player's inventory between the shared ItemStates.liInven list and three stores:
 * UserInven.xml under Application.persistentDataPath, a Base64 string of BinaryFormatter output
 * kept through AppData, and an older UserInven.uvn file that is only read. Each save first pulls
 * the live list into the private Inventory wrapper. Each load replaces the wrapper and then hands
 * its list back, so afterwards both sides refer to the same List object.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

using CodeStage.AntiCheat.ObscuredTypes;
using System;

using System.IO;
using System.Runtime.Serialization.Formatters.Binary;

using System.Xml.Serialization;

public class UserInventory
{
    [System.Serializable]
    [XmlRoot("Inventory")]
    public class Inventory
    {
        /// <summary>
        /// One inventory entry. The numeric fields start at zero, and dtGet is stamped with
        /// GameTime.Now in yyyy-MM-dd HH:mm:ss form when the cell is constructed.
        /// </summary>
        [System.Serializable]
        public class InventoryCell
        {
            public int nIdx = 0;
            public int nID = 0;
            public int Upgrade = 0;
            public int nCount = 0;
            public float Critical = 0.0f;

            public string UserID = string.Empty;
            public string dtGet = GameTime.Now.ToString("yyyy-MM-dd HH:mm:ss");

            public override string ToString()
            {
                return String.Format("id : {0} count : {1} userid : {2} dt : {3}", nID, nCount, UserID, dtGet);
            }
        }

        public List<InventoryCell> liInven = new List<InventoryCell>();
    }

    Inventory inven = new Inventory();

    /// <summary>
    /// Gives ItemStates the loaded list by reference, not as a copy. It then looks up each cell's
    /// item data by nID and raises that item's state from 0 to 1, leaving other values as they are.
    /// All three loaders end here.
    /// </summary>
    public void SetInventoryFromXML()
    {
        ItemStates.liInven = inven.liInven;

        for (int i = 0; i < ItemStates.liInven.Count; i++)
        {
            var code = AppData.GetItemData(ItemStates.liInven[i].nID);

            if (AppData.GetItemState(code.strName) == 0)
            {
                AppData.SetItemState(code.strName, 1);
            }
        }
    }

    public void GetInventoryFromTool()
    {
        inven.liInven = ItemStates.liInven;
    }

    /// <summary>
    /// FileMode.Create truncates an existing file, so the XML always holds just the list read from
    /// ItemStates at call time.
    /// </summary>
    public void SaveInventory_XML()
    {
        GetInventoryFromTool();

        XmlSerializer xml = new XmlSerializer(typeof(Inventory));

        FileStream fstream = new FileStream(string.Format("{0}/UserInven.xml", Application.persistentDataPath), FileMode.Create);
        StreamWriter wstream = new StreamWriter(fstream, System.Text.Encoding.UTF8);

        xml.Serialize(wstream, inven);

        fstream.Close();
    }

    /// <summary>
    /// When UserInven.xml is absent, this returns and leaves the current wrapper and ItemStates
    /// untouched.
    /// </summary>
    public void LoadInventory_XML()
    {
        if (!File.Exists(string.Format("{0}/UserInven.xml", Application.persistentDataPath)))
            return;

        XmlSerializer xml = new XmlSerializer(typeof(Inventory));

        FileStream fstream = new FileStream(string.Format("{0}/UserInven.xml", Application.persistentDataPath), FileMode.Open);
        StreamReader rstream = new StreamReader(fstream, System.Text.Encoding.UTF8);

        inven = xml.Deserialize(rstream) as Inventory;

        fstream.Close();

        SetInventoryFromXML();
    }

    public void SaveInventory_Bin()
    {
        GetInventoryFromTool();

        BinaryFormatter bf = new BinaryFormatter();
        MemoryStream ms = new MemoryStream();

        bf.Serialize(ms, inven);

        AppData.SaveString("LittleMageUserInventory", Convert.ToBase64String(ms.GetBuffer()));
    }

    /// <summary>
    /// An empty or missing stored string leaves the current inventory as it is.
    /// </summary>
    public void LoadInventory_Bin()
    {
        string sbuf = AppData.LoadString("LittleMageUserInventory");
        if (!string.IsNullOrEmpty(sbuf))
        {
            BinaryFormatter bf = new BinaryFormatter();
            MemoryStream ms = new MemoryStream(Convert.FromBase64String(sbuf));

            inven = bf.Deserialize(ms) as Inventory;

            SetInventoryFromXML();
        }
    }

    public void LoadInventory_PrevBin()
    {
        if (!File.Exists(string.Format("{0}/UserInven.uvn", Application.persistentDataPath)))
            return;

        // 유저 인벤토리 정보는 바이너리 포맷으로 파일 입출력 되었다.
        BinaryFormatter bf = new BinaryFormatter();
        FileStream fstream = new FileStream(string.Format("{0}/UserInven.uvn", Application.persistentDataPath), FileMode.Open);

        inven = bf.Deserialize(fstream) as Inventory;

        fstream.Close();

        SetInventoryFromXML();
    }

    public static void Clear_XML()
    {
        if (!File.Exists(string.Format("{0}/UserInven.xml", Application.persistentDataPath)))
            return;

        FileInfo fi = new FileInfo(string.Format("{0}/UserInven.xml", Application.persistentDataPath));
        fi.Delete();
    }

    /// <summary>
    /// Because a load or save makes inven.liInven the same object as ItemStates.liInven, clearing
    /// the shared list also empties that instance's list.
    /// </summary>
    public static void Clear_Bin()
    {
        AppData.ReSetString("LittleMageUserInventory");
        ItemStates.liInven.Clear();
    }
}
