/*
 * Static front for the CustomSoundSource on this object. Awake registers the most recently awoken
 * instance, and Play, PlayDelay and Stop forward the source index to it.
 */
using UnityEngine;

public class SoundPlayer : MonoBehaviour
{
	static SoundPlayer Instance = null;

	CustomSoundSource source;

	void Awake()
	{
		Instance = this;
		source = gameObject.GetComponent<CustomSoundSource>();
	}

	public static void Play(int _idx)
	{
		if (Instance.source)
		{
			Instance.source.Play(_idx);
		}
	}

	public static void PlayDelay(int _idx, float _delay)
	{
		if (Instance.source)
		{
			Instance.source.PlayDelay(_idx, _delay);
		}
	}

	public static void Stop(int _idx)
	{
		if (Instance.source)
		{
			Instance.source.Stop(_idx);
		}
	}
}
