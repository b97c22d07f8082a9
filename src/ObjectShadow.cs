using UnityEngine;

public class ObjectShadow : MonoBehaviour
{
	private Vector2 oriPos = Vector2.zero;
	// Use this for initialization
	void Start ()
	{
		oriPos = transform.localPosition;
	}
	
	// Update is called once per frame
	void Update ()
	{
		// Each frame restores the starting local offset and cancels any world rotation.
		transform.localPosition = oriPos;
		transform.rotation = Quaternion.Euler (0, 0, 0);
	}
}
