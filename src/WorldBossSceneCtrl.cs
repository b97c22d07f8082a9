/*
 * Runs the world boss fight. Setup leads into a 3.5-second countdown that spawns one boss from
 * stage data. Two coroutines then end the fight: RefleshPlayerInfo redraws the HUD each frame and
 * calls Failed at zero HP or Clear when the kill target is met. DungeonTimer counts down
 * fCurrentTimer and calls Clear if time runs out with the player alive. Skill buttons go through
 * CoolDown and OnBlinkCoolTimer, which check the active preset in AppData.nCurrentSkillPreset;
 * SwapSlot flips that preset.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using System.Reflection;
using CodeStage.AntiCheat.ObscuredTypes;

public class WorldBossSceneCtrl : MonoBehaviour
{
	/// <summary>
	/// Kills needed to win. It starts at 0, and WBInit sets it to 1 before the timer starts.
	/// </summary>
	public int nWantKillCount = 0;

	public Text txtCoin;
	public Text txtHP;
	public Text txtRoon;
	public Text txtStage;
	public Text txtTimer;
	public Text txtBullet;

	public GameObject objHPGage;
	public GameObject objMPGage;

	public Sprite noneSelected;

	public Sprite[] sprCnt;
	public Image imgHit;
	public Image imgDie;
	public Image imgCnt;

	public GameObject Player;
	public GameObject clearfail;
	public GameObject CautionPopup;
	public GameObject[] BG;
	public GameObject cooltimer;

	public Image[] imgSlots;

	public Image imgBulletGage;

	public Button[] skillbuttons;

	public GameObject Slot_swap;
	public GameObject Check_Reload;

	/// <summary>
	/// Each flash coroutine nulls its own handle when done, so a non-null procEmergency means the
	/// low-HP warning is running.
	/// </summary>
	private Coroutine procHit = null;
	private Coroutine procDie = null;
	private Coroutine procEmergency = null;

	public int nMaxMonsterCount = 1;
	public int nMaxCoinCount = 1;
	public float fCurrentTimer = 60f;
	public float fMaxTimer = 60f;

	public SerializeableDictionary dicBGSpr = new SerializeableDictionary();

	public ObjectPool Monsters = new ObjectPool();
	public ObjectPool Coins = new ObjectPool();



	/// <summary>
	/// Shows a banner only if ads are not removed, no banner is up and the tutorial is off. In
	/// network mode no player is created and InitAfterPlayerCreate is not called here.
	/// </summary>
	private void Start()
	{
		this.CautionPopup.SetActive(false);
		ServerlessManager.Instance.CautionPopup = this.CautionPopup;

		if (!AppData.bDelAD && !AdMobManager.Instance.IsShowBanner() && !AppData.bTutorial)
		{
			AdMobManager.Instance.ShowBanner();
		}

		this.imgCnt.gameObject.SetActive(false);
		AppData.nGoldInStage = 0;

		InitEtc(AppData.strWorldBossName);

		// 네트워크 모드가 아닌 경우만
		if (!AppData.bNetMode)
		{
			Player = AppData.CreatePlayer
				(AppData.GetItemData(AppData.nCloth).strName, false);
			Player.GetComponent<PlayerCtrl>().bAuto = false;
			Player.GetComponent<PlayerCtrl>().Init();
			Player.transform.position = Vector3.zero;
			InitAfterPlayerCreate();
		}

	}

	/// <summary>
	/// Reads Player in the coroutines it starts, so Player must be set before this call.
	/// </summary>
	public void InitAfterPlayerCreate()
	{
		StartCoroutine(RefleshPlayerInfo());

		GameObject.Find("LoadEffect").GetComponent<ToMainLoadingEffect>().Fire();
		txtStage.text = string.Format("World Boss");

		cooltimer.SetActive(false);

		this.RefleshSkillSlot();

		this.skillbuttons[0].onClick.AddListener(() =>
		{
			this.CoolDown(0);
		});
		this.skillbuttons[1].onClick.AddListener(() =>
		{
			this.CoolDown(1);
		});
		this.skillbuttons[2].onClick.AddListener(() =>
		{
			this.CoolDown(2);
		});
		this.skillbuttons[3].onClick.AddListener(() =>
		{
			this.OnBlinkCoolTimer();
		});
		Camera.main.gameObject.GetComponent<CamCtrl>().CheckPlayer();

		// Counts world boss entries, but stops adding once the value reaches 21.
		if (HiddenStatus.Instance.GetValue("wb_enter21") < 21.0f)
		{
			HiddenStatus.Instance.AddValue("wb_enter21", 1);
		}

		StartCoroutine(this.CountDown());
	}

	/// <summary>
	/// An empty slot name makes IndexOf return 0, which fails the "&gt; 0" test, so that slot shows
	/// noneSelected.
	/// </summary>
	public void RefleshSkillSlot() 
	{
		string[] skillname = new string[3] { "", "", "" };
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

		List<Sprite> list = new List<Sprite>(SkillStates.Instance.skillicons);
		Sprite spr1 = list.Find(idx => idx.name.IndexOf(skillname[0].ToString().ToLower()) > 0);
		Sprite spr2 = list.Find(idx => idx.name.IndexOf(skillname[1].ToString().ToLower()) > 0);
		Sprite spr3 = list.Find(idx => idx.name.IndexOf(skillname[2].ToString().ToLower()) > 0);

		imgSlots[0].overrideSprite = spr1 != null ? spr1 : noneSelected;
		imgSlots[1].overrideSprite = spr2 != null ? spr2 : noneSelected;
		imgSlots[2].overrideSprite = spr3 != null ? spr3 : noneSelected;
	}

	/// <summary>
	/// Each button's parent holds two cooldown overlays: "Cool" for preset 0 and "Cool (1)" for
	/// preset 1. The skill fires only if the player reports it firable and that overlay is in state
	/// 2. The overlay then cools down for the skill's fCoolTime from Skills or Skills_slot2;
	/// otherwise only the cooldown sound plays.
	/// </summary>
	public void CoolDown(int _idx)
	{
		GameObject objCooltime = null;
		if (AppData.nCurrentSkillPreset == 0)
		{
			objCooltime = skillbuttons[_idx].transform.parent.transform.Find("Cool").gameObject;
		}
		else 
		{
			objCooltime = skillbuttons[_idx].transform.parent.transform.Find("Cool (1)").gameObject;
		}

		if (Player.GetComponent<PlayerCtrl>().IsFirable(_idx, AppData.nCurrentSkillPreset) && objCooltime.GetComponent<SkillCooltime>().nState == 2)
		{
			float fCool = 0f;
			if (AppData.nCurrentSkillPreset == 0)
			{
				fCool = Player.GetComponent<PlayerCtrl>().Skills[_idx].fCoolTime;
			}
			else 
			{
				fCool = Player.GetComponent<PlayerCtrl>().Skills_slot2[_idx].fCoolTime;
			}
			objCooltime.GetComponent<SkillCooltime>().CoolDown(fCool);
			Player.GetComponent<PlayerCtrl>().SkillFire(_idx, AppData.nCurrentSkillPreset);
		}
		else
		{
			SoundManager.Instance.Play("sfx_stage_cooltime_01");
		}
	}

	/// <summary>
	/// Does nothing until the swap button's own cooldown is in state 2. It then flips the preset,
	/// swaps which overlay set is on for all three buttons, reloads the icons, relabels the button
	/// "slot1" or "slot2" and blocks the next swap for 0.5 seconds.
	/// </summary>
	public void SwapSlot()
	{
		if (Slot_swap.GetComponent<SkillSwapCooltime>().nState == 2)
		{
			if (AppData.nCurrentSkillPreset == 0)
			{
				AppData.nCurrentSkillPreset = 1;
				for (int i=0 ; i<3 ; i++)
				{
					GameObject objCool1 = skillbuttons[i].transform.parent.transform.Find("Cool").gameObject;
					GameObject objCool2 = skillbuttons[i].transform.parent.transform.Find("Cool (1)").gameObject;

					objCool1.GetComponent<SkillCooltime>().Off();
					objCool2.GetComponent<SkillCooltime>().On();
				}
			}
			else
			{
				AppData.nCurrentSkillPreset = 0;
				for (int i = 0; i < 3; i++)
				{
					GameObject objCool1 = skillbuttons[i].transform.parent.transform.Find("Cool").gameObject;
					GameObject objCool2 = skillbuttons[i].transform.parent.transform.Find("Cool (1)").gameObject;

					objCool1.GetComponent<SkillCooltime>().On();
					objCool2.GetComponent<SkillCooltime>().Off();
				}
			}
			this.RefleshSkillSlot();

			Slot_swap.GetComponentInChildren<Text>().text = string.Format("slot{0}", (AppData.nCurrentSkillPreset + 1));
			Slot_swap.GetComponent<SkillSwapCooltime>().CoolDown(0.5f);
		}
	}

	IEnumerator RefleshPlayerInfo()
	{
		while (true)
		{
			if (Player != null)
			{
				var player = Player.GetComponent<PlayerCtrl>();
				PlayerCtrl.PlayerInfo data = Player.GetComponent<PlayerCtrl>().info;

				// Remaining shots: with a max of 30 and 12 used, this shows 18/30 and a gauge fill
				// of 0.6.
				int nCount = AppData.nMaxBasicAttackCount - AppData.nCurrentBasicAttackCount;

				txtCoin.text = string.Format("{0}", AppData.nCoin);
				txtRoon.text = string.Format("{0}", AppData.nRoon);

				txtBullet.text = string.Format("{0}/{1}", nCount, AppData.nMaxBasicAttackCount);
				imgBulletGage.fillAmount = (float)nCount / AppData.nMaxBasicAttackCount;

				Check_Reload.SetActive(player.IsReload_AllBullet());

				GameObject objHP = objHPGage.transform.Find("H").gameObject;
				Vector2 hpscale = objHP.transform.localScale;

				// The HP bar width is the HP ratio, e.g. 300 of 1000 gives 0.3.
				hpscale.x = (float)data.fHP / (float)data.fMaxHP;

				txtHP.text = string.Format("{0:N0}/{1:N0}", data.fHP, data.fMaxHP);

				objHP.transform.localScale = hpscale;

				// At or below 30% HP with no warning running, the hit flash stops and AreYouOk
				// takes over imgHit. AreYouOk only ends above 30%, so at 0 HP it is stopped here
				// and the heartbeat and tint are cleared.
				if (hpscale.x <= 0.3f && this.procEmergency == null)
				{
					if (this.procHit != null) { StopCoroutine(this.procHit); }
					this.procEmergency = StartCoroutine(this.AreYouOk());
				}
				else if (hpscale.x <= 0f && this.procEmergency != null)
				{
					StopCoroutine(this.procEmergency);
					SoundManager.Instance.Loop("sfx_character_heartbeat_01", false);
					SoundManager.Instance.Stop("sfx_character_heartbeat_01");
					this.imgHit.GetComponent<UITweenColor>().enabled = false;
					this.imgHit.color = new Color(1f, 0f, 0f, 0f);
					this.procEmergency = null;
				}

				// The first nMP pips are white and the rest gray, e.g. nMaxMP 5 and nMP 3 give
				// three white and two gray. objMPGage needs at least nMaxMP children.
				for (int i = 0; i < data.nMaxMP; ++i)
				{
					if (i < data.nMP)
					{
						objMPGage.transform.GetChild(i).gameObject.GetComponent<UnityEngine.UI.Image>().color = Color.white;
					}
					else if (i >= data.nMP)
					{
						objMPGage.transform.GetChild(i).gameObject.GetComponent<UnityEngine.UI.Image>().color = Color.gray;
					}
				}

				// Death is checked first, so a frame with both zero HP and the kill target met
				// counts as a loss. The Monsters.Count test matters because nWantKillCount starts
				// at 0, which any kill count already meets.
				if (data.fHP <= 0)
				{
					Failed();
					break;
				}
				else if (Monsters.Count > 0 && data.nCurrentKillCount >= nWantKillCount)
				{
					Clear();
					break;
				}
			}
			yield return null;
		}
	}

	/// <summary>
	/// Clear and Failed differ only in the sound and the popup Result: 1 for a win, 0 for a loss.
	/// </summary>
	private void Clear()
	{
		CamReset();

		SoundManager.Instance.Play("sfx_stage_clear_01");
		int nHidden = HiddenStatus.Instance.Reflesh();

		WorldBossResultMsgPopup.instance.Result = 1;
		WorldBossResultMsgPopup.instance.Show();
	}

	private void Failed()
	{
		CamReset();

		SoundManager.Instance.Play("sfx_stage_fail_01");
		int nHidden = HiddenStatus.Instance.Reflesh();

		WorldBossResultMsgPopup.instance.Result = 0;
		WorldBossResultMsgPopup.instance.Show();
	}

	private void CamReset()
	{
		Vector3 oriCamPos = Camera.main.transform.position;
		Camera.main.GetComponent<CamCtrl>().CamPosModulate(ref oriCamPos, Player.transform.position);
		Camera.main.transform.position = oriCamPos;
	}

	/// <summary>
	/// Blink always uses button 3's "Cool" overlay and fires with preset 0, cooling down for
	/// fBlinkCooltime. The firable check still passes the active preset.
	/// </summary>
	public void OnBlinkCoolTimer()
	{
		GameObject objCooltime = null;
		objCooltime = skillbuttons[3].transform.parent.transform.Find("Cool").gameObject;

		if (Player.GetComponent<PlayerCtrl>().IsFirable(3, AppData.nCurrentSkillPreset) && objCooltime.GetComponent<SkillCooltime>().nState == 2)
		{
			float fCool = 0f;
			fCool = Player.GetComponent<PlayerCtrl>().info.fBlinkCooltime;
			objCooltime.GetComponent<SkillCooltime>().CoolDown(fCool);
			Player.GetComponent<PlayerCtrl>().SkillFire(3, 0);
		}
		else
		{
			SoundManager.Instance.Play("sfx_stage_cooltime_01");
		}
	}

	/// <summary>
	/// A flash starts only while the tween is off, so hits during a running flash are ignored.
	/// </summary>
	public void OnHitUIAnim()
	{
		if (!this.imgHit.GetComponent<UITweenColor>().enabled)
		{
			this.procHit = StartCoroutine(this.HitUIProc());
		}
	}

	public void OnMobDieUIAnim()
	{
		if (!this.imgDie.GetComponent<UITweenColor>().enabled)
		{
			this.procDie = StartCoroutine(this.MobDieUIProc());
		}
	}

	/// <summary>
	/// Fades from white to clear over 0.1 seconds, waits 0.2 seconds, then leaves the image
	/// transparent. HitUIProc does the same in red.
	/// </summary>
	IEnumerator MobDieUIProc()
	{
		UITweenColor col = this.imgDie.GetComponent<UITweenColor>();

		col.duration = 0.1f;

		col.enabled = true;
		col.startColor = Color.white;
		col.endColor = new Color(1f, 1f, 1f, 0f);
		col.Restart();

		yield return new WaitForSeconds(col.duration * 2f);
		col.enabled = false;

		Color ori = new Color(1f, 1f, 1f, 0f);
		this.imgDie.color = ori;

		this.procDie = null;
	}

	IEnumerator HitUIProc()
	{
		UITweenColor col = this.imgHit.GetComponent<UITweenColor>();

		col.duration = 0.1f;

		col.enabled = true;
		col.startColor = Color.red;
		col.endColor = new Color(1f, 0f, 0f, 0f);
		col.Restart();

		yield return new WaitForSeconds(col.duration * 2f);
		col.enabled = false;

		Color ori = new Color(1f, 0f, 0f, 0f);
		this.imgHit.color = ori;

		this.procHit = null;
	}

	/// <summary>
	/// Runs a one-second red pulse and a looping heartbeat until the HP ratio rises above 0.3, then
	/// clears both.
	/// </summary>
	IEnumerator AreYouOk()
	{
		UITweenColor col = this.imgHit.GetComponent<UITweenColor>();

		col.duration = 1.0f;

		col.enabled = true;
		col.startColor = Color.red;
		col.endColor = new Color(1f, 0f, 0f, 0f);
		col.Restart();

		SoundManager.Instance.Loop("sfx_character_heartbeat_01", true);
		SoundManager.Instance.Play("sfx_character_heartbeat_01");

		while(true)
		{
			yield return null;

			float ratio = (float)Player.GetComponent<PlayerCtrl>().info.fHP / (float)Player.GetComponent<PlayerCtrl>().info.fMaxHP;
			if (ratio > 0.3f)
			{
				break;
			}
		}

		SoundManager.Instance.Loop("sfx_character_heartbeat_01", false);
		SoundManager.Instance.Stop("sfx_character_heartbeat_01");

		col.enabled = false;
		Color ori = new Color(1f, 0f, 0f, 0f);
		this.imgHit.color = ori;

		this.procEmergency = null;
	}

	public void WarringGlow(float _timer)
	{
		StartCoroutine(WarringGlowProc(_timer));
	}

	/// <summary>
	/// Triples the tween duration for _timer seconds, then restores it, e.g. 0.1 becomes 0.3 and
	/// back. No handle is kept, so it cannot be stopped early.
	/// </summary>
	IEnumerator WarringGlowProc(float _timer)
	{
		UITweenColor col = this.imgHit.GetComponent<UITweenColor>();

		float orid = col.duration;
		col.enabled = true;
		col.duration = orid * 3f;

		col.startColor = Color.red;
		col.endColor = new Color(1f, 0f, 0f, 0f);
		col.Restart();

		yield return new WaitForSeconds(_timer);
		col.enabled = false;

		col.duration = orid;

		Color ori = new Color(1f, 0f, 0f, 0f);
		this.imgHit.color = ori;
	}

	public void ShutupTalk()
	{
		AppData.bTipAutoTarget = false;
	}

	/// <summary>
	/// Shows whole seconds, e.g. 59.6 displays as 60. When the kill target ends the loop, the time
	/// left is above 0, so only a timeout with the player alive calls Clear here.
	/// </summary>
	IEnumerator DungeonTimer()
	{
		while ( fCurrentTimer > 0f && Player.GetComponent<PlayerCtrl>().info.nCurrentKillCount < nWantKillCount )
		{
			this.txtTimer.text = string.Format("{0:N0}", fCurrentTimer);
			yield return null;
			fCurrentTimer -= Time.deltaTime;
		}

		if (fCurrentTimer <= 0f && Player.GetComponent<PlayerCtrl>().info.fHP > 0)
		{
			Clear();
		}
	}

	/// <summary>
	/// Loads the stage data at nMaxStageNum + 3, e.g. stage 5 loads stage_in_mob_8, and returns if
	/// it is missing. The text before "Ctrl" in the first liUsingType entry names the prefab, so
	/// "BatCtrl" loads Prefabs/Monsters/Bat.
	/// </summary>
	private void WBInit()
	{
		GameObject stage = Resources.Load<GameObject>(string.Format("Prefabs/instage/StageMonsterData/stage_in_mob_{0}", (AppData.nMaxStageNum + 3)));

		if (stage == null) { return; }

		var data = stage.GetComponent<StageData>();

		string typename = data.liUsingType[0].Substring(0, data.liUsingType[0].IndexOf("Ctrl"));

		GameObject goType = Resources.Load<GameObject>(string.Format("Prefabs/Monsters/{0}", typename));

		this.nMaxMonsterCount = 1;
		this.nWantKillCount = 1;

		Monsters.Init(nMaxMonsterCount, goType, null);

		// Each boss takes its position and data from wave 0 and is marked dirty. Its controller's
		// public Init is then called through reflection, because the type is known only by name.
		for (int i = 0; i < this.nMaxMonsterCount; ++i)
		{
			GameObject obj = Monsters.Alloc();
			if (obj)
			{
				obj.transform.position = data.liWaves[0].liPosInWave[i];
				obj.transform.rotation = Quaternion.Euler(0f, 0f, -90f);
				obj.GetComponent<MonsterBase>().LoadData = data.liWaves[0].liDataInWave[i];
				obj.GetComponent<MonsterBase>().LoadData.bDirty = true;

				System.Type type = System.Type.GetType(data.liUsingType[0]);
				MethodInfo method = type.GetMethod("Init");
				method.Invoke(obj.GetComponent(type), null);
				
			}
		}
	}

	/// <summary>
	/// With no entry for the name, the backgrounds keep their sprites.
	/// </summary>
	private void InitEtc(string _name)
	{
		Object dic = null;
		if (this.dicBGSpr.TryGetValue(_name, out dic))
		{
			Sprite spr = dic as Sprite;
			for (int i = 0; i < this.BG.Length; ++i)
			{
				this.BG[i].GetComponent<SpriteRenderer>().sprite = spr;
			}
		}
	}

	/// <summary>
	/// Waits 0.5 seconds, then shows each count image for one second, so the boss spawns and the
	/// timer starts 3.5 seconds after setup.
	/// </summary>
	IEnumerator CountDown()
	{
		this.imgCnt.gameObject.SetActive(true);
		yield return new WaitForSeconds(0.5f);

		for (int i = 0; i < 3; ++i)
		{
			this.imgCnt.overrideSprite = this.sprCnt[i];
			this.imgCnt.gameObject.GetComponent<UITweenColor>().Restart();
			yield return new WaitForSeconds(1.0f);
		}

		WBInit();
		
		this.imgCnt.gameObject.SetActive(false);
		StartCoroutine(this.DungeonTimer());
	}

	private void OnApplicationFocus(bool focus)
	{
	}
}
