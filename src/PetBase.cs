/*
 * Shared pet behaviour: subclasses supply Init, CheckState and Rotation, while this base loads
 * level and step from AppData, owns a speech bubble and a bullet pool, and finds the nearest live
 * enemy. LoadInfoFromDB must run before Speak, because it creates the bubble that MalMal shows for
 * 1.5 seconds. In the lobby it also starts SelfSpeak, a polling loop that calls Speak when boxes
 * or goblins come near.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using CodeStage.AntiCheat.ObscuredTypes;
using System.Linq;

// Pet Common Method
public abstract class PetBase : MonoBehaviour
{
    public int nType;
    public string strName = string.Empty;
    public bool bRotation = true;

    public int nLevel = 1;
    public int nStep = 1;

    public string strNextPet = string.Empty;
    /// <summary>
    /// Localization keys passed to LocalizedDiscription.GetDiscript; an empty value skips that line
    /// in SelfSpeak.
    /// </summary>
    public string strLobby = "disc_Pet_Ment1";
    public string strDetectGoldGBL = "disc_Pet_Ment2";
    /// <summary>
    /// Keys for the random idle lines; with an empty array SelfSpeak says nothing between
    /// detections.
    /// </summary>
    public string[] strMals;
    public string[] strSkill;

    public Vector2 vDir = Vector2.right;
    public GameObject oriBullet;
    public ObjectPool Bullets = new ObjectPool();

    public GameObject Player;
    public GameObject Target;

    // Pet Sound Ment UI
    public GameObject oriMal;
    GameObject mal;

    /// <summary>
    /// Handle of the running MalMal so Speak can stop it before starting the next line.
    /// </summary>
    Coroutine procMal;

    public abstract void Init();
    public abstract IEnumerator CheckState();
    public abstract IEnumerator Rotation();

    public void LoadInfoFromDB()
    {
        // Level and step come from the saved record keyed by strName; with no record the field
        // defaults of 1 and 1 stay.
        if (AppData.liPets.ContainsKey(strName))
        {
            PetDB.PetDatas.PetData data = AppData.liPets[strName];
            if (data != null)
            {
                nLevel = data.nLevel;
                nStep = data.nStep;
            }
        }

        mal = Instantiate(oriMal);
        mal.name = "PetUI";
        // The bubble is told its owner pet and starts hidden until Speak shows it.
        mal.GetComponent<PlayerMalUI>().Parent = this.gameObject;
        mal.SetActive(false);

        if (AppData.eMainMode == AppData.MAIN_MODE.Main_Lobby)
        {
            if (AppData.eMainMode != AppData.MAIN_MODE.Main_Tutorial)
            {
                StartCoroutine(SelfSpeak());
            }
        }
    }

    public void Speak(string _str)
    {
        if (procMal != null)
        {
            // Stopping the old coroutine keeps an earlier 1.5-second timer from hiding the new
            // text too soon.
            StopCoroutine(procMal);
        }

        procMal = StartCoroutine(MalMal(_str));
    }

    IEnumerator MalMal(string _mal)
    {
        mal.SetActive(true);
        Text mal_tag = mal.transform.Find("tolk_s").Find("Text").gameObject.GetComponent<Text>();
        mal_tag.text = _mal;

        yield return new WaitForSeconds(1.5f);
        mal.SetActive(false);
    }

    IEnumerator SelfSpeak()
    {
        while (true)
        {
            // Re-queried on every pass so objects created or destroyed in the meantime are seen;
            // null entries are skipped.
            GameObject[] rndboxs = GameObject.FindGameObjectsWithTag("RndBox");
            GameObject[] robygbls = GameObject.FindGameObjectsWithTag("RobyMob");

            bool bbox = false;
            bool bgbl = false;
            for (int i = 0; i < rndboxs.Length; i++)
            {
                GameObject obj = rndboxs[i];
                if (obj == null)
                {
                    continue;
                }

                if (Vector2.Distance(obj.transform.position, this.transform.position) < 3f)
                {
                    bbox = true;
                    break;
                }
            }

            for (int i = 0; i < robygbls.Length; i++)
            {
                GameObject obj = robygbls[i];
                if (obj == null)
                {
                    continue;
                }

                if (obj.GetComponent<RobyGoblinWrrCtrl>().nState == 1 && Vector2.Distance(obj.transform.position, this.transform.position) < 3f)
                {
                    bgbl = true;
                    break;
                }
            }

            // A nearby box takes precedence over a goblin, and either line comes 2.5 seconds after
            // detection, so such a pass lasts 5 seconds.
            if (bbox)
            {
                yield return new WaitForSeconds(2.5f);
                if (!string.IsNullOrEmpty(strLobby))
                {
                    Speak(LocalizedDiscription.GetDiscript(strLobby));
                }
            }
            else if (bgbl)
            {
                yield return new WaitForSeconds(2.5f);
                if (!string.IsNullOrEmpty(strDetectGoldGBL))
                {
                    Speak(LocalizedDiscription.GetDiscript(strDetectGoldGBL));
                }
            }

            yield return new WaitForSeconds(2.5f);
            if (procMal == null)
            {
                // Integer Random.Range excludes the upper bound, so rnd is a valid index; for an
                // empty array it returns 0, which the length check then ignores.
                int rnd = UnityEngine.Random.Range(0, strMals.Length);
                if (strMals.Length > 0)
                {
                    Speak(LocalizedDiscription.GetDiscript(strMals[rnd]));
                }
            }
        }
    }

    private void OnDestroy()
    {
        if (Bullets != null)
        {
            Bullets.AllFree();
        }
    }

    public static void CreatePet()
    {
        // Destroys only existing pets bound to a player, then clones the prefab named by the item
        // that AppData.nPet selects and lets the subclass Init set it up; with no item data no new
        // pet appears.
        List<GameObject> objs = new List<GameObject>(GameObject.FindGameObjectsWithTag("Pet"));
        objs.ForEach((obj) =>
        {
            if (obj != null && obj.GetComponent<PetBase>().Player != null)
            {
                Destroy(obj);
            }
        });

        ItemData data = AppData.GetItemData((int)AppData.nPet);
        if (data != null)
        {
            GameObject petInstance = Instantiate(ItemStates.Instance.GetPetFromDictionary(data.strName));
            if (petInstance != null)
            {
                petInstance.GetComponent<PetBase>().Init();
            }
        }
    }

    public void Cold()
    {
        StopAllCoroutines();
    }

    /// <summary>
    /// Find target monster from distance from monster
    /// </summary>
    /// <returns>closed monster from pet</returns>
    public GameObject FindMonster_ByDistance()
    {
        // Keeps enemies whose MonsterBase has fHP above zero, sorts them by the stored
        // fDistance_From_Pet ascending and returns the first, or null. Example: distances 4, 1.5
        // and 2 with the 1.5 one at 0 HP yields the one at 2.
        GameObject[] monsters = GameObject.FindGameObjectsWithTag("Enemy");
        if (monsters == null || monsters.Length <= 0)
        {
            return null;
        }

        IOrderedEnumerable<GameObject> closed = monsters.Where(m => m.GetComponent<MonsterBase>() != null && m.GetComponent<MonsterBase>().info.fHP > 0f).OrderBy(m => m.GetComponent<MonsterBase>().fDistance_From_Pet);

        GameObject foundForPet = null;
        if (closed != null && closed.ToList().Count > 0)
        {
            foundForPet = closed.ToList()[0];
        }

        return foundForPet;
    }
}
