// Stand-ins for UnityEngine.Material, Shader, Texture and Texture2D: state only (no pixels are drawn). A material
// keeps its shader and named properties; a colour never set reads white. Shader.Find gives one shader per name.
using System.Collections.Generic;

namespace UnityEngine
{
	public class Material : Object
	{
		readonly Dictionary<string, object> props = new Dictionary<string, object>();
		public Shader shader;

		internal Material() { }
		public Material(Shader shader) { this.shader = shader; }
		public Material(Material source) { shader = source.shader; name = source.name; props = new Dictionary<string, object>(source.props); }

		T Get<T>(string n, T none) => props.TryGetValue(n, out var v) ? (T)v : none;
		public Color GetColor(string propertyName) => Get(propertyName, Color.white);
		public void SetColor(string propertyName, Color color) => props[propertyName] = color;
		public void SetFloat(string propertyName, float value) => props[propertyName] = value;
		public Texture GetTexture(string propertyName) => Get<Texture>(propertyName, null);
		public void SetTexture(string propertyName, Texture texture) => props[propertyName] = texture;

		public Color color { get => GetColor("_Color"); set => SetColor("_Color", value); }
		public Texture mainTexture { get => GetTexture("_MainTex"); set => SetTexture("_MainTex", value); }
		public Vector2 mainTextureScale { get => Get("_MainTex scale", Vector2.one); set => props["_MainTex scale"] = value; }
		public Vector2 mainTextureOffset { get => Get("_MainTex offset", Vector2.zero); set => props["_MainTex offset"] = value; }
	}

	public class Shader : Object
	{
		static readonly Dictionary<string, Shader> found = new Dictionary<string, Shader>();
		internal Shader() { }
		/// <summary>
		/// Any name yields a shader here, made on first request; Unity's Shader.Find returns null
		/// for a shader it cannot find.
		/// </summary>
		public static Shader Find(string name)
		{
			if (!found.TryGetValue(name, out var s)) found[name] = s = new Shader { name = name };
			return s;
		}
	}

	public class Texture : Object
	{
		internal int w, h;
		internal Texture() { }
		public int width => w;
		public int height => h;
	}

	public class Texture2D : Texture
	{
		Color[] pixels = new Color[0];
		internal Texture2D() { }
		public Texture2D(int width, int height) { w = width; h = height; pixels = new Color[width * height]; }
		public void SetPixel(int x, int y, Color color) { if (x >= 0 && y >= 0 && x < w && y < h) pixels[y * w + x] = color; }
		/// <summary>
		/// Does nothing here; in Unity, Apply uploads the pixels set with SetPixel to the GPU.
		/// </summary>
		public void Apply() { }
	}
}
