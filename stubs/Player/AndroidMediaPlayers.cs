// Stands in for the device's media players that the scripts drive through com.nortavio.ar.unity: the music player
// (ISARMusicPlayHelper), the GIF player (ISARGifPlayer) and the transparent video helper (AlphaVideoPlayHelper).
// Each keeps the state its calls imply and reports it back; each call prints one line.
using System;
using System.IO;

namespace com.nortavio.ar.unity
{
	static class MediaFile
	{
		// Whether the device can open this media: a remote URL it would stream, or a local file that is there.
		internal static bool CanOpen(string url)
		{
			if (string.IsNullOrEmpty(url)) return false;
			if (url.StartsWith("http://") || url.StartsWith("https://")) return true;
			return File.Exists(url.StartsWith("file://") ? url.Substring("file://".Length) : url);
		}
	}

	public class ISARMusicPlayer
	{
		string url;
		bool loaded, playing;

		public bool MusicPlayerInit(string musicURL, bool autoPlay)
		{
			AndroidLog.Print(nameof(MusicPlayerInit), musicURL, autoPlay);
			url = musicURL;
			return true;
		}

		public bool LoadMusic(bool repeat)
		{
			AndroidLog.Print(nameof(LoadMusic), repeat);
			loaded = MediaFile.CanOpen(url);
			return loaded;
		}

		public void PlayMusic()
		{
			AndroidLog.Print(nameof(PlayMusic));
			playing = loaded;
		}

		public void PauseMusic()
		{
			AndroidLog.Print(nameof(PauseMusic));
			playing = false;
		}

		public void DeinitMusic()
		{
			AndroidLog.Print(nameof(DeinitMusic));
			url = null;
			loaded = playing = false;
		}
	}

	public class ISARGIFPlayer
	{
		const int ExternalTexture = 1;

		bool loaded, playing;

		public bool LoadGifDataWithPath(string path)
		{
			AndroidLog.Print(nameof(LoadGifDataWithPath), path);
			loaded = MediaFile.CanOpen(path);
			return loaded;
		}

		public bool SetGifTextureId(int textureId)
		{
			AndroidLog.Print(nameof(SetGifTextureId), textureId);
			return true;
		}

		public bool StartPlay()
		{
			AndroidLog.Print(nameof(StartPlay));
			playing = loaded;
			return playing;
		}

		public bool StopPlay()
		{
			AndroidLog.Print(nameof(StopPlay));
			playing = false;
			return true;
		}

		public void RewindGIF()
		{
			AndroidLog.Print(nameof(RewindGIF));
		}

		// The texture holding the current frame while the GIF plays, 0 while there is none.
		public int GetExternalTexture()
		{
			int texture = playing ? ExternalTexture : 0;
			AndroidLog.PrintOnChange(this, nameof(GetExternalTexture), texture);
			return texture;
		}

		public bool BundExternalTexture(IntPtr player, IntPtr texture)
		{
			AndroidLog.Print(nameof(BundExternalTexture), player, texture);
			return true;
		}
	}

	public class ISARAlphaVideoPlayerHelper
	{
		// The states as AlphaVideoPlayHelper.MediaPlayState numbers them.
		enum State { NOT_READY, ERROR, READY, PLAYING, PAUSED, STOPPED, REACHED_END }

		const int RgbTexture = 1, AlphaTexture = 2;

		State state = State.NOT_READY;

		public void setActivity(object activity)
		{
			AndroidLog.Print(nameof(setActivity), activity);
		}

		public int InitAlphaVideoPlayer()
		{
			AndroidLog.Print(nameof(InitAlphaVideoPlayer));
			return 1;
		}

		public bool DeinitAlphaVideoPlayer()
		{
			AndroidLog.Print(nameof(DeinitAlphaVideoPlayer));
			state = State.NOT_READY;
			return true;
		}

		public bool LoadAlphaVideoWithURL(string videoPath, string alphaVideoPath, int loopType)
		{
			AndroidLog.Print(nameof(LoadAlphaVideoWithURL), videoPath, alphaVideoPath, loopType);
			bool loaded = MediaFile.CanOpen(videoPath) && MediaFile.CanOpen(alphaVideoPath);
			state = loaded ? State.READY : State.ERROR;
			return loaded;
		}

		public bool UnloadAlphaVideoPlayer()
		{
			AndroidLog.Print(nameof(UnloadAlphaVideoPlayer));
			state = State.NOT_READY;
			return true;
		}

		// The helper plays once it has the textures to draw into.
		public void setAlphaVideoTextureID(int rgbTextureY, int rgbTextureUV, int alphaTextureY, int alphaTextureUV)
		{
			AndroidLog.Print(nameof(setAlphaVideoTextureID), rgbTextureY, rgbTextureUV, alphaTextureY, alphaTextureUV);
			if (state == State.READY) state = State.PLAYING;
		}

		public void PlayAlphaVideo()
		{
			AndroidLog.Print(nameof(PlayAlphaVideo));
			if (state >= State.READY) state = State.PLAYING;
		}

		public void PauseAlphaVideo()
		{
			AndroidLog.Print(nameof(PauseAlphaVideo));
			if (state == State.PLAYING) state = State.PAUSED;
		}

		public void RewindAlphaVideo()
		{
			AndroidLog.Print(nameof(RewindAlphaVideo));
		}

		public int GetAlphaVideoPlayStatus()
		{
			AndroidLog.Print(nameof(GetAlphaVideoPlayStatus));
			return (int)state;
		}

		public int UpdateAlphaVideoData()
		{
			AndroidLog.PrintOnChange(this, nameof(UpdateAlphaVideoData), state);
			return (int)state;
		}

		public IntPtr GetExternalTextureRGB()
		{
			AndroidLog.Print(nameof(GetExternalTextureRGB));
			return new IntPtr(state == State.PLAYING ? RgbTexture : 0);
		}

		public IntPtr GetExternalTextureAlpha()
		{
			AndroidLog.Print(nameof(GetExternalTextureAlpha));
			return new IntPtr(state == State.PLAYING ? AlphaTexture : 0);
		}
	}
}
