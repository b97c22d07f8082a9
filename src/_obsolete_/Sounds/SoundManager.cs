/*
 * Keeps one AudioSource per clip on this object, keyed by clip name, and offers play, stop, volume
 * and fade calls that look the name up and do nothing when it is unknown. Start builds the
 * sources, adds a CustomSoundSource component and then pushes per-clip base volumes to it. Init
 * must therefore run before SetDefaultSoundVolume, or every lookup fails. Fades run as coroutines
 * stored in dicEffects under "<name>_fadein" and "<name>_fadeout". Starting either kind cancels
 * both for that name, so at most one fade started here drives a source at a time.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class SoundManager : MonoBehaviour
{
    #region Field
    /// <summary>
    /// Assigned in Awake, so if several managers exist, the last one to wake wins. Other scripts
    /// reach the manager through this field.
    /// </summary>
    public static SoundManager Instance = null;
    public GameObject oriSoundPrefab;
    [SerializeField]
    List<AudioClip> liClips = new List<AudioClip>();
    /// <summary>
    /// Maps each clip name to its AudioSource. It is built once in Init and never shrinks.
    /// </summary>
    Dictionary<string, AudioSource> dicSources = new Dictionary<string, AudioSource>();
    /// <summary>
    /// Holds running fade coroutines keyed by clip name plus "_fadein" or "_fadeout". Entries are
    /// removed only when the next fade on the same name replaces them, so a finished fade's entry
    /// stays until then.
    /// </summary>
    Dictionary<string, Coroutine> dicEffects = new Dictionary<string, Coroutine>();
    #endregion

    /// <summary>
    /// Sets the base volume for each named clip through SetOriginalVolume, which routes it to
    /// CustomSoundSource as BGM or SFX. Names with no matching clip in liClips are skipped without
    /// error.
    /// </summary>
    void SetDefaultSoundVolume()
    {
        SetOriginalVolume("sfx_character_basic_attack_01", 0.3f);
        SetOriginalVolume("sfx_pet_basic_attack_01", 0.6f);
        SetOriginalVolume("sfx_pet_fairy_heal_01", 0.8f);
        SetOriginalVolume("sfx_character_blink_01", 0.3f);
        SetOriginalVolume("sfx_character_dying_01", 1.0f);
        SetOriginalVolume("bgm_title_01", 1.0f);
        SetOriginalVolume("bgm_stage_01", 1.0f);
        SetOriginalVolume("bgm_stage_02", 1.0f);
        SetOriginalVolume("sfx_mon_die_01", 0.65f);
        SetOriginalVolume("bgm_lobi_01", 1.0f);
        SetOriginalVolume("bgm_shop_01", 0.7f);
        SetOriginalVolume("bgm_stage_choice_01", 0.5f);
        SetOriginalVolume("sfx_button_basic_01", 0.40f);
        SetOriginalVolume("sfx_stage_count_number_01", 0.40f);
        SetOriginalVolume("sfx_stage_count_text_01", 0.40f);
        SetOriginalVolume("bgm_skillshop_01", 0.7f);
        SetOriginalVolume("sfx_character_skill_01", 0.40f);
        SetOriginalVolume("sfx_stage_cooltime_on_01", 0.45f);
        SetOriginalVolume("sfx_daily_enter_01", 0.70f);
        SetOriginalVolume("sfx_character_hurt_01", 0.40f);
        SetOriginalVolume("sfx_character_hurt_02", 0.40f);
        SetOriginalVolume("sfx_character_hurt_03", 0.40f);
        SetOriginalVolume("sfx_mon_attack_dia_01", 0.40f);
        SetOriginalVolume("sfx_mon_attack_dia_02", 0.40f);
        SetOriginalVolume("sfx_mon_attack_one_01", 0.40f);
        SetOriginalVolume("sfx_mon_attack_one_02", 0.40f);
        SetOriginalVolume("sfx_mon_attack_stick_01", 0.40f);
        SetOriginalVolume("sfx_mon_attack_stick_02", 0.40f);
        SetOriginalVolume("sfx_mon_cut_01", 0.40f);
        SetOriginalVolume("sfx_mon_dash_01", 0.40f);
        SetOriginalVolume("sfx_mon_scissors_01", 0.28f);
        SetOriginalVolume("sfx_mon_scratch_01", 0.40f);
        SetOriginalVolume("sfx_mon_spin_01", 0.40f);
        SetOriginalVolume("sfx_mon_suicide_count_01", 0.28f);
        SetOriginalVolume("sfx_mon_laser_01", 0.40f);
        SetOriginalVolume("sfx_mon_laser_loop_02", 0.40f);
        SetOriginalVolume("sfx_stage_warning_01", 0.40f);
        SetOriginalVolume("sfx_stage_fail_01", 0.40f);
        SetOriginalVolume("sfx_stage_attribute_steel_break_01", 0.40f);
        SetOriginalVolume("sfx_stage_attribute_stone_break_01", 0.40f);
        SetOriginalVolume("sfx_stage_attribute_wood_break_01", 0.40f);

        SetOriginalVolume("sfx_skill_water_icebolt_01", 0.8f);
        SetOriginalVolume("sfx_skill_water_frost_field_01", 0.8f);
        SetOriginalVolume("sfx_skill_water_ice_arrow_01", 0.8f);
        SetOriginalVolume("sfx_skill_water_shield_break_01", 0.8f);
        SetOriginalVolume("sfx_skill_water_shield_werden_01", 0.8f);

        SetOriginalVolume("sfx_skill_electric_ball+chain_01", 0.8f);
        SetOriginalVolume("sfx_skill_electric_blast_01", 0.8f);
        SetOriginalVolume("sfx_skill_electric_bolt_01", 0.8f);

        SetOriginalVolume("sfx_basic_attack_reload_01", 0.2f);

    }

    private void Awake()
    {
        Instance = this;
    }

    /// <summary>
    /// Order matters here. Sources must exist and CustomSoundSource must be attached before
    /// SetDefaultSoundVolume runs, because SetOriginalVolume needs both the dictionary entry and
    /// the component.
    /// </summary>
    void Start()
    {
        Init();
        var source = gameObject.AddComponent<CustomSoundSource>();
        source.Init();
        SetDefaultSoundVolume();
        // Keeps this object, its sources and the static Instance alive across scene loads.
        DontDestroyOnLoad(gameObject);
    }

    public void Init()
    {
        // The empty check makes repeat calls do nothing once sources exist, so clips added to
        // liClips afterwards are never registered.
        if (dicSources.Count == 0)
        {
            for (int i = 0; i < liClips.Count; i++)
            {
                var clip = liClips[i];
                var source = gameObject.AddComponent<AudioSource>();
                
                source.clip = clip;
                source.volume = 1.0f;
                source.playOnAwake = false;
                // Any clip whose name contains "bgm" anywhere loops, e.g. "bgm_stage_01"; every
                // other clip plays once. This flag later decides the BGM/SFX split in
                // SetOriginalVolume.
                if (clip.name.IndexOf("bgm") > -1)
                {
                    source.loop = true;
                }
                else
                    source.loop = false;

                // Add throws on a duplicate key, so clip names in liClips must be unique.
                dicSources.Add(clip.name, source);
            }
        }
    }

    //volume 1.0을 설정할 audio에 대하여 energy 값을 받아서 설정해준다.
    public void SetOriginalVolume(string _name, float _volume)
    {
        if (dicSources.ContainsKey(_name))
        {
            var source = this.gameObject.GetComponent<CustomSoundSource>();
            if (source != null)
            {
                // The loop flag, not the name, picks the category. Calling Loop on a source
                // beforehand changes which setter is used.
                if (dicSources[_name].loop)
                {
                    source.SetBGMVolume(_name, _volume);
                }
                else
                {
                    source.SetSFXVolume(_name, _volume);
                }
            }
        }
    }

    //system manager 에서 설정. 사운드 매니저의 변수를 기본적으로 컨트롤할 수 있음.
    public void SetVolume(string _name, float _volum)
    {
        if (dicSources.ContainsKey(_name))
        {
            // Writes the AudioSource directly, bypassing CustomSoundSource. A running fade
            // overwrites this value every frame.
            dicSources[_name].volume = _volum;
        }
    }

    public float GetVolume(string _name)
    {
        if (dicSources.ContainsKey(_name))
        {
            return dicSources[_name].volume;
        }

        // -1 marks an unknown name; it lies outside the 0 to 1 range an AudioSource volume holds.
        return -1.0f;
    }

    public void Play(string _name)
    {
        if (dicSources.ContainsKey(_name))
        {
            dicSources[_name].Play();
        }
    }

    public void Loop(string _name, bool _loop)
    {
        if (dicSources.ContainsKey(_name))
        {
            // Changing the flag also changes whether SetOriginalVolume treats this clip as BGM or
            // SFX.
            dicSources[_name].loop = _loop;
        }
    }

    public void PlayDelay(string _name, float _delay)
    {
        if (dicSources.ContainsKey(_name))
        {
            // The delay is in seconds from this call.
            dicSources[_name].PlayDelayed(_delay);
        }
    }

    public void Stop(string _name)
    {
        if (dicSources.ContainsKey(_name))
        {
            dicSources[_name].Stop();
        }
    }

    public bool IsPlaying(string _name)
    {
        if (dicSources.ContainsKey(_name))
        {
            return dicSources[_name].isPlaying;
        }

        return false;
    }

    /// <summary>
    /// Both fade kinds for this name are stopped first, so a fade-in started during a fade-out
    /// takes over instead of both writing the volume each frame. _before runs inside
    /// StartCoroutine, before this method returns. _after runs once the end volume is set.
    /// </summary>
    public void FadeIn(string _name, float _startvolume, float _endvolume, float _length = -1.0f, System.Action _after = null, System.Action _before = null)
    {
        if (dicSources.ContainsKey(_name))
        {
            var source = dicSources[_name];

            var fadeinname = string.Format("{0}_fadein", _name);
            var fadeoutname = string.Format("{0}_fadeout", _name);

            if (dicEffects.ContainsKey(fadeinname))
            {
                StopCoroutine(dicEffects[fadeinname]);
                dicEffects.Remove(fadeinname);
            }
            if (dicEffects.ContainsKey(fadeoutname))
            {
                StopCoroutine(dicEffects[fadeoutname]);
                dicEffects.Remove(fadeoutname);
            }

            var coroutine = StartCoroutine(ProcFadeIn(source, _startvolume, _endvolume, _length, _after, _before));
            dicEffects.Add(fadeinname, coroutine);
        }
    }

    /// <summary>
    /// Cancels fades the same way FadeIn does. Both coroutines step the volume identically, so the
    /// fade's direction comes only from the start and end values passed in.
    /// </summary>
    public void FadeOut(string _name, float _startvolume, float _endvolume, float _length = -1.0f, System.Action _after = null, System.Action _before = null)
    {
        if (dicSources.ContainsKey(_name))
        {
            var source = dicSources[_name];
            var fadeinname = string.Format("{0}_fadein", _name);
            var fadeoutname = string.Format("{0}_fadeout", _name);
            if (dicEffects.ContainsKey(fadeinname))
            {
                StopCoroutine(dicEffects[fadeinname]);
                dicEffects.Remove(fadeinname);
            }
            if (dicEffects.ContainsKey(fadeoutname))
            {
                StopCoroutine(dicEffects[fadeoutname]);
                dicEffects.Remove(fadeoutname);
            }
            var coroutine = StartCoroutine(ProcFadeOut(source, _startvolume, _endvolume, _length, _after, _before));
            dicEffects.Add(fadeoutname, coroutine);
        }
    }

    /// <summary>
    /// The fade lasts for the clip's remaining play time, capped by _length unless _length is -1.
    /// Example: a 10 s clip at time 4 with _length 2 fades over min(2, 6) = 2 s; with _length -1 it
    /// fades over 6 s.
    /// </summary>
    IEnumerator ProcFadeIn(AudioSource _source, float _startvolume, float _endvolume, float _length = -1.0f, System.Action _after = null, System.Action _before = null)
    {
        if (_before != null)
            _before();

        // Waits one frame before reading source.time, so changes made by _before, such as starting
        // playback, are already in effect.
        yield return null;

        var current = _source.time;
        var end = _source.clip.length;
        var timer = 0.0f;
        var mtimer = end - current;
        var start_volum = _startvolume;
        var end_volum = _endvolume;

        if (_length != -1.0f)
        {
            mtimer = Mathf.Min(_length, mtimer);
        }

        _source.volume = start_volum;
        // If the duration is zero or less, the loop is skipped and the volume jumps to the end
        // value. Lerp clamps its fraction at 1, so overshoot on the last frame cannot pass the end
        // volume. Example: 0 to 1 over 2 s gives 0.25 after 0.5 s.
        while (timer < mtimer)
        {
            yield return null;
            timer += Time.deltaTime;
            _source.volume = Mathf.Lerp(start_volum, end_volum, timer / mtimer);
        }

        _source.volume = end_volum;

        if (_after != null)
            _after();
    }

    /// <summary>
    /// Works exactly like ProcFadeIn: same duration rule, same one-frame wait and same linear step.
    /// </summary>
    IEnumerator ProcFadeOut(AudioSource _source, float _startvolume, float _endvolume, float _length = -1.0f, System.Action _after = null, System.Action _before = null)
    {
        if (_before != null)
            _before();

        yield return null;

        var current = _source.time;
        var end = _source.clip.length;
        var timer = 0.0f;
        var mtimer = end - current;
        var start_volum = _startvolume;
        var end_volum = _endvolume;

        if (_length != -1.0f)
        {
            mtimer = Mathf.Min(_length, mtimer);
        }

        _source.volume = start_volum;
        while (timer < mtimer)
        {
            yield return null;
            timer += Time.deltaTime;
            _source.volume = Mathf.Lerp(start_volum, end_volum, timer / mtimer);
        }

        _source.volume = end_volum;

        if (_after != null)
            _after();
    }
}
