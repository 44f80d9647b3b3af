/*
 * Turns a touched 3D model into a drag target once the finger has stayed nearly still on it for
 * 0.6 seconds, on top of the tap handling inherited from MouseClick. Setting IsModel to true
 * attaches ISARTouchEvent, ISARTouchScaleModel and a fresh BoxCollider. OnMouseDown then arms hold
 * detection, and Update times the hold, sets IsStartTouch and disables page swiping. OnMouseUp or
 * lost tracking clears IsStartTouch and enables swiping again. The static isFingerState records
 * across all instances that swiping is locked, so a press or release on any other object can
 * unlock it.
 */
using UnityEngine;
using UnityEngine.Rendering;

public class ModelMouseClick : MouseClick
{
    private bool isFingerTouch;

    /// <summary>
    /// Shared by every instance and true while a model holds the page-swipe lock, so whichever
    /// object sees the next press or release can undo it.
    /// </summary>
    private static bool isFingerState = false;

    private bool isModel;

    private ISARTouchEvent touchEvent;

    private ISARTouchScaleModel touchScaleMode;

    private new Collider collider;

    private Vector3 modelInitPos = Vector3.zero;

    private float downTime;

    /// <summary>
    /// Set by OnMouseDown on a model and cleared when the hold completes, the finger lifts or
    /// tracking is lost; Update times the hold only while this is set.
    /// </summary>
    private bool willFingerEvent;

    private float moveVal;

    private Vector2 mOldTouchtPos;

    public bool IsModel
    {
        get
        {
            return isModel;
        }

        set
        {
            isModel = value;
            if (value)
            {
                var renderers = this.gameObject.GetComponentsInChildren<Renderer>();
                // Components are added only once, because touchEvent stays set afterwards, and
                // only when the hierarchy has at least one renderer; any existing collider is
                // replaced by a BoxCollider.
                // A copy of a model has them already.
                if (this.touchEvent == null)
                {
                    this.touchEvent = this.gameObject.GetComponent<ISARTouchEvent>();
                }
                if (this.touchEvent == null && renderers.Length >= 1)
                {
                    this.touchEvent = this.gameObject.AddComponent<ISARTouchEvent>();
                    this.touchScaleMode = this.gameObject.AddComponent<ISARTouchScaleModel>();
                    this.collider = this.gameObject.GetComponent<Collider>();
                    if (this.collider != null)
                    {
                        Destroy(this.collider);
                        this.collider = null;
                    }

                    if (this.collider == null)
                    {
                        this.collider = this.gameObject.AddComponent<BoxCollider>();
                    }
                }
            }
        }
    }

    public Vector3 ModelInitPos
    {
        set
        {
            this.modelInitPos = value;
        }
    }


    /// <summary>
    /// Sets up child mesh renderers as MouseClick.Start does, except that shadow casting is turned
    /// on.
    /// </summary>
    protected virtual void Start()
    {
        var meshRenderers = base.gameObject.GetComponentsInChildren<MeshRenderer>();
        for (int i = 0; i < meshRenderers.Length; i++)
        {
            meshRenderers[i].useLightProbes = false;
            meshRenderers[i].receiveShadows = false;
            meshRenderers[i].shadowCastingMode = ShadowCastingMode.On;
        }
    }

    private void Update()
    {
        if (this.willFingerEvent && Input.touchCount == 1)
        {
            var isDown = false;
            // Began and Stationary count as holding still, and so does Moved if the finger shifted
            // under 10 pixels on both axes since the last frame. For example, a shift of (4, -7)
            // keeps the timer running while (12, 0) resets it, as do Ended and Canceled.
            if (Input.GetTouch(0).phase == TouchPhase.Began || Input.GetTouch(0).phase == TouchPhase.Stationary)
            {
                isDown = true;
                this.mOldTouchtPos = Input.touches[0].position;
            }
            else if (Input.GetTouch(0).phase == TouchPhase.Moved)
            {
                var pos = this.mOldTouchtPos - Input.touches[0].position;
                this.mOldTouchtPos = Input.touches[0].position;
                var absVal = Mathf.Max(Mathf.Abs(pos.x), Mathf.Abs(pos.y));
                if (absVal < 10f)
                {
                    isDown = true;
                }
                else
                {
                    isDown = false;
                }
            }

            if (isDown)
            {
                this.downTime += Time.deltaTime;
            }
            else
            {
                this.downTime = 0f;
            }

            // After 0.6 s of held time, about 36 frames at 60 fps, the drag starts and the timer
            // is disarmed, so this fires once per press.
            if (this.downTime >= 0.6f)
            {
                this.downTime = 0f;
                this.willFingerEvent = false;
                this.touchEvent.IsStartTouch = true;
                ISARThemeDerivedManager.Instance.SetMovePageFinger("false");
                isFingerState = true;
            }
        }
        else if (this.willFingerEvent)
        {
            // Zero fingers or several fingers while armed restart the hold timer.
            this.downTime = 0f;
        }

        // Losing tracking mid-drag ends the drag, unlocks page swiping and snaps the object back
        // to its parent's origin.
        if (this.touchEvent != null && this.touchEvent.IsStartTouch && MyISARUnity.trackingStatus != TrackingStatus.TRACKING)
        {
            this.willFingerEvent = false;
            this.downTime = 0f;
            this.touchEvent.IsStartTouch = false;
            isFingerState = false;
            ISARThemeDerivedManager.Instance.SetMovePageFinger("true");
            base.transform.localPosition = Vector3.zero;
        }
    }

    protected override void OnMouseDown()
    {
        base.OnMouseDown();
        // Objects that are not models only release a swipe lock left by a model. Models arm hold
        // detection only while tracking, after IsModel has added the touch components, and when no
        // drag is running.
        if (!this.isModel)
        {
            if (isFingerState)
            {
                ISARThemeDerivedManager.Instance.SetMovePageFinger("true");
                isFingerState = false;
            }

            return;
        }

        if (MyISARUnity.trackingStatus != TrackingStatus.TRACKING)
        {
            return;
        }

        if (this.touchEvent == null)
        {
            return;
        }

        if (this.touchEvent.IsStartTouch)
        {
            return;
        }

        this.downTime = 0f;
        this.willFingerEvent = true;
    }

    protected override void OnMouseUp()
    {
        base.OnMouseUp();
        // Releasing always disarms the hold timer and ends any drag in progress. Objects without
        // touch components only release a leftover lock.
        if (this.touchEvent != null)
        {
            this.downTime = 0f;
            this.willFingerEvent = false;
            if (this.touchEvent.IsStartTouch)
            {
                this.touchEvent.IsStartTouch = false;
                isFingerState = false;
                ISARThemeDerivedManager.Instance.SetMovePageFinger("true");
            }
        }
        else
        {
            if (isFingerState)
            {
                ISARThemeDerivedManager.Instance.SetMovePageFinger("true");
                isFingerState = false;
            }

        }
    }

    /// <summary>
    /// Removes the components that the IsModel setter added.
    /// </summary>
    private void OnDestroy()
    {
        if (this.touchEvent != null)
        {
            Destroy(this.touchEvent);
            this.touchEvent = null;
        }

        if (this.touchScaleMode != null)
        {
            Destroy(this.touchScaleMode);
            this.touchScaleMode = null;
        }
    }
}
