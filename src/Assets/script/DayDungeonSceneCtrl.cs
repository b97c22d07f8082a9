/*
 * Runs one timed daily-dungeon stage in one of two modes: gold, where many goblins are hunted and
 * the reward follows the kill count, or loon, where one golem is fought and the reward follows the
 * damage dealt to it. Start resets the per-stage counters in AppData, creates the player and sets
 * the background, then InitAfterPlayerCreate binds the skill buttons and starts a per-frame HUD
 * loop and a countdown. The countdown fills the object pools, activates the mobs after a delay and
 * then starts the dungeon timer. The stage ends through Result: with 0 when the HUD loop sees the
 * player's HP reach zero, or with 1 when the timer runs out and HP is still above zero.
 * AppData.nCurrentSkillPreset is shared state that selects which cooldown child, skill list and
 * slot names are used.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using UnityEngine.UI;
using System;
using CodeStage.AntiCheat.ObscuredTypes;
using UnityEngine.Events;

public class DayDungeonSceneCtrl : MonoBehaviour {

	/// <summary>
	/// Pool size for monsters. Create_GoldGBL replaces it with the number of wave-0 positions, and
	/// Create_Loon sets it to 1.
	/// </summary>
	public int nMaxMonsterCount = 20;
	/// <summary>
	/// Gold goblins killed this run. The HUD and ResultGoldMode both pay it at 100 coins per kill,
	/// so 7 kills show and pay 700.
	/// </summary>
	public int nGoldKillCount = 0;

	/// <summary>
	/// Seconds left in the stage. DungeonTimer lowers it by frame time and ends the stage once it
	/// reaches zero.
	/// </summary>
	public float fCurrentTimer = 60f;
	public float fMaxTimer = 60.0f;
	/// <summary>
	/// Golem damage read in ResultLoonMode; it picks the loon reward tier.
	/// </summary>
	public float fLoonDMCheck = 0.0f;
	
	public Text txtCoin;
	public Text txtHP;
	public Text txtRoon;
	public Text txtTimer;
	public Text txtTotalDMG;
	public Text txtCurrDMG;
	public Text txtBullet;
	public GameObject objHPGage;
	public GameObject objMPGage;
	public Sprite noneSelected;
	/// <summary>
	/// Countdown digit sprites. CountDown reads indexes 2, 1 and 0 in that order, so at least three
	/// are needed.
	/// </summary>
	public Sprite[] sprCnt;
	public Image imgHit;
	public Image imgDie;
	public Image imgCnt;
	/// <summary>
	/// Background sprites: index 0 is used in gold mode and index 1 in loon mode.
	/// </summary>
	public Sprite[] sprBG;
	public GameObject Player;
	public GameObject CautionPopup;
    public Image[] imgSlots;
    public Image imgBulletGage;

	/// <summary>
	/// Filled by Create_GoldGBL or Create_Loon. The coin pool is sized to the monster count.
	/// </summary>
	public ObjectPool Monsters = new ObjectPool();
	public ObjectPool Coins = new ObjectPool();
	public ObjectPool Statics = new ObjectPool();


	/// <summary>
	/// Handles of running overlay coroutines, kept null while idle. This lets AreYouOk start only
	/// once and lets it stop a running hit flash, since both tween imgHit.
	/// </summary>
	Coroutine procHit = null;
	Coroutine procDie = null;
	Coroutine procEmergency = null;
	
    /// <summary>
    /// Indexes 0 to 2 fire preset skills and index 3 fires blink. Each button's parent holds a
    /// "Cool" and a "Cool (1)" cooldown child, one for each preset.
    /// </summary>
    public Button[] skillbuttons;
    public GameObject Slot_swap;
    public GameObject Check_Reload;
    public GameObject ComboView;
    /// <summary>
    /// Read only by ResultGoldMode as the no-skill condition; this class never sets it to false.
    /// </summary>
    public bool bDontSkill = true;

    void Start()
	{	
		// 던전 들어갔을때 bgm 변경
		SoundManager.Instance.Stop("bgm_lobi_01");
		SoundManager.Instance.Stop("bgm_stage_choice_01");
		SoundManager.Instance.Play("bgm_stage_01");

		CautionPopup.SetActive(false);
		ServerlessManager.Instance.CautionPopup = CautionPopup;
		
		// The banner is shown only when ads are not removed, no banner is already showing, and the
		// tutorial is not running.
		if(!AppData.bDelAD && !AdMobManager.Instance.IsShowBanner() && !AppData.bTutorial)
		{
			AdMobManager.Instance.ShowBanner();
		}

        AppData.nGoldInStage = 0;
        AppData.nLoonInStage = 0;
        AppData.nComboInStage = -1;
        AppData.prevHitTime = DateTime.MinValue;
        AppData.currHitTime = GameTime.Now;
		nGoldKillCount = 0;

		// The player is built from the name of the equipped cloth item, with auto play off, then
		// initialised and placed at the origin.
		Player = AppData.CreatePlayer(AppData.GetItemData(AppData.nCloth).strName, false);
		Player.GetComponent<PlayerCtrl>().bAuto = false;
        Player.GetComponent<PlayerCtrl>().Init();
		Player.transform.position = Vector3.zero;

		if(AppData.eMainMode == AppData.MAIN_MODE.Main_DayDungeon_loon)
			ArchiveDatas.dicArchiveParams["enterloon"]++;

		GameObject goBg = GameObject.Find("BG");
		if(AppData.eMainMode == AppData.MAIN_MODE.Main_DayDungeon_gold)
		{
			CustomFlagUser.Instance.Counting("play_goblin");
			CustomFlagUser.Instance.Counting_Retention("play_goblin");

			goBg.GetComponent<SpriteRenderer>().sprite = sprBG[0];
		}else if(AppData.eMainMode == AppData.MAIN_MODE.Main_DayDungeon_loon)
		{
			CustomFlagUser.Instance.Counting("play_golem");
			CustomFlagUser.Instance.Counting_Retention("play_golem");

			goBg.GetComponent<SpriteRenderer>().sprite = sprBG[1];
		}
			
		
		// Called last so that Player is already set when the HUD coroutine starts reading it.
		InitAfterPlayerCreate();
	}

	/// <summary>
	/// Each call adds another listener to every button, so it is meant to run once per scene.
	/// </summary>
	public void InitAfterPlayerCreate()
	{
		StartCoroutine(RefleshPlayerInfo());
		GameObject.Find("LoadEffect").GetComponent<ToMainLoadingEffect>().Fire();

        RefleshSkillSlot();
		
		// Each lambda captures a fixed index. Button i fires slot i under whichever preset is
		// current at click time.
		skillbuttons[0].onClick.AddListener(() =>
		{
			CoolDown(0);
		});
		skillbuttons[1].onClick.AddListener(() =>
		{
			CoolDown(1);
		});
		skillbuttons[2].onClick.AddListener(() =>
		{
            CoolDown(2);
        });
        skillbuttons[3].onClick.AddListener(() =>
        {
            OnBlinkCoolTimer();
        });
        StartCoroutine(CountDown());
    }

    public void RefleshSkillSlot()
    {
        // Preset 0 uses slot names 1 to 3, and any other preset uses slot names 4 to 6.
        string[] skillname = new string[3] { string.Empty, string.Empty, string.Empty };
        if (AppData.nCurrentSkillPreset == 0)
        {
            skillname[0] = AppData.strSkillSlot1;
            skillname[1] = AppData.strSkillSlot2;
            skillname[2] = AppData.strSkillSlot3;
        }
        else
        {
            skillname[0] = AppData.strSkillSlot4;
            skillname[1] = AppData.strSkillSlot5;
            skillname[2] = AppData.strSkillSlot6;
        }

        List<Sprite> spr = new List<Sprite>(SkillStates.Instance.skillicons);

        // A sprite matches when the lowercased skill name occurs inside its name after the first
        // character. For example, "Fireball" matches "icon_fireball" at index 5. A name that
        // starts with the skill name gives index 0 and does not match. Find returns the first
        // matching icon, and slots with no match show noneSelected.
        Sprite vFind1 = spr.Find(idx => idx.name.IndexOf(skillname[0].ToString().ToLower()) > 0);
        Sprite vFind2 = spr.Find(idx => idx.name.IndexOf(skillname[1].ToString().ToLower()) > 0);
        Sprite vFind3 = spr.Find(idx => idx.name.IndexOf(skillname[2].ToString().ToLower()) > 0);
        imgSlots[0].overrideSprite = vFind1 != null ? vFind1 : noneSelected;
        imgSlots[1].overrideSprite = vFind2 != null ? vFind2 : noneSelected;
        imgSlots[2].overrideSprite = vFind3 != null ? vFind3 : noneSelected;
    }

	/// <summary>
	/// The cooldown child depends on the preset. The skill fires only when the player reports it
	/// firable and that child is RECHARGED; otherwise only the cooldown sound plays.
	/// </summary>
	public void CoolDown(int _idx)
	{
        GameObject go = null;
        if (AppData.nCurrentSkillPreset == 0)
        {
            go = skillbuttons[_idx].transform.parent.transform.Find("Cool").gameObject;
        }
        else 
        {
            go = skillbuttons[_idx].transform.parent.transform.Find("Cool (1)").gameObject;
        }
        
		if(Player.GetComponent<PlayerCtrl>().IsFirable(_idx, AppData.nCurrentSkillPreset) &&
            go.GetComponent<SkillCooltime>().nState == (int)SkillCooltime.SKILL_STATE.RECHARGED )
		{
			float fCol = 0.0f;
            if (AppData.nCurrentSkillPreset == 0)
            {
                // The cooldown length comes from Skills for preset 0 and from Skills_slot2 for any
                // other preset.
                fCol = Player.GetComponent<PlayerCtrl>().Skills[_idx].fCoolTime;
            }
            else
            {
                fCol = Player.GetComponent<PlayerCtrl>().Skills_slot2[_idx].fCoolTime;
            }
			
            // The cooldown is started before the skill fires, in the same call.
            go.GetComponent<SkillCooltime>().CoolDown((float)fCol);
			Player.GetComponent<PlayerCtrl>().SkillFire(_idx, AppData.nCurrentSkillPreset);

		}else{
			SoundManager.Instance.Play("sfx_stage_cooltime_01");
		}
	}

    public void SwapSlot()
    {
        // Swapping is allowed only when the swap cooldown has recharged. It toggles the preset
        // between 0 and 1 and switches on the cooldown children that belong to the new preset.
        if (Slot_swap.GetComponent<SkillSwapCooltime>().nState == (int)SkillSwapCooltime.SKILL_STATE.RECHARGED)
        {
            if (AppData.nCurrentSkillPreset == 0)
            {
                AppData.nCurrentSkillPreset = 1;
                for (int i = 0; i < 3; i++)
                {
                    GameObject go = skillbuttons[i].transform.parent.transform.Find("Cool").gameObject;
                    GameObject go2 = skillbuttons[i].transform.parent.transform.Find("Cool (1)").gameObject;
                    go.GetComponent<SkillCooltime>().Off();
                    go2.GetComponent<SkillCooltime>().On();
                }
            }
            else
            {
                AppData.nCurrentSkillPreset = 0;
                for (int i = 0; i < 3; i++)
                {
                    GameObject go = skillbuttons[i].transform.parent.transform.Find("Cool").gameObject;
                    GameObject go2 = skillbuttons[i].transform.parent.transform.Find("Cool (1)").gameObject;
                    go.GetComponent<SkillCooltime>().On();
                    go2.GetComponent<SkillCooltime>().Off();
                }
            }

            RefleshSkillSlot();
            // The label is one-based, so preset 1 shows "slot2". The 0.5 s swap cooldown starts
            // after the icons are refreshed.
            Slot_swap.GetComponentInChildren<Text>().text = string.Format("slot{0}", AppData.nCurrentSkillPreset + 1);
            Slot_swap.GetComponent<SkillSwapCooltime>().CoolDown(0.5f);
        }
    }

	IEnumerator RefleshPlayerInfo()
	{
		// Runs every frame until the first time HP is found at zero or below. The break then ends
		// the HUD updates for good.
		while(true)
		{
			if(Player != null)
			{
				PlayerCtrl pc = Player.GetComponent<PlayerCtrl>();
				PlayerCtrl.PlayerInfo pi = Player.GetComponent<PlayerCtrl>().info;

				if(AppData.eMainMode == AppData.MAIN_MODE.Main_DayDungeon_gold){
					txtCoin.gameObject.SetActive(true);
					txtRoon.gameObject.SetActive(false);
					txtTotalDMG.gameObject.SetActive(false);
					txtCurrDMG.gameObject.SetActive(false);
					// Uses the same formula as ResultGoldMode: kills times 100.
					txtCoin.text = string.Format("{0}", nGoldKillCount * 100);

				}else if(AppData.eMainMode == AppData.MAIN_MODE.Main_DayDungeon_loon){
					// Takes the first object tagged Enemy. Damage is shown only if that object has
					// a LoonGolemCtrl; otherwise it shows 0.
					GameObject goLoon = GameObject.FindGameObjectWithTag("Enemy");
					float fCurrDmg = 0.0f;
					if(goLoon && goLoon.GetComponent<LoonGolemCtrl>())
					{
						fCurrDmg = goLoon.GetComponent<LoonGolemCtrl>().fYourDmg;
					}

					txtCoin.gameObject.SetActive(false);
					txtRoon.gameObject.SetActive(true);
					txtTotalDMG.gameObject.SetActive(true);
					txtCurrDMG.gameObject.SetActive(true);
					txtRoon.text = string.Format("{0}", AppData.nLoonInStage);
					txtTotalDMG.text = string.Format("{0} : {1:0}", LocalizedDiscription.GetDiscript("disc_AccDamage"), AppData.fDamageToLoonGolem);
					txtCurrDMG.text = string.Format("{0} : {1:0}", LocalizedDiscription.GetDiscript("disc_CurrDamage"), fCurrDmg);
				}

                // Remaining shots are the maximum minus the used count. With a maximum of 10 and 3
                // used, the text reads "7/10" and the gauge fills to 0.7.
                int currBullet = AppData.nMaxBasicAttackCount - AppData.nCurrentBasicAttackCount;
                txtBullet.text = string.Format("{0}/{1}", currBullet, AppData.nMaxBasicAttackCount);
                imgBulletGage.fillAmount = (float)currBullet / (float)AppData.nMaxBasicAttackCount;
                
                Check_Reload.SetActive(pc.IsReload_AllBullet() );

                GameObject goH = objHPGage.transform.Find("H").gameObject;
				Vector2 rect = goH.transform.localScale;

				// The HP bar is drawn as an x scale. For example, 30 of 120 HP gives 0.25.
				rect.x = (float)pi.fHP / (float)pi.fMaxHP;


				txtHP.text = string.Format("{0:N0}/{1:N0}", pi.fHP, pi.fMaxHP);
				goH.transform.localScale = rect;


				// At or below 30% the heartbeat coroutine starts once. The second branch runs only
				// while that coroutine is active and HP has reached zero: it stops the sound and
				// clears the red overlay.
				if(rect.x <= 0.3f && procEmergency == null)
				{
					if(procHit != null)
						StopCoroutine(procHit);

					procEmergency = StartCoroutine(AreYouOk());
				}else if(rect.x <= 0f && procEmergency != null){
					StopCoroutine(procEmergency);
					SoundManager.Instance.Loop("sfx_character_heartbeat_01",false);
					SoundManager.Instance.Stop("sfx_character_heartbeat_01");
					imgHit.GetComponent<UITweenColor>().enabled = false;
					imgHit.color = new Color(1f, 0f, 0f, 0f);
					procEmergency = null;
				}


				// Child i of the MP gauge is shown when i is below nMP; the gauge needs at least
				// nMaxMP children. With nMP 2 of 4, the first two are shown.
				for(int i=0; i<pi.nMaxMP; i++)
				{
					if(i < pi.nMP)
						objMPGage.transform.GetChild(i).gameObject.SetActive(true);
					else if(i >= pi.nMP)
						objMPGage.transform.GetChild(i).gameObject.SetActive(false);
				}
			

				// bClearProc makes Result(0) run only once, even if HP stays at zero.
				if(AppData.bClearProc == false && Player.GetComponent<PlayerCtrl>().info.fHP <= 0.0f )
				{
					AppData.bClearProc = true;
					Result(0);
					break;
				}

				
			}
			yield return null;
		}
	}

	
	/// <summary>
	/// Only 1 counts as a clear; any other value is a fail. A fail in gold mode raises the
	/// goblin-death counter. A clear fills reward slot 0 with the mode's reward.
	/// </summary>
	void Result(int _ret)
	{
		// fail
		if(_ret != 1){
			if(AppData.eMainMode == AppData.MAIN_MODE.Main_DayDungeon_gold)
				ArchiveDatas.dicArchiveParams["deathfromgoldgoblin"]++;
		}else{
			if(AppData.eMainMode == AppData.MAIN_MODE.Main_DayDungeon_gold){
				ResultGoldMode();
			}else if(AppData.eMainMode == AppData.MAIN_MODE.Main_DayDungeon_loon){
				ResultLoonMode();
			}
		}
		
		
		if(_ret == 1){
				
			SoundManager.Instance.Play("sfx_stage_clear_01");
			
			// Status points from HiddenStatus are added and shown in popup slot 1 only when the
			// count is positive.
			int nRet = HiddenStatus.Instance.Reflesh();
			if(nRet > 0)
			{
				DayDClearMsgPopup.instance.nResultCodes[1] = ItemData.nStatusPointID;
				DayDClearMsgPopup.instance.nResultCounts[1] = nRet;

				AppData.nStatusPoint += nRet;
			}
			
			DayDClearMsgPopup.instance.Show();
		}else{
			
			SoundManager.Instance.Play("sfx_stage_fail_01");
			DayDFailMsgPopup.instance.Show();
		}

		

	}

	void CamReset()
	{
		// CamPosModulate adjusts vPos by reference toward the player, and the result is then
		// applied to the main camera.
		Vector3 vPos = Camera.main.transform.position;

		Camera.main.GetComponent<CamCtrl>().CamPosModulate(ref vPos, Player.transform.position);
		Camera.main.transform.position = vPos;
	}

    public void OnBlinkCoolTimer()
	{
		GameObject go = null;

		// Blink always uses the "Cool" child and the blink cooldown from the player info, and it
		// fires slot 3 with preset 0. Firability is still checked against the current preset.
		go = skillbuttons[3].transform.parent.transform.Find("Cool").gameObject;

		if(Player.GetComponent<PlayerCtrl>().IsFirable(3, AppData.nCurrentSkillPreset) &&
			go.GetComponent<SkillCooltime>().nState == (int)SkillCooltime.SKILL_STATE.RECHARGED )
		{
			float fCol = 0.0f;
			fCol = Player.GetComponent<PlayerCtrl>().info.fBlinkCooltime;

			go.GetComponent<SkillCooltime>().CoolDown((float)fCol);
			Player.GetComponent<PlayerCtrl>().SkillFire(3, 0);

		}else{
			SoundManager.Instance.Play("sfx_stage_cooltime_01");
		}
	}

	public void OnHitUIAnim()
	{
		// The flash starts only while the tween is idle. Hits during a flash or a heartbeat
		// therefore start nothing new.
		if(!imgHit.GetComponent<UITweenColor>().enabled)
		{
			procHit = StartCoroutine(HitUIProc());
		}
	}

	public void OnMobDieUIAnim()
	{
		if(!imgDie.GetComponent<UITweenColor>().enabled)
		{
			procDie = StartCoroutine(MobDieUIProc());
		}
	}

	/// <summary>
	/// Fades white to transparent over 0.1 s and waits 0.2 s, twice the duration. It then disables
	/// the tween and forces the overlay transparent.
	/// </summary>
	IEnumerator MobDieUIProc()
	{
		UITweenColor col = imgDie.GetComponent<UITweenColor>();

		col.duration = 0.1f;
		col.enabled = true;

		col.startColor = Color.white;
		col.endColor = new Color(1f,1f,1f,0f);
		col.Restart();

		yield return new WaitForSeconds(col.duration * 2f);

		col.enabled = false;

		Color ori_c = new Color(1f,1f,1f,0f);
		imgDie.color = ori_c;

		procDie = null;
	}

	/// <summary>
	/// Same sequence as MobDieUIProc, but on the red hit overlay.
	/// </summary>
	IEnumerator HitUIProc()
	{
		UITweenColor col = imgHit.GetComponent<UITweenColor>();

		col.duration = 0.1f;
		col.enabled = true;

		col.startColor = Color.red;
		col.endColor = new Color(1f,0f,0f,0f);
		col.Restart();

		yield return new WaitForSeconds(col.duration * 2f);

		col.enabled = false;

		Color ori_c = new Color(1f,0f,0f,0f);
		imgHit.color = ori_c;

		procHit = null;
	}
	/// <summary>
	/// Pulses red over 1 s and loops the heartbeat. Each frame it checks the HP ratio and stops
	/// once the ratio rises above 0.3. Clearing procEmergency lets the HUD loop start it again
	/// later.
	/// </summary>
	IEnumerator AreYouOk()
	{
		UITweenColor col = imgHit.GetComponent<UITweenColor>();

		col.duration = 1f;
		col.enabled = true;
		col.startColor = Color.red;
		col.endColor = new Color(1f,0f,0f,0f);
		col.Restart();

		SoundManager.Instance.Loop("sfx_character_heartbeat_01",true);
		SoundManager.Instance.Play("sfx_character_heartbeat_01");
		while(true)
		{
			yield return null;

			float hp_ratio = (float)Player.GetComponent<PlayerCtrl>().info.fHP / (float)Player.GetComponent<PlayerCtrl>().info.fMaxHP;

			if(hp_ratio > 0.3f)
				break;
		}

		SoundManager.Instance.Loop("sfx_character_heartbeat_01",false);
		SoundManager.Instance.Stop("sfx_character_heartbeat_01");

		col.enabled = false;

		Color ori_c = new Color(1f,0f,0f,0f);
		imgHit.color = ori_c;

		procEmergency = null;
	}


	/// <summary>
	/// The glow is not tracked in a handle, so it can run alongside the other coroutines that drive
	/// the same tween.
	/// </summary>
	public void WarringGlow(float _timer)
	{
		StartCoroutine( WarringGlowProc(_timer) );
	}
	/// <summary>
	/// Triples the tween duration for _timer seconds, then restores it. The restore uses the value
	/// read at start, so overlapping calls can leave a tripled duration behind.
	/// </summary>
	IEnumerator WarringGlowProc(float _timer)
	{
		UITweenColor col = imgHit.GetComponent<UITweenColor>();

		float orid = col.duration;
		col.enabled = true;
		col.duration = orid * 3f;
		
		col.startColor = Color.red;
		col.endColor = new Color(1f,0f,0f,0f);
		col.Restart();
		yield return new WaitForSeconds(_timer);
		col.enabled = false;
		col.duration = orid;

		Color ori_c = new Color(1f,0f,0f,0f);
		imgHit.color = ori_c;
	}

	/// <summary>
	/// The text uses N0, which rounds, so 4.6 seconds shows as "5". The looping countdown sound
	/// starts once, when 5 seconds remain.
	/// </summary>
	IEnumerator DungeonTimer()
	{
		bool bBefore5Sec = false;

		// 던전 타이머
		while(fCurrentTimer > 0f)
		{
			txtTimer.text = string.Format("{0:N0}", fCurrentTimer);
			yield return null;
			fCurrentTimer -= Time.deltaTime;

			if(!bBefore5Sec && fCurrentTimer <= 5f)
			{
				bBefore5Sec = true;
				
				SoundManager.Instance.Loop("sfx_daily_countdown_01",true);
				SoundManager.Instance.Play("sfx_daily_countdown_01");
			}
		}

		SoundManager.Instance.Loop("sfx_daily_countdown_01",false);
		SoundManager.Instance.Stop("sfx_daily_countdown_01");

		// Result(1) runs only if the player is alive. A death before time runs out has already
		// sent Result(0) from the HUD loop.
		if(Player.GetComponent<PlayerCtrl>().info.fHP > 0.0f)
		{
			// clear
			Result(1);
		}

		
	}

	public void RevivalGoldGBL()
	{
		StartCoroutine(ProcRevivalGoldGBL());
	}

	/// <summary>
	/// Five seconds after the call, a goblin is placed at a random point with x from -8 to 8 and y
	/// from -3.8 to 3.8, but only if the pool returns an object.
	/// </summary>
	IEnumerator ProcRevivalGoldGBL()
	{
		yield return new WaitForSeconds(5.0f);
		GameObject mob = Monsters.Alloc();
		if(mob)
		{
			mob.transform.position = new Vector3(UnityEngine.Random.Range(-8f,8f), UnityEngine.Random.Range(-3.8f,3.8f) ,0f);
			mob.GetComponent<GoldGoblinCtrl>().Init();
		}
	}

	/// <summary>
	/// For example, 25 kills pay 2500 coins and meet the 10-kill and 20-kill entries, but not the
	/// 30-kill no-skill entry. Each entry is added only while its value is below its threshold.
	/// </summary>
	public void ResultGoldMode()
	{
		AppData.nGoldInStage = nGoldKillCount * 100;

		AppData.nCoin += AppData.nGoldInStage;

		if(HiddenStatus.Instance.GetValue("goldgblkill_10") < 10.0f && nGoldKillCount >= 10)
			HiddenStatus.Instance.AddValue("goldgblkill_10", 10.0f);

		if(HiddenStatus.Instance.GetValue("goldgblkill_20") < 20.0f && nGoldKillCount >= 20)
			HiddenStatus.Instance.AddValue("goldgblkill_20", 20.0f);

        if (HiddenStatus.Instance.GetValue("noskill_goldgbl_30") < 30.0f && nGoldKillCount >= 30 && bDontSkill == true)
            HiddenStatus.Instance.AddValue("noskill_goldgbl_30", 30.0f);

		DayDClearMsgPopup.instance.nResultCodes[0] = ItemData.nCoinID;
		DayDClearMsgPopup.instance.nResultCounts[0] = AppData.nGoldInStage;
	}

	/// <summary>
	/// Integer Random.Range excludes its upper bound. Death or damage under 300 gives 1 loon.
	/// Otherwise 300–449 gives 2–4, 450–599 gives 3–5, 600–799 gives 4–7, 800–999 gives 5–8, and
	/// 1000 or more gives 6–10. For example, 700 damage yields 4 to 7.
	/// </summary>
	public void ResultLoonMode()
	{
		fLoonDMCheck = 0.0f;
		GameObject goLoon = GameObject.FindGameObjectWithTag("Enemy");
		if(goLoon && goLoon.GetComponent<LoonGolemCtrl>())
		{
			fLoonDMCheck = goLoon.GetComponent<LoonGolemCtrl>().fYourDmg;
		}
		
		if(Player.GetComponent<PlayerCtrl>().info.fHP <= 0.0f || fLoonDMCheck < 300.0f)
		{
			AppData.nLoonInStage = 1;
		}else if(300.0f <= fLoonDMCheck && fLoonDMCheck < 450.0f)
		{
			AppData.nLoonInStage = UnityEngine.Random.Range(2,5);
		}else if(450.0f <= fLoonDMCheck && fLoonDMCheck < 600.0f)
		{
			AppData.nLoonInStage = UnityEngine.Random.Range(3,6);
		}else if(600.0f <= fLoonDMCheck && fLoonDMCheck < 800.0f)
		{
			AppData.nLoonInStage = UnityEngine.Random.Range(4,8);
		}else if(800.0f <= fLoonDMCheck && fLoonDMCheck < 1000.0f)
		{
			AppData.nLoonInStage = UnityEngine.Random.Range(5,9);
		}else if(1000.0f <= fLoonDMCheck)
		{
			AppData.nLoonInStage = UnityEngine.Random.Range(6,11);
		}

		AppData.nRoon	+= AppData.nLoonInStage;
		
		// daydamage is overwritten with the truncated damage, while looncount adds up across runs.
		ArchiveDatas.dicArchiveParams["daydamage"] = (int)fLoonDMCheck;

		ArchiveDatas.dicArchiveParams["looncount"] += AppData.nLoonInStage;

		// This run's damage is added while the total is below 10000, so the last addition can go
		// past it.
		if(HiddenStatus.Instance.GetValue("loongolem_damage_10000") < 10000.0f )
			HiddenStatus.Instance.AddValue("loongolem_damage_10000", fLoonDMCheck);

		DayDClearMsgPopup.instance.nResultCodes[0] = ItemData.nLoonID;
		DayDClearMsgPopup.instance.nResultCounts[0] = AppData.nLoonInStage;
	}

	// 콤보 표기
	public void PrintComboView()
	{
		if(this.ComboView != null)
		{
			this.ComboView.GetComponent<ComboView>().View();
		}
	}

	void DDInit_gold()
	{
		StartCoroutine(Create_GoldGBL());
	}

	/// <summary>
	/// Stage data comes from the nMaxStageNum + 1 prefab, and the coroutine stops if the monster
	/// prefab is missing. Goblins are placed at wave-0 positions with state -1 and their load data
	/// marked dirty, one per frame, and walls follow one per frame. Init runs later, in InitMobs.
	/// </summary>
	IEnumerator Create_GoldGBL()
	{
		GameObject stage_in_mob = Resources.Load<GameObject>(string.Format("Prefabs/instage/StageMonsterData/stage_in_mob_{0}", AppData.nMaxStageNum + 1));
		GameObject stage_in_statics = Resources.Load<GameObject>(string.Format("Prefabs/instage/StageSteps/step_in_statics_{0}", AppData.nMaxStageNum + 1));
		if(stage_in_mob == null)
			yield break;
		
		GameObject ori = Resources.Load<GameObject>("Prefabs/Monsters/GoldGoblin");
		GameObject goldwall = Resources.Load<GameObject>("Prefabs/instage/Objs/GoldWall");
		StageData data = stage_in_mob.GetComponent<StageData>();
		StaticsData statics_data = stage_in_statics.GetComponent<StaticsData>();
		nMaxMonsterCount = data.liWaves[0].liPosInWave.Count;

		Monsters.Init(nMaxMonsterCount, ori);
		Statics.Init(statics_data.liWalls.Count, goldwall);
		Coins.Init(Monsters.Count, Resources.Load<GameObject>("Prefabs/Coin"));

		for(int i=0; i<nMaxMonsterCount; i++)
		{
			GameObject mob = Monsters.Alloc();
			if(mob)
			{
				mob.transform.position = data.liWaves[0].liPosInWave[i];
				mob.GetComponent<GoldGoblinCtrl>().info.nState = -1;

				mob.GetComponent<GoldGoblinCtrl>().LoadData = data.liWaves[0].liDataInWave[i];
				mob.GetComponent<GoldGoblinCtrl>().LoadData.bDirty = true;
				mob.GetComponent<GoldGoblinCtrl>().vInitPos = data.liWaves[0].liPosInWave[i];
			}
			yield return null;
		}

		for(int i=0; i<Statics.Count; i++)
		{
			GameObject wall = Statics.Alloc();
			if(wall)
			{
				wall.transform.position = statics_data.liWalls[i].vPos;
			}
			yield return null;
		}
	}

	void DDInit_loon()
	{
		StartCoroutine(Create_Loon());
	}

	/// <summary>
	/// Uses the nMaxStageNum + 2 prefab. The no-go areas are placed with position and scale in a
	/// single frame, then the single golem is rotated -90 degrees about z.
	/// </summary>
	IEnumerator Create_Loon()
	{
		GameObject stage_in_mob = Resources.Load<GameObject>(string.Format("Prefabs/instage/StageMonsterData/stage_in_mob_{0}", AppData.nMaxStageNum + 2));
		GameObject stage_in_statics = Resources.Load<GameObject>(string.Format("Prefabs/instage/StageSteps/step_in_statics_{0}", AppData.nMaxStageNum + 2));
		if(stage_in_mob == null)
			yield break;
		
		GameObject ori = Resources.Load<GameObject>("Prefabs/Monsters/LoonGolem");
		GameObject dontarea = Resources.Load<GameObject>("Prefabs/instage/Objs/DontGround");
		StageData data = stage_in_mob.GetComponent<StageData>();
		StaticsData statics_data = stage_in_statics.GetComponent<StaticsData>();
		nMaxMonsterCount = 1;

		Monsters.Init(nMaxMonsterCount, ori);
		Coins.Init(Monsters.Count, Resources.Load<GameObject>("Prefabs/Coin"));
		Statics.Init(statics_data.liWalls.Count, dontarea);

		for(int i=0; i<Statics.Count; i++)
		{
			GameObject wall = Statics.Alloc();
			if(wall)
			{
				wall.transform.position = statics_data.liWalls[i].vPos;
				wall.transform.localScale = statics_data.liWalls[i].vScale;
			}
		}


		for(int i=0; i<nMaxMonsterCount; i++)
		{
			GameObject mob = Monsters.Alloc();
			if(mob)
			{
				mob.transform.position = data.liWaves[0].liPosInWave[i];
				mob.transform.rotation = Quaternion.Euler(0f,0f,-90f);
				mob.GetComponent<LoonGolemCtrl>().info.nState = -1;

				mob.GetComponent<LoonGolemCtrl>().LoadData = data.liWaves[0].liDataInWave[i];
				mob.GetComponent<LoonGolemCtrl>().LoadData.bDirty = true;
				mob.GetComponent<LoonGolemCtrl>().vInitPos = data.liWaves[0].liPosInWave[i];
			}
			yield return null;
		}
	}

	/// <summary>
	/// Mob creation and InitMobs start here and run alongside the count. idx is floor(3·t/3), so
	/// the sprite index goes 2, 1, 0; for example, t = 1.4 gives idx 1 and sprCnt[1]. The image is
	/// sized to each sprite's texture rect, and DungeonTimer starts when the count ends.
	/// </summary>
	IEnumerator CountDown()
	{
		float timer = 0f;
		float mtimer = 3.0f;
		int idx = 0;
		imgCnt.gameObject.SetActive(true);
		if(AppData.eMainMode == AppData.MAIN_MODE.Main_DayDungeon_gold)
		{
			DDInit_gold();
		}else if(AppData.eMainMode == AppData.MAIN_MODE.Main_DayDungeon_loon)
		{
			DDInit_loon();
		}
		
		StartCoroutine(InitMobs());

		while(timer < mtimer)
		{
			idx = (int)(3 * (timer/mtimer));

			Sprite spr = sprCnt[3 - idx - 1];
			imgCnt.sprite = spr;
			imgCnt.gameObject.GetComponent<RectTransform>().sizeDelta = spr.textureRect.size;
			yield return null;
			timer += Time.deltaTime;
		}
		imgCnt.gameObject.SetActive(false);


		StartCoroutine(DungeonTimer());
	}

	IEnumerator InitMobs()
	{
		// The 1.5 s wait gives the spawn coroutine time to allocate and place the mobs before each
		// one is initialised, one per frame, according to the current mode.
		yield return new WaitForSeconds(1.5f);
		for(int i=0; i<Monsters.Count; i++)
		{
			GameObject mob = Monsters.Get(i);
			if(mob)
			{
				if(AppData.eMainMode == AppData.MAIN_MODE.Main_DayDungeon_gold)
				{
					mob.GetComponent<GoldGoblinCtrl>().Init();
				}else if(AppData.eMainMode == AppData.MAIN_MODE.Main_DayDungeon_loon)
				{
					mob.GetComponent<LoonGolemCtrl>().Init();
				}
			}
			yield return null;
		}
	}
	
	
	void OnApplicationQuit()
	{
		// The current game time is saved as the last time before the data save.
		AppData.SaveLastedTime(GameTime.Now);
		AppData.OnlySave();
	}
}
