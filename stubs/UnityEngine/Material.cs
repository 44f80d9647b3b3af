// Stand-in for the Unity engine API (UnityEngine): Material and Shader keeping their properties, no renderer, not Unity's code.
using System.Collections.Generic;

namespace UnityEngine
{
	public class Shader : Object
	{
		static readonly Dictionary<string, Shader> shaders = new Dictionary<string, Shader>();

		Shader(string name) { this.name = name; }

		// Every name is found (there are no shader files); the same name gives the same Shader.
		public static Shader Find(string name)
		{
			Shader s;
			if (!shaders.TryGetValue(name, out s)) shaders[name] = s = new Shader(name);
			return s;
		}
	}

	public class Material : Object
	{
		const string MainTex = "_MainTex";
		Dictionary<string, float> floats = new Dictionary<string, float>();
		Dictionary<string, Color> colors = new Dictionary<string, Color>();
		Dictionary<string, Texture> textures = new Dictionary<string, Texture>();
		Dictionary<string, Vector2> offsets = new Dictionary<string, Vector2>();
		Dictionary<string, Vector2> scales = new Dictionary<string, Vector2>();
		// The renderer that made this material as its own instance (see Renderer.material).
		internal Renderer owner;

		public Material(Shader shader)
		{
			name = "";
			this.shader = shader;
		}

		public Material(Material source)
		{
			name = source.name;
			shader = source.shader;
			floats = new Dictionary<string, float>(source.floats);
			colors = new Dictionary<string, Color>(source.colors);
			textures = new Dictionary<string, Texture>(source.textures);
			offsets = new Dictionary<string, Vector2>(source.offsets);
			scales = new Dictionary<string, Vector2>(source.scales);
		}

		public Shader shader { get; set; }

		public Color color { get { return GetColor("_Color"); } set { SetColor("_Color", value); } }
		public Texture mainTexture { get { return GetTexture(MainTex); } set { SetTexture(MainTex, value); } }
		public Vector2 mainTextureOffset { get { return GetTextureOffset(MainTex); } set { SetTextureOffset(MainTex, value); } }
		public Vector2 mainTextureScale { get { return GetTextureScale(MainTex); } set { SetTextureScale(MainTex, value); } }

		public void SetFloat(string name, float value) { floats[name] = value; }
		public float GetFloat(string name) { float v; return floats.TryGetValue(name, out v) ? v : 0f; }

		// Unset colours read as white, the default of the shaders' _Color.
		public void SetColor(string name, Color value) { colors[name] = value; }
		public Color GetColor(string name) { Color v; return colors.TryGetValue(name, out v) ? v : Color.white; }

		public void SetTexture(string name, Texture value) { textures[name] = value; }
		public Texture GetTexture(string name) { Texture v; return textures.TryGetValue(name, out v) ? v : null; }

		public void SetTextureOffset(string name, Vector2 value) { offsets[name] = value; }
		public Vector2 GetTextureOffset(string name) { Vector2 v; return offsets.TryGetValue(name, out v) ? v : Vector2.zero; }

		public void SetTextureScale(string name, Vector2 value) { scales[name] = value; }
		public Vector2 GetTextureScale(string name) { Vector2 v; return scales.TryGetValue(name, out v) ? v : Vector2.one; }
	}
}
