// Stand-in for the Unity engine (UnityEngine): plain, headless; the Animator keeps its parameters and state name, nothing animates.
using System.Collections.Generic;

namespace UnityEngine
{
	public enum AnimatorCullingMode
	{
		AlwaysAnimate = 0,
		CullUpdateTransforms = 1,
		CullCompletely = 2,
	}

	public struct AnimatorStateInfo
	{
		internal AnimatorStateInfo(float _length) { length = _length; }

		public float length { get; }
	}

	public sealed class Animator : Behaviour
	{
		// Every state lasts this long (seconds): there are no clips to measure.
		internal const float fStateLength = 0.5f;

		readonly Dictionary<string, bool> dicBools = new Dictionary<string, bool>();

		internal string strState;
		internal bool bPlayback = true;

		public AnimatorCullingMode cullingMode { get; set; }

		// The parameters set so far.
		public int parameterCount => dicBools.Count;

		public void SetBool(string _name, bool _value) => dicBools[_name] = _value;

		internal bool GetBool(string _name) => dicBools.TryGetValue(_name, out bool b) && b;

		public AnimatorStateInfo GetCurrentAnimatorStateInfo(int _layer) => new AnimatorStateInfo(fStateLength);

		public void Play(string _state) { strState = _state; bPlayback = true; }

		public void StopPlayback() => bPlayback = false;
	}
}
