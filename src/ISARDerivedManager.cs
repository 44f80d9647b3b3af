/*
 * Takes string commands from the native platform and applies them: URL lists and flags are parsed
 * into static fields on MyISARUnity, weather commands add and drive ISARWeatherController and
 * ISARGyroController components on this same object, and a loading-effect prefab is shown, updated
 * and cleared. The loading effect depends on call order: LoadLoadingAnimationObject starts a
 * coroutine that clears any pending effect, waits 0.1 s, then creates the prefab once and reuses
 * it afterwards. DestoryLoadingAnimationObject stops that coroutine if it is still waiting and
 * clears the effect.
 */
using System;
using UnityEngine;
using System.Collections;
using System.Collections.Generic;

/// <summary>
/// i -SAR for Unity 3D AR
/// ThemeDerivedManager.class - 主题外部调用的方法
/// </summary>
public class ISARDerivedManager : ISARManager
{

    /// <summary>
    /// Instantiated once from the "Prefad/LoadEffect" resource and then kept, so later loads only
    /// clear and reshow the same object.
    /// </summary>
    private GameObject mLoadingAnimationObject;

    private Coroutine mLoadingAnimationShow;	// the loading effect waiting to show; a destroy before it shows cancels it

    private static ISARDerivedManager mISARManager = null;

    /// <summary>
    /// Singleton,Get the only one of this classinstance
    /// </summary>
    public static ISARDerivedManager Instance
    {
        get
        {
            // The scene is searched only on first access; if no ISARDerivedManager exists, the
            // field stays null and the search repeats on every access.
            if (mISARManager == null)
            {
                mISARManager = GameObject.FindObjectOfType(typeof(ISARDerivedManager)) as ISARDerivedManager;
            }
            return mISARManager;
        }
    }
    /*--------------Processing basic Custom method resourcesscope begin------------------*/

    /// <summary>
    /// Se参数 cdn_pic_full and cdn_resource的url以后获取theme点读资源用
    /// iOS版本使用 [&] 作为分隔符
    /// </summary>
    /// <param name="urls"></param>
    public void SetResourcesServerURL(string urls)
    {
        Debug.LogFormat("{0}  :SetResourcesServerURL : {1}", name, urls);
        // Splits on the three-character token "[&]" and drops empty entries, so "a[&][&]b" gives
        // two parts, not three.
        string[] separator = new string[] { "[&]" };
        string[] args = urls.Split(separator, System.StringSplitOptions.RemoveEmptyEntries);
        // At least four parts are needed and any beyond the fourth are ignored; with fewer, none
        // of the four URLs change. Example: "p[&]f[&]r[&]x" sets cdn_pic to p, cdn_pic_full to f,
        // cdn_resource to r and the reserve URL to x.
        if (args != null && args.Length >= 4)
        {
            MyISARUnity.cdn_pic = args[0];
            MyISARUnity.cdn_pic_full = args[1];
            MyISARUnity.cdn_resource = args[2];
            MyISARUnity.reserveResourcesServerURL = args[3];
        }
        else
        {
            Debug.Log("SetResourcesServerURL error");
        }

    }

    /// <summary>
    ///  设置是否支持翻页
    /// </summary>
    /// <param name="parameters"></param>
    public void SetIsSupportPaging(string parameters)
    {
        // Case-sensitive exact match: only "true" enables paging, so "True" or "1" give false.
        MyISARUnity.isSupportPaging = parameters.Equals("true");
    }

    /// <summary>
    /// 天气主题调用
    /// </summary>
    /// <param name="parameters"> 格式1： 天气名称 ， 格式2：  天气名称*环境音    1代表开启音乐  0代表关闭音乐  ， 格式3：  天气名称*环境音*特效音
    ///                           环境音有4种 : [“雨声”,”雪声”,”风声”,”噪杂”]   特效音有6种：[“雷声”,”玻璃破碎”,”裂纹声””跑步声” ,” 流水声”,”咚咚声”]
    /// </param>
    public void InitWeather(string parameters)
    {

        // When the front camera is active, SwitchCamera is called before the weather components
        // are set up.
        if ((ISARCamera.Instance as ISARCameraImpl).arCameraDirection == ISARCamera.CameraDirection.CAMERA_FRONT)
        {
            ISARDerivedBehaviour.Instance.SwitchCamera();
        }
        // Each component is added only if missing, so repeated InitWeather calls reuse the same
        // instances.
        ISARGyroController tGyroController = gameObject.GetComponent<ISARGyroController>();
        if (tGyroController == null)
        {
            gameObject.AddComponent<ISARGyroController>();
        }
        ISARWeatherController tWeatherController = gameObject.GetComponent<ISARWeatherController>();

        if (tWeatherController == null)
        {
            tWeatherController = gameObject.AddComponent<ISARWeatherController>();
        }

        // An empty string initialises with no weather name, index -1 and no effects.
        if (parameters != null && parameters.Length == 0)
        {
            tWeatherController.InitAllWeatherName(null, -1, null);
        }
        else
        {

            // Example: "rain*1*thunder,glass" gives name rain, index 1 and effects [thunder,
            // glass]; "rain*0" gives index 0 with no effects; "rain" gives index -1. Four or more
            // parts match no branch, so nothing is initialised, and int.Parse throws on a
            // non-numeric second part.
            string[] weatherAndSound = parameters.Split('*');
            if (weatherAndSound.Length == 3)
            {
                string weatherName = weatherAndSound[0];
                int normalWeatherIndex = int.Parse(weatherAndSound[1]);
                string weatherArrayStr = weatherAndSound[2];
                string[] weatherEffectArray = weatherArrayStr.Split(',');
                tWeatherController.InitAllWeatherName(weatherName, normalWeatherIndex, weatherEffectArray);

            }
            else if (weatherAndSound.Length == 2)
            {
                string weatherName = weatherAndSound[0];
                int normalWeatherIndex = int.Parse(weatherAndSound[1]);
                tWeatherController.InitAllWeatherName(weatherName, normalWeatherIndex, null);
            }
            else if (weatherAndSound.Length == 1)
            {
                string weatherName = weatherAndSound[0];
                tWeatherController.InitAllWeatherName(weatherName, -1, null);
            }

        }


    }

    /// <summary>
    /// 显示或则隐藏雾霾
    /// </summary>
    /// <param name="typeString">0 显示普通雾霾 ，1显示严重雾霾</param>
    public void ShowHazeEffect(string typeString)
    {

        // int.Parse throws on non-integer text; if InitWeather has not added a weather controller,
        // the call does nothing.
        int type = int.Parse(typeString);
        ISARWeatherController tWeatherController = gameObject.GetComponent<ISARWeatherController>();
        if (tWeatherController)
        {   //这方法是显示特效
            tWeatherController.showHazeEffect(type);
        }
    }

    /// <summary>
    /// 显示或者隐藏天气预报
    /// </summary>
    /// <param name="str"></param>
    public void ShowOrHideWeather(string str)
    {
        // bool.Parse accepts "true" or "false" in any letter case and throws on other text such as
        // "1".
        bool isShow = bool.Parse(str);
        ISARWeatherController tWeatherController = gameObject.GetComponent<ISARWeatherController>();
        if (tWeatherController)
        {
            tWeatherController.ShowOrHide(isShow);
        }
    }

    /// <summary>
    /// 天气主题音效控制
    /// </summary>
    /// <param name="parameters"> 格式  天气音1*环境音   1代表开启音乐  0代表关闭音乐   0，头一个意义是关闭环境音乐，第二个表示关闭特效音乐，1表示开启环境音乐，第二个表示开启特效音乐</param>
    public void PlayWeatherSound(string parameters)
    {
        // Expects "soundFlag*effectFlag". The first part only has to contain "true"
        // (case-sensitive), while the second must parse as a bool; for example, "true*false" gives
        // (true, false).
        string[] weatherAndSound = parameters.Split('*');
        string weatherSound = weatherAndSound[0];
        string tStr = weatherAndSound[1];

        ISARWeatherController tWeatherController = gameObject.GetComponent<ISARWeatherController>();
        if (tWeatherController)
        {
            tWeatherController.PlayEffectSound(weatherSound.Contains("true"), bool.Parse(tStr));
        }
    }

    /// <summary>
    /// 资源管理器，销毁天气预报主题资源及换页时调用，销毁天气及陀螺仪脚本
    /// </summary>
    public void DestroyWeather()
    {
        // Removes both components that InitWeather adds, so a later InitWeather starts with fresh
        // ones.
        ISARWeatherController tWeatherController = gameObject.GetComponent<ISARWeatherController>();
        if (tWeatherController)
        {
            Destroy(tWeatherController);
            tWeatherController = null;
        }
        ISARGyroController tGyroController = gameObject.GetComponent<ISARGyroController>();
        if (tGyroController)
        {
            Destroy(tGyroController);
            tGyroController = null;
        }
    }
    /// <summary>
    /// 清除切页执行启动动画
    /// </summary>
    public void ClearLastFunction_ClearEffect()
    {
        // Acts only once the prefab exists and expects it to carry ISARLoadEffectShow.
        if (mLoadingAnimationObject != null)
        {
            mLoadingAnimationObject.GetComponent<ISARLoadEffectShow>().CancelInvoke_ClearEffect();
        }
    }
    //=========================================  start loading  ========================================
    // 加载启动动画Object

    public override void LoadLoadingAnimationObject()
    {
        Debug.LogFormat("{0}  :LoadLoadingAnimationObject", name);
        // The handle is kept so that DestoryLoadingAnimationObject can stop this coroutine during
        // its 0.1 s wait.
        mLoadingAnimationShow = StartCoroutine(AsyncLoadAnimationObject());
    }

    /// <summary>
    /// 异步加载启动动画界面
    /// </summary>
    /// <returns></returns>
    private IEnumerator AsyncLoadAnimationObject()
    {
        ClearLastFunction_ClearEffect();
        yield return new WaitForSeconds(0.1f);
        // The handle is cleared before calling DestoryLoadingAnimationObject, so that call clears
        // the effect without stopping this running coroutine.
        mLoadingAnimationShow = null;
        DestoryLoadingAnimationObject();
        // load loading from resource
        if (mLoadingAnimationObject == null)
        {
            // Created only on the first load; later loads reuse the object that was just cleared.
            mLoadingAnimationObject = Instantiate(Resources.Load("Prefad/LoadEffect")) as GameObject;
        }
        // Yielding an ordinary object makes Unity resume this coroutine on the next frame.
        yield return mLoadingAnimationObject;

        ISARLoadEffectShow loadEffect = mLoadingAnimationObject.GetComponent<ISARLoadEffectShow>();
        if (loadEffect)
        {
            loadEffect.showJindu(0);
        }

    }

    /// <summary>
    /// 销毁启动动画界面
    /// </summary>
    public override void DestoryLoadingAnimationObject()
    {
        // The handle is non-null only during the 0.1 s wait, so stopping it cancels an effect that
        // has not appeared yet.
        if (mLoadingAnimationShow != null)
        {
            StopCoroutine(mLoadingAnimationShow);
        }
        if (mLoadingAnimationObject != null)
        {
            mLoadingAnimationObject.GetComponent<ISARLoadEffectShow>().clearEffect();
        }

    }

    public void UpdateLoadingProgress(float progress)
    {
        if (mLoadingAnimationObject != null)
        {
            // The fraction is scaled by 100 before display; for example, 0.42 is shown as 42.
            mLoadingAnimationObject.GetComponent<ISARLoadEffectShow>().showJindu(progress * 100);
        }
    }

    //======================================= end loading  ==============================================

    public void SetThemeResourceFolder(string folder)
    {
        // Null and empty strings are treated the same and both clear the folder to null.
        if (folder != null && folder.Length > 0)
        {
            MyISARUnity.mThemeResourcesFolder = folder;
        }
        else
        {
            MyISARUnity.mThemeResourcesFolder = null;
        }
    }

    /// <summary>
    /// 通过手势移动主题功能
    /// </summary>
    /// <param name="parameters">true 启动移动手势， false 关闭移动手势</param>
    public void ARThemeIsSupportMove(string parameters)
    {
        // bool.Parse throws on anything other than true or false in any letter case; the scale and
        // rotate setters below follow the same rule.
        MyISARUnity.fingerIsCanDrag = bool.Parse(parameters);
    }

    public void ARThemeIsSupportScale(string parameters)
    {
        MyISARUnity.fingerIsCanScale = bool.Parse(parameters);

    }
    public void ARThemeIsSupportRotate(string parameters)
    {
        MyISARUnity.fingerIsCanRotate = bool.Parse(parameters);
    }

    /// <summary>
    /// 重置当前AR主题到屏幕中心点
    /// </summary>
    public void ResetARThemePosition()
    {
        // Recentring happens only while tracking; in any other state the call is ignored.
        if (MyISARUnity.trackingStatus == TrackingStatus.TRACKING)
        {
            ISARDerivedBehaviour.Instance.ResetScreenCenter();
        }
    }

    //设置 支持 自由模式 开关
    public void ARThemeIsSupportFreeMode(string parameters)
    {
        bool isSupport = bool.Parse(parameters);
        ISARDerivedBehaviour.Instance.isSupportFreeMode = isSupport;
        // The gyro is toggled only when the component exists and is enabled; otherwise only the
        // flag changes, and UpdateTrackingStatus reads it later.
        GyroController tGyroController = gameObject.GetComponent<GyroController>();
        if (tGyroController != null && tGyroController.enabled)
        {
            tGyroController.EnableGyro = isSupport;
        }
    }
    public void SetSaveDataPath(string str)
    {
        MyISARUnity.saveDataPath = str;
    }

    /*--------------Processing basic Custom method resourcesscope begin------------------*/
    /*--------------------Physical behaviorCallback scopingbegin-------------------*/
}
