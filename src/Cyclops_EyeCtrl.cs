/*
 * Runs one eye-laser attack. Init hands it a laser object, that laser's pool and a target point,
 * then starts a coroutine. The coroutine fades the eye in, turns it toward the target, starts the
 * laser's controller and holds the beam. It then returns both objects to their pools, so the pool
 * field must be set before the sequence ends.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class Cyclops_EyeCtrl : MonoBehaviour
{
    public ObjectPool pool;

    private Vector3 target;
    private GameObject rasor;
    private ObjectPool rasor_pool;

    public void Init(GameObject _rasor, ObjectPool _rasor_pool, Vector3 _target)
    {
        rasor = _rasor;
        rasor_pool = _rasor_pool;
        target = _target;
        // Starts the laser's main sprite at zero width so it stays invisible until the beam phase.
        rasor.transform.Find("spr").transform.localScale = new Vector3(0f, 1f, 1f);
        StartCoroutine(this.Anim());
    }

    private IEnumerator Anim()
    {
        float timer = 0f;
        float mtimer = 0.1f;
        SpriteRenderer spr = GetComponentInChildren<SpriteRenderer>();

        while(timer < mtimer) {
            yield return null;
            timer += Time.deltaTime;
            float a = 1f * (timer / mtimer);
            spr.color = new Color(1f, 1f, 1f, a);
        }
        // The loop can overshoot the 0.1 second mark, so the color is snapped to full opacity
        // afterward.
        spr.color = Color.white;

        Vector3 tar_pos = target;

        Vector2 dir = (tar_pos - this.transform.position).normalized;
        // Vector2.Angle is unsigned (0 to 180), so downward directions are mirrored: a direction
        // of (0, -1) gives 90, which is stored as 270.
        float deg = dir.y < 0f ? (360f - Vector2.Angle(Vector2.right, dir)) : Vector2.Angle(Vector2.right, dir);

        Quaternion start = this.transform.rotation;
        Quaternion end = Quaternion.Euler(0f, 0f, deg);

        SoundManager.Instance.Play("sfx_mon_laser_01");

        timer = 0f;
        mtimer = 0.5f;
        while(timer < mtimer) {
            yield return null;
            timer += Time.deltaTime;
            this.transform.rotation = Quaternion.Slerp(start, end, timer / mtimer);
        }
        this.transform.rotation = end;

        Quaternion rasor_dir = Quaternion.Euler(0f, 0f, deg);
        rasor.transform.rotation = rasor_dir;

        // The laser is rotated before its controller begins raycasting.
        rasor.GetComponent<Cyclops_RasorCtrl>().Init();
        yield return new WaitForSeconds(0.5f);

        GameObject rasor_spr = rasor.transform.Find("spr").gameObject;
        GameObject rasor_spr_2 = rasor.transform.Find("spr (1)").gameObject;

        timer = 0f;
        mtimer = 1.5f;
        float lx = 0f;
        rasor.transform.position = this.transform.position;
        float maxdist = Vector2.Distance(target, this.transform.position);
        
        while(timer < mtimer) {
            yield return null;
            timer += Time.deltaTime;
            lx += Time.deltaTime * (maxdist / mtimer);
            rasor_spr.transform.localScale = new Vector3(4f, 1f, 1f);
            rasor_spr_2.transform.localScale = new Vector3(4f, 1f, 1f);
        }

        yield return new WaitForSeconds(0.5f);
        // Both objects go back to their pools only after the extra half-second hold, so the beam
        // stays visible until then.
        rasor_pool.Free(rasor);
        pool.Free(this.gameObject);
    }
}
