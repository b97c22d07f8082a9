using UnityEngine;
using System.Collections;

public class LinearRotatable : MonoBehaviour 
{
	float fVelocity = 0f;
	public float angularVelocity
	{
		get { return fVelocity; }
		set
		{
			// A non-zero value restarts rotation; zero stops it and keeps the current angle.
			fVelocity = value;
			if (fVelocity != 0f)
			{
				Rotate();
			}
			else
			{
				Stop();
			}
		}
	}

	float fTimer = 0f;
	void Rotate()
	{
		Stop();
		if (gameObject.activeInHierarchy)
		{
			procLinear = StartCoroutine(ProcRotate());
		}
	}

	void Stop()
	{
		if (procLinear != null)
		{
			StopCoroutine(procLinear);
		}
	}

	Coroutine procLinear;
	IEnumerator ProcRotate()
	{
		fTimer = 0f;

		Transform trans = gameObject.transform;
		// The angle restarts from 0 on each start, while speed changes are read every frame.
		float deg = 0f;
		while (true)
		{
			float dt = fVelocity * Time.deltaTime;
			deg += dt;
			trans.rotation = Quaternion.Euler(0f, 0f, deg);

			yield return null;
			fTimer += Time.deltaTime;
		}
	}

	void OnDisable()
	{
		Stop();
	}
}
