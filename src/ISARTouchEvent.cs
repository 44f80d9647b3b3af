/*
 * Reads Unity touch input on every physics step and moves, scales or rotates the GameObject it is
 * attached to. One finger drags the object along the world plane y = 0. In TouchModel mode the
 * object's pivot snaps under the finger once the touch has hit its collider; in the other mode the
 * object keeps the offset captured on the first move. With two fingers, a pinch is tried first and
 * sends the change in finger spacing to the ISARTouchScaleModel on the same object; the larger
 * finger delta becomes a rotation only when no scale step is sent. The fields isWillDrag, gap and
 * tempWorldPos carry gesture state from one frame to the next.
 */
using UnityEngine;

/// <summary>
/// 触摸模型操作组件
/// </summary>
public class ISARTouchEvent : MonoBehaviour {

    /// <summary>
    /// FixedUpdate clears this field directly, bypassing the setter, so the drag reset and
    /// vibration run only when IsStartTouch is set to true.
    /// </summary>
    [HideInInspector]
    private bool isStartTouch = false;

    /// <summary>
    /// 将要拖拽
    /// </summary>
    private bool isWillDrag = false;

    /// <summary>
    /// 将要缩放
    /// </summary>
    private bool isModelScale = false;

    /// <summary>
    /// 触摸类型
    /// </summary>
    public TouchType type = TouchType.Model;

    /// <summary>
    /// 点击缩放
    /// </summary>
    private float gap = 0;

    private Vector2 lastTouchDelta = Vector2.zero;

	// Use this for initialization
	void Start () {
	}

    /// <summary>
    /// 触摸开始
    /// </summary>
    public bool IsStartTouch
    {
        get
        {
            return this.isStartTouch;
        }
        set
        {
            // The side effects run only on a change, so setting true twice in a row resets the
            // drag and vibrates once.
            if (this.isStartTouch != value)
            {
                this.isStartTouch = value;
                
                if(this.IsStartTouch)
                {
                    this.isWillDrag = false;
                    tempWorldPos = Vector3.zero;
                    UnityToPlatform.ActiveISARVibrationHandler();
                }
            }
        }
    }

    /// <summary>
    /// Offset from the object to the finger's ground point, captured on the first move of a free
    /// drag; Vector3.zero means not captured yet.
    /// </summary>
    private Vector3 tempWorldPos = Vector3.zero;
    void FixedUpdate()
    {
        // Three or more fingers are ignored entirely, while lifting all fingers ends the touch.
        if (Input.touchCount < 1 || Input.touchCount >= 3)
        {
            if (Input.touchCount == 0)
            {
                isStartTouch = false;
                gap = 0;
            }
            return;
        }
        
        Touch tc = Input.GetTouch(0);
        if (tc.phase == TouchPhase.Canceled)
        {
            return;
        }

        // 一个手指触摸
        if (Input.touchCount == 1 && MyISARUnity.fingerIsCanDrag)
        {
            // Clearing gap makes the next two-finger step record a fresh baseline instead of
            // comparing against the spacing from an earlier pinch.
            gap = 0;
            Vector2 pos = tc.position;
            if (!this.isWillDrag)
            {
                if (tc.phase == TouchPhase.Began || tc.phase == TouchPhase.Moved || tc.phase == TouchPhase.Stationary)
                {
                    Vector3 vec3 = new Vector3(pos.x, pos.y, 0);
                    if (this.type == TouchType.Model)
                    {
                        // A drag is armed only when the touch ray hits this object's own collider
                        // while tracking is active.
                        if (this.isTouchObject(vec3) && MyISARUnity.trackingStatus == TrackingStatus.TRACKING)
                        {
                            this.isWillDrag = true;
                        }
                    }
                    else
                    {
                        // Other modes arm on any touch and clear the offset, so the first move
                        // captures it again.
                        this.tempWorldPos = Vector3.zero;
                        this.isWillDrag = true;
                    }
                }
            }
            else
            {
                // Canceled touches already returned above, so in practice only Ended disarms the
                // drag.
                if (tc.phase == TouchPhase.Canceled || tc.phase == TouchPhase.Ended)
                {
                    this.isWillDrag = false;
                }
            }

            if (tc.phase == TouchPhase.Moved && this.isWillDrag)
            {

                if (type == TouchType.Model)
                {
                    if (MyISARUnity.trackingStatus == TrackingStatus.TRACKING)
                    {
                        this.transform.position = getWorldPos(pos);
                    }
                
                }else{
                    Vector2 deltaPosVal = tc.deltaPosition;
                    if (((ISARCameraImpl)ISARCamera.Instance).arCameraDirection == ISARCamera.CameraDirection.CAMERA_FRONT)
                    {
                        deltaPosVal = new Vector2(deltaPosVal.x, -1 * deltaPosVal.y);
                    }



                    Vector3 vec3 = this.transform.position;
                    Vector2 screenPos = Camera.main.WorldToScreenPoint(this.transform.position);
                    
                    Vector3 worldPos = getWorldPos(pos);
                    Vector3 distance1 = worldPos - vec3;

                    // Example: object at (1,0,2) and first ground point (1.5,0,2) give offset
                    // (0.5,0,0); a later ground point of (2.5,0,3) places the object at (2,y,3),
                    // with its height unchanged.
                    if (this.tempWorldPos == Vector3.zero)
                    {
                        this.tempWorldPos = distance1;
                    }

                    
                    this.transform.position = new Vector3( worldPos.x - this.tempWorldPos.x, vec3.y,  worldPos.z - this.tempWorldPos.z);
                
                }
            }

        }
        else if (Input.touchCount == 2)
        {
            UnityEngine.Touch tc2 = Input.GetTouch(1);
            if (tc2.phase == TouchPhase.Moved || tc.phase == TouchPhase.Moved)
            {
                isWillDrag = false;
                Vector2 pos = tc.deltaPosition;
                Vector2 pos2 = tc2.deltaPosition;

                if (tc.phase == TouchPhase.Moved || tc2.phase == TouchPhase.Moved)
                {
                    // A successful scale step returns here, so the same frame never also rotates.
                    bool result = this.scaleModelHandler(new Vector2(tc.position.x, tc.position.y), new Vector2(Input.GetTouch(1).position.x, Input.GetTouch(1).position.y));
                    if (result)
                    {
                        isModelScale = true;
                        return;
                    }
                }
                
                if (!MyISARUnity.fingerIsCanRotate)
                {
                    return;
                }
                // Each finger's movement is sized by its larger axis; finger one's delta is used
                // only when it beats finger two's and exceeds 1 pixel.
                float distanceAbs = System.Math.Max(Mathf.Abs(pos.x), Mathf.Abs(pos.y));
                float distanceAbs2 = System.Math.Max(Mathf.Abs(pos2.x), Mathf.Abs(pos2.y));

                if (distanceAbs > distanceAbs2 && distanceAbs > 1f)
                {
                    this.lastTouchDelta = pos;
                }
                else
                {
                    this.lastTouchDelta = pos2; 
                }

                if (((ISARCameraImpl)ISARCamera.Instance).arCameraDirection == ISARCamera.CameraDirection.CAMERA_FRONT)
                {
                    this.lastTouchDelta = new Vector2(this.lastTouchDelta.x, -1 * this.lastTouchDelta.y);
                }

                // Horizontal movement spins about world up at 2 degrees per pixel with the sign
                // inverted; a delta x of 3 turns -6 degrees. Left-multiplying applies the turn in
                // world space.
                if(Mathf.Abs(this.lastTouchDelta.x) >= 1){
                    Quaternion rotation = Quaternion.AngleAxis(2f * -this.lastTouchDelta.x, Vector3.up);
                    this.transform.rotation = rotation * this.transform.rotation;
                }

                // Vertical movement tilts about world right at the same 2 degrees per pixel.
                if(Mathf.Abs(this.lastTouchDelta.y) >= 1){
                    Quaternion rotation = Quaternion.AngleAxis(2f * this.lastTouchDelta.y, Vector3.right);
                    this.transform.rotation = rotation * this.transform.rotation;

                }
            }
        }
    }


    /// <summary>
    /// 缩放模型操作
    /// </summary>
    /// <param name="pos0">Position0.</param>
    /// <param name="pos">Position.</param>
    private bool scaleModelHandler(Vector2 pos0, Vector2 pos)
    {
        // Returns true only when a scale step is sent. The first call after gap is cleared just
        // records the spacing; later calls send the difference once it exceeds 1 pixel, e.g.
        // spacing 200 then 210 sends +10.
        if (!MyISARUnity.fingerIsCanScale)
        {
            return false;
        }
        float distance = Vector2.Distance(pos0, pos);
        if (gap < 1f)
        {
            gap = distance;
            return false;
        }
        float subGap = distance - gap;
        // The baseline updates on every call, so changes of 1 pixel or less are dropped rather
        // than accumulated.
        this.gap = distance;

        if (System.Math.Abs(subGap) > 1)
        {
            // The object must also carry an ISARTouchScaleModel, which turns the pixel change into
            // a new target scale.
            var scaleModel = this.gameObject.GetComponent<ISARTouchScaleModel>();
            scaleModel.setScaleData(subGap);

            return true;
        }
        else
        {
            return false;
        }
    }

    

    private Vector3 getWorldPos(Vector2 screenPos)
    {
        Ray ray = Camera.main.ScreenPointToRay(screenPos);
        // Solves origin.y + t·direction.y = 0 for the ground plane; for example, a camera at y = 2
        // with direction.y = -0.5 gives t = 4. A ray level with the plane or turned away from it
        // meets it nowhere ahead, so the point that leaves the object where it is comes back.
        float depth = -ray.origin.y / ray.direction.y;
        if (!(depth > 0) || float.IsInfinity(depth))
        {
            return this.transform.position + this.tempWorldPos;
        }
        return ray.GetPoint(depth);
    }

    /// <summary>
    /// 判断是否点击到模型
    /// </summary>
    /// <returns>The touch object.</returns>
    /// <param name="vec3">Vec3.</param>
    private bool isTouchObject(Vector3 vec3)
    {
       
        Ray ray = Camera.main.ScreenPointToRay(vec3);
        RaycastHit hit;
        // Only the nearest collider counts, so another object in front blocks the touch.
        if (Physics.Raycast(ray, out hit))
        {
            GameObject go = hit.collider.gameObject;
            if (go == this.gameObject)
            {
                return true;
            }
            else
            {
                return false;
            }
        }
        else
        {
            return false;
        }
        
    }

    
    void OnDestroy()
    {
    }
}
