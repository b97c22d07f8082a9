/*
 * Holds the singleton and, on the first Init, seeds the skill tables. Every skill name gets a
 * state of 0 in AppData.dicSkillState, and four elemental chains of six skills each are linked in
 * dicPrevNext. Init then marks the object to survive scene loads. Names here must match the
 * strName of skill objects, which SkillCtrl passes to AppData.GetSkillState.
 */
using UnityEngine;
using System.Collections.Generic;

public class SkillStates : MonoBehaviour
{
    /// <summary>
    /// Set in Awake; the last instance to awake wins.
    /// </summary>
    public static SkillStates Instance = null;

    /// <summary>
    /// Static, so it outlives any one instance; maps a skill name to {previous, next}, with "none"
    /// at either end of a chain.
    /// </summary>
    public static Dictionary<string, string[]> dicPrevNext = new Dictionary<string, string[]>();

    private void Awake()
    {
        Instance = this;        
    }

    public void Init()
    {        
        // Both tables are filled only together inside this check. Dictionary.Add throws on a key
        // that is already present, so dicPrevNext must be empty whenever dicSkillState is.
        if(AppData.dicSkillState.Count == 0)
        {
            // EnergyBalt, MoonBlade and Blink get a state entry but no chain links.
            AppData.dicSkillState.Add("EnergyBalt", 0);
            AppData.dicSkillState.Add("MoonBlade", 0);
            AppData.dicSkillState.Add("Blink", 0);

            //불
            AppData.dicSkillState.Add("FireBolt", 0);
            AppData.dicSkillState.Add("FireBall", 0);
            AppData.dicSkillState.Add("FireArrow", 0);
            AppData.dicSkillState.Add("FireWall", 0);
            AppData.dicSkillState.Add("FireExplosion", 0);
            AppData.dicSkillState.Add("FireBird", 0);

            //물
            AppData.dicSkillState.Add("IceBolt", 0);
            AppData.dicSkillState.Add("IceArrow", 0);
            AppData.dicSkillState.Add("WaterShield", 0);
            AppData.dicSkillState.Add("IceStrike", 0);
            AppData.dicSkillState.Add("FrostField", 0);
            AppData.dicSkillState.Add("WaterSpirit", 0);

            //번개
            AppData.dicSkillState.Add("LightingBolt", 0);
            AppData.dicSkillState.Add("LightingBall", 0);
            AppData.dicSkillState.Add("ChainLighting", 0);
            AppData.dicSkillState.Add("ElectricShower", 0);
            AppData.dicSkillState.Add("ElectricBlast", 0);
            AppData.dicSkillState.Add("ThunderCalling", 0);

            //바람
            AppData.dicSkillState.Add("AirGun", 0);
            AppData.dicSkillState.Add("WindBlade", 0);
            AppData.dicSkillState.Add("BlowAttack", 0);
            AppData.dicSkillState.Add("WindCutter", 0);
            AppData.dicSkillState.Add("Accelerate", 0);
            AppData.dicSkillState.Add("Tornado", 0);

            //불
            dicPrevNext.Add("FireBolt", new[] { "none", "FireBall" });
            dicPrevNext.Add("FireBall", new[] { "FireBolt", "FireArrow" });
            dicPrevNext.Add("FireArrow", new[] { "FireBall", "FireWall" });
            dicPrevNext.Add("FireWall", new[] { "FireArrow", "FireExplosion" });
            dicPrevNext.Add("FireExplosion", new[] { "FireWall", "FireBird" });
            dicPrevNext.Add("FireBird", new[] { "FireExplosion", "none" });

            //물
            dicPrevNext.Add("IceBolt", new[] { "none", "IceArrow" });
            dicPrevNext.Add("IceArrow", new[] { "IceBolt", "WaterShield" });
            dicPrevNext.Add("WaterShield", new[] { "IceArrow", "IceStrike" });
            dicPrevNext.Add("IceStrike", new[] { "WaterShield", "FrostField" });
            dicPrevNext.Add("FrostField", new[] { "IceStrike", "WaterSpirit" });
            dicPrevNext.Add("WaterSpirit", new[] { "FrostField", "none" });

            //번개
            dicPrevNext.Add("LightingBolt", new[] { "none", "LightingBall" });
            dicPrevNext.Add("LightingBall", new[] { "LightingBolt", "ChainLighting" });
            dicPrevNext.Add("ChainLighting", new[] { "LightingBall", "ElectricShower" });
            dicPrevNext.Add("ElectricShower", new[] { "ChainLighting", "ElectricBlast" });
            dicPrevNext.Add("ElectricBlast", new[] { "ElectricShower", "ThunderCalling" });
            dicPrevNext.Add("ThunderCalling", new[] { "ElectricBlast", "none" });

            //바람
            dicPrevNext.Add("AirGun", new[] { "none", "WindBlade" });
            dicPrevNext.Add("WindBlade", new[] { "AirGun", "BlowAttack" });
            dicPrevNext.Add("BlowAttack", new[] { "WindBlade", "WindCutter" });
            dicPrevNext.Add("WindCutter", new[] { "BlowAttack", "Accelerate" });
            dicPrevNext.Add("Accelerate", new[] { "WindCutter", "Tornado" });
            dicPrevNext.Add("Tornado", new[] { "Accelerate", "none" });
        }

        // Runs on every Init call, not only the first.
        DontDestroyOnLoad(this.gameObject);
    }

    /// <summary>
    /// Icon sprites assigned on the component; no ordering is enforced here.
    /// </summary>
    public Sprite[] skillicons;
}
