/*
 * Forwards a sound name to the SoundManager singleton's Play.
 */
using UnityEngine;

public class SoundPlayerDelegator : MonoBehaviour
{
	public void Play(string _name)
	{
		SoundManager.Instance.Play(_name);
	}
}
