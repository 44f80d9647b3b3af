/*
 * Drives a three-stage loading effect: an opening, a progress stage that shows a percentage, and a
 * closing. Each stage is a prefab from effectList, created once and cached for reuse. showJindu is
 * the entry point. Its first call activates the object, starts a timer that creeps the shown
 * percentage upward, and opens stage one. Stage one hands over after 0.8 seconds, and reported
 * progress of 100 moves the effect to the closing stage. clearEffect runs 2.8 seconds after the
 * closing starts, resets everything and hides the object.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// 开始
///     1. 控制不同进程下应该运行的特效，特效有最大显示时间，如果时间未到后，进程开始释放资源，特效播放会在当前特效结束后。
///     2. 进度条风格，根据传递过来的进度，风格进度条。未传进度的情况下不开启进度条，进度条只会随着时间慢慢增加至98% 左右。
/// </summary>
public class ISARLoadEffectShow : MonoBehaviour {
    /// <summary>
    /// 资源存储地方
    /// </summary>
    public List<GameObject> effectList = new List<GameObject>();

    /// <summary>
    /// The stage object currently shown; stages swap by deactivating it and activating the next
    /// one.
    /// </summary>
    private GameObject Effect;

    private static ISARLoadEffectShow mLoadEffectShow;

    /// <summary>
    /// 是否取得进度
    /// </summary>
    private bool isGetData = false;

    /// <summary>
    /// 取得数据的时间
    /// </summary>
    private float lastTime = 0;

    /// <summary>
    /// 是否开始
    /// </summary>
    public bool isRun = false;

    /// <summary>
    /// 缓存之前开始的特效, 减少close open 速度
    /// </summary>
    private GameObject[] tempEffectList = new GameObject[3];

    // 1 , 2, 3
    private int stage = 0;

    // 进度条，默认传进的进度
    private float percent = 0;

    // 当前实际进度
    private float curPercent = 0;

    private bool isState = false;

    /// <summary>
    /// Found lazily in the scene. It is separate from _single, which Awake uses to refuse a second
    /// instance by throwing.
    /// </summary>
    public static ISARLoadEffectShow Instance {
        get {
            if (mLoadEffectShow == null) {
                mLoadEffectShow = GameObject.FindObjectOfType<ISARLoadEffectShow>();
            }
            return mLoadEffectShow;
        }
    }

    private static ISARLoadEffectShow _single = null;

    private void Awake() {
        if (_single != null) {
            throw new UnityException("have loadEffect show");
        }
        _single = this; ;
    }

    private void Start() {
    }

    /// <summary>
    /// 如果不传递进度, 实现百分比的增加，增加至98%
    /// </summary>
    IEnumerator runPercent() {
        // Every 0.5 seconds while running, adds one point to the shown percentage until it reaches
        // 98. Without real progress the bar climbs about two points a second and never finishes by
        // itself, and the text only updates during the progress stage.
        while (true) {
            if (isRun && percent < 98) {
                percent++;

                if (stage == 2) {
                    ISARPercentVal percentVal = Effect.GetComponent<ISARPercentVal>();
                    if (percentVal != null) {
                        percentVal.SetPercent(percent);
                    }
                }
            }

            yield return new WaitForSeconds(0.5f);
        }
    }

    /// <summary>
    /// 开始特效
    /// </summary>
    private void beginEffect() {
        // effectList must hold at least three prefabs, one per stage. Slot stage - 1 of
        // tempEffectList caches the instance for that stage.
        stage = 1;
        isRun = true;

        if (tempEffectList[stage - 1] != null) {
            Effect = tempEffectList[stage - 1];
        } else {
            Effect = GameObject.Instantiate(effectList[0]);
            Effect.transform.SetParent(this.transform.parent);
            Effect.transform.position = new Vector3(0, 0, 0);
            Effect.transform.localScale = new Vector3(1, 1, 1);
        }
        Effect.SetActive(true);
        if (tempEffectList[stage - 1] == null) {
            tempEffectList[stage - 1] = Effect;
        }

        // 如果进度已经100%了。就直接播放结束动画
        if (percent >= 100) {
            Invoke("endEffect", 0.8f);
        }else {
            Invoke("middleEffect", 0.8f);
        }
    }

    /// <summary>
    /// 中间动态效果
    /// </summary>
    private void middleEffect() {
        // 已经完成了
        if (percent >= 100) {
            isRun = false;
            endEffect();
        }
        // 如果是第一次播放
        else {
            stage = 2;

            if (Effect != null) {
                Effect.SetActive(false);
                Effect = null;
            }

            if (tempEffectList[stage - 1] != null) {
                Effect = tempEffectList[stage - 1];
            } else {
                Effect = GameObject.Instantiate(effectList[1]);
                Effect.transform.SetParent(this.transform.parent);
                Effect.transform.position = new Vector3(0, 0, 0);
            }
            // The progress stage first shows curPercent, the last reported value, rather than the
            // timer-driven percent. Its scale is reset on every entry, which also undoes any
            // earlier flip.
            Effect.transform.localScale = new Vector3(1, 1, 1);
            Effect.SetActive(true);
            Effect.GetComponent<ISARPercentVal>().SetPercent(curPercent);
            if (tempEffectList[stage - 1] == null) {
                tempEffectList[stage - 1] = Effect;
            }
            // 再次检查是否完成了动态
            if (curPercent >= 100) {
                isRun = false;
                endEffect();
            }
        }
    }

    private void endEffect() {
        // The closing stage stays up for 2.8 seconds before clearEffect runs, unless
        // CancelInvoke_ClearEffect cancels that call.
        stage = 3;
        if (Effect != null) {
            Effect.SetActive(false);
            Effect = null;
        }

        if (tempEffectList[stage - 1] != null) {
            Effect = tempEffectList[stage - 1];
        } else {
            Effect = GameObject.Instantiate(effectList[2]);
            Effect.transform.SetParent(this.transform.parent);
            Effect.transform.position = new Vector3(0, 0, 0);
            Effect.transform.localScale = new Vector3(1, 1, 1);
        }
        Effect.SetActive(true);
        if (tempEffectList[stage - 1] == null) {
            tempEffectList[stage - 1] = Effect;
        }

        // 这里有点特殊。由进度动画完成才会销毁进度条
        Invoke("clearEffect", 2.8f);
    }

    /// <summary>
    /// Reports real progress, and the shown value only moves forward. With the timer at 40, a
    /// report of 30 keeps 40 and a report of 60 jumps to 60. A report of 100 or more during the
    /// progress stage ends that stage at once. If the report arrives earlier, middleEffect sees it
    /// when the opening finishes.
    /// </summary>
    public void showJindu(float val = 0) {
        isGetData = true;
        lastTime = 0;

        // 开启动画
        if (!isState) {
            isRun = true;
            gameObject.SetActive(true);
            StartCoroutine(runPercent());
            isState = true;
        }

        // 开启特效
        if (stage == 0) {
            beginEffect();
        }

        curPercent = val;
        // 取得进度，进度条随真实进度条动态加载至100% 进度
        if (curPercent >= percent) {
            percent = val;
        }

        if (stage == 2) {
            if (val >= 100) {
                isRun = false;
                endEffect();
            } else {
                ISARPercentVal percentVal = Effect.GetComponent<ISARPercentVal>();
                percentVal.SetPercent(percent);
            }
        }
    }

    /// <summary>
    /// Does nothing unless showJindu has started the effect. Deactivating the object also stops its
    /// coroutines, so the next showJindu starts a fresh timer.
    /// </summary>
    public void clearEffect() {
        if (isState) {
            stage = 0;
            percent = 0;
            curPercent = 0;
            lastTime = 0;
            if (Effect != null) {
                Effect.SetActive(false);
                Effect = null;
            }
            isRun = false;
            StopCoroutine(runPercent());
            CancelInvoke("middleEffect");
            CancelInvoke("endEffect");
            CancelInvoke("clearEffect");
            isState = false;
            gameObject.SetActive(false);
            isGetData = false;
        }
    }

    /// <summary>
    /// 取消特效
    /// </summary>
    public void CancelInvoke_ClearEffect() {
        CancelInvoke("clearEffect");
    }

    /// <summary>
    /// Clears _single so a new instance can be created later.
    /// </summary>
    private void OnDestroy() {
        clearEffect();
        StopCoroutine(runPercent());
        if (Effect != null) {
            GameObject.Destroy(Effect);
            Effect = null;
        }
        foreach (GameObject tempEffect in tempEffectList) {
            if (tempEffect != null) {
                GameObject.Destroy(tempEffect);
            }
        }
        _single = null;
        GameObject.Destroy(this);
        GameObject.Destroy(this.gameObject);
    }

    /// <summary>
    /// 进度条翻转
    /// </summary>
    /// <param name="isFlip"></param>
    public void EffectFlip(bool isFlip) {
        // Negates the x and z scale of the shown stage using absolute values, so repeated calls
        // with the same flag change nothing.
        if (Effect != null && Effect.activeSelf) {
            Vector3 vec = Effect.transform.localScale;
            if (isFlip) {
                Effect.transform.localScale = new Vector3(-1 * Mathf.Abs(vec.x), vec.y, -1 * Mathf.Abs(vec.z));
            } else {
                Effect.transform.localScale = new Vector3(Mathf.Abs(vec.x), vec.y, Mathf.Abs(vec.z));
            }
        }
    }
}
