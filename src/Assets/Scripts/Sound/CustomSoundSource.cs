/*
 * Splits this object's AudioSources into one-shot effects (loop off) and music (loop on) and keeps
 * each one's base volume. Two coroutines poll the AppData sound flags every frame and refresh
 * volumes only when a flag changes. Init must run before the refresh or SetXVolume calls, because
 * they index the lists it builds.
 */
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;

public class CustomSoundSource : MonoBehaviour
{
	List<AudioSource> sources;

	List<AudioSource> sfxs;
	List<AudioSource> bgms;

	/// <summary>
	/// Filled in the same order as sfxs and bgms; a refresh multiplies each of these by 1 or 0.
	/// </summary>
	List<float> liOris_sfx = new List<float>();
	List<float> liOris_bgm = new List<float>();

	bool bPrevSFX;
	bool bPrevBGM;

	void Start()
	{
		Init();

		StartCoroutine(CheckSFXVolum());
		StartCoroutine(CheckBGMVolum());
	}

	public void StartCheckSFXVolum()
	{
		StartCoroutine(CheckSFXVolum());
	}
	public void StartCheckBGMVolum()
	{
		StartCoroutine(CheckBGMVolum());
	}

	public void RefleshSFXVolum()
	{
		float _f = 1f;

		_f = (bool)AppData.bSFX ? _f : 0f;

		for (int a = 0; a < sfxs.Count; a++)
		{
			AudioSource s = sfxs[a];

			// Skips any source whose loop flag was switched on after Init.
			if (s && false == s.loop) s.volume = liOris_sfx[a] * _f;
		}
	}

	public void RefleshBGMVolum()
	{
		float _f = 1f;

		_f = (bool)AppData.bBGM ? _f : 0f;

		for (int a = 0; a < bgms.Count; a++)
		{
			AudioSource s = bgms[a];

			if (s && s.loop) s.volume = liOris_bgm[a] * _f;
		}
	}

	IEnumerator CheckSFXVolum()
	{
		while (true)
		{
			// bPrevSFX starts false, so if the flag is already on at start, the first frame
			// refreshes every effect to its base volume.
			if (bPrevSFX != (bool)AppData.bSFX)
			{
				RefleshSFXVolum();
				bPrevSFX = (bool)AppData.bSFX;
			}

			yield return null;
		}
	}

	IEnumerator CheckBGMVolum()
	{
		while (true)
		{
			if (bPrevBGM != (bool)AppData.bBGM)
			{
				RefleshBGMVolum();
				bPrevBGM = (bool)AppData.bBGM;
			}

			yield return null;
		}
	}

	public void Init()
	{
		// Runs once; later calls keep the lists built the first time.
		if (null == sources)
		{
			sources = new List<AudioSource>(gameObject.GetComponents<AudioSource>());
			sfxs = sources.Where(s => s.loop == false).ToList();
			bgms = sources.Where(s => s.loop == true).ToList();

			for (int a = 0; a < sfxs.Count; a++) if (sfxs[a]) liOris_sfx.Add(sfxs[a].volume);
			for (int a = 0; a < bgms.Count; a++) if (bgms[a]) liOris_bgm.Add(bgms[a].volume);
		}
	}

	public void SetSFXVolume(string _name, float _volume)
	{
		// Changes only the stored base volume; it takes effect on the next RefleshSFXVolum call.
		int idx = sfxs.FindIndex(s => s.clip.name.Equals(_name));
		if (idx > -1)
		{
			liOris_sfx[idx] = _volume;
		}
	}

	public void SetBGMVolume(string _name, float _volume)
	{
		int idx = bgms.FindIndex(s => s.clip.name.Equals(_name));
		if (idx > -1)
		{
			liOris_bgm[idx] = _volume;
		}
	}

	public void Play(int _idx)
	{
		// Indexes the full GetComponents list, not sfxs or bgms.
		if (null != sources && 0 < sources.Count && sources.Count > _idx)
		{
			sources[_idx].Play();
		}
	}

	public void PlayDelay(int _idx, float _delay)
	{
		if (null != sources && 0 < sources.Count && sources.Count > _idx)
		{
			sources[_idx].PlayDelayed(_delay);
		}
	}

	public void Stop(int _idx)
	{
		if (null != sources && 0 < sources.Count && sources.Count > _idx)
		{
			sources[_idx].Stop();
		}
	}
}
