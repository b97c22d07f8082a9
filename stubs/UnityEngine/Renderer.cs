// Stand-in for the Unity engine (UnityEngine): plain, headless; renderers, materials, sprites and textures hold their settings, nothing is drawn.
using System.Collections.Generic;

namespace UnityEngine
{
	public class Renderer : Component
	{
		Material matShared;
		Material matOwn;

		public bool enabled { get; set; } = true;
		public string sortingLayerName { get; set; } = "Default";
		public int sortingOrder { get; set; }

		public Material sharedMaterial
		{
			get => matOwn ?? matShared;
			set { matShared = value; matOwn = null; }
		}

		// The renderer's own copy, made on first use, as in Unity.
		public Material material
		{
			get
			{
				if (matOwn == null) matOwn = matShared != null ? new Material(matShared) : new Material();
				return matOwn;
			}
			set => matOwn = value;
		}
	}

	public sealed class SpriteRenderer : Renderer
	{
		public Color color { get; set; } = Color.white;
		public Sprite sprite { get; set; }
	}

	// A blank placeholder: it records the texture settings it is given.
	public class Material : Object
	{
		internal readonly Dictionary<string, Vector2> dicOffsets = new Dictionary<string, Vector2>();
		internal readonly Dictionary<string, Vector2> dicScales = new Dictionary<string, Vector2>();
		internal Texture texMain;

		public Material() { }

		internal Material(Material _source)
		{
			name = _source.name + " (Instance)";
			dicOffsets = new Dictionary<string, Vector2>(_source.dicOffsets);
			dicScales = new Dictionary<string, Vector2>(_source.dicScales);
			texMain = _source.texMain;
		}

		/// <summary>
		/// Write-only in this stub; Unity's mainTexture can also be read.
		/// </summary>
		public Texture mainTexture { set => texMain = value; }

		public void SetTextureOffset(string _name, Vector2 _offset) => dicOffsets[_name] = _offset;
		public void SetTextureScale(string _name, Vector2 _scale) => dicScales[_name] = _scale;
	}

	public class Texture : Object
	{
		internal int nWidth, nHeight;
	}

	// A blank placeholder of the given size in pixels.
	public sealed class Texture2D : Texture
	{
		public Texture2D(int _width = 0, int _height = 0) { nWidth = _width; nHeight = _height; }
	}

	// A blank placeholder covering a whole blank texture of the given size in pixels.
	public sealed class Sprite : Object
	{
		readonly Texture2D tex;

		public Sprite(int _width = 0, int _height = 0) { tex = new Texture2D(_width, _height); }

		public Rect rect => new Rect(Vector2.zero, new Vector2(tex.nWidth, tex.nHeight));
		public Rect textureRect => rect;
		public Texture2D texture => tex;
	}
}
