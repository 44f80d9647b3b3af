/*
 * Downloads an asset bundle of weather effect prefabs and shows one weather effect plus an
 * optional haze overlay, also retinting the camera plane through ISARCameraShaderEffect.
 * InitAllWeatherName starts the download coroutine. showEffect and showHazeEffect act only once
 * isLoadOk is set, so the requested index and hazeIndex are remembered and replayed when the
 * download finishes. Pause tears down an unfinished load or an unused bundle, and resume restarts
 * it from loadUrl. Static state and turn direction arrive through IsStaticOK and rightMoveDir and
 * go on to UnityToPlatform.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;

public class ISARWeatherController : MonoBehaviour {

    private GameObject effect = null;
    private GameObject hazeEffect = null;
    private bool isStaticOk = false;

    /// <summary>
    /// The order matches weatherNames and the tint rows: main weathers are 0 to 11, and the haze
    /// values 12 to 14 are reached through showHazeEffect as 11 plus its argument.
    /// </summary>
    public enum WeatherType
    {
        OverCast,
        Cloudy,
        Sunny,
        RainLight,
        RainMedium,
        RainStorm,
        ThunderShower,
        SnowLight,
        SnowGreat,
        RainAndSnow,
        HailStone,
        Fog,
        HazeLight,
        HazeMedium,
        HazeHeavy
    }

    //camera效果
    public GameObject CameraPlane;


    //当前状态是否为静帧
    //代理
    public delegate void StaticChange(bool isChange);
    public StaticChange staticChangeHandler;

    //首次加载完成后
    public delegate void LoadComOk();
    public LoadComOk loadComHandler;

    public delegate void RightMove(bool isRight);
    public RightMove rightMoveHandler;

    private AssetBundle bundle;
    private bool isLoadOk = false;

    private string loadUrl;

    private WWW loadW;

    private List<GameObject> effectList = new List<GameObject>();

    /// <summary>
    /// -1 means nothing requested; the values survive a reload so the finished download can show
    /// them.
    /// </summary>
    private int index = -1;
    private int hazeIndex = -1;

    /// <summary>
    /// Prefab names in the bundle, indexed by weather type; InitAllWeatherName can replace the
    /// whole table.
    /// </summary>
    private string[] weatherNames = new string[] {
        "vfx_Overcast",
        "vfx_Cloudy",
        "vfx_Sunny",
        "vfx_RainLight",
        "vfx_RainMedium",
        "vfx_RainStorm",
        "vfx_ThunderShower",
        "vfx_SnowLight",
        "vfx_SnowGreat",
        "vfx_RainAndSnow",
        "vfx_HailStone",
        "vfx_Fog", 
        "vfx_HazeLight", 
        "vfx_HazeMedium", 
        "vfx_HazeHeavy"  
    };

    private bool isStopWeatherSound = false;
    /// <summary>
    /// True only while getEffect is loading; during that time showEffect returns at once.
    /// </summary>
    private bool isLoadCurrentEffect = false;

    void Start()
    {
        // Needs a scene object named Plane; without it no tint component is added and showEffect
        // skips the tint.
        CameraPlane = GameObject.Find("Plane");
        if (CameraPlane == null)
        {
            return;
        }
        CameraPlane.AddComponent<ISARCameraShaderEffect>();
    }


    void OnApplicationPause(bool pause)
    {
        if (pause)
        {
            // An unfinished download is abandoned: the coroutine stops and the WWW is released.
            if (!isLoadOk)
            {
                StopAllCoroutines();
                if (loadW != null)
                {
                    loadW.Dispose();
                    loadW = null;
                }
            }
            // With no effect instantiated, the bundle is unloaded with its assets and isLoadOk is
            // cleared, so resume downloads again.
            if (effect == null)
            {
                if (bundle != null)
                {
                    bundle.Unload(true);
                    bundle = null;
                    isLoadOk = false;
                    return;
                }
            }
        }
        else
        {
            // On resume, the download restarts for the remembered URL and weather when nothing is
            // shown or the load never finished; with no remembered weather it falls through to
            // ShowOrHide.
            if (effect == null || !isLoadOk)
            {
                if (!string.IsNullOrEmpty(loadUrl))
                {
                    if (index > -1)
                    {
                        InitAllWeatherName(loadUrl, index);
                        return;
                    }
                }

            }
        }
        ShowOrHide(!pause);
    }


    IEnumerator loadWeatherHandler(string path = null)
    {

        string url = string.Empty;
        // A null path falls back to the built-in bundle address.
        if (path != null)
        {
            url = path;
        }
        else
        {
            url = "http://cdn.example/d7ceb9f145c4b684806e80d17409ae06.unity3d";
        }

        if (loadW != null)
        {
            loadW.Dispose();
            loadW = null;
        }

        loadW = new WWW(url);//文件名包含md5值
         
        yield return loadW;

        // On a failed download the coroutine ends with isLoadOk still false, so later show calls
        // keep doing nothing.
        if (!string.IsNullOrEmpty(loadW.error))
        {
            yield break;
        }

        bundle = loadW.assetBundle;
        effectList = new List<GameObject>();
        UnityToPlatform.ActiveISARWeatherDataDownloadCompleted();

        if (loadComHandler != null)
        {
            loadComHandler();
        }
        if (staticChangeHandler != null)
        {
            staticChangeHandler(isStaticOk);
        }

        // isLoadOk must be set before the remembered choices are replayed, because showEffect
        // returns while it is false.
        isLoadOk = true;
        if (index >= 0)
        {
            showEffect(index);
        }
        // Haze is replayed only for values above 0, since 0 means no haze.
        if (hazeIndex > 0)
        {
            showHazeEffect(hazeIndex);
        }
    }

    void OnDestroy()
    {
        isLoadOk = false;
        if (bundle != null)
        {
            // Unload(true) also destroys objects loaded from the bundle.
            bundle.Unload(true);
            bundle = null;
        }
        if (effect != null)
        {
            Destroy(effect);
            effect = null;
        }
        if (hazeEffect != null)
        {
            Destroy(hazeEffect);
            hazeEffect = null;
        }
        effectList.Clear();
        effectList = null;
        if (CameraPlane != null)
        {
            // Removing the tint component runs its OnDestroy, which turns _IsRgb off on the plane
            // material.
            ISARCameraShaderEffect ef = CameraPlane.GetComponent<ISARCameraShaderEffect>();
            if (ef)
            {
                Destroy(ef);
            }
        }
        Resources.UnloadUnusedAssets();
        System.GC.Collect();
    }

    private GameObject getEffect(int type)
    {
        // type must be within weatherNames; callers check the upper bound.
        string weatherName = weatherNames[type];
        if (string.IsNullOrEmpty(weatherName) || bundle == null)
        {
            return null;
        }
        Debug.Log("weatherNames = " + weatherName);
        isLoadCurrentEffect = true;
        AssetBundleRequest request = null;
        // Reading request.asset below waits for the asynchronous load to finish, so the prefab
        // comes back in this same call.
        request = bundle.LoadAssetAsync(weatherName);

        if (bundle != null)
        {
            GameObject eff = request.asset as GameObject;
            isLoadCurrentEffect = false;
            if (eff == null)
            {
                return null;
            }
            AudioSource ass = eff.GetComponent<AudioSource>();
            if (ass != null)
            {
                // Disables the sound on the prefab itself, so new instances start silent until
                // showEffect decides.
                ass.enabled = false;
            }
            return eff;
        }    
        return null;
    }

    public void showEffect(int type)
    {
        if (!isLoadOk)
        {
            return;
        }

        if (isLoadCurrentEffect)
        {
            return;
        }
        //如果是热雾，先清除热雾资源
        if (hazeEffect != null)
        {
            Destroy(hazeEffect);
            hazeEffect = null;
            // A new main weather always drops the haze overlay, and clearing hazeIndex keeps it
            // from being replayed after a reload.
            hazeIndex = -1;
        }

        if (effect != null)
        {
            Destroy(effect);
            effect = null;
        }

        // index is recorded before the bounds check and the load, so a failed load still keeps the
        // choice.
        index = type;
        if (index < weatherNames.Length)
        {
            GameObject asn = getEffect(type);
            if (asn == null)
            {
                return;
            }

            effect = (GameObject)Instantiate(asn);


            effect.SetActive(true);
            if (effect != null)
            {
                AudioSource aa = effect.GetComponent<AudioSource>();
                if (aa != null)
                {
                    // isStopWeatherSound comes from the last PlayEffectSound call.
                    if (isStopWeatherSound)
                    {
                        aa.enabled = false;
                        aa.Stop();
                    }
                    else
                    {
                        aa.enabled = true;
                    }
                }

                // GetComponentsInChildren also returns the root's own AudioSource, so that one is
                // set again here.
                AudioSource[] aarr = effect.GetComponentsInChildren<AudioSource>();
                if (aarr != null && aarr.Length > 0)
                {
                    for (int i = 0; i < aarr.Length; i++)
                    {
                        AudioSource temp = aarr[i];
                        if (isStopWeatherSound)
                        {
                            temp.enabled = false;
                            temp.Stop();
                        }
                        else
                        {
                            temp.enabled = true;
                        }
                    }
                }
            }
            // Sunny's effect is turned 180 degrees from this object's yaw, so a yaw of 30 gives
            // 210.
            if (index == (int)WeatherType.Sunny)
            {
                //不是第一帧静止动态打开效果，
                float val = transform.localEulerAngles.y;
                SunnyEffect se = effect.GetComponent<SunnyEffect>();
                if (se == null)
                {
                    se = effect.AddComponent<SunnyEffect>();
                }

                if (se != null)
                {
                    val = val + 180f;

                    se.RotationEffect(val);
                
                }

            }
        }    
        //camera效果播放
        if (CameraPlane != null)
        {
            ISARCameraShaderEffect ef = CameraPlane.GetComponent<ISARCameraShaderEffect>();
            if (ef != null)
            {
                // Runs after the effect is created, so an early return on a missing prefab leaves
                // the previous tint in place.
                ef.ChangeShaderData((WeatherType)type);
            }
        }   
    }

    public void showHazeEffect(int type)
    {
        // hazeIndex is stored before the load check, so haze chosen early is shown when loading
        // ends; 0 removes the overlay even before loading.
        hazeIndex = type;
        //如果是0清除
        if (type == 0)
        {
            if (hazeEffect != null)
            {
                Destroy(hazeEffect);
                hazeEffect = null;
            }
            
        }
        else
        {
            if (!isLoadOk)
            {
                return;
            }
            //不为0打开热雾
            //加上前面11个天气
            int realType = 11 + type;
            // Haze types 1, 2 and 3 map to entries 12, 13 and 14, so type 2 loads vfx_HazeMedium.
            if (realType < weatherNames.Length)
            {
                if (hazeEffect != null)
                {
                    Destroy(hazeEffect);
                }
                GameObject asn = getEffect(11 + type);
                if (asn == null)
                {
                    return;
                }
                hazeEffect = (GameObject)Instantiate(asn);
                hazeEffect.SetActive(true);
            }
           

        }

    }


   public void SwitchWeather(string typeString)
    {

      if (typeString != null)
     {
        // int.Parse throws FormatException on non-numeric text; index is set first, so a weather
        // picked before the bundle loads is shown when it does.
        int curType = int.Parse(typeString);
        index = curType;
        showEffect(curType);
       }
    }


    //初始化
    public void InitAllWeatherName(string url = null, int type = -1, string[] names = null)
    {
        //每一次更新重置加载状态
        isLoadOk = false;
        // Unload(false) releases the bundle but keeps effects already instantiated from it.
        if (bundle != null)
        {
            bundle.Unload(false);
            bundle = null;
        }
        if (names != null)
        {
            weatherNames = names;
        }
        index = type;
        loadUrl = url;
        StartCoroutine(loadWeatherHandler(url));
    }


    public void ShowOrHide(bool isShow = true)
    {
        if (effect != null)
        {
            effect.SetActive(isShow);
        }
        if (hazeEffect != null)
        {
            hazeEffect.SetActive(isShow);
        }
    }

    public bool IsStaticOK
    {
        get { return isStaticOk; }
        set
        {
            // The platform is notified only when the value actually changes.
            if (isStaticOk != value)
            {
                isStaticOk = value;
                UnityToPlatform.ActiveISARWeatherDeviceStatusUpdate(isStaticOk);
            }


        }
    }

    public void PlayEffectSound(bool isPlay, bool isStopSound = false)
    {
        // Stored so that effects created later by showEffect start with the same sound setting.
        isStopWeatherSound = isStopSound;
        if (effect != null)
        {
            AudioSource aa = effect.GetComponent<AudioSource>();
            if (aa != null)
            {
                // Stopping wins: isStopSound silences the effect even when isPlay is true.
                if (!isPlay || isStopSound)
                {
                    aa.Stop();
                }
                else
                {
                    aa.Play();
                }
            }

            AudioSource[] aarr = effect.GetComponentsInChildren<AudioSource>();
            if (aarr != null && aarr.Length > 0)
            {
                for (int i = 0; i < aarr.Length; i++)
                {
                    AudioSource temp = aarr[i];
                    if (!isPlay || isStopSound)
                    {
                        temp.Stop();
                    }
                    else
                    {
                        temp.Play();
                    }
                }
            }
        }
    }

    public void rightMoveDir(bool isRight)
    {
        // Forwards the direction from ISARGyroController, where true means a right move.
        UnityToPlatform.ActiveISARWeatherMoveUI(isRight);
    }
    
}
