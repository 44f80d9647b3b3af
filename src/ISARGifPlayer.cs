/*
 * Drives a GIF player implemented in a Java class through AndroidJavaObject; each public method
 * forwards to one Java call, and the Java object is created lazily on first use. A static
 * Instances dictionary maps an integer uuid to its player, so a readiness callback carrying only
 * that uuid can find the player and run its ReadyToPlayAction. RegisterReadyActionInInstances
 * assigns the uuid. SetGifFilePath must come before LoadGif. DeinitPlayer stops playback,
 * unregisters the player and disposes the Java object.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// 播放Gif字典--key是对象的uuid标示，保证全局唯一性
/// </summary>
public class ISARGifPlayer
{
    //在java中转调用的函数
    [AttributeUsage(AttributeTargets.Method)]
    public sealed class MonoPInvokeCallbackAttribute : Attribute
    {
        /// <summary>
        /// The argument is ignored; the attribute only marks callback methods.
        /// </summary>
        public MonoPInvokeCallbackAttribute(Type t) { }
    }

    // java注册回调函数，在文件准备完成后，通知上层调用
    public delegate void GifReadyToPlayCallBack(int original_uuid);


    //静态函数引用回调 用于图片显示，并且将contex恢复到正常状态
    public delegate void RegisterGifReadyToPlay();
    public RegisterGifReadyToPlay ReadyToPlayAction;

    //播放对象唯一uuid
    private int uuid = 0;
    // 播放对象计数
    private static int playerCount = 0;
    // 播放对象字典
    private static Dictionary<int, ISARGifPlayer> instances = null;
    /// <summary>
    /// Created lazily on first access and shared by all players.
    /// </summary>
    public static Dictionary<int, ISARGifPlayer> Instances
    {
        get
        {
            if (instances == null)
            {
                instances = new Dictionary<int, ISARGifPlayer>();
            }
            return instances;
        }
    }

    //gif资源名
    private String mGifFilePath = null;
    /// <summary>
    /// 初始化对象的方法
    /// <para>用于初始化播放对象</para>
    /// </summary>
    /// <returns></returns>
    public bool InitPlayer()
    {
        return InitPlayerImpl();
    }
    /// <summary>
    /// 析构对象的方法
    /// <para>用于析构播放对象</para>
    /// </summary>
    /// <returns></returns>
    public bool DeinitPlayer()
    {
        StopImpl();
        // Removes the entry only if it still points at this player, so another player holding the
        // same uuid stays registered.
        if (Instances.ContainsKey(uuid) && Instances[uuid] == this)
        {
            Instances.Remove(uuid);
        }
        return DeinitPlayerImpl();
    }

    /// <summary>
    /// 获取播放对象指针
    /// </summary>
    private IntPtr mGifPlayerPtr = IntPtr.Zero;


    /// <summary>
    /// 设置GIF名称
    /// </summary>
    /// <param name="filePath"></param>
    public void SetGifFilePath(String filePath)
    {
        mGifFilePath = filePath;
    }
    /// <summary>
    /// 加载GIF文件
    /// </summary>
    /// <returns></returns>
    public bool LoadGif()
    {
        return LoadGifImpl();
    }
    /// <summary>
    /// set unity端 textureid，这样Native可以将显示出来的结果绑定到对应的 unity textureid上
    /// </summary>
    /// <returns></returns>
    public bool SetGifTextureID(int textureID)
    {
        return SetGifTextureIDImpl(textureID);
    }
    /// <summary>
    /// 开启播放GIFs
    /// </summary>
    /// <returns></returns>
    public bool StartPlayGif()
    {
        return StartPlayGifImpl();
    }

    /// <summary>
    /// 获取java端返回unity的外部texture
    /// </summary>
    /// <returns></returns>
    public IntPtr getExternalTexture(){
        return getExternalTextureImpl();
    }

    /// <summary>
    /// 将从 Android native图片进一步绑定到Unity 端创建的 textureID上。
    /// </summary>
    /// <returns></returns>
    public void BundExternalTexture(IntPtr texture){
         BundExternalTextureImpl(texture);
    }

    /// <summary>
    /// 停止播放
    /// </summary>
    /// <returns></returns>
    public bool Stop()
    {
        return StopImpl();
    }
    /// <summary>
    /// 倒带功能
    /// </summary>
    public void Rewind()
    {
        RewindImpl();
    }

    /// <summary>
    /// 底层通知播放器gif准备完成回调
    /// </summary>
    /// <param name="original_uuid"></param>
    /// <returns></returns>
    [ISARGifPlayer.MonoPInvokeCallbackAttribute(typeof(GifReadyToPlayCallBack))]
    public void GifReadyToPlay(int original_uuid)
    {
        // Looks up the target by original_uuid rather than using this, so any instance can
        // dispatch to the right player; unknown uuids and null actions are ignored.
        if (Instances.ContainsKey(original_uuid))
        {
            ISARGifPlayer player = Instances[original_uuid];
            if (player.ReadyToPlayAction != null)
            {
                player.ReadyToPlayAction();
            }
        }
    }


    public void RegisterReadyActionInInstances(RegisterGifReadyToPlay action)
    {
        ReadyToPlayAction = action;

        // Takes the current counter as uuid and advances it, wrapping to 0 at int.MaxValue. For
        // example, counter 5 gives uuid 5 and leaves 6. Dictionary.Add throws if the uuid is still
        // held by a registered player.
        uuid = playerCount;
        ++playerCount;
        if (playerCount == int.MaxValue)
        {
            playerCount = 0;
        }

        Instances.Add(uuid, this);
    }



    AndroidJavaObject javaObj = null;

    // get java obj
    private AndroidJavaObject GetJavaObject()
    {
        // 全局引用
        if (javaObj == null)
        {
            javaObj = new AndroidJavaObject("com.nortavio.ar.unity.ISARGIFPlayer");
        }
        return javaObj;
    }


    private void BundExternalTextureImpl(IntPtr texture)
      {
          // The Java call's boolean result is discarded.
          GetJavaObject().Call<bool>("BundExternalTexture",mGifPlayerPtr,texture);
      }

    private bool InitPlayerImpl()
    {
        // True once the Java object has been constructed.
        return GetJavaObject() != null;
    }

    private bool DeinitPlayerImpl()
    {
        // Uses the field directly. DeinitPlayer calls StopImpl first, and StopImpl creates the
        // object if it is absent. Clearing the field lets a later call build a new Java object.
        javaObj.Dispose();
        javaObj = null;
        return true;
    }

    private bool LoadGifImpl()
    {
        return GetJavaObject().Call<bool>("LoadGifDataWithPath", mGifFilePath);
    }
    private bool SetGifTextureIDImpl(int textureID)
    {
        return GetJavaObject().Call<bool>("SetGifTextureId", textureID);
    }

    private IntPtr getExternalTextureImpl(){
        // The Java side returns an int handle, which is wrapped unchanged as an IntPtr.
        int texture =  GetJavaObject().Call<int>("GetExternalTexture");
        return new IntPtr(texture)  ;
    }

    private bool StartPlayGifImpl()
    {
        return GetJavaObject().Call<bool>("StartPlay");
    }

    private bool StopImpl()
    {
        return GetJavaObject().Call<bool>("StopPlay");
    }

    private void RewindImpl()
    {
        GetJavaObject().Call("RewindGIF");
    }

}
