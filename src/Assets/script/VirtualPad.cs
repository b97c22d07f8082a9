/*
 * Turns a pad direction into movement flags on the PlayerCtrl tagged Player. A non-zero direction
 * sets a normalized vMoveDir and bMove. Zero clears bMove but keeps the last direction. Disabling
 * the component clears any held direction, and input while disabled is ignored.
 */
using UnityEngine;

// 이동 패드 : 누른 방향으로 플레이어 이동, 끄면(enabled = false) 멈춤
public class VirtualPad : MonoBehaviour
{
	public PlayerCtrl player = null;
	public Vector2 vDir = Vector2.zero;

	public void OnPad(Vector2 _dir)
	{
		if (!enabled)
		{
			return;
		}
		vDir = _dir;
		PlayerCtrl ctrl = GetPlayer();
		if (ctrl != null)
		{
			Apply(ctrl, vDir);
		}
	}

	public void OnRelease()
	{
		OnPad(Vector2.zero);
	}

	protected virtual void Apply(PlayerCtrl _ctrl, Vector2 _dir)
	{
		if (_dir != Vector2.zero)
		{
			_ctrl.info.vMoveDir = _dir.normalized;
		}
		_ctrl.info.bMove = (_dir != Vector2.zero);
	}

	protected virtual void OnDisable()
	{
		if (vDir != Vector2.zero)
		{
			vDir = Vector2.zero;
			PlayerCtrl ctrl = GetPlayer();
			if (ctrl != null)
			{
				Apply(ctrl, vDir);
			}
		}
	}

	protected PlayerCtrl GetPlayer()
	{
		// The tag search repeats on every call until a player is found, then the result is cached.
		if (player == null)
		{
			GameObject ob = GameObject.FindGameObjectWithTag("Player");
			if (ob != null)
			{
				player = ob.GetComponent<PlayerCtrl>();
			}
		}
		return player;
	}
}
