/*
 * Launcher that fans out four wing projectiles from fixed offsets around itself. Each wing is
 * aimed at the target and then turned by the same extra angle. Its own disposal does nothing.
 */
using UnityEngine;

public class HarpyBulletCtrl : MonsterBulletBaseCtrl {

    public GameObject[] wings;
    /// <summary>
    /// One offset per wing, spaced one unit apart along y. Init reads the first four entries here
    /// and in wings.
    /// </summary>
    public Vector3[] poss = {
        new Vector3(0,1.5f,0), new Vector3(0,0.5f,0), new Vector3(0,-0.5f,0), new Vector3(0,-1.5f,0),
    };

    public override void ActionBeforeDispose() {

    }

    public void Init(GameObject _target, float _angle) {

        if (_target == null) {
            return;
        }

        for (int i = 0; i < 4; i++) {
            wings[i].SetActive(true);
            wings[i].transform.position = transform.position + poss[i];

            Vector2 dir = _target.transform.position - wings[i].transform.position;
            dir.Normalize();
            // Turns every wing's heading about z by the same _angle, so zero aims each one
            // straight at the target.
            dir = Quaternion.Euler(new Vector3(0, 0, _angle)) * dir;

            float deg = dir.y < 0 ? 360 - Vector2.Angle(dir, Vector2.right) : Vector2.Angle(dir, Vector2.right);
            wings[i].GetComponent<HarpyWingBulletCtrl>().Owner = this.Owner;
            wings[i].transform.rotation = Quaternion.Euler(0, 0, deg);
            wings[i].GetComponent<LinearMovable>().velocity = dir * 5.04f;
        }
    }

}
