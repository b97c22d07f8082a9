/*
 * Singleton, reachable through Instance from Awake on, that survives scene loads and holds private
 * lists of generic, circle and box colliders.
 */
using System.Collections.Generic;
using UnityEngine;

public class CollisionManager : MonoBehaviour
{

    public static CollisionManager Instance = null;

    private List<TGS_Collider> liColliders = new List<TGS_Collider>();
    private List<TGS_CircleCollider> liCircles = new List<TGS_CircleCollider>();
    private List<TGS_BoxCollider> liBoxes = new List<TGS_BoxCollider>();

    private void Awake()
    {
        Instance = this;
    }

    // Use this for initialization
    private void Start()
    {
        DontDestroyOnLoad(this.gameObject);
    }
}
