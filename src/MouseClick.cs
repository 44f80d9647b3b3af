/*
 * Detects short taps on a widget object and reports them to the ISARWidgetManager on its parent.
 * OnMouseDown plays a punch-scale animation and records where the press started, and LateUpdate
 * counts how long the press lasts. OnMouseUp accepts the release as a tap only if it came quickly
 * and close to the starting point. Video widgets wait half a second for a second tap, using
 * touchAgain and a coroutine, to tell a double tap from a single one.
 */
using System.Collections;
using UnityEngine;
using UnityEngine.Rendering;

public class MouseClick : MonoBehaviour
{
    /// <summary>
    /// True during the 0.5 s window after a first tap on a video widget, while a second tap would
    /// count as a double tap.
    /// </summary>
    protected bool touchAgain;
    protected bool isMouseDown;
    protected float mouseDownTime;
    protected Vector3 mouseDownPos = Vector3.zero;

    /// <summary>
    /// Turns off light probes, shadow receiving and shadow casting on every child mesh renderer.
    /// </summary>
    protected virtual void Start()
    {
        var meshRenderers = base.gameObject.GetComponentsInChildren<MeshRenderer>();
        for (int i = 0; i < meshRenderers.Length; i++)
        {
            meshRenderers[i].useLightProbes = false;
            meshRenderers[i].receiveShadows = false;
            meshRenderers[i].shadowCastingMode = ShadowCastingMode.Off;
        }
    }

    private void LateUpdate()
    {
        if (this.isMouseDown)
        {
            this.mouseDownTime += Time.deltaTime;
        }
    }

    protected virtual void OnMouseDown()
    {
        MakeTouchAnimation();
        isMouseDown = true;
        mouseDownPos = Input.mousePosition;
    }

    protected virtual void OnMouseUp()
    {
        Debug.LogFormat("{0}  :OnMouseUp :{1}", name, gameObject.name);
        // A tap needs a release less than 0.2 s after the press and less than 20 pixels from it.
        // For example, a press at (100, 100) released at (110, 112) is about 15.6 pixels away and
        // counts. Any other release only resets the press state.
        if (!isMouseDown || this.mouseDownTime >= 0.2f || Vector3.Distance(mouseDownPos, Input.mousePosition) >= 20f)
        {
            isMouseDown = false;
            this.mouseDownTime = 0f;
            mouseDownPos = Vector3.zero;
            return;
        }
        ISARWidgetManager widgetManager = base.transform.parent.gameObject.GetComponent<ISARWidgetManager>();
        if (widgetManager)
        {
            // Non-video widgets get a single tap at once. Video widgets start the wait on the
            // first tap and report a double tap on the second.
            if (widgetManager.widget.widgetType != Widget_Type.VIDEO)
            {
                widgetManager.WidgetIsBeTouch(false);
            }
            else if (!this.touchAgain)
            {
                this.touchAgain = true;
                StartCoroutine(DelaySetTouchAgain());
            }
            else
            {
                this.touchAgain = false;
                this.WidgetTouch(true);
            }
        }
        isMouseDown = false;
        this.mouseDownTime = 0f;
    }

    private IEnumerator DelaySetTouchAgain()
    {
        // If a second tap did not clear touchAgain during the wait, the first tap is reported as a
        // single tap.
        yield return new WaitForSeconds(0.5f);
        if (this.touchAgain)
        {
            WidgetTouch(false);
        }
        this.touchAgain = false;
    }

    private void WidgetTouch(bool doubleTouch)
    {
        // Falls back to the manager two levels up when the parent is a video player rather than a
        // widget.
        ISARWidgetManager widgetManager = base.transform.parent.gameObject.GetComponent<ISARWidgetManager>();
        if (widgetManager)
        {
            widgetManager.WidgetIsBeTouch(doubleTouch);
        }
        else
        {
            ISARVideoPlayer videoPlayer = base.transform.parent.GetComponent<ISARVideoPlayer>();
            if (videoPlayer)
            {
                ISARWidgetManager videoWidgetManager = videoPlayer.transform.parent.gameObject.GetComponent<ISARWidgetManager>();
                if (videoWidgetManager)
                {
                    videoWidgetManager.WidgetIsBeTouch(doubleTouch);
                }
            }
        }
    }

    protected void MakeTouchAnimation()
    {
        if (this.transform.parent)
        {
            ISARWidgetManager widgetManager = this.transform.parent.gameObject.GetComponent<ISARWidgetManager>();
            // Only initialized widgets with one of these action types get the animation, which
            // punches their scale by 0.5 on each axis over 0.5 s.
            if (widgetManager && widgetManager.widget.isInitialized && (widgetManager.widget.widgetActionType == ActionType.NONE || widgetManager.widget.widgetActionType == ActionType.LINK || widgetManager.widget.widgetActionType == ActionType.GEO || widgetManager.widget.widgetActionType == ActionType.EXPAND || widgetManager.widget.widgetActionType == ActionType.ALBUM || widgetManager.widget.widgetActionType == ActionType.APP_DOWNLOAD || widgetManager.widget.widgetActionType == ActionType.VIDEO_EXT))
            {
                iTween.PunchScale(widgetManager.gameObject, new Vector3(0.5f, 0.5f, 0.5f), 0.5f);
            }
        }
    }
}
