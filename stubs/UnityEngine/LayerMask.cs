// Stand-in for the Unity engine (UnityEngine): working replacement; layer names of the project settings (Unity's built-in
// layers, and the game's one user layer "Viewer" in the first user slot, since the project settings are not shipped).
using System.Collections.Generic;

namespace UnityEngine
{
	public struct LayerMask
	{
		static readonly Dictionary<string, int> dicLayers = new Dictionary<string, int>
		{
			{ "Default", 0 }, { "TransparentFX", 1 }, { "Ignore Raycast", 2 }, { "Water", 4 }, { "UI", 5 }, { "Viewer", 8 },
		};

		// -1 for a name the project doesn't define.
		public static int NameToLayer(string _name) => _name != null && dicLayers.TryGetValue(_name, out int n) ? n : -1;
	}
}
