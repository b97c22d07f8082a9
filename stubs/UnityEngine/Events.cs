// Stand-in for the Unity engine (UnityEngine.Events): working replacement; parameterless events with runtime listeners.
using System.Collections.Generic;

namespace UnityEngine.Events
{
	public delegate void UnityAction();

	public abstract class UnityEventBase
	{
		internal readonly List<UnityAction> liListeners = new List<UnityAction>();

		public void RemoveAllListeners() => liListeners.Clear();
	}

	public class UnityEvent : UnityEventBase
	{
		public void AddListener(UnityAction _call) => liListeners.Add(_call);

		// Listeners added or removed during the call take effect from the next one.
		public void Invoke()
		{
			foreach (UnityAction a in liListeners.ToArray()) a();
		}
	}
}
