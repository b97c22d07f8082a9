/*
 * Base behaviour for 2D monsters. Init either copies editor values from LoadData or builds attack
 * sequences through the abstract hooks, finds the scene controller for the current
 * AppData.eMainMode, and prepares the monster's helper pieces: a coin, a damage-font pool, and
 * child objects for status ailments, hits and death. In stage and tutorial modes it also registers
 * the monster with the scene and starts CheckMonsterBaseState. That loop turns the monster toward
 * the player each frame. Once HP reaches zero it calls Death, which branches by mode into
 * ProcDeath or ImDie for kill counting, rewards, stage clear and deactivation. StateMachine plays
 * the patterns in info.liSeq through procCurrPattern, and Hit briefly overrides info.nState while
 * a flash plays.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using System.Linq;
using System;
using CodeStage.AntiCheat.ObscuredTypes;


public abstract class MonsterBase : MonoBehaviour
{
	//= 외부 노출
	public GameObject HitAnimation;
	public GameObject DieAnimation;
	public GameObject[] MyOriBullets;
	/// <summary>
	/// Index 0 is the normal body material and index 1 is the hit-flash material; both are used
	/// only when the array holds at least two entries.
	/// </summary>
	public Material[] matState;
	public GameObject Target;

	//= 내부 사용

	protected GameObject main;
	protected GameObject attRng;
	protected GameObject dttRng;
	/// <summary>
	/// Handle of the pattern coroutine now running. While it is null, CheckMonsterBaseState decides
	/// bHumming and run speed from the player's HP.
	/// </summary>
	protected Coroutine procCurrPattern;
	/// <summary>
	/// Pending SwitchCurrToPrev started by Hit; while it is set, a new hit must not treat the
	/// temporary state as the one to restore.
	/// </summary>
	Coroutine procSwitchToPrev;
	/// <summary>
	/// State saved by the first of a chain of hits, restored when the last hit's timer ends.
	/// </summary>
	int nPrevBeforeHit;
	protected CircleCollider2D HitArea;
	GameObject coin;
	Camera camMain;
	/// <summary>
	/// Sprites on the Body sorting layer, excluding any named shadow; filled once by
	/// SetBodySpriteRenderers and used for material swaps and tinting.
	/// </summary>
	List<SpriteRenderer> liSprRenderes;
	ObjectPool DFonts;
	/// <summary>
	/// Handles started by ImComming and ResumeAllState; ResumeAllState restarts only while this
	/// list is empty.
	/// </summary>
	protected List<Coroutine> liUsedCoroutines = new List<Coroutine>();
	/// <summary>
	/// Coroutine factories from the last ComeAnim call, kept so ResumeAllState can start them
	/// again.
	/// </summary>
	protected List<Func<IEnumerator>> liCoroutinesFuncs = new List<Func<IEnumerator>>();
	public string strNameDisc = string.Empty;

	//= 구조체
	public class MonsterInfo : ObjectInfo
	{
		public ObscuredBool bBoss = false;
		public ObscuredBool bRunAway = false;
		public ObscuredBool bHumming = true;
		public ObscuredBool bCharged = false;
		public ObscuredBool bHasScore = true;
		public ObscuredInt nHaveCoin = 0;
		public ObscuredFloat fAttRange = 1;
		public ObscuredFloat fAttSpeed = 3;
		public ObscuredFloat fUnCritical = 0;
		public ObscuredString strTypeName = "Monster";
		public SeqList liSeq = new SeqList();
		public enum State { Idle = 0, Chase = 1, ATT = 2 }
	};
	/// <summary>
	/// Adds an overload so sequences can be written with plain float durations; each float is
	/// converted to ObscuredFloat.
	/// </summary>
	public class SeqList : List<List<KeyValuePair<MonsterPattern, ObscuredFloat>>>
	{
		public void Add( List<KeyValuePair<MonsterPattern, float>> _seq )
		{
			Add( _seq.ConvertAll( ( p ) => new KeyValuePair<MonsterPattern, ObscuredFloat>( p.Key, p.Value ) ) );
		}
	}
	//= 상태값 (info.nState)
	public static class STATE { public const int ORI = 0, MOVE = 1, ATT = 2, IDLE = 0, MOVING = 1, ATTACK = 2; }
	public static class State { public const int Idle = 0, Walking = 1, Attacking = 2, Walk = 1, Aggresive = 2; }
	public static class Monster2State { public const int Idle = 0, Move = 1, Attack = 2; }
	public static class M_STATE { public const int NORMAL = 0, FREE = 1, ATTACK = 2; }
	public static class eState { public const int IDLE = 0, ACTIVE = 1, ATTACK = 2, DEAD = 3; }
	public static class E_MState { public const int idle = 0, run = 1, att = 2; }
	public static class eMonsterState { public const int None = 0, Idle = 1, Attack = 2; }
	public static class StackType { public const int Free = 0; }
	public static class M_BULLETS { public const int LASER_RASOR = 0; }
	public static class BossTreeSound { public const int Appear = 0, Attack = 1, Fire = 2; }
	[System.Serializable]
	public class InfoFromEditor
	{
		public bool bDirty;
		public int nHaveCoin;
		public float fMaxHP = 10;
		public float fMoveSpeed = 2.5f;
		public float fDetectRng = 1;
		public float fAtt = 1;
		public string strUUID = string.Empty;
		public List<string> liPattern_Kor = new List<string>();
		public List<string> liSeq = new List<string>();
	}
	public MonsterInfo info = new MonsterInfo();
	public ObjectPool Bullets = new ObjectPool();
	/// <summary>
	/// 9999 stands for "no target"; CheckMonsterBaseState resets it every frame before measuring.
	/// </summary>
	public float fDistance = 9999;
	public float fDistance_From_Pet = 9999;
	/// <summary>
	/// Size passed to the clear animation when this monster is the last kill.
	/// </summary>
	public Vector2 BoomRange = new Vector2(1.25f, 1.25f);
	public Vector3 vInitPos = Vector3.zero;
	public Vector3 vInitRot = Vector3.zero;
	public InfoFromEditor LoadData = new InfoFromEditor();

	//= 콜백
	public delegate IEnumerator MonsterPattern(float during);

	//= 패턴들
	public string strKorName = string.Empty;
	public List<string> strKorCanPatternNames = new List<string>();
	public Dictionary<string, MonsterBase.MonsterPattern> dicKorPatterns = new Dictionary<string, MonsterBase.MonsterPattern>();

	protected abstract void MakeMonstersSequence();
	public abstract void CancelAllState();
	protected abstract void ApplyData();

	/// <summary>
	/// Deactivating the object stops its coroutines, so the handles are cleared to keep the null
	/// checks in CancelCurrentState, Hit and StateMachine from seeing stale ones.
	/// </summary>
	private void OnDisable()
	{
		procCurrPattern = null;
		procSwitchToPrev = null;
	}

	public virtual void Init()
	{
		//데이터 조작
		if( LoadData.bDirty )
		{
			info.nHaveCoin = LoadData.nHaveCoin;
			info.fMaxHP = info.fHP = LoadData.fMaxHP;
			info.fDefaultModeSpeed = LoadData.fMoveSpeed;
			info.fDetectRange = 2;
			info.fAtt = LoadData.fAtt;
			// Bosses loaded from editor data skip MakeMonstersSequence, so ApplyData alone sets
			// their sequences.
			if( !info.bBoss ) MakeMonstersSequence();
			ApplyData();
		}
		else
		{
			MakeMonstersSequence();
		}

		//작동 조건 : 필요할 때만 움직여 보겠습니다.
		if( GetComponent<Animator>() )
		{
			// CullCompletely stops animation updates entirely while the monster is off screen.
			GetComponent<Animator>().cullingMode = AnimatorCullingMode.CullCompletely;
		}

		// Starting direction is a random unit vector; the state loop replaces it with the
		// direction to the target.
		info.vDir = (Quaternion.Euler( 0, 0, UnityEngine.Random.Range( 0.0f, 360.0f ) ) * Vector2.right);
		info.nState = 0;
		// Slow speed is half the default, for example 2.5 becomes 1.25.
		info.fSlowModeSpeed = (float)info.fDefaultModeSpeed / 2;
		info.fRunSpeed = info.fDefaultModeSpeed;
		var attPoint = transform.Find( "attpoint" );
		if( attPoint )
		{
			attPoint.gameObject.SetActive( false );
		}

		// Modes not listed here leave main unassigned, and the coin, damage fonts and scene
		// registration below depend on main.
		if( AppData.eMainMode == AppData.MAIN_MODE.Main_StageMode )
			main = GameObject.Find( "MainScene" );
		else if( AppData.eMainMode == AppData.MAIN_MODE.Main_DayDungeon_gold || AppData.eMainMode == AppData.MAIN_MODE.Main_DayDungeon_loon )
			main = GameObject.Find( "DayDungeonScene" );
		else if( AppData.eMainMode == AppData.MAIN_MODE.Main_Tutorial )
			main = GameObject.Find( "TutorialScene" );
		else if( AppData.eMainMode == AppData.MAIN_MODE.Main_WorldBoss )
			main = GameObject.Find( "WorldBossScene" );
		Target = GameObject.FindGameObjectWithTag( "Player" );
		if( transform.Find( "AttRange" ) )
		{
			attRng = transform.Find( "AttRange" ).gameObject;
			// Collider radii follow info, so these must run after the editor data has been copied
			// above.
			attRng.GetComponent<CircleCollider2D>().radius = info.fAttRange;
		}
		if( transform.Find( "DetectRange" ) )
		{
			dttRng = transform.Find( "DetectRange" ).gameObject;
			dttRng.GetComponent<CircleCollider2D>().radius = info.fDetectRange;
		}
		HitArea = gameObject.GetComponent<CircleCollider2D>();
		// The renderer list is built only on the first Init; later calls reuse it.
		if( liSprRenderes == null )
		{
			liSprRenderes = new List<SpriteRenderer>();
			SetBodySpriteRenderers( gameObject );
		}

		if( null != matState && matState.Length >= 2 )
		{
			for( int i = 0; i < liSprRenderes.Count; i++ )
			{
				if( liSprRenderes[i] )
				{
					liSprRenderes[i].material = matState[0];
				}
			}
		}

		// Body and Head children are required here; Weapon is optional. All three are reset to
		// white to clear any tint left by an earlier hit animation.
		GameObject body = transform.Find( "Body" ).gameObject;
		GameObject head = transform.Find( "Head" ).gameObject;
		GameObject weap = transform.Find( "Weapon" ) != null ? transform.Find( "Weapon" ).gameObject : null;
		Color col1 = body.GetComponent<SpriteRenderer>().color;
		Color col2 = head.GetComponent<SpriteRenderer>().color;
		Color col3 = weap != null ? weap.GetComponent<SpriteRenderer>().color : Color.white;
		col1 = Color.white;
		col2 = Color.white;
		col3 = Color.white;
		body.GetComponent<SpriteRenderer>().color = col1;
		head.GetComponent<SpriteRenderer>().color = col2;
		if( weap ) weap.GetComponent<SpriteRenderer>().color = col3;

		// The coin is taken from the scene pool now and hidden until death. World boss mode finds
		// a scene but allocates no coin.
		if( main != null )
		{
			if( AppData.eMainMode == AppData.MAIN_MODE.Main_StageMode )
			{
				coin = main.GetComponent<MainSceneCtrl>().Coins.Alloc();
				if( coin && main )
				{
					coin.GetComponent<CoinCtrl>().pool = main.GetComponent<MainSceneCtrl>().Coins;
				}
			}
			else if( AppData.eMainMode == AppData.MAIN_MODE.Main_DayDungeon_gold || AppData.eMainMode == AppData.MAIN_MODE.Main_DayDungeon_loon )
			{
				coin = main.GetComponent<DayDungeonSceneCtrl>().Coins.Alloc();
				if( coin && main )
				{
					coin.GetComponent<CoinCtrl>().pool = main.GetComponent<DayDungeonSceneCtrl>().Coins;
				}
			}
			else if( AppData.eMainMode == AppData.MAIN_MODE.Main_Tutorial )
			{
				coin = main.GetComponent<TutorialSceneCtrl>().Coins.Alloc();
				if( coin && main )
				{
					coin.GetComponent<CoinCtrl>().pool = main.GetComponent<TutorialSceneCtrl>().Coins;
				}
			}
			// The status ailment prefab is instantiated only once per monster and found later by
			// its child name.
			if( transform.Find( "StatusAilments" ) == null )
			{
				GameObject obj = Instantiate( Resources.Load<GameObject>( "Prefabs/StatusAilments" ), transform );
				obj.name = "StatusAilments";
			}

			if( DFonts == null )
			{
				DFonts = new ObjectPool();
				// Pool of five damage-number objects parented to this monster.
				DFonts.Init( 5, Resources.Load<GameObject>( "Prefabs/DamageFont" ), gameObject );
			}
		}

		// This runs even when main is null, as long as the child already exists.
		if( transform.Find( "StatusAilments" ) != null )
		{
			GameObject obj = transform.Find( "StatusAilments" ).gameObject;
			obj.GetComponent<StatusAilments>().Init( gameObject );
		}

		if( coin ) coin.SetActive( false );
		// Only stage and tutorial modes register the monster and start the per-frame state loop,
		// so in other modes death has to come from outside it.
		if( main && AppData.eMainMode == AppData.MAIN_MODE.Main_StageMode )
		{
			if( !info.bBoss )
				main.GetComponent<MainSceneCtrl>().AddMiniMob( gameObject );
			else
				main.GetComponent<MainSceneCtrl>().AddMiniBoss( gameObject );

			StartCoroutine( CheckMonsterBaseState() );
		}
		else if( main && AppData.eMainMode == AppData.MAIN_MODE.Main_Tutorial )
		{
			if( !info.bBoss )
				main.GetComponent<TutorialSceneCtrl>().AddMiniMob( gameObject );
			else
				main.GetComponent<TutorialSceneCtrl>().AddMiniBoss( gameObject );

			StartCoroutine( CheckMonsterBaseState() );
		}

		// The death explosion is created once, inactive, and detached from the monster by Boom
		// when it plays.
		if( transform.Find( "After_MonsterDieExplosion" ) == null && DieAnimation != null )
		{
			var go = Instantiate( DieAnimation, transform.gameObject.transform );
			go.name = "After_MonsterDieExplosion";
			go.transform.localPosition = Vector3.zero;
			go.GetComponent<MonsterBoom>().Owner = gameObject;
			go.SetActive( false );
		}

		if( transform.Find( "HitEffects" ) == null && HitAnimation != null )
		{
			var go = Instantiate( HitAnimation, transform.gameObject.transform );
			go.name = "HitEffects";
			go.transform.localPosition = Vector3.zero;
			go.GetComponent<MonsterHitEffects>().Init();
		}

		// This runs for both a newly created child and an existing one, re-centering it and
		// calling Init.
		if( transform.Find( "HitEffects" ) != null )
		{
			var go = transform.Find( "HitEffects" ).gameObject;
			go.transform.localPosition = Vector3.zero;
			go.GetComponent<MonsterHitEffects>().Init();
		}

		if( camMain == null )
			camMain = Camera.main;
	}

	/// <summary>
	/// Recurses into each accepted renderer's object. Contains keeps renderers already collected
	/// through an ancestor's GetComponentsInChildren from being added twice.
	/// </summary>
	public void SetBodySpriteRenderers( GameObject _parent )
	{
		List<SpriteRenderer> lis = new List<SpriteRenderer>( _parent.GetComponentsInChildren<SpriteRenderer>() );
		foreach( var spr in lis )
		{
			if( spr && !liSprRenderes.Contains( spr ) && spr.sortingLayerName.Equals( "Body" ) && !spr.gameObject.name.Equals( "shadow" ) )
			{
				liSprRenderes.Add( spr );
				SetBodySpriteRenderers( spr.gameObject );
			}
		}
	}

	public void CancelCurrentState()
	{
		if( null != procCurrPattern )
		{
			StopCoroutine( procCurrPattern );
			procCurrPattern = null;
		}
	}

	/// <summary>
	/// DFonts exists only if Init found a scene object. The font receives the pool it came from.
	/// </summary>
	public void PrintDamage( float _damage, bool _critical )
	{
		GameObject go = DFonts.Alloc();
		if( go != null )
		{
			go.GetComponent<DamageFont>().Fire( _damage, _critical, DFonts );
		}
	}

	/// <summary>
	/// Looks the child up by name on every call, so renaming it breaks every status ailment method.
	/// </summary>
	public StatusAilments GetStatusAilments()
	{
		if( transform.Find( "StatusAilments" ) == null ) return null;
		return transform.Find( "StatusAilments" ).gameObject.GetComponent<StatusAilments>();
	}

	/// <summary>
	/// Each SA_ method does nothing for bosses or when the status ailment child is absent.
	/// </summary>
	public void SA_Burn()
	{
		if( info.bBoss ) return;
		var sa = GetStatusAilments();
		if( sa )
		{
			sa.Burnning();
		}
	}

	public void SA_Freeze( int _level )
	{
		if( info.bBoss ) return;
		var sa = GetStatusAilments();
		if( sa )
		{
			sa.Freezing( _level );
		}
	}

	public void SA_ElectricShock( int _level )
	{
		if( info.bBoss ) return;
		var sa = GetStatusAilments();
		if( sa )
		{
			sa.ElectricShocking( _level );
		}
	}

	public void SA_Faint()
	{
		if( info.bBoss ) return;
		var sa = GetStatusAilments();
		if( sa )
		{
			sa.Fainting();
		}
	}

	public void SA_Slow( int _level )
	{
		if( info.bBoss ) return;
		var sa = GetStatusAilments();
		if( sa )
		{
			sa.Slowing( _level );
		}
	}

	/// <summary>
	/// Starts each factory's coroutine and remembers the factories so ResumeAllState can restart
	/// them.
	/// </summary>
	public void ComeAnim( params System.Func<IEnumerator>[] _procs )
	{
		StartCoroutine( ImComming( _procs ) );
	}

	/// <summary>
	/// Pins the monster to vInitPos and vInitRot every frame for _during seconds. The first frame
	/// is written before any time is counted.
	/// </summary>
	IEnumerator FreezeInit( float _during )
	{
		float timer = 0;
		float mtimer = _during;
		while( timer < mtimer )
		{
			transform.position = vInitPos;
			transform.rotation = Quaternion.Euler( vInitRot.x, vInitRot.y, vInitRot.z );
			yield return null;
			timer += Time.deltaTime;
		}
	}

	/// <summary>
	/// Resets the state to 0 and replaces the factory list. The new handles are added to
	/// liUsedCoroutines rather than replacing its contents.
	/// </summary>
	IEnumerator ImComming( System.Func<IEnumerator>[] _procs )
	{
		info.nState = 0;
		liCoroutinesFuncs = new List<Func<IEnumerator>>( _procs );
		for( int i = 0; i < _procs.Length; i++ )
		{
			var cr = StartCoroutine( _procs[i]() );
			liUsedCoroutines.Add( cr );
		}
		yield return null;
	}

	/// <summary>
	/// True when the monster lies inside an 18 by 10 box centred on the target. With the target at
	/// (0,0) the box spans x -9..9 and y -5..5, so (8,4) counts and (10,0) does not.
	/// </summary>
	public bool IsAttackableState()
	{
		if( Target == null )
		{
			return false;
		}
		var targetPos = ( Vector2 )Target.transform.position;
		var rect = new Rect( new Vector2( targetPos.x - 9.0f, targetPos.y - 5.0f ),
							 new Vector2( 18.0f, 10.0f ) );
		bool attackableState = rect.Contains( transform.position );

		return attackableState;
	}

	/// <summary>
	/// The pet is searched again each frame until found; distances are recomputed every frame while
	/// the target exists and HP is positive.
	/// </summary>
	protected virtual IEnumerator CheckMonsterBaseState()
	{
		GameObject Pet = GameObject.FindGameObjectWithTag( "Pet" );
		for( ; ; )
		{
			fDistance = 9999;

			if( Target == null )
			{
				Target = AppData.FindPlayer();
			}
			if( Pet == null )
			{
				Pet = GameObject.FindGameObjectWithTag( "Pet" );
			}

			if( Target && info.fHP > 0 )
			{
				// Movement is decided by the player's HP only while no pattern runs; a dead player
				// stops the monster.
				if( procCurrPattern == null )
				{
					if( Target.GetComponent<PlayerCtrl>().info.fHP <= 0 )
					{
						info.bHumming = false;
						info.fRunSpeed = 0;
					}
					else
					{
						info.bHumming = true;
						info.fRunSpeed = info.fDefaultModeSpeed;
					}
				}

				info.vDir = ( Target.transform.position - transform.position ).normalized;
				fDistance = Vector2.Distance( Target.transform.position, transform.position );
				if( Pet != null )
				{
					fDistance_From_Pet = Vector2.Distance( Pet.transform.position, transform.position );
				}
				// Vector2.Angle is unsigned (0..180), so directions pointing down are mirrored
				// into 180..360. For example (0,-1) gives 90, which becomes 270.
				float deg = 0;
				if( info.vDir.y > 0 )
				{
					deg = Vector2.Angle( Vector2.right, info.vDir );
				}
				else
				{
					deg = 360 - Vector2.Angle( Vector2.right, info.vDir );
				}
				// Rotation is frozen while the freeze ailment is active or bHumming is off.
				if( info.bHumming && GetStatusAilments().infoFreeze.nState == 0 )
				{
					transform.rotation = Quaternion.Euler( 0, 0, deg );
				}
			}
			// The HP check also runs with no target, so death still triggers. The loop ends after
			// Death.
			if( info.fHP <= 0 )
			{
				yield return StartCoroutine( EnumeratorActionBeforeDie() );
				Death();
				break;
			}
			yield return null;
		}
	}

	/// <summary>
	/// Subclasses override this to play something before Death; the state loop waits for it to
	/// finish.
	/// </summary>
	public virtual IEnumerator EnumeratorActionBeforeDie()
	{
		yield return null;
	}

	/// <summary>
	/// Rewards differ by mode. Stage goes through ProcDeath and tutorial through ImDie. Gold
	/// dungeon only drops the coin, and loon dungeon only cleans up; neither deactivates the
	/// monster here.
	/// </summary>
	public void Death()
	{
		if( DFonts != null ) DFonts.AllFree();
		var sa = GetStatusAilments();
		if( sa )
		{
			sa.AllEffectOff();
			sa.AllReleaseSA();
		}
		StartCoroutine( Boom() );
		if( AppData.eMainMode == AppData.MAIN_MODE.Main_StageMode )
		{
			StartCoroutine( ProcDeath() );
		}
		else if( AppData.eMainMode == AppData.MAIN_MODE.Main_Tutorial )
		{
			ImDie();
		}
		else if( AppData.eMainMode == AppData.MAIN_MODE.Main_DayDungeon_gold )
		{
			if( coin )
			{
				coin.SetActive( true );
				coin.transform.position = transform.position;
				coin.GetComponent<CoinCtrl>().Init();
			}
		}
		else if( AppData.eMainMode == AppData.MAIN_MODE.Main_DayDungeon_loon )
		{
		}
	}

	/// <summary>
	/// The explosion is unparented so it keeps playing after the monster is deactivated. The sound
	/// plays outside the lobby, or in lobby states ordered before Lobby_Upgrade.
	/// </summary>
	IEnumerator Boom()
	{
		if( transform.Find( "After_MonsterDieExplosion" ) )
		{
			var Animation = transform.Find( "After_MonsterDieExplosion" ).gameObject;
			if( Animation )
			{
				Animation.SetActive( true );
				Animation.transform.SetParent( null );
				Animation.transform.position = gameObject.transform.position;
				Animation.GetComponent<MonsterBoom>().Fire();

				if( AppData.eMainMode != AppData.MAIN_MODE.Main_Lobby )
				{
					//데이던전 상황.
					SoundManager.Instance.Play( "sfx_mon_die_01" );
				}
				else if( AppData.eLobbyState < AppData.LOBBY_STATE.Lobby_Upgrade )
				{
					//로비 입장상황.
					SoundManager.Instance.Play( "sfx_mon_die_01" );
				}
			}
		}
		yield return null;
	}

	/// <summary>
	/// Stage-mode death. It stops the monster, frees bullets, cancels the subclass state and drops
	/// the coin, then decides whether this kill clears the stage.
	/// </summary>
	public IEnumerator ProcDeath()
	{
		info.fRunSpeed = 0;
		ActionBeforeDie();
		CancelAllState();
		if( Target == null )
		{
			Target = AppData.FindPlayer();
		}

		if( coin )
		{
			coin.SetActive( true );
			coin.transform.position = transform.position;
			coin.GetComponent<CoinCtrl>().Init();
		}

		// The kill counter is raised only later in ImDie, so 1 is added here. With 9 kills and 10
		// wanted, 10 >= 10 marks this monster as the last.
		if( Target.GetComponent<PlayerCtrl>().info.nCurrentKillCount + 1 >= main.GetComponent<MainSceneCtrl>().nWantKillCount )
		{
			// 이 녀석이 마지막
			LastManAnimation_Normal explosion = GameObject.Find( "ClearAnimation_Normal" ).GetComponent<LastManAnimation_Normal>();
			explosion.Init( transform.position, BoomRange, 10, info.bBoss );
			explosion.Fire( () =>
			{
				ImDie();
			},
			() =>
			{
				main.GetComponent<MainSceneCtrl>().Clear();
			} );
		}
		else if( info.bBoss )
		{
			// FindGameObjectsWithTag returns only active objects, so bosses already deactivated by
			// ImDie are not counted. Every Enemy-tagged object is assumed to carry a MonsterBase.
			List<GameObject> enemies = new List<GameObject>( GameObject.FindGameObjectsWithTag( "Enemy" ) );
			List<GameObject> bosses = enemies.Where( e =>
			{
				return e.GetComponent<MonsterBase>().info.bBoss;
			} ).ToList();
			List<GameObject> diebosses = bosses.Where( e =>
			{
				return e.GetComponent<MonsterBase>().info.fHP <= 0;
			} ).ToList();

			// Every active boss is dead, this one included. With two bosses and one still alive, 2
			// > 1 and this monster just dies.
			if( bosses.Count <= diebosses.Count )
			{
				// 보스 본체가 나였다.
				int cnt = 0;
				for( int i = 0; i < enemies.Count; i++ )
				{
					var item = enemies[i];
					if( item && item.activeInHierarchy )
					{
						var mb = item.GetComponent<MonsterBase>();
						if( mb )
						{
							// Remaining living minions are killed through their own Death so they
							// get their explosions and rewards.
							if( mb.info.fHP > 0 && !mb.info.bBoss )
							{
								mb.info.fHP = 0;
								mb.Death();
								cnt++;
							}
						}
					}
				}

				// Gives the minion deaths time to play before the clear animation.
				yield return new WaitForSeconds( 1.5f );
				LastManAnimation_Normal lan = GameObject.Find( "ClearAnimation_Normal" ).GetComponent<LastManAnimation_Normal>();
				lan.Init( transform.position, BoomRange, 10, true );
				lan.Fire( () =>
				{
					ImDie();
				},
				() =>
				{
					main.GetComponent<MainSceneCtrl>().Clear();
				} );
			}
			else
			{
				ImDie();
			}

		}
		else
		{
			ImDie();
		}
	}

	/// <summary>
	/// Only stage and tutorial modes are handled; any other mode leaves the object active.
	/// </summary>
	public void ImDie()
	{

		if( AppData.eMainMode == AppData.MAIN_MODE.Main_StageMode )
		{
			if( info.bHasScore )
			{
				Target.GetComponent<PlayerCtrl>().info.nCurrentKillCount++;
				// Gold is the monster's coins times the player's ratio, truncated. For example 10
				// × 1.5 adds 15, and 3 × 1.2 = 3.6 adds 3.
				AppData.nGoldInStage += ( int )( (float)info.nHaveCoin * (float)Target.GetComponent<PlayerCtrl>().info.fGoldRatio );

				// Each hidden kill counter stops rising once it reaches its cap.
				if( HiddenStatus.Instance.GetValue( "kill_200" ) < 200 ) HiddenStatus.Instance.AddValue( "kill_200", 1 );
				if( HiddenStatus.Instance.GetValue( "kill_700" ) < 700 ) HiddenStatus.Instance.AddValue( "kill_700", 1 );
				if( HiddenStatus.Instance.GetValue( "kill_1500" ) < 1500 ) HiddenStatus.Instance.AddValue( "kill_1500", 1 );
			}
			gameObject.SetActive( false );
		}
		else if( AppData.eMainMode == AppData.MAIN_MODE.Main_Tutorial )
		{
			//튜토리얼 처리
			info.fRunSpeed = 0;
			// Tutorial deaths skip ProcDeath, so the stop, bullet and coin steps are repeated
			// here.
			ActionBeforeDie();
			CancelAllState();
			if( Target == null )
			{
				Target = AppData.FindPlayer();
			}

			if( coin )
			{
				coin.SetActive( true );
				coin.transform.position = transform.position;
				coin.GetComponent<CoinCtrl>().Init();
			}

			if( info.bHasScore )
				Target.GetComponent<PlayerCtrl>().info.nCurrentKillCount++;

			gameObject.SetActive( false );
		}
	}

	/// <summary>
	/// Returns all live bullets to their pool; overrides should keep this call.
	/// </summary>
	public virtual void ActionBeforeDie()
	{
		if( Bullets != null )
		{
			Bullets.AllFree();
		}
	}

	/// <summary>
	/// Only acts when AppData.bBossStopAction is set. The monster stays halted until _prop returns
	/// true, and then returns to default speed.
	/// </summary>
	public void Stop( System.Func<bool> _prop )
	{
		if( ( bool )AppData.bBossStopAction )
		{
			StartCoroutine( ProcStop( _prop ) );
		}
	}

	IEnumerator ProcStop( System.Func<bool> _prop )
	{
		CancelCurrentState();
		info.bHumming = false;
		info.fRunSpeed = 0;

		yield return new WaitUntil( _prop );

		info.bHumming = true;
		info.fRunSpeed = info.fDefaultModeSpeed;
	}

	/// <summary>
	/// Restarts the saved factories only when no handles are recorded.
	/// </summary>
	public void ResumeAllState()
	{
		if( liUsedCoroutines.Count == 0 )
		{
			liCoroutinesFuncs.ForEach( ( func ) =>
			{
				if( null != func )
				{
					var cr = StartCoroutine( func() );
					liUsedCoroutines.Add( cr );
				}
			} );
		}
	}

	/// <summary>
	/// Works on a copy of the outer list. Empty sequences are removed first, because looping over
	/// them would never yield and would hang the frame.
	/// </summary>
	protected virtual IEnumerator StateMachine()
	{
		List<List<KeyValuePair<MonsterPattern, ObscuredFloat>>> liSeq_shuffle = new List<List<KeyValuePair<MonsterPattern, ObscuredFloat>>>( info.liSeq );
		List<List<KeyValuePair<MonsterPattern, ObscuredFloat>>> hoxy = liSeq_shuffle.FindAll( ( seq ) =>
		{
			return seq.Count < 1;
		} );
		if( hoxy.Count > 0 )
		{
			for( int i = 0; i < hoxy.Count; i++ )
			{
				liSeq_shuffle.Remove( hoxy[i] );
			}
		}

		// Sequences play in their stored order and repeat forever. For [(A,2),(B,1)], A starts at
		// 0s, B replaces A at 2s, and the cycle restarts at 3s.
		for( ; ; )
		{
			if( liSeq_shuffle.Count > 0 )
			{
				for( int i = 0; i < liSeq_shuffle.Count; i++ )
				{
					List<KeyValuePair<MonsterPattern, ObscuredFloat>> curSeq = liSeq_shuffle[i];
					int cursor = 0;
					float during = 0;
					while( cursor < curSeq.Count )
					{
						// Each pattern is stopped before the next starts, so at most one pattern
						// coroutine runs at a time.
						if( null != procCurrPattern )
						{
							StopCoroutine( procCurrPattern );
						}
						var pair = curSeq[cursor];
						during = ( float )pair.Value;
						procCurrPattern = StartCoroutine( pair.Key( pair.Value ) );
						yield return new WaitForSeconds( during );
						cursor++;
					}
				}
			}
			else
			{
				yield return null;
			}
		}
	}

	/// <summary>
	/// A pattern that waits and then clears procCurrPattern, handing speed control back to
	/// CheckMonsterBaseState.
	/// </summary>
	public IEnumerator NonePattern( float _during )
	{
		yield return new WaitForSeconds( _during );
		procCurrPattern = null;
	}

	/// <summary>
	/// The shadow is always reset to white at alpha 0.2, whatever colour is passed.
	/// </summary>
	public void SetColor( Color _col )
	{
		for( int i = 0; i < liSprRenderes.Count; i++ )
		{
			if( liSprRenderes[i] )
			{
				liSprRenderes[i].color = _col;
			}
		}

		if( transform.Find( "shadow" ) != null )
		{
			transform.Find( "shadow" ).gameObject.GetComponent<SpriteRenderer>().color = new Color( 1, 1, 1, 0.2f );
		}
	}

	public void Hit( Vector2 _hit )
	{
		// State 4 is held for 0.1s after each hit.
		var prev = info.nState;
		if( procSwitchToPrev != null )
		{
			StopCoroutine( procSwitchToPrev );
			// When a hit arrives during an earlier one, the saved state is kept. For example,
			// state 2 is hit, and a second hit at 0.05s restores 2, not 4.
			if( prev == 4 ) prev = nPrevBeforeHit;
		}
		nPrevBeforeHit = prev;
		info.nState = 4;
		// 4 is the default element when no PlayerCtrl target exists; element 2 picks the yellow
		// flash below.
		int ele = 4;

		if( Target && Target.GetComponent<PlayerCtrl>() )
		{
			ele = ( int )Target.GetComponent<PlayerCtrl>().info.nCurrentElement;
		}

		if( transform.Find( "HitEffects" ) != null )
		{
			GameObject go = transform.Find( "HitEffects" ).gameObject;
			go.transform.position = _hit;
			go.GetComponent<MonsterHitEffects>().Effect( ele );
		}

		if( main != null )
		{
			if( AppData.eMainMode == AppData.MAIN_MODE.Main_StageMode )
			{
				main.GetComponent<MainSceneCtrl>().PrintComboView();
			}
			else if( AppData.eMainMode == AppData.MAIN_MODE.Main_DayDungeon_gold || AppData.eMainMode == AppData.MAIN_MODE.Main_DayDungeon_loon )
			{
				main.GetComponent<DayDungeonSceneCtrl>().PrintComboView();
			}
			else if( AppData.eMainMode == AppData.MAIN_MODE.Main_Tutorial )
			{
				main.GetComponent<TutorialSceneCtrl>().PrintComboView();
			}
		}

		procSwitchToPrev = StartCoroutine( SwitchCurrToPrev( prev ) );
		if( ele == 2 )
		{
			StartCoroutine( ProcElectHitAnim() );
		}
		else
		{
			StartCoroutine( ProcWhiteHit() );
		}
	}

	IEnumerator SwitchCurrToPrev( int _prev )
	{
		yield return new WaitForSeconds( 0.1f );
		info.nState = _prev;
		procSwitchToPrev = null;
	}

	/// <summary>
	/// Swaps the shared material to the flash one for 0.1s. Shadows are skipped on the way in, but
	/// every renderer is set back to matState[0].
	/// </summary>
	IEnumerator ProcWhiteHit()
	{
		if( null != matState && matState.Length >= 2 )
		{
			float during = 0.1f;

			for( int i = 0; i < liSprRenderes.Count; i++ )
			{
				if( liSprRenderes[i] && !liSprRenderes[i].gameObject.name.Equals( "shadow" ) )
				{
					liSprRenderes[i].sharedMaterial = matState[1];
				}
			}

			yield return new WaitForSeconds( during );

			for( int i = 0; i < liSprRenderes.Count; i++ )
			{
				if( liSprRenderes[i] )
				{
					liSprRenderes[i].sharedMaterial = matState[0];
				}
			}
		}
		else
		{
			yield break;
		}
	}

	public void DelSprRenderer( SpriteRenderer _spr )
	{
		liSprRenderes.Remove( _spr );
	}

	/// <summary>
	/// The timer advances 720 degrees per second up to 180, so the effect lasts 0.25s. Red follows
	/// sin, peaking at 1 at 0.125s, with green and blue held at 0. Colours end at white.
	/// </summary>
	IEnumerator ProcHitAnim()
	{
		float timer = 0;
		float mtimer = 180;

		GameObject body = transform.Find( "Body" ).gameObject;
		GameObject head = transform.Find( "Head" ).gameObject;
		GameObject weap = transform.Find( "Weapon" ) != null ? transform.Find( "Weapon" ).gameObject : null;
		GameObject weap1 = transform.Find( "Weapon (1)" ) != null ? transform.Find( "Weapon (1)" ).gameObject : null;
		Color col1 = body.GetComponent<SpriteRenderer>().color;
		Color col2 = head.GetComponent<SpriteRenderer>().color;
		Color col3 = weap != null ? weap.GetComponent<SpriteRenderer>().color : Color.white;
		Color col4 = weap1 != null ? weap1.GetComponent<SpriteRenderer>().color : Color.white;
		while( timer < mtimer )
		{
			yield return null;
			float alp = Mathf.Sin( Mathf.Deg2Rad * timer );
			col1.r = alp;
			col2.r = alp;
			col3.r = alp;
			col4.r = alp;
			col1.g = 0;
			col2.g = 0;
			col3.g = 0;
			col4.g = 0;
			col1.b = 0;
			col2.b = 0;
			col3.b = 0;
			col4.b = 0;
			body.GetComponent<SpriteRenderer>().color = col1;
			head.GetComponent<SpriteRenderer>().color = col2;
			if( weap ) weap.GetComponent<SpriteRenderer>().color = col3;
			if( weap1 ) weap1.GetComponent<SpriteRenderer>().color = col4;
			timer += Time.deltaTime * 720;
		}
		col1 = Color.white;
		col2 = Color.white;
		col3 = Color.white;
		col4 = Color.white;
		body.GetComponent<SpriteRenderer>().color = col1;
		head.GetComponent<SpriteRenderer>().color = col2;
		if( weap ) weap.GetComponent<SpriteRenderer>().color = col3;
		if( weap1 ) weap1.GetComponent<SpriteRenderer>().color = col4;
	}

	/// <summary>
	/// Same timing as ProcHitAnim, but red and green move together to give a yellow pulse.
	/// </summary>
	IEnumerator ProcElectHitAnim()
	{
		float timer = 0;
		float mtimer = 180;

		GameObject body = transform.Find( "Body" ).gameObject;
		GameObject head = transform.Find( "Head" ).gameObject;
		GameObject weap = transform.Find( "Weapon" ) != null ? transform.Find( "Weapon" ).gameObject : null;
		Color col1 = body.GetComponent<SpriteRenderer>().color;
		Color col2 = head.GetComponent<SpriteRenderer>().color;
		Color col3 = weap != null ? weap.GetComponent<SpriteRenderer>().color : Color.white;
		while( timer < mtimer )
		{
			yield return null;
			float alp = Mathf.Sin( Mathf.Deg2Rad * timer );
			col1.r = alp;
			col2.r = alp;
			col3.r = alp;
			col1.g = alp;
			col2.g = alp;
			col3.g = alp;
			col1.b = 0;
			col2.b = 0;
			col3.b = 0;
			body.GetComponent<SpriteRenderer>().color = col1;
			head.GetComponent<SpriteRenderer>().color = col2;
			if( weap ) weap.GetComponent<SpriteRenderer>().color = col3;
			timer += Time.deltaTime * 720;
		}
		col1 = Color.white;
		col2 = Color.white;
		col3 = Color.white;
		body.GetComponent<SpriteRenderer>().color = col1;
		head.GetComponent<SpriteRenderer>().color = col2;
		if( weap ) weap.GetComponent<SpriteRenderer>().color = col3;
	}

	/// <summary>
	/// Returns false without the status ailment child. Otherwise it returns true unless the
	/// matching ailment's nState is 0; a type not listed returns true.
	/// </summary>
	public bool IsStatusAilments( StatusAilments.StatusAilmentsType _type )
	{
		StatusAilments sa = GetStatusAilments();
		bool ret = true;
		if( sa == null )
		{
			ret = false;
			return ret;
		}

		switch( _type )
		{
			case StatusAilments.StatusAilmentsType.StatusAilments_Burnning:
				{
					if( sa.infoBurn.nState == 0 ) ret = false;
					break;
				}
			case StatusAilments.StatusAilmentsType.StatusAilments_Freezing:
				{
					if( sa.infoFreeze.nState == 0 ) ret = false;
					break;
				}
			case StatusAilments.StatusAilmentsType.StatusAilments_ElectricShock:
				{
					if( sa.infoElectricShock.nState == 0 ) ret = false;
					break;
				}
			case StatusAilments.StatusAilmentsType.StatusAilments_Fainting:
				{
					if( sa.infoFaint.nState == 0 ) ret = false;
					break;
				}
			case StatusAilments.StatusAilmentsType.StatusAilments_Slow:
				{
					if( sa.infoSlow.nState == 0 ) ret = false;
					break;
				}
		}

		return ret;
	}

	/// <summary>
	/// Removes 1 HP per second while info.bInLava stays true. The do-while applies the first tick
	/// immediately, before the flag is checked.
	/// </summary>
	IEnumerator InLava()
	{
		WaitForSeconds wait = new WaitForSeconds( 1 );
		do
		{
			info.fHP -= 1;
			yield return wait;
		} while( ( bool )info.bInLava );
	}
}
