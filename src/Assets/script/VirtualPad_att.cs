using UnityEngine;

// 공격 패드 : 누르고 있는 동안 그 방향으로 기본 공격, 끄면(enabled = false) 멈춤
public class VirtualPad_att : VirtualPad
{
	protected override void Apply(PlayerCtrl _ctrl, Vector2 _dir)
	{
		if (_dir != Vector2.zero)
		{
			_ctrl.info.vDir = _dir.normalized;
		}
		_ctrl.info.bAtt = (_dir != Vector2.zero);
	}

	void Update()
	{
		if (vDir != Vector2.zero && player != null)
		{
			player.BaseAttack();
		}
	}
}
