using UnityEngine;
using System.Collections;

public class LinearMovable : MonoBehaviour 
{
	Vector2 vVelocity = Vector2.zero;
	public Vector2 velocity
	{
		get { return vVelocity; }
		// Any non-zero value restarts movement from the new velocity; zero stops it.
		set
		{
			vVelocity = value;
			if (vVelocity != Vector2.zero)
			{
				Move();
			}
			else
			{
				Stop();
			}
		}
	}

	float fTimer = 0f;
	float fDrag = 0f;
	public float drag
	{
		get { return fDrag; }
		set { fDrag = value; }
	}

	float fForce = 0f;
	public float force
	{
		get { return fForce; }
		set { fForce = value; }
	}

	void Move()
	{
		// Stopping first keeps at most one movement coroutine running.
		Stop();
		// While inactive nothing starts; the velocity is stored but has no effect until it is set
		// again.
		if (gameObject.activeInHierarchy)
		{
			procLinear = StartCoroutine(ProcMove());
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
	IEnumerator ProcMove()
	{
		fTimer = 0f;
		Transform trans = gameObject.transform;
		// Velocity is captured once at start, so later changes only apply through the setter.
		Vector2 vel = vVelocity;

		while (true)
		{
			Vector2 real = vel;

			if (fForce != 0f)
			{
				// Turns the captured velocity by force * deltaTime degrees each frame; the turn is
				// not cumulative.
				real = Quaternion.Euler(0f, 0f, fForce * Time.deltaTime) * vel;
			}

			real *= Time.deltaTime;

			trans.position += new Vector3(real.x, real.y);
			yield return null;
			fTimer += Time.deltaTime;

			if (drag > 0f)
			{
				Vector2 delta = (Vector2.one * Time.deltaTime * drag).normalized;
				if (vel.x > 0f && vel.y > 0f)
				{
					vel -= delta;
				}
			}
		}
	}

	void OnDisable()
	{
		Stop();
	}
}
