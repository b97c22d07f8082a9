/*
 * Base for UI tweens. Play resets the timer and shows the start, or the end when played backward.
 * Each frame, Update waits Delay seconds, then passes a 0..1 progress over GetDuring() seconds to
 * the subclass's Apply. At the end, Once stops and sets IsDone, Loop repeats, and PingPong also
 * flips direction. actAfter fires at every end.
 */
using UnityEngine;
using UnityEngine.Events;

// UI 연출 공용 : Delay 후 During 동안 Start -> End
public abstract class UIActionBase : MonoBehaviour
{
	public enum LOOP_TYPE
	{
		Once,
		Loop,
		PingPong,
	}

	public float Delay = 0.0f;
	public float During = 1.0f;
	public LOOP_TYPE eLoop = LOOP_TYPE.Once;
	public UnityEvent actAfter = new UnityEvent();

	public bool IsDone
	{
		get { return bDone; }
	}

	protected bool bPlaying = false;
	protected bool bForward = true;
	protected bool bDone = false;
	protected float fTimer = 0.0f;

	public void Play(bool _forward = true)
	{
		bForward = _forward;
		bPlaying = true;
		bDone = false;
		fTimer = 0.0f;
		Apply(bForward ? 0.0f : 1.0f);
	}

	public void Stop()
	{
		bPlaying = false;
	}

	public void ReSet()
	{
		bPlaying = false;
		bDone = false;
		fTimer = 0.0f;
		Apply(0.0f);
	}

	protected virtual float GetDuring()
	{
		return During;
	}

	protected virtual void Update()
	{
		if (!bPlaying)
		{
			return;
		}

		fTimer += Time.deltaTime;
		if (fTimer < Delay)
		{
			return;
		}

		float during = GetDuring();
		// A zero or negative duration jumps straight to 1. For example, with Delay 0.5, During 1
		// and fTimer 1.0, t is 0.5.
		float t = (during > 0.0f) ? Mathf.Clamp01((fTimer - Delay) / during) : 1.0f;
		Apply(bForward ? t : 1.0f - t);
		if (t < 1.0f)
		{
			return;
		}

		if (eLoop == LOOP_TYPE.Once)
		{
			bPlaying = false;
			bDone = true;
		}
		else
		{
			if (eLoop == LOOP_TYPE.PingPong)
			{
				bForward = !bForward;
			}
			// Setting the timer to Delay rather than 0 makes repeats skip the delay.
			fTimer = Delay;
		}
		actAfter.Invoke();
	}

	// _t : 0 = Start, 1 = End
	protected abstract void Apply(float _t);
}
