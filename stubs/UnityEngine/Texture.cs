// Stand-in for the Unity engine API (UnityEngine): textures kept as RGBA pixel buffers, no GPU, not Unity's code.
using System;
using System.Collections.Generic;
using System.IO;
using StbImageSharp;
using StbImageWriteSharp;

namespace UnityEngine
{
	public enum TextureFormat { RGB24 = 3, RGBA32 = 4, ARGB32 = 5, BGRA32 = 14, RFloat = 18, RGFloat = 19 }
	public enum FilterMode { Point = 0, Bilinear = 1, Trilinear = 2 }
	public enum TextureWrapMode { Repeat = 0, Clamp = 1 }

	public class Texture : Object
	{
		static int lastId;
		readonly int nativeId = ++lastId;
		// RGBA, 4 bytes a pixel, rows from the bottom up (Unity's pixel order).
		internal byte[] pixels = new byte[0];
		internal int w, h;

		public int width { get { return w; } }
		public int height { get { return h; } }
		public FilterMode filterMode { get; set; } = FilterMode.Bilinear;
		public TextureWrapMode wrapMode { get; set; }

		public int GetNativeTextureID() { return nativeId; }

		internal void Allocate(int width, int height)
		{
			w = width;
			h = height;
			pixels = new byte[Math.Max(0, width * height * 4)];
		}
	}

	public class Texture2D : Texture
	{
		public TextureFormat format { get; private set; }

		public Texture2D(int width, int height) : this(width, height, TextureFormat.RGBA32, true) { }

		/// <summary>
		/// The mipmap flag is ignored and format is only recorded: pixels are always four RGBA
		/// bytes each, whatever Unity would store for that format.
		/// </summary>
		public Texture2D(int width, int height, TextureFormat format, bool mipmap)
		{
			name = "";
			this.format = format;
			Allocate(width, height);
		}

		// Decodes PNG/JPG bytes; the texture takes the image's size. False (texture unchanged) when undecodable.
		public bool LoadImage(byte[] data)
		{
			if (data == null || data.Length == 0) return false;
			ImageResult img;
			try { img = ImageResult.FromMemory(data, StbImageSharp.ColorComponents.RedGreenBlueAlpha); }
			catch (Exception) { return false; }
			Allocate(img.Width, img.Height);
			int row = w * 4;
			for (int y = 0; y < h; y++)
				Buffer.BlockCopy(img.Data, (h - 1 - y) * row, pixels, y * row, row);
			return true;
		}

		public byte[] EncodeToPNG() { return Encode(false, 0); }
		public byte[] EncodeToJPG() { return EncodeToJPG(75); }
		public byte[] EncodeToJPG(int quality) { return Encode(true, quality); }

		byte[] Encode(bool jpg, int quality)
		{
			int row = w * 4;
			byte[] top = new byte[pixels.Length];
			for (int y = 0; y < h; y++)
				Buffer.BlockCopy(pixels, (h - 1 - y) * row, top, y * row, row);
			using (MemoryStream ms = new MemoryStream())
			{
				ImageWriter writer = new ImageWriter();
				if (jpg) writer.WriteJpg(top, w, h, StbImageWriteSharp.ColorComponents.RedGreenBlueAlpha, ms, quality);
				else writer.WritePng(top, w, h, StbImageWriteSharp.ColorComponents.RedGreenBlueAlpha, ms);
				return ms.ToArray();
			}
		}

		/// <summary>
		/// Empty, unlike Unity, which uploads pixel changes to the GPU; here reads and writes use
		/// the pixel array directly.
		/// </summary>
		public void Apply() { }
		public void Apply(bool updateMipmaps) { }

		/// <summary>
		/// Ignores its argument; Unity points the texture at that native texture.
		/// </summary>
		public void UpdateExternalTexture(IntPtr nativeTex) { }

		// Reads from RenderTexture.active, or else from the screen, which (no renderer) is black.
		public void ReadPixels(Rect source, int destX, int destY)
		{
			RenderTexture src = RenderTexture.active;
			int sx = (int)source.x, sy = (int)source.y;
			for (int y = 0; y < (int)source.height; y++)
				for (int x = 0; x < (int)source.width; x++)
				{
					int dx = destX + x, dy = destY + y;
					if (dx < 0 || dy < 0 || dx >= w || dy >= h) continue;
					int d = (dy * w + dx) * 4, px = sx + x, py = sy + y;
					if (!ReferenceEquals(src, null) && px >= 0 && py >= 0 && px < src.w && py < src.h)
						Buffer.BlockCopy(src.pixels, (py * src.w + px) * 4, pixels, d, 4);
					else
					{
						pixels[d] = pixels[d + 1] = pixels[d + 2] = 0;
						pixels[d + 3] = 255;
					}
				}
		}
	}

	public class RenderTexture : Texture
	{
		static readonly List<RenderTexture> pool = new List<RenderTexture>();

		public static RenderTexture active { get; set; }

		/// <summary>
		/// Depth is ignored; no depth buffer is kept.
		/// </summary>
		public RenderTexture(int width, int height, int depth)
		{
			name = "";
			Allocate(width, height);
		}

		public static RenderTexture GetTemporary(int width, int height)
		{
			RenderTexture rt = pool.Find(t => t.w == width && t.h == height);
			if (ReferenceEquals(rt, null)) return new RenderTexture(width, height, 0);
			pool.Remove(rt);
			return rt;
		}

		public static void ReleaseTemporary(RenderTexture temp)
		{
			if (!ReferenceEquals(temp, null) && !pool.Contains(temp)) pool.Add(temp);
		}
	}

	public class WebCamTexture : Texture
	{
	}
}
