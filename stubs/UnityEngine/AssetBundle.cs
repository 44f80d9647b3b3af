// Stand-in for the Unity engine API (UnityEngine): asset bundles in a stand-in format (a zip of assets), not Unity's code.
using System;
using System.Collections.Generic;
using System.IO;
using System.IO.Compression;
using System.Text;
using System.Text.Json;

namespace UnityEngine
{
	public class TextAsset : Object
	{
		readonly byte[] data;

		internal TextAsset(string name, byte[] data)
		{
			this.name = name;
			this.data = data;
		}

		public byte[] bytes { get { return data; } }
		public string text { get { return new UTF8Encoding(false).GetString(data).TrimStart('\uFEFF'); } }
	}

	public class AssetBundleRequest : AsyncOperation
	{
		internal AssetBundleRequest(Object asset) { this.asset = asset; }

		public Object asset { get; private set; }
		public override bool isDone { get { return true; } }
	}

	// The bundle bytes are a zip; each entry at its root is one asset, named by the entry name:
	// .png/.jpg/.jpeg/.tga/.bmp -> Texture2D (8x8 if undecodable, as WWW.texture), .txt/.bytes -> TextAsset, .json -> a placeholder GameObject
	// {"name":"..", "materials":["a",..], "animations":["clip",..], "audio":"clip", "children":[{same shape},..]}. Other entries are skipped.
	public class AssetBundle : Object
	{
		readonly List<KeyValuePair<string, Object>> assets = new List<KeyValuePair<string, Object>>();

		AssetBundle() { name = ""; }

		// Null when the bytes are no zip or a .json entry is no such description, as a broken bundle gives none in Unity.
		internal static AssetBundle FromBytes(byte[] data)
		{
			try
			{
				AssetBundle b = new AssetBundle();
				using (ZipArchive zip = new ZipArchive(new MemoryStream(data), ZipArchiveMode.Read))
					foreach (ZipArchiveEntry e in zip.Entries)
					{
						if (e.FullName.EndsWith("/")) continue;
						byte[] bytes;
						using (Stream s = e.Open())
						using (MemoryStream ms = new MemoryStream())
						{
							s.CopyTo(ms);
							bytes = ms.ToArray();
						}
						Object asset = MakeAsset(e.FullName, bytes);
						if (asset != null) b.assets.Add(new KeyValuePair<string, Object>(e.FullName, asset));
					}
				return b;
			}
			catch (Exception ex) when (ex is InvalidDataException || ex is JsonException || ex is InvalidOperationException)
			{
				return null;
			}
		}

		static Object MakeAsset(string entry, byte[] bytes)
		{
			string shortName = Path.GetFileNameWithoutExtension(entry);
			switch (Path.GetExtension(entry).ToLowerInvariant())
			{
				case ".png": case ".jpg": case ".jpeg": case ".tga": case ".bmp":
					Texture2D t = new Texture2D(8, 8, TextureFormat.RGBA32, false);
					t.LoadImage(bytes);
					t.name = shortName;
					return t;
				case ".txt": case ".bytes":
					return new TextAsset(shortName, bytes);
				case ".json":
					bool was = Host.CreatingAssets;
					Host.CreatingAssets = true;
					try
					{
						using (JsonDocument doc = JsonDocument.Parse(bytes))
							return Placeholder(doc.RootElement, shortName);
					}
					finally { Host.CreatingAssets = was; }
				default:
					return null;
			}
		}

		static GameObject Placeholder(JsonElement desc, string defaultName)
		{
			JsonElement v;
			GameObject go = new GameObject(desc.TryGetProperty("name", out v) ? v.GetString() : defaultName);
			if (desc.TryGetProperty("materials", out v))
			{
				List<Material> mats = new List<Material>();
				foreach (JsonElement m in v.EnumerateArray())
					mats.Add(new Material(Shader.Find("Standard")) { name = m.GetString() });
				MeshRenderer r = go.AddComponent<MeshRenderer>();
				r.sharedMaterials = mats.ToArray();
				r.localBounds = new Bounds(Vector3.zero, Vector3.one);
			}
			if (desc.TryGetProperty("animations", out v) && v.GetArrayLength() > 0)
			{
				Animation a = go.AddComponent<Animation>();
				foreach (JsonElement c in v.EnumerateArray())
					a.AddClip(new AnimationClip { name = c.GetString() }, c.GetString());
			}
			if (desc.TryGetProperty("audio", out v))
				go.AddComponent<AudioSource>().clip = AudioClip.Create(v.GetString(), 44100, 1, 44100, false);
			if (desc.TryGetProperty("children", out v))
				foreach (JsonElement c in v.EnumerateArray())
					Placeholder(c, "New Game Object").transform.SetParent(go.transform);
			return go;
		}

		// Names are compared case-insensitively, with or without the entry's extension.
		int Find(string assetName, Type type, int from)
		{
			for (int i = from; i < assets.Count; i++)
			{
				string entry = assets[i].Key;
				if ((string.Equals(entry, assetName, StringComparison.OrdinalIgnoreCase)
					|| string.Equals(Path.ChangeExtension(entry, null), assetName, StringComparison.OrdinalIgnoreCase))
					&& (type == null || type.IsInstanceOfType(assets[i].Value)))
					return i;
			}
			return -1;
		}

		public bool Contains(string name) { return Find(name, null, 0) >= 0; }

		public Object LoadAsset(string name) { return LoadAsset(name, typeof(Object)); }

		public Object LoadAsset(string name, Type type)
		{
			int i = Find(name, type, 0);
			return i < 0 ? null : assets[i].Value;
		}

		public T LoadAsset<T>(string name) where T : Object { return (T)LoadAsset(name, typeof(T)); }

		public AssetBundleRequest LoadAssetAsync(string name) { return new AssetBundleRequest(LoadAsset(name)); }
		public AssetBundleRequest LoadAssetAsync(string name, Type type) { return new AssetBundleRequest(LoadAsset(name, type)); }

		public Object mainAsset
		{
			get
			{
				foreach (KeyValuePair<string, Object> a in assets)
					if (a.Value is GameObject) return a.Value;
				return assets.Count > 0 ? assets[0].Value : null;
			}
		}

		// The bundle is gone afterwards; with true, the assets loaded from it are destroyed too.
		public void Unload(bool unloadAllLoadedObjects)
		{
			if (unloadAllLoadedObjects)
				foreach (KeyValuePair<string, Object> a in assets) DestroyImmediate(a.Value);
			assets.Clear();
			DestroyImmediate(this);
		}
	}
}
