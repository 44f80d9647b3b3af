/*
 * Plays a GIF on this object's renderer through an ISARGifPlayer. Load initialises the player and
 * the texture once. Update then starts playback on the first frame where playing is requested. On
 * later frames it feeds the player's external texture pointer into a Texture2D that the renderer
 * shows. The renderer stays hidden until a nonzero texture pointer arrives.
 */
using UnityEngine;
using System;

public class GIFPlayBehaviour : MonoBehaviour {

	private Texture2D mGifTexture;
	private ISARGifPlayer mGifPlayer;
	private bool mIsInited;
	private bool mIsReady;
	private bool mIsplaying;
	public bool isRepeatPlay;
	bool readyToPlay;

	bool mTextureHasAssign;

	void Awake ()
	{
		mGifPlayer = new ISARGifPlayer ();
	}

	public void Load(string filePath, bool playImmediately)
	{
		mGifPlayer.SetGifFilePath(filePath);

		// Initialisation happens once. Later calls only change the path and the play flag, and
		// don't call LoadGif again. Any failure disables the component, which stops Update from
		// running.
		if (!mIsInited) {
			if (!mGifPlayer.InitPlayer ()) {
				enabled = false;
				return;
			}
			InitGifTexture();
			if (!mGifPlayer.LoadGif())
			{
				mGifPlayer.DeinitPlayer ();
				Destroy (mGifTexture);
				enabled = false;
				return;
			}
            
			mIsInited = true;
		}
		mIsplaying = playImmediately;
	}
	
	void Update () {
		if (mIsInited && mIsplaying){

			// StartPlayGif is issued once, on the first frame where playing is requested. Texture
			// updates begin on the frame after.
			if (!mIsReady) {

				mGifPlayer.StartPlayGif();
				mIsReady = true;

			}else{

				IntPtr texId = mGifPlayer.getExternalTexture();

				if (texId != IntPtr.Zero){

					if (GetComponent<Renderer>().material.mainTexture != mGifTexture) {
						GetComponent<Renderer>().enabled = true;
						GetComponent<Renderer>().material.mainTexture = mGifTexture;
					}

					mGifTexture.UpdateExternalTexture(texId);	
				}
			}
		}

	}

	public void Rewind(){
		if (!mIsReady)
			return;
		mGifPlayer.Rewind ();
	}

	public void LoadGifReadyToPlay(){
		InitGifTexture ();

		readyToPlay = true;
	}

	void OnApplicationPause (bool pause)
	{
		if (pause) {
			// Before playback has started there is nothing to pause or resume, so the flags are
			// left alone.
			if (mIsReady) {
				PauseGif();
			}
		} else {
			if (mIsReady) {
				PlayGif();
			}
		}
	}

	public void PlayGif(){
		mIsplaying = true;		
	}

	public void PauseGif(){
		mIsplaying = false;	
	}

	void InitGifTexture(){
		// UpdateExternalTexture later rebinds this texture to the player's native texture, so its
		// own 2x2 size and pixels are never what the renderer shows.
		mGifTexture = new Texture2D(2, 2, TextureFormat.ARGB32, false);
		
		mGifTexture.filterMode = FilterMode.Bilinear;
		mGifTexture.wrapMode = TextureWrapMode.Clamp;
		GetComponent<Renderer>().enabled = false;
	}

	void OnDestroy ()
	{
		DeinitGifPlayer ();
	}

	public void DeinitGifPlayer(){
		if (mIsInited) {
			mIsInited = false;
			mIsReady = false;
			mGifPlayer.DeinitPlayer ();
			Destroy (mGifTexture);
			mGifTexture = null;
			readyToPlay = false;
		}
	}
}
