// Stand-in for the Unity engine API (UnityEngine): WWW reading file:// and http(s):// URLs at once, not Unity's code.
// Its error texts name the Java exceptions, as Unity's WWW does on Android.
using System;
using System.IO;
using System.Net.Http;
using System.Text;

namespace UnityEngine
{
	// The whole download happens in the constructor, so a WWW is always done and results don't depend on timing.
	public class WWW : IDisposable
	{
		static readonly HttpClient http = new HttpClient { Timeout = TimeSpan.FromSeconds(30) };
		readonly byte[] data = new byte[0];
		AudioClip clip;
		AssetBundle bundle;
		bool bundleRead;

		public WWW(string url)
		{
			this.url = url;
			if (url.StartsWith("http://", StringComparison.OrdinalIgnoreCase) || url.StartsWith("https://", StringComparison.OrdinalIgnoreCase))
			{
				try
				{
					using (HttpResponseMessage r = http.Send(new HttpRequestMessage(HttpMethod.Get, url)))
					{
						if (r.IsSuccessStatusCode)
							data = r.Content.ReadAsByteArrayAsync().GetAwaiter().GetResult();
						else
							error = (int)r.StatusCode + " " + r.ReasonPhrase;
					}
				}
				catch (HttpRequestException e) when (e.HttpRequestError == HttpRequestError.NameResolutionError)
				{
					error = "java.net.UnknownHostException: " + new Uri(url).Host;
				}
				catch (HttpRequestException e) when (e.HttpRequestError == HttpRequestError.ConnectionError)
				{
					error = "java.net.ConnectException: " + new Uri(url).Host;
				}
				catch (Exception)
				{
					error = "Cannot connect to destination host";
				}
				return;
			}
			string path = url.StartsWith("file://", StringComparison.OrdinalIgnoreCase) ? Uri.UnescapeDataString(url.Substring(7)) : url;
			if (url.Contains("://") && !url.StartsWith("file://", StringComparison.OrdinalIgnoreCase))
				error = "unsupported URL";
			else if (File.Exists(path))
				data = File.ReadAllBytes(path);
			else
				error = "java.io.FileNotFoundException: " + path;
		}

		public static WWW LoadFromCacheOrDownload(string url, int version) { return new WWW(url); }

		public string url { get; private set; }
		public bool isDone { get { return true; } }
		public float progress { get { return 1f; } }
		public string error { get; private set; }
		public byte[] bytes { get { return data; } }
		public string text { get { return new UTF8Encoding(false).GetString(data).TrimStart('\uFEFF'); } }

		// A new texture on every read, as Unity's; bytes that are no image give an 8x8 texture.
		public Texture2D texture
		{
			get
			{
				if (error != null) return null;
				Texture2D t = new Texture2D(8, 8, TextureFormat.RGBA32, false);
				t.LoadImage(data);
				t.name = FileName();
				return t;
			}
		}

		public AudioClip audioClip
		{
			get
			{
				if (error == null && clip == null) clip = new AudioClip(FileName(), 0f);
				return clip;
			}
		}

		public AssetBundle assetBundle
		{
			get
			{
				if (error == null && !bundleRead) bundle = AssetBundle.FromBytes(data);
				bundleRead = true;
				return bundle;
			}
		}

		string FileName()
		{
			string p = url;
			int q = p.IndexOfAny(new[] { '?', '#' });
			if (q >= 0 && p.Contains("://")) p = p.Substring(0, q);
			return Path.GetFileNameWithoutExtension(Uri.UnescapeDataString(p));
		}

		public void Dispose() { }
	}
}
