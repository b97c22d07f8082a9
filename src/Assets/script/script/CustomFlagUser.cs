/*
 * Counts named game events and, when a count meets a registered threshold, sends a matching flag
 * string to IgaworksManager. The Init_* methods build Counter rules, each pairing a count name
 * with a flag string and a threshold such as "3=" or "50>". ApplyCounter stores each rule in
 * liCounter and gives its count name a starting count of 0 in dicCount. Load then reads stored
 * counts for the names already registered from ObscuredPrefs under "flag_" keys, and Save writes
 * them back, so the Init_* calls must come before Load. At run time a caller raises a count with
 * Counting and then calls Counting_FirstExp, Counting_Retention or Counting_Buy, which test every
 * rule for that name against the new count and send each match to a different IgaworksManager
 * method.
 */
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using CodeStage.AntiCheat.ObscuredTypes;
using System;

public class CustomFlagUser : MonoBehaviour
{
    /// <summary>
    /// Assigned in Awake, so other components can use it from their own Start onward. It is null
    /// until this object's Awake has run, and a later instance's Awake replaces it.
    /// </summary>
    public static CustomFlagUser Instance = null;

    /// <summary>
    /// Awake runs before any Start, so Instance is already set when other scripts start.
    /// </summary>
    void Awake()
    {
        Instance = this;
    }

    /// <summary>
    /// DontDestroyOnLoad keeps this object alive across scene loads, and with it the in-memory
    /// counts and rules. Counts gathered in one scene are still present when a later scene reports
    /// or saves them.
    /// </summary>
    void Start()
    {
        DontDestroyOnLoad(gameObject);
    }

    /// <summary>
    /// Holds the current count for each count name. A key is added when ApplyCounter registers a
    /// rule (starting at 0) or when Counting first sees a name with no rule (starting at 1). Load
    /// refreshes only keys already here, and Save writes every key.
    /// </summary>
    Dictionary<string, int> dicCount = new Dictionary<string, int>();
    /// <summary>
    /// Holds every registered rule in registration order. Several rules can share one count name,
    /// such as the five play_stage3 rules. Each reporting method scans the whole list on every
    /// call, so its length sets their cost.
    /// </summary>
    List<Counter> liCounter = new List<Counter>();
    /// <summary>
    /// Holds one threshold rule. When the count stored under strCountName satisfies the comparison
    /// built from strProp, strIgaFlagName is the string that gets sent. strProp has the form
    /// &lt;integer&gt;&lt;op&gt;, with op one of '=', '&gt;' or '&lt;'. For example, "3=" means
    /// exactly 3 and "50&gt;" means 50 or more.
    /// </summary>
    [Serializable]
    public class Counter
    {
        /// <summary>
        /// Key into dicCount. Rules with the same value share one running count.
        /// </summary>
        public string strCountName = string.Empty;
        /// <summary>
        /// The string passed to IgaworksManager when the rule matches. It is set separately from
        /// strCountName, so its spelling need not follow the count name.
        /// </summary>
        public string strIgaFlagName = string.Empty;

        /// <summary>
        /// Backing field for strProp. Only the property setter should write it, because only the
        /// setter rebuilds propComp.
        /// </summary>
        private string strprop = string.Empty;

        /// <summary>
        /// Setting this stores the text and rebuilds the comparison right away. A Counter created
        /// with an object initializer therefore already has propComp when it reaches ApplyCounter.
        /// </summary>
        public string strProp
        {
            get { return strprop; }
            set
            {
                strprop = value;
                // Parse reads strProp rather than its argument, so the field must be stored first.
                // With the two lines swapped, the previous text would be parsed.
                Parse(strProp);
            }
        }

        /// <summary>
        /// The built comparison. It is null until a strProp with a known operator is set or SetProp
        /// supplies one, and null again if strProp ends in any other character. Counting_* methods
        /// skip rules whose comparison is null.
        /// </summary>
        Func<int, bool> propComp;
        /// <summary>
        /// Builds propComp from strProp; the argument is not read. Example: "10=" gives
        /// Substring(0, 2) = "10", so countCheck is 10, and the last character '=' selects count ==
        /// 10.
        /// </summary>
        public void Parse(string _prop)
        {
            // Everything before the last character must parse as an int. An empty strProp makes
            // Substring(0, -1) throw ArgumentOutOfRangeException, and "x=" makes int.Parse throw
            // FormatException. Either exception leaves the strProp setter after the text is
            // already stored.
            int countCheck = int.Parse(strProp.Substring(0, strProp.Length - 1));

            // Cleared first so an unknown operator leaves no comparison from an earlier value.
            propComp = null;
            switch (strProp[strProp.Length - 1])
            {
                // Exact match. With "2=", the rule holds only while the count is 2, so it matches
                // once as the count passes through 2.
                case '=':
                    // Each lambda captures this call's own countCheck. A later Parse makes a new
                    // closure and does not change one already returned by GetProp.
                    propComp = (count) =>
                    {
                        return count == countCheck;
                    };
                    break;

                // '>' is inclusive. "5>" gives count >= 5, which is true for 5, 6, 7 and so on, so
                // such a rule matches on every later report, not just the first.
                case '>':
                    propComp = (count) =>
                    {
                        return count >= countCheck;
                    };
                    break;

                // '<' is also inclusive. "3<" holds for 3 and every smaller count, including 0.
                case '<':
                    propComp = (count) =>
                    {
                        return count <= countCheck;
                    };
                    break;
            }
        }

        /// <summary>
        /// Replaces the comparison without touching strProp, so afterwards the two can disagree.
        /// ApplyCounter uses this to install a comparison it builds itself.
        /// </summary>
        public void SetProp(Func<int, bool> _prop)
        {
            propComp = _prop; 
        }

        /// <summary>
        /// Returns the current comparison or null. Callers invoke it with a count to learn whether
        /// the rule matches.
        /// </summary>
        public Func<int, bool> GetProp()
        {
            return propComp;
        }
    }


    /// <summary>
    /// Refreshes counts only for names already in dicCount, so the Init_* methods must run first. A
    /// name registered after Load keeps its in-memory value until Load runs again. A name with no
    /// stored value reads as 0, which replaces any count made in memory before the call.
    /// </summary>
    public void Load()
    {
        if(dicCount != null)
        {
            // The keys are copied into a list first so that writing dicCount[key] below does not
            // change the collection being enumerated.
            var liKey = new List<string>(dicCount.Keys);

            for (int i = 0; i < liKey.Count; ++i)
            {
                var key = liKey[i];
                // The storage key is "flag_" plus the count name, e.g. play_stage3 is read from
                // "flag_play_stage3". Save builds the same format, so the two must stay in step.
                int value = ObscuredPrefs.GetInt(string.Format("flag_{0}", key), 0);

                if (dicCount.ContainsKey(key))
                {
                    dicCount[key] = value;
                }
                else
                {
                    dicCount.Add(key, value);
                }

            }            
        }
    }

    /// <summary>
    /// Writes every dicCount entry under the same "flag_" keys that Load reads, including names
    /// added only by Counting. No stored key is removed here, so a name dropped from the Init_*
    /// methods keeps its last stored value.
    /// </summary>
    public void Save()
    {
        foreach(var keyValue in dicCount)
        {
            // Each value is written as is, including 0 for names that have never been counted.
            ObscuredPrefs.SetInt(string.Format("flag_{0}", keyValue.Key), keyValue.Value);
        }
    }

    /// <summary>
    /// Registers five rules for each of stages 1 to 10, all sharing the count name play_stageN:
    /// exact counts 1 to 4, then 5 or more. Example: the 5th, 6th and later counts of play_stage2
    /// each match only play_stage2_5over.
    /// </summary>
    public void Init_Common()
    {
        // i runs from 0 to 9 and i + 1 is used throughout, so names run from play_stage1 to
        // play_stage10. Init_Retention_Stage carries on from play_stage11.
        for (int i = 0; i < 10; ++i)
        {
            ApplyCounter(new Counter() { strCountName = string.Format("play_stage{0}", i + 1), strIgaFlagName = string.Format("play_stage{0}_1", i + 1), strProp = "1=" });
            ApplyCounter(new Counter() { strCountName = string.Format("play_stage{0}", i + 1), strIgaFlagName = string.Format("play_stage{0}_2", i + 1), strProp = "2=" });
            ApplyCounter(new Counter() { strCountName = string.Format("play_stage{0}", i + 1), strIgaFlagName = string.Format("play_stage{0}_3", i + 1), strProp = "3=" });
            ApplyCounter(new Counter() { strCountName = string.Format("play_stage{0}", i + 1), strIgaFlagName = string.Format("play_stage{0}_4", i + 1), strProp = "4=" });
            // The only open-ended rule per stage. The suffix "5over" pairs with "5>", which
            // includes 5.
            ApplyCounter(new Counter() { strCountName = string.Format("play_stage{0}", i + 1), strIgaFlagName = string.Format("play_stage{0}_5over", i + 1), strProp = "5>" });
        }
    }

    /// <summary>
    /// Registers thresholds for play_goblin, play_golem, play_worldboss, three stat_point_ names,
    /// pet_levelup, pet_evolution and two gain_pet_ names. Later blocks add more rules to names
    /// that earlier blocks already used. Each name therefore ends up with a ladder, e.g. exactly 1
    /// to 5, 10, 20, 30, then 50 or more.
    /// </summary>
    public void Init_Retention_Common()
    {
        // Exact counts 1 to 5 for each of the three play_ names. The flag is the count name, an
        // underscore and the number.
        for (int i = 0; i < 5; ++i)
        {
            Counter counter;
            counter = new Counter();
            counter.strCountName = "play_goblin";
            counter.strIgaFlagName = string.Format("play_goblin_{0}", i + 1);
            counter.strProp = string.Format("{0}=", i + 1);
            ApplyCounter(counter);

            counter = new Counter();
            counter.strCountName = "play_golem";
            counter.strIgaFlagName = string.Format("play_golem_{0}", i + 1);
            counter.strProp = string.Format("{0}=", i + 1);
            ApplyCounter(counter);

            counter = new Counter();
            counter.strCountName = "play_worldboss";
            counter.strIgaFlagName = string.Format("play_worldboss_{0}", i + 1);
            counter.strProp = string.Format("{0}=", i + 1);
            ApplyCounter(counter);
        }

        // (i + 1) * 10 gives 10, 20 and 30. Counts 6 to 9, 11 to 19 and 21 to 29 match no rule and
        // send nothing.
        for(int i = 0;i < 3; ++i)
        {
            Counter counter;
            counter = new Counter();
            counter.strCountName = "play_goblin";
            counter.strIgaFlagName = string.Format("play_goblin_{0}", (i + 1) * 10);
            counter.strProp = string.Format("{0}=", (i + 1) * 10);
            ApplyCounter(counter);

            counter = new Counter();
            counter.strCountName = "play_golem";
            counter.strIgaFlagName = string.Format("play_golem_{0}", (i + 1) * 10);
            counter.strProp = string.Format("{0}=", (i + 1) * 10);
            ApplyCounter(counter);

            counter = new Counter();
            counter.strCountName = "play_worldboss";
            counter.strIgaFlagName = string.Format("play_worldboss_{0}", (i + 1) * 10);
            counter.strProp = string.Format("{0}=", (i + 1) * 10);
            ApplyCounter(counter);
        }
        {
            // Open-ended top rung. From count 50 on, every report for these three names sends the
            // _50over flag.
            Counter counter;
            counter = new Counter();
            counter.strCountName = "play_goblin";
            counter.strIgaFlagName = string.Format("play_goblin_{0}over", 50);
            counter.strProp = string.Format("{0}>", 50);
            ApplyCounter(counter);

            counter = new Counter();
            counter.strCountName = "play_golem";
            counter.strIgaFlagName = string.Format("play_golem_{0}over", 50);
            counter.strProp = string.Format("{0}>", 50);
            ApplyCounter(counter);

            counter = new Counter();
            counter.strCountName = "play_worldboss";
            counter.strIgaFlagName = string.Format("play_worldboss_{0}over", 50);
            counter.strProp = string.Format("{0}>", 50);
            ApplyCounter(counter);
        }
        // Exact counts 1 to 10 for the three stat_point_ names. These flags have no underscore
        // before the number, e.g. stat_point_hp3.
        for (int i = 0; i < 10; ++i)
        {
            Counter counter;
            counter = new Counter();
            counter.strCountName = "stat_point_hp";
            counter.strIgaFlagName = string.Format("stat_point_hp{0}", i + 1);
            counter.strProp = string.Format("{0}=", i + 1);
            ApplyCounter(counter);

            counter = new Counter();
            counter.strCountName = "stat_point_str";
            counter.strIgaFlagName = string.Format("stat_point_str{0}", i + 1);
            counter.strProp = string.Format("{0}=", i + 1);
            ApplyCounter(counter);

            counter = new Counter();
            counter.strCountName = "stat_point_critical";
            counter.strIgaFlagName = string.Format("stat_point_critical{0}", i + 1);
            counter.strProp = string.Format("{0}=", i + 1);
            ApplyCounter(counter);
        }

        {
            // Sparser rungs after 10: exactly 15, 20 and 30, then 50 or more, for hp, str and
            // critical in turn. Counts 11 to 14 and 16 to 19 send nothing.
            Counter counter;
            counter = new Counter();
            counter.strCountName = "stat_point_hp";
            counter.strIgaFlagName = string.Format("stat_point_hp{0}", 15);
            counter.strProp = string.Format("{0}=", 15);
            ApplyCounter(counter);

            counter = new Counter();
            counter.strCountName = "stat_point_hp";
            counter.strIgaFlagName = string.Format("stat_point_hp{0}", 20);
            counter.strProp = string.Format("{0}=", 20);
            ApplyCounter(counter);

            counter = new Counter();
            counter.strCountName = "stat_point_hp";
            counter.strIgaFlagName = string.Format("stat_point_hp{0}", 30);
            counter.strProp = string.Format("{0}=", 30);
            ApplyCounter(counter);

            counter = new Counter();
            counter.strCountName = "stat_point_hp";
            counter.strIgaFlagName = string.Format("stat_point_hp{0}over", 50);
            counter.strProp = string.Format("{0}>", 50);
            ApplyCounter(counter);

            counter = new Counter();
            counter.strCountName = "stat_point_str";
            counter.strIgaFlagName = string.Format("stat_point_str{0}", 15);
            counter.strProp = string.Format("{0}=", 15);
            ApplyCounter(counter);

            counter = new Counter();
            counter.strCountName = "stat_point_str";
            counter.strIgaFlagName = string.Format("stat_point_str{0}", 20);
            counter.strProp = string.Format("{0}=", 20);
            ApplyCounter(counter);

            counter = new Counter();
            counter.strCountName = "stat_point_str";
            counter.strIgaFlagName = string.Format("stat_point_str{0}", 30);
            counter.strProp = string.Format("{0}=", 30);
            ApplyCounter(counter);

            counter = new Counter();
            counter.strCountName = "stat_point_str";
            counter.strIgaFlagName = string.Format("stat_point_str{0}over", 50);
            counter.strProp = string.Format("{0}>", 50);
            ApplyCounter(counter);

            counter = new Counter();
            counter.strCountName = "stat_point_critical";
            counter.strIgaFlagName = string.Format("stat_point_critical{0}", 15);
            counter.strProp = string.Format("{0}=", 15);
            ApplyCounter(counter);

            counter = new Counter();
            counter.strCountName = "stat_point_critical";
            counter.strIgaFlagName = string.Format("stat_point_critical{0}", 20);
            counter.strProp = string.Format("{0}=", 20);
            ApplyCounter(counter);

            counter = new Counter();
            counter.strCountName = "stat_point_critical";
            counter.strIgaFlagName = string.Format("stat_point_critical{0}", 30);
            counter.strProp = string.Format("{0}=", 30);
            ApplyCounter(counter);

            counter = new Counter();
            counter.strCountName = "stat_point_critical";
            counter.strIgaFlagName = string.Format("stat_point_critical{0}over", 50);
            counter.strProp = string.Format("{0}>", 50);
            ApplyCounter(counter);

        }
        // Exact counts 1 to 5 for pet_levelup and pet_evolution.
        for (int i = 0; i < 5; ++i)
        {
            Counter counter;
            counter = new Counter();
            counter.strCountName = "pet_levelup";
            counter.strIgaFlagName = string.Format("pet_levelup_{0}", i + 1);
            counter.strProp = string.Format("{0}=", i + 1);
            ApplyCounter(counter);

            counter = new Counter();
            counter.strCountName = "pet_evolution";
            counter.strIgaFlagName = string.Format("pet_evolution_{0}", i + 1);
            counter.strProp = string.Format("{0}=", i + 1);
            ApplyCounter(counter);
        }

        {
            // The two pet ladders end differently. pet_levelup gets exactly 10 and 15, then 20 or
            // more. pet_evolution gets exactly 10 and 20, then 30 or more.
            Counter counter;
            counter = new Counter();
            counter.strCountName = "pet_levelup";
            counter.strIgaFlagName = string.Format("pet_levelup_{0}", 10);
            counter.strProp = string.Format("{0}=", 10);
            ApplyCounter(counter);

            counter = new Counter();
            counter.strCountName = "pet_levelup";
            counter.strIgaFlagName = string.Format("pet_levelup_{0}", 15);
            counter.strProp = string.Format("{0}=", 15);
            ApplyCounter(counter);

            counter = new Counter();
            counter.strCountName = "pet_levelup";
            counter.strIgaFlagName = string.Format("pet_levelup_{0}over", 20);
            counter.strProp = string.Format("{0}>", 20);
            ApplyCounter(counter);

            counter = new Counter();
            counter.strCountName = "pet_evolution";
            counter.strIgaFlagName = string.Format("pet_evolution_{0}", 10);
            counter.strProp = string.Format("{0}=", 10);
            ApplyCounter(counter);

            counter = new Counter();
            counter.strCountName = "pet_evolution";
            counter.strIgaFlagName = string.Format("pet_evolution_{0}", 20);
            counter.strProp = string.Format("{0}=", 20);
            ApplyCounter(counter);

            counter = new Counter();
            counter.strCountName = "pet_evolution";
            counter.strIgaFlagName = string.Format("pet_evolution_{0}over", 30);
            counter.strProp = string.Format("{0}>", 30);
            ApplyCounter(counter);
        }
        // gain_pet_phase2 and gain_pet_phase3 get exact counts 1 to 3 only, with no open-ended
        // rule, so counts above 3 send nothing.
        for (int i = 0; i < 3; ++i)
        {
            Counter counter;
            counter = new Counter();
            counter.strCountName = "gain_pet_phase2";
            counter.strIgaFlagName = string.Format("gain_pet_phase2_{0}", i + 1);
            counter.strProp = string.Format("{0}=", i + 1);
            ApplyCounter(counter);

            counter = new Counter();
            counter.strCountName = "gain_pet_phase3";
            counter.strIgaFlagName = string.Format("gain_pet_phase3_{0}", i + 1);
            counter.strProp = string.Format("{0}=", i + 1);
            ApplyCounter(counter);
        }
    }

    /// <summary>
    /// Repeats the Init_Common pattern for stages 11 to 100: i starts at 10 and i + 1 is used, so
    /// the last name is play_stage100. That adds 90 × 5 = 450 Counter objects, and every Counting_*
    /// call scans all of them.
    /// </summary>
    public void Init_Retention_Stage()
    {
        for (int i = 10; i < 100; ++i)
        {
            ApplyCounter(new Counter() { strCountName = string.Format("play_stage{0}", i + 1), strIgaFlagName = string.Format("play_stage{0}_1", i + 1), strProp = "1=" });
            ApplyCounter(new Counter() { strCountName = string.Format("play_stage{0}", i + 1), strIgaFlagName = string.Format("play_stage{0}_2", i + 1), strProp = "2=" });
            ApplyCounter(new Counter() { strCountName = string.Format("play_stage{0}", i + 1), strIgaFlagName = string.Format("play_stage{0}_3", i + 1), strProp = "3=" });
            ApplyCounter(new Counter() { strCountName = string.Format("play_stage{0}", i + 1), strIgaFlagName = string.Format("play_stage{0}_4", i + 1), strProp = "4=" });
            ApplyCounter(new Counter() { strCountName = string.Format("play_stage{0}", i + 1), strIgaFlagName = string.Format("play_stage{0}_5over", i + 1), strProp = "5>" });
        }
    }

    /// <summary>
    /// Registers the upgrade_ ladders and the one-time skill_ element rules.
    /// </summary>
    public void Init_Retention_Buy()
    {

        // Exact counts 1 to 10 for each of the five upgrade_ names. Above 10, none of them
        // matches.
        for (int i = 0; i < 10; ++i)
        {
            ApplyCounter(new Counter() { strCountName = "upgrade_MP", strIgaFlagName = string.Format("upgrade_MP_{0}", i + 1), strProp = string.Format("{0}=", i + 1) });
            ApplyCounter(new Counter() { strCountName = "upgrade_move", strIgaFlagName = string.Format("upgrade_move_{0}", i + 1), strProp = string.Format("{0}=", i + 1) });
            ApplyCounter(new Counter() { strCountName = "upgrade_cooldown", strIgaFlagName = string.Format("upgrade_cooldown_{0}", i + 1), strProp = string.Format("{0}=", i + 1) });
            ApplyCounter(new Counter() { strCountName = "upgrade_gold", strIgaFlagName = string.Format("upgrade_gold_{0}", i + 1), strProp = string.Format("{0}=", i + 1) });
            ApplyCounter(new Counter() { strCountName = "upgrade_range", strIgaFlagName = string.Format("upgrade_range_{0}", i + 1), strProp = string.Format("{0}=", i + 1) });
        }

        // Each element and tier here is its own count name, identical to its flag string, with the
        // single rule "1=". A flag such as skill_fire_3 is sent only when that name's count is
        // exactly 1.
        for (int i = 0; i < 5; ++i)
        {
            ApplyCounter(new Counter() { strCountName = string.Format("skill_fire_{0}", i + 1), strIgaFlagName = string.Format("skill_fire_{0}", i + 1), strProp = "1=" });
            ApplyCounter(new Counter() { strCountName = string.Format("skill_ice_{0}", i + 1), strIgaFlagName = string.Format("skill_ice_{0}", i + 1), strProp = "1=" });
            ApplyCounter(new Counter() { strCountName = string.Format("skill_wind_{0}", i + 1), strIgaFlagName = string.Format("skill_wind_{0}", i + 1), strProp = "1=" });
            ApplyCounter(new Counter() { strCountName = string.Format("skill_elec_{0}", i + 1), strIgaFlagName = string.Format("skill_elec_{0}", i + 1), strProp = "1=" });
        }
    }

    /// <summary>
    /// Registers the largest set: ad_ and gacha_ ladders, then exact 1 and 2 plus 3-or-more rules
    /// for the coin_, petstone_, ruby_, skill_ and etc_ names, then package1 to package11.
    /// </summary>
    public void Init_Retention_AD()
    {
        // Exact counts 1 to 5 for six ad_ names and eight gacha_ names.
        for(int i = 0;i < 5; ++i)
        {
            Counter counter;
            counter = new Counter();
            counter.strCountName = "ad_stage_connect";
            counter.strIgaFlagName = string.Format("ad_stage_connect_{0}", i + 1);
            counter.strProp = string.Format("{0}=", i + 1);
            ApplyCounter(counter);

            counter = new Counter();
            counter.strCountName = "ad_goblin_once";
            counter.strIgaFlagName = string.Format("ad_goblin_once_{0}", i + 1);
            counter.strProp = string.Format("{0}=", i + 1);
            ApplyCounter(counter);

            counter = new Counter();
            counter.strCountName = "ad_golem_once";
            counter.strIgaFlagName = string.Format("ad_golem_once_{0}", i + 1);
            counter.strProp = string.Format("{0}=", i + 1);
            ApplyCounter(counter);

            counter = new Counter();
            counter.strCountName = "ad_worldboss_once";
            counter.strIgaFlagName = string.Format("ad_worldboss_once_{0}", i + 1);
            counter.strProp = string.Format("{0}=", i + 1);
            ApplyCounter(counter);

            counter = new Counter();
            counter.strCountName = "ad_gacha_dress";
            counter.strIgaFlagName = string.Format("ad_gacha_dress_{0}", i + 1);
            counter.strProp = string.Format("{0}=", i + 1);
            ApplyCounter(counter);

            counter = new Counter();
            counter.strCountName = "ad_gacha_weapon";
            counter.strIgaFlagName = string.Format("ad_gacha_weapon_{0}", i + 1);
            counter.strProp = string.Format("{0}=", i + 1);
            ApplyCounter(counter);

            counter = new Counter();
            counter.strCountName = "gacha_normal1_dress";
            counter.strIgaFlagName = string.Format("gacha_normal1_dress_{0}", i + 1);
            counter.strProp = string.Format("{0}=", i + 1);
            ApplyCounter(counter);

            counter = new Counter();
            counter.strCountName = "gacha_normal10_dress";
            counter.strIgaFlagName = string.Format("gacha_normal10_dress_{0}", i + 1);
            counter.strProp = string.Format("{0}=", i + 1);
            ApplyCounter(counter);

            counter = new Counter();
            counter.strCountName = "gacha_normal1_weapon";
            counter.strIgaFlagName = string.Format("gacha_normal1_weapon_{0}", i + 1);
            counter.strProp = string.Format("{0}=", i + 1);
            ApplyCounter(counter);

            counter = new Counter();
            counter.strCountName = "gacha_normal10_weapon";
            counter.strIgaFlagName = string.Format("gacha_normal10_weapon_{0}", i + 1);
            counter.strProp = string.Format("{0}=", i + 1);
            ApplyCounter(counter);


            // Count names must match exactly what callers pass to Counting, so the gacha_preminum
            // names are matched with this spelling.
            counter = new Counter();
            counter.strCountName = "gacha_preminum1_dress";
            counter.strIgaFlagName = string.Format("gacha_preminum1_dress_{0}", i + 1);
            counter.strProp = string.Format("{0}=", i + 1);
            ApplyCounter(counter);

            counter = new Counter();
            counter.strCountName = "gacha_preminum10_dress";
            counter.strIgaFlagName = string.Format("gacha_preminum10_dress_{0}", i + 1);
            counter.strProp = string.Format("{0}=", i + 1);
            ApplyCounter(counter);

            counter = new Counter();
            counter.strCountName = "gacha_preminum1_weapon";
            counter.strIgaFlagName = string.Format("gacha_preminum1_weapon_{0}", i + 1);
            counter.strProp = string.Format("{0}=", i + 1);
            ApplyCounter(counter);

            counter = new Counter();
            counter.strCountName = "gacha_preminum10_weapon";
            counter.strIgaFlagName = string.Format("gacha_preminum10_weapon_{0}", i + 1);
            counter.strProp = string.Format("{0}=", i + 1);
            ApplyCounter(counter);

        }

        // i < 2 gives exactly 10 and 20 for the eight gacha_ names. Their top rung, 30 or more, is
        // added in the block further down.
        for(int i = 0;i < 2;++i)
        {
            Counter counter;
            counter = new Counter();
            counter.strCountName = "gacha_normal1_dress";
            counter.strIgaFlagName = string.Format("gacha_normal1_dress_{0}", (i + 1) * 10);
            counter.strProp = string.Format("{0}=", (i + 1) * 10);
            ApplyCounter(counter);

            counter = new Counter();
            counter.strCountName = "gacha_normal10_dress";
            counter.strIgaFlagName = string.Format("gacha_normal10_dress_{0}", (i + 1) * 10);
            counter.strProp = string.Format("{0}=", (i + 1) * 10);
            ApplyCounter(counter);

            counter = new Counter();
            counter.strCountName = "gacha_normal1_weapon";
            counter.strIgaFlagName = string.Format("gacha_normal1_weapon_{0}", (i + 1) * 10);
            counter.strProp = string.Format("{0}=", (i + 1) * 10);
            ApplyCounter(counter);

            counter = new Counter();
            counter.strCountName = "gacha_normal10_weapon";
            counter.strIgaFlagName = string.Format("gacha_normal10_weapon_{0}", (i + 1) * 10);
            counter.strProp = string.Format("{0}=", (i + 1) * 10);
            ApplyCounter(counter);


            counter = new Counter();
            counter.strCountName = "gacha_preminum1_dress";
            counter.strIgaFlagName = string.Format("gacha_preminum1_dress_{0}", (i + 1) * 10);
            counter.strProp = string.Format("{0}=", (i + 1) * 10);
            ApplyCounter(counter);

            counter = new Counter();
            counter.strCountName = "gacha_preminum10_dress";
            counter.strIgaFlagName = string.Format("gacha_preminum10_dress_{0}", (i + 1) * 10);
            counter.strProp = string.Format("{0}=", (i + 1) * 10);
            ApplyCounter(counter);

            counter = new Counter();
            counter.strCountName = "gacha_preminum1_weapon";
            counter.strIgaFlagName = string.Format("gacha_preminum1_weapon_{0}", (i + 1) * 10);
            counter.strProp = string.Format("{0}=", (i + 1) * 10);
            ApplyCounter(counter);

            counter = new Counter();
            counter.strCountName = "gacha_preminum10_weapon";
            counter.strIgaFlagName = string.Format("gacha_preminum10_weapon_{0}", (i + 1) * 10);
            counter.strProp = string.Format("{0}=", (i + 1) * 10);
            ApplyCounter(counter);
        }
        // i < 3 gives exactly 10, 20 and 30 for the six ad_ names.
        for(int i = 0;i < 3; ++i)
        {
            Counter counter;
            counter = new Counter();
            counter.strCountName = "ad_stage_connect";
            counter.strIgaFlagName = string.Format("ad_stage_connect_{0}", (i + 1) * 10);
            counter.strProp = string.Format("{0}=", (i + 1) * 10);
            ApplyCounter(counter);

            counter = new Counter();
            counter.strCountName = "ad_goblin_once";
            counter.strIgaFlagName = string.Format("ad_goblin_once_{0}", (i + 1) * 10);
            counter.strProp = string.Format("{0}=", (i + 1) * 10);
            ApplyCounter(counter);

            counter = new Counter();
            counter.strCountName = "ad_golem_once";
            counter.strIgaFlagName = string.Format("ad_golem_once_{0}", (i + 1) * 10);
            counter.strProp = string.Format("{0}=", (i + 1) * 10);
            ApplyCounter(counter);

            counter = new Counter();
            counter.strCountName = "ad_worldboss_once";
            counter.strIgaFlagName = string.Format("ad_worldboss_once_{0}", (i + 1) * 10);
            counter.strProp = string.Format("{0}=", (i + 1) * 10);
            ApplyCounter(counter);

            counter = new Counter();
            counter.strCountName = "ad_gacha_dress";
            counter.strIgaFlagName = string.Format("ad_gacha_dress_{0}", (i + 1) * 10);
            counter.strProp = string.Format("{0}=", (i + 1) * 10);
            ApplyCounter(counter);

            counter = new Counter();
            counter.strCountName = "ad_gacha_weapon";
            counter.strIgaFlagName = string.Format("ad_gacha_weapon_{0}", (i + 1) * 10);
            counter.strProp = string.Format("{0}=", (i + 1) * 10);
            ApplyCounter(counter);
        }
        {
             // Top rungs: four ad_ names get 50 or more. The two ad_gacha_ names instead get
             // exactly 50, then 100 or more. The eight gacha_ names get 30 or more.
             Counter counter;
            counter = new Counter();
            counter.strCountName = "ad_stage_connect";
            counter.strIgaFlagName = string.Format("ad_stage_connect_{0}over", 50);
            counter.strProp = string.Format("{0}>", 50);
            ApplyCounter(counter);

            counter = new Counter();
            counter.strCountName = "ad_goblin_once";
            counter.strIgaFlagName = string.Format("ad_goblin_once_{0}over", 50);
            counter.strProp = string.Format("{0}>", 50);
            ApplyCounter(counter);

            counter = new Counter();
            counter.strCountName = "ad_golem_once";
            counter.strIgaFlagName = string.Format("ad_golem_once_{0}over", 50);
            counter.strProp = string.Format("{0}>", 50);
            ApplyCounter(counter);

            counter = new Counter();
            counter.strCountName = "ad_worldboss_once";
            counter.strIgaFlagName = string.Format("ad_worldboss_once_{0}over", 50);
            counter.strProp = string.Format("{0}>", 50);
            ApplyCounter(counter);

            // Unlike the rules just above, this one uses '=' and has no "over" suffix, so
            // ad_gacha_dress_50 matches only at exactly 50. Counts 51 to 99 match nothing until
            // the 100 rule.
            counter = new Counter();
            counter.strCountName = "ad_gacha_dress";
            counter.strIgaFlagName = string.Format("ad_gacha_dress_{0}", 50);
            counter.strProp = string.Format("{0}=", 50);
            ApplyCounter(counter);

            counter = new Counter();
            counter.strCountName = "ad_gacha_weapon";
            counter.strIgaFlagName = string.Format("ad_gacha_weapon_{0}", 50);
            counter.strProp = string.Format("{0}=", 50);
            ApplyCounter(counter);

            
            // 100 or more, sent on every count from 100 on.
            counter = new Counter();
            counter.strCountName = "ad_gacha_dress";
            counter.strIgaFlagName = string.Format("ad_gacha_dress_{0}over", 100);
            counter.strProp = string.Format("{0}>", 100);
            ApplyCounter(counter);

            counter = new Counter();
            counter.strCountName = "ad_gacha_weapon";
            counter.strIgaFlagName = string.Format("ad_gacha_weapon_{0}over", 100);
            counter.strProp = string.Format("{0}>", 100);
            ApplyCounter(counter);

            // 30 or more. With the exact 10 and 20 rules above, gacha counts 21 to 29 send
            // nothing.
            counter = new Counter();
            counter.strCountName = "gacha_normal1_dress";
            counter.strIgaFlagName = string.Format("gacha_normal1_dress_{0}over", 30);
            counter.strProp = string.Format("{0}>", 30);
            ApplyCounter(counter);

            counter = new Counter();
            counter.strCountName = "gacha_normal10_dress";
            counter.strIgaFlagName = string.Format("gacha_normal10_dress_{0}over", 30);
            counter.strProp = string.Format("{0}>", 30);
            ApplyCounter(counter);

            counter = new Counter();
            counter.strCountName = "gacha_normal1_weapon";
            counter.strIgaFlagName = string.Format("gacha_normal1_weapon_{0}over", 30);
            counter.strProp = string.Format("{0}>", 30);
            ApplyCounter(counter);

            counter = new Counter();
            counter.strCountName = "gacha_normal10_weapon";
            counter.strIgaFlagName = string.Format("gacha_normal10_weapon_{0}over", 30);
            counter.strProp = string.Format("{0}>", 30);
            ApplyCounter(counter);


            counter = new Counter();
            counter.strCountName = "gacha_preminum1_dress";
            counter.strIgaFlagName = string.Format("gacha_preminum1_dress_{0}over", 30);
            counter.strProp = string.Format("{0}>", 30);
            ApplyCounter(counter);

            counter = new Counter();
            counter.strCountName = "gacha_preminum10_dress";
            counter.strIgaFlagName = string.Format("gacha_preminum10_dress_{0}over", 30);
            counter.strProp = string.Format("{0}>", 30);
            ApplyCounter(counter);

            counter = new Counter();
            counter.strCountName = "gacha_preminum1_weapon";
            counter.strIgaFlagName = string.Format("gacha_preminum1_weapon_{0}over", 30);
            counter.strProp = string.Format("{0}>", 30);
            ApplyCounter(counter);

            counter = new Counter();
            counter.strCountName = "gacha_preminum10_weapon";
            counter.strIgaFlagName = string.Format("gacha_preminum10_weapon_{0}over", 30);
            counter.strProp = string.Format("{0}>", 30);
            ApplyCounter(counter);
        }

        // Exact counts 1 and 2 for each coin_, petstone_, ruby_, skill_<number> and etc_ name. The
        // 3-or-more rungs follow in the next block.
        for (int i = 0;i < 2; ++i)
        {
            Counter counter;
            counter = new Counter();
            // Count names here carry the bare number, e.g. coin_50000.
            counter.strCountName = "coin_50000";
            counter.strIgaFlagName = string.Format("coin_50000_{0}", i + 1);
            counter.strProp = string.Format("{0}=", i + 1);
            ApplyCounter(counter);

            counter = new Counter();
            counter.strCountName = "coin_150000";
            counter.strIgaFlagName = string.Format("coin_150000_{0}", i + 1);
            counter.strProp = string.Format("{0}=", i + 1);
            ApplyCounter(counter);

            counter = new Counter();
            counter.strCountName = "coin_300000";
            counter.strIgaFlagName = string.Format("coin_300000_{0}", i + 1);
            counter.strProp = string.Format("{0}=", i + 1);
            ApplyCounter(counter);

            counter = new Counter();
            counter.strCountName = "coin_900000";
            counter.strIgaFlagName = string.Format("coin_900000_{0}", i + 1);
            counter.strProp = string.Format("{0}=", i + 1);
            ApplyCounter(counter);

            counter = new Counter();
            counter.strCountName = "coin_1500000";
            counter.strIgaFlagName = string.Format("coin_1500000_{0}", i + 1);
            counter.strProp = string.Format("{0}=", i + 1);
            ApplyCounter(counter);

            counter = new Counter();
            counter.strCountName = "coin_3000000";
            counter.strIgaFlagName = string.Format("coin_3000000_{0}", i + 1);
            counter.strProp = string.Format("{0}=", i + 1);
            ApplyCounter(counter);

            counter = new Counter();
            counter.strCountName = "petstone_30";
            counter.strIgaFlagName = string.Format("petstone_30_{0}", i + 1);
            counter.strProp = string.Format("{0}=", i + 1);
            ApplyCounter(counter);

            counter = new Counter();
            counter.strCountName = "petstone_75";
            counter.strIgaFlagName = string.Format("petstone_75_{0}", i + 1);
            counter.strProp = string.Format("{0}=", i + 1);
            ApplyCounter(counter);

            counter = new Counter();
            counter.strCountName = "petstone_150";
            counter.strIgaFlagName = string.Format("petstone_150_{0}", i + 1);
            counter.strProp = string.Format("{0}=", i + 1);
            ApplyCounter(counter);

            counter = new Counter();
            counter.strCountName = "petstone_450";
            counter.strIgaFlagName = string.Format("petstone_450_{0}", i + 1);
            counter.strProp = string.Format("{0}=", i + 1);
            ApplyCounter(counter);

            counter = new Counter();
            counter.strCountName = "petstone_750";
            counter.strIgaFlagName = string.Format("petstone_750_{0}", i + 1);
            counter.strProp = string.Format("{0}=", i + 1);
            ApplyCounter(counter);

            counter = new Counter();
            counter.strCountName = "petstone_1500";
            counter.strIgaFlagName = string.Format("petstone_1500_{0}", i + 1);
            counter.strProp = string.Format("{0}=", i + 1);
            ApplyCounter(counter);


            counter = new Counter();
            counter.strCountName = "ruby_20";
            counter.strIgaFlagName = string.Format("ruby_20_{0}", i + 1);
            counter.strProp = string.Format("{0}=", i + 1);
            ApplyCounter(counter);

            counter = new Counter();
            counter.strCountName = "ruby_50";
            counter.strIgaFlagName = string.Format("ruby_50_{0}", i + 1);
            counter.strProp = string.Format("{0}=", i + 1);
            ApplyCounter(counter);

            counter = new Counter();
            counter.strCountName = "ruby_100";
            counter.strIgaFlagName = string.Format("ruby_100_{0}", i + 1);
            counter.strProp = string.Format("{0}=", i + 1);
            ApplyCounter(counter);

            counter = new Counter();
            counter.strCountName = "ruby_300";
            counter.strIgaFlagName = string.Format("ruby_300_{0}", i + 1);
            counter.strProp = string.Format("{0}=", i + 1);
            ApplyCounter(counter);

            counter = new Counter();
            counter.strCountName = "ruby_500";
            counter.strIgaFlagName = string.Format("ruby_500_{0}", i + 1);
            counter.strProp = string.Format("{0}=", i + 1);
            ApplyCounter(counter);

            counter = new Counter();
            counter.strCountName = "ruby_1000";
            counter.strIgaFlagName = string.Format("ruby_1000_{0}", i + 1);
            counter.strProp = string.Format("{0}=", i + 1);
            ApplyCounter(counter);


            // These skill_<number> names are separate from the skill_fire_-style names registered
            // by Init_Retention_Buy, and each keeps its own count.
            counter = new Counter();
            counter.strCountName = "skill_10";
            counter.strIgaFlagName = string.Format("skill_10_{0}", i + 1);
            counter.strProp = string.Format("{0}=", i + 1);
            ApplyCounter(counter);

            counter = new Counter();
            counter.strCountName = "skill_25";
            counter.strIgaFlagName = string.Format("skill_25_{0}", i + 1);
            counter.strProp = string.Format("{0}=", i + 1);
            ApplyCounter(counter);

            counter = new Counter();
            counter.strCountName = "skill_50";
            counter.strIgaFlagName = string.Format("skill_50_{0}", i + 1);
            counter.strProp = string.Format("{0}=", i + 1);
            ApplyCounter(counter);

            counter = new Counter();
            counter.strCountName = "skill_150";
            counter.strIgaFlagName = string.Format("skill_150_{0}", i + 1);
            counter.strProp = string.Format("{0}=", i + 1);
            ApplyCounter(counter);

            counter = new Counter();
            counter.strCountName = "skill_250";
            counter.strIgaFlagName = string.Format("skill_250_{0}", i + 1);
            counter.strProp = string.Format("{0}=", i + 1);
            ApplyCounter(counter);

            counter = new Counter();
            counter.strCountName = "etc_stat_initialize";
            counter.strIgaFlagName = string.Format("etc_stat_initialize_{0}", i + 1);
            counter.strProp = string.Format("{0}=", i + 1);
            ApplyCounter(counter);

            counter = new Counter();
            counter.strCountName = "etc_change_nicname";
            counter.strIgaFlagName = string.Format("etc_change_nicname_{0}", i + 1);
            counter.strProp = string.Format("{0}=", i + 1);
            ApplyCounter(counter);

            counter = new Counter();
            counter.strCountName = "etc_lobby_double_gold1";
            counter.strIgaFlagName = string.Format("etc_lobby_double_gold1_{0}", i + 1);
            counter.strProp = string.Format("{0}=", i + 1);
            ApplyCounter(counter);

            counter = new Counter();
            counter.strCountName = "etc_lobby_double_gold3";
            counter.strIgaFlagName = string.Format("etc_lobby_double_gold3_{0}", i + 1);
            counter.strProp = string.Format("{0}=", i + 1);
            ApplyCounter(counter);

            counter = new Counter();
            counter.strCountName = "etc_lobby_double_gold7";
            counter.strIgaFlagName = string.Format("etc_lobby_double_gold7_{0}", i + 1);
            counter.strProp = string.Format("{0}=", i + 1);
            ApplyCounter(counter);

            counter = new Counter();
            counter.strCountName = "etc_lobby_double_gold14";
            counter.strIgaFlagName = string.Format("etc_lobby_double_gold14_{0}", i + 1);
            counter.strProp = string.Format("{0}=", i + 1);
            ApplyCounter(counter);

            counter = new Counter();
            counter.strCountName = "etc_lobby_double_gold30";
            counter.strIgaFlagName = string.Format("etc_lobby_double_gold30_{0}", i + 1);
            counter.strProp = string.Format("{0}=", i + 1);
            ApplyCounter(counter);
        }

        {
            // Adds 3 or more to every name from the loop above, completing the ladder of exactly
            // 1, exactly 2, then 3 or more.
            Counter counter;
            counter = new Counter();
            counter.strCountName = "coin_50000";
            // This flag is written with digit-grouping commas (coin_50,000_3over), while the
            // exact-count flags above use coin_50000_1. Whatever strIgaFlagName holds is sent
            // unchanged.
            counter.strIgaFlagName = string.Format("coin_50,000_{0}over", 3);
            counter.strProp = string.Format("{0}>", 3);
            ApplyCounter(counter);

            counter = new Counter();
            counter.strCountName = "coin_150000";
            counter.strIgaFlagName = string.Format("coin_150,000_{0}over", 3);
            counter.strProp = string.Format("{0}>", 3);
            ApplyCounter(counter);

            counter = new Counter();
            counter.strCountName = "coin_300000";
            counter.strIgaFlagName = string.Format("coin_300,000_{0}over", 3);
            counter.strProp = string.Format("{0}>", 3);
            ApplyCounter(counter);

            counter = new Counter();
            counter.strCountName = "coin_900000";
            counter.strIgaFlagName = string.Format("coin_900,000_{0}over", 3);
            counter.strProp = string.Format("{0}>", 3);
            ApplyCounter(counter);

            counter = new Counter();
            counter.strCountName = "coin_1500000";
            counter.strIgaFlagName = string.Format("coin_1,500,000_{0}over", 3);
            counter.strProp = string.Format("{0}>", 3);
            ApplyCounter(counter);

            counter = new Counter();
            counter.strCountName = "coin_3000000";
            counter.strIgaFlagName = string.Format("coin_3,000,000_{0}over", 3);
            counter.strProp = string.Format("{0}>", 3);
            ApplyCounter(counter);

            
            
            // The petstone_ flags keep the bare number, e.g. petstone_30_3over.
            counter = new Counter();
            counter.strCountName = "petstone_30";
            counter.strIgaFlagName = string.Format("petstone_30_{0}over", 3);
            counter.strProp = string.Format("{0}>", 3);
            ApplyCounter(counter);

            counter = new Counter();
            counter.strCountName = "petstone_75";
            counter.strIgaFlagName = string.Format("petstone_75_{0}over", 3);
            counter.strProp = string.Format("{0}>", 3);
            ApplyCounter(counter);

            counter = new Counter();
            counter.strCountName = "petstone_150";
            counter.strIgaFlagName = string.Format("petstone_150_{0}over", 3);
            counter.strProp = string.Format("{0}>", 3);
            ApplyCounter(counter);

            counter = new Counter();
            counter.strCountName = "petstone_450";
            counter.strIgaFlagName = string.Format("petstone_450_{0}over", 3);
            counter.strProp = string.Format("{0}>", 3);
            ApplyCounter(counter);

            counter = new Counter();
            counter.strCountName = "petstone_750";
            counter.strIgaFlagName = string.Format("petstone_750_{0}over", 3);
            counter.strProp = string.Format("{0}>", 3);
            ApplyCounter(counter);

            counter = new Counter();
            counter.strCountName = "petstone_1500";
            counter.strIgaFlagName = string.Format("petstone_1500_{0}over", 3);
            counter.strProp = string.Format("{0}>", 3);
            ApplyCounter(counter);


            
            counter = new Counter();
            counter.strCountName = "ruby_20";
            counter.strIgaFlagName = string.Format("ruby_20_{0}over", 3);
            counter.strProp = string.Format("{0}>", 3);
            ApplyCounter(counter);

            counter = new Counter();
            counter.strCountName = "ruby_50";
            counter.strIgaFlagName = string.Format("ruby_50_{0}over", 3);
            counter.strProp = string.Format("{0}>", 3);
            ApplyCounter(counter);

            counter = new Counter();
            counter.strCountName = "ruby_100";
            counter.strIgaFlagName = string.Format("ruby_100_{0}over", 3);
            counter.strProp = string.Format("{0}>", 3);
            ApplyCounter(counter);

            counter = new Counter();
            counter.strCountName = "ruby_300";
            counter.strIgaFlagName = string.Format("ruby_300_{0}over", 3);
            counter.strProp = string.Format("{0}>", 3);
            ApplyCounter(counter);

            counter = new Counter();
            counter.strCountName = "ruby_500";
            counter.strIgaFlagName = string.Format("ruby_500_{0}over", 3);
            counter.strProp = string.Format("{0}>", 3);
            ApplyCounter(counter);

            counter = new Counter();
            counter.strCountName = "ruby_1000";
            counter.strIgaFlagName = string.Format("ruby_1000_{0}over", 3);
            counter.strProp = string.Format("{0}>", 3);
            ApplyCounter(counter);
            
            
            counter = new Counter();
            counter.strCountName = "skill_10";
            counter.strIgaFlagName = string.Format("skill_10_{0}over", 3);
            counter.strProp = string.Format("{0}>", 3);
            ApplyCounter(counter);

            counter = new Counter();
            counter.strCountName = "skill_25";
            counter.strIgaFlagName = string.Format("skill_25_{0}over", 3);
            counter.strProp = string.Format("{0}>", 3);
            ApplyCounter(counter);

            counter = new Counter();
            counter.strCountName = "skill_50";
            counter.strIgaFlagName = string.Format("skill_50_{0}over", 3);
            counter.strProp = string.Format("{0}>", 3);
            ApplyCounter(counter);

            counter = new Counter();
            counter.strCountName = "skill_150";
            counter.strIgaFlagName = string.Format("skill_150_{0}over", 3);
            counter.strProp = string.Format("{0}>", 3);
            ApplyCounter(counter);

            counter = new Counter();
            counter.strCountName = "skill_250";
            counter.strIgaFlagName = string.Format("skill_250_{0}over", 3);
            counter.strProp = string.Format("{0}>", 3);
            ApplyCounter(counter);

            counter = new Counter();
            counter.strCountName = "etc_stat_initialize";
            counter.strIgaFlagName = string.Format("etc_stat_initialize_{0}over", 3);
            counter.strProp = string.Format("{0}>", 3);
            ApplyCounter(counter);

            counter = new Counter();
            counter.strCountName = "etc_change_nicname";
            counter.strIgaFlagName = string.Format("etc_change_nicname_{0}over", 3);
            counter.strProp = string.Format("{0}>", 3);
            ApplyCounter(counter);

            counter = new Counter();
            counter.strCountName = "etc_lobby_double_gold1";
            counter.strIgaFlagName = string.Format("etc_lobby_double_gold1_{0}over", 3);
            counter.strProp = string.Format("{0}>", 3);
            ApplyCounter(counter);

            counter = new Counter();
            counter.strCountName = "etc_lobby_double_gold3";
            counter.strIgaFlagName = string.Format("etc_lobby_double_gold3_{0}over", 3);
            counter.strProp = string.Format("{0}>", 3);
            ApplyCounter(counter);

            counter = new Counter();
            counter.strCountName = "etc_lobby_double_gold7";
            counter.strIgaFlagName = string.Format("etc_lobby_double_gold7_{0}over", 3);
            counter.strProp = string.Format("{0}>", 3);
            ApplyCounter(counter);

            counter = new Counter();
            counter.strCountName = "etc_lobby_double_gold14";
            counter.strIgaFlagName = string.Format("etc_lobby_double_gold14_{0}over", 3);
            counter.strProp = string.Format("{0}>", 3);
            ApplyCounter(counter);

            counter = new Counter();
            counter.strCountName = "etc_lobby_double_gold30";
            counter.strIgaFlagName = string.Format("etc_lobby_double_gold30_{0}over", 3);
            counter.strProp = string.Format("{0}>", 3);
            ApplyCounter(counter);
        }

        // Each of package1 to package11 gets exactly 1, exactly 2, then 3 or more. Only the name
        // varies with i; the thresholds are constants.
        for (int i = 0; i < 11; ++i)
        {
            Counter counter;
            counter = new Counter();
            counter.strCountName = string.Format("package{0}", i + 1);
            counter.strIgaFlagName = string.Format("package{0}_1", i + 1);
            counter.strProp = string.Format("{0}=", 1);
            ApplyCounter(counter);

            counter = new Counter();
            counter.strCountName = string.Format("package{0}", i + 1);
            counter.strIgaFlagName = string.Format("package{0}_2", i + 1);
            counter.strProp = string.Format("{0}=", 2);
            ApplyCounter(counter);

            counter = new Counter();
            counter.strCountName = string.Format("package{0}", i + 1);
            // Suffix "3over" with "3>": every count of that package from 3 on sends this flag.
            counter.strIgaFlagName = string.Format("package{0}_3over", i + 1);
            counter.strProp = string.Format("{0}>", 3);
            ApplyCounter(counter);
        }
    }

    /// <summary>
    /// Registers one rule. It builds the rule's comparison if there is none, adds the rule to
    /// liCounter unless that same instance is already there, and makes sure its count name has a
    /// dicCount entry. An existing count is left alone, so calling this after Load does not reset
    /// loaded values.
    /// </summary>
    public void ApplyCounter(Counter _counter)
    {
        if(_counter != null)
        {
            // Runs only when the Counter has no comparison yet. Counters set through the strProp
            // setter normally have one already. If strProp ends in a character other than '=', '>'
            // or '<', this repeats the parse and the comparison stays null.
            if(_counter.GetProp() == null)
            {
                Func<int, bool> propComp = null;

                // Same parsing and same exceptions as Counter.Parse: everything before the last
                // character must be an int.
                int countCheck = int.Parse(_counter.strProp.Substring(0, _counter.strProp.Length - 1));

                // The last character selects the comparison exactly as in Counter.Parse, and '>'
                // and '<' are inclusive here too.
                switch (_counter.strProp[_counter.strProp.Length - 1])
                {
                    case '=':
                        propComp = (count) =>
                        {
                            return count == countCheck;
                        };
                        break;

                    case '>':
                        propComp = (count) =>
                        {
                            return count >= countCheck;
                        };
                        break;

                    case '<':
                        propComp = (count) =>
                        {
                            return count <= countCheck;
                        };
                        break;
                }

                // Installs the result even when it is null, which leaves such a rule inactive in
                // every Counting_* method.
                _counter.SetProp(propComp);
            }
        }

        // IndexOf compares by reference, since Counter does not override Equals. A second call
        // with the same instance is ignored. Calling an Init_* method twice adds a fresh copy of
        // each rule, and each matching copy is sent separately.
        if (liCounter.IndexOf(_counter) < 0)
        {
            liCounter.Add(_counter);
        }

        // ContainsKey keeps any count already present, whether it came from Load, from Counting or
        // from an earlier rule with the same name.
        if (!dicCount.ContainsKey(_counter.strCountName))
        {
            dicCount.Add(_counter.strCountName, 0);
        }
    }

    /// <summary>
    /// Only raises the count and sends nothing. Callers call this before a Counting_* reporting
    /// method so the rules see the new value. A name with no rule is still counted, starting at 1,
    /// and is written by Save.
    /// </summary>
    public void Counting(string _name)
    {
        if (!dicCount.ContainsKey(_name))
        {
            dicCount.Add(_name, 1);
        }
        else
        {
            // Unchecked int increment, C#'s default, so past int.MaxValue the count wraps to a
            // negative number.
            dicCount[_name]++;
        }
    }

    /// <summary>
    /// Sends every rule for _name whose comparison holds at the current count, without changing the
    /// count. Example: after the third Counting("play_stage1"), only the "3=" rule holds, so
    /// play_stage1_3 is sent once. After the sixth, only play_stage1_5over holds.
    /// </summary>
    public void Counting_FirstExp(string _name)
    {
        // The conditions run left to right and stop at the first false one, so dicCount[_name] is
        // read only for rules named _name. ApplyCounter guarantees those names exist in dicCount,
        // so a name with no rule gives an empty list rather than KeyNotFoundException. ToList
        // finishes the scan before any flag is sent.
        var list = liCounter.Where(counter => counter != null && counter.GetProp() != null && counter.strCountName.Equals(_name) && counter.GetProp()(dicCount[_name])).ToList();

        // Flags go out in registration order; one call can send none, one or several.
        foreach(var counter in list)
        {
            IgaworksManager.Instance.FirstTimeExperience(counter.strIgaFlagName);
        }
    }

    /// <summary>
    /// Same matching as Counting_FirstExp, but matches are sent through
    /// IgaworksManager.Instance.Retention. It scans every registered rule, not only those added by
    /// the Init_Retention_* methods.
    /// </summary>
    public void Counting_Retention(string _name)
    {
        var list = liCounter.Where(counter => counter != null && counter.GetProp() != null && counter.strCountName.Equals(_name) && counter.GetProp()(dicCount[_name])).ToList();

        foreach (var counter in list)
        {
            IgaworksManager.Instance.Retention(counter.strIgaFlagName);
        }
    }

    /// <summary>
    /// Same matching again, with matches sent through IgaworksManager.Instance.Buy. The choice of
    /// reporting method decides where the flags go; the rules themselves do not.
    /// </summary>
    public void Counting_Buy(string _name)
    {
        var list = liCounter.Where(counter => counter != null && counter.GetProp() != null && counter.strCountName.Equals(_name) && counter.GetProp()(dicCount[_name])).ToList();

        foreach (var counter in list)
        {
            IgaworksManager.Instance.Buy(counter.strIgaFlagName);
        }
    }
}
