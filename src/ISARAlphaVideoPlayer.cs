/*
 * Plays a color video together with a separate alpha-mask video on this object's material, using a
 * shader that combines them. AlphaVideoPlayerStart stores both paths, creates the
 * AlphaVideoPlayHelper and raises isStart. OnRenderObject then advances one stage per render
 * callback: first it initialises the helper and loads the videos, then it waits for READY to
 * create four textures and pass their native IDs to the helper, and finally it polls every frame.
 * Pause and resume are forwarded to the helper, and OnDestroy tears down whatever those stages
 * created.
 */
using UnityEngine;

/// <summary>
/// 透明视频播放器
/// </summary>
public class ISARAlphaVideoPlayer : MonoBehaviour {

    //RGB视频texture
    private Texture2D mVideoTexture_RGB_y;
    private Texture2D mVideoTexture_RGB_uv;
    //alpha视频texture
    private Texture2D mVideoTexture_Alpha_y;
    private Texture2D mVideoTexture_Alpha_uv;
    //播放路径
    private string mVideoPath;
    private string mAlphaVideoPath;
    //当前播放状态
    private AlphaVideoPlayHelper.MediaPlayState mCurrentState;
    //透明视频播放器
    private AlphaVideoPlayHelper mVideoPlayer;
    //开始播放标记
    private bool isStart = false;

    /// <summary>
    /// mIsInited and mIsPrepared mark the first two stages of OnRenderObject and also gate the
    /// calls in RewindVideo, OnApplicationPause and OnDestroy.
    /// </summary>
    private bool mIsInited = false;
    private bool mIsPrepared = false;
    private bool isTextureSeted = false;

    //循环播放
    public int mVideoLoopType;//视频播放完成后行为(0:通知完成,2:同时播放两个视频，播放完成后播放指定视频，1:循环播放视频)

    /// <summary>
    /// Ensures the material's _Start flag is written only on the first PLAYING frame.
    /// </summary>
    private bool canRenderTexture = false;

    // Use this for initialization
    void Start() {
        // Replaces the shader of this object's material instance; InitVideoTexture and the _Start
        // flag rely on this shader's property names.
        GetComponent<Renderer>().material.shader = Shader.Find("AlphaVideo/MaskVideoAndroid");
    }
    /**
    * 开始播放
    */
    public void AlphaVideoPlayerStart(string videourl,string alphaVideourl) {
        mVideoPath = videourl;
        mAlphaVideoPath = alphaVideourl;
        // With an empty path the component is disabled, but the helper is still built and isStart
        // is still raised.
        if (mVideoPath == null || mVideoPath.Length == 0) {
            this.enabled = false;
        } else {
            mCurrentState = AlphaVideoPlayHelper.MediaPlayState.NOT_READY;
        }
        mVideoPlayer = new AlphaVideoPlayHelper();
        mVideoPlayer.setVideosPath(mVideoPath, mAlphaVideoPath);
        //播放标示置为true
        isStart = true;
    }

    void OnRenderObject(){
        if(isStart){
            if(!mIsInited){
                // If init fails the state becomes ERROR and the component disables itself. If
                // loading fails after a successful init, the helper is deinitialised first so
                // nothing is left half-open.
                if(!mVideoPlayer.InitPlayer()){
                    mCurrentState = AlphaVideoPlayHelper.MediaPlayState.ERROR;
                    this.enabled = false;
                    return;
                }
                else{
                    if(!mVideoPlayer.LoadVideo(mVideoLoopType)){
                        mVideoPlayer.DeinitPlayer();
                        mCurrentState = AlphaVideoPlayHelper.MediaPlayState.ERROR;
                        this.enabled = false;
                        return;
                    }
                    mIsInited = true;
                }
            }else if(!mIsPrepared){
                var ret = mVideoPlayer.UpdateAlphaVideoPlayerData();
                // Relies on MediaPlayState being ordered so that READY and every later state
                // compare greater or equal; earlier states leave this stage to retry on the next
                // render.
                if(ret >= AlphaVideoPlayHelper.MediaPlayState.READY){
                    //设置视频Texture，并将material的纹理设置为该texture
                    InitVideoTexture();

                    //设置texture id
                    int RGBHandle_y = mVideoTexture_RGB_y.GetNativeTextureID();
                    int RGBHandle_uv = mVideoTexture_RGB_uv.GetNativeTextureID();
                    int AlphaHandle_y = mVideoTexture_Alpha_y.GetNativeTextureID();
                    int AlphaHandle_uv = mVideoTexture_Alpha_uv.GetNativeTextureID();
                    // The order is RGB y, RGB uv, alpha y, alpha uv; the helper writes decoded
                    // planes into these textures by ID.
                    mVideoPlayer.SetAlphaVideoTextureID(RGBHandle_y, RGBHandle_uv, AlphaHandle_y, AlphaHandle_uv);
                    mIsPrepared = true;
                }
            }else{
                // In the playing stage an ERROR result disables the component; other non-PLAYING
                // states just wait.
                var ret = mVideoPlayer.UpdateAlphaVideoPlayerData();
                if (ret == AlphaVideoPlayHelper.MediaPlayState.ERROR) {
                    this.enabled = false;
                    return;
                }

                if(ret == AlphaVideoPlayHelper.MediaPlayState.PLAYING){
                    
                    if(canRenderTexture == false){
                        canRenderTexture = true;
                        GetComponent<Renderer>().material.SetFloat("_Start",1);
                    }

                    // Drops Unity's cached graphics state, because the helper's per-frame update
                    // may have changed it through native calls.
                    GL.InvalidateState();
                }
            }
        }
    }
        
    private void InitVideoTexture() {
        // Each texture is created at 0×0 with no mipmaps; only its native ID matters, since the
        // helper fills it outside Unity. Clamp wrapping avoids edge bleeding when the shader
        // samples.
        mVideoTexture_RGB_y = new Texture2D(0, 0, TextureFormat.BGRA32, false);
        mVideoTexture_RGB_y.filterMode = FilterMode.Bilinear;
        mVideoTexture_RGB_y.wrapMode = TextureWrapMode.Clamp;

        mVideoTexture_RGB_uv = new Texture2D(0, 0, TextureFormat.BGRA32, false);
        mVideoTexture_RGB_uv.filterMode = FilterMode.Bilinear;
        mVideoTexture_RGB_uv.wrapMode = TextureWrapMode.Clamp;

        mVideoTexture_Alpha_y = new Texture2D(0, 0, TextureFormat.BGRA32, false);
        mVideoTexture_Alpha_y.filterMode = FilterMode.Bilinear;
        mVideoTexture_Alpha_y.wrapMode = TextureWrapMode.Clamp;

        mVideoTexture_Alpha_uv = new Texture2D(0, 0, TextureFormat.BGRA32, false);
        mVideoTexture_Alpha_uv.filterMode = FilterMode.Bilinear;
        mVideoTexture_Alpha_uv.wrapMode = TextureWrapMode.Clamp;

        GetComponent<Renderer>().material.SetTexture("_RGBYTex", mVideoTexture_RGB_y);
        GetComponent<Renderer>().material.SetTexture("_RGBUVTex", mVideoTexture_RGB_uv);
        GetComponent<Renderer>().material.SetTexture("_AlphaYTex", mVideoTexture_Alpha_y);
        GetComponent<Renderer>().material.SetTexture("_AlphaUVTex", mVideoTexture_Alpha_uv);
    }

    public void RewindVideo() {
        // Rewinding before textures are bound is ignored.
        if (mIsPrepared) {
            mVideoPlayer.Rewind();
        }
    }

    /**
    * 暂停
    */
    void OnApplicationPause(bool pause){
        // Before init there is no loaded player to pause or resume.
        if (mIsInited) {
            if (pause) {
                mVideoPlayer.Pause();  // 通知底层暂停
            }else{
                mVideoPlayer.Play();
            }
        }
    }

    // OnDestroy
    void OnDestroy(){
        if (mIsInited) {
            mIsInited = false;
            mVideoPlayer.DeinitPlayer();
        }
        // The textures exist only after the prepare stage, so they are destroyed only then.
        if (mIsPrepared) {
            Destroy(mVideoTexture_RGB_y);
            Destroy(mVideoTexture_RGB_uv);
            Destroy(mVideoTexture_Alpha_y);
            Destroy(mVideoTexture_Alpha_uv);
        }
        isStart = false;
    }
}
