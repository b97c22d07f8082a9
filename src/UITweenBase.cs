using UnityEngine;

// enabled 인 동안 duration 에 걸쳐 시작값 -> 끝값, Restart 로 처음부터
public abstract class UITweenBase : MonoBehaviour
{
	public enum LOOP_TYPE
	{
		Once,
		Loop,
		PingPong,
	}

	public float duration = 1.0f;
	public LOOP_TYPE eLoop = LOOP_TYPE.Once;

	protected float fTimer = 0.0f;

	public void Restart()
	{
		fTimer = 0.0f;
		Apply(0.0f);
	}

	protected virtual void Update()
	{
		fTimer += Time.deltaTime;

		// A duration of zero or less jumps straight to t = 1. With Loop, 1 % 1 turns that into 0
		// on every frame.
		float t = (duration > 0.0f) ? fTimer / duration : 1.0f;
		if (eLoop == LOOP_TYPE.Loop)
		{
			t = t % 1.0f;
		}
		else if (eLoop == LOOP_TYPE.PingPong)
		{
			t = t % 2.0f;
			// Folds 1 to 2 back down. For example, t = 1.5 gives 0.5.
			t = (t > 1.0f) ? 2.0f - t : t;
		}
		else
		{
			t = Mathf.Clamp01(t);
		}
		Apply(t);
	}

	// _t : 0 = 시작값, 1 = 끝값
	protected abstract void Apply(float _t);
}
