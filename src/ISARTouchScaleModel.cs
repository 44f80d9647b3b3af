/*
 * Scales its GameObject smoothly toward a target factor. setScaleData adds to the clamped target,
 * and Update moves the current factor part of the way toward it on each frame. The ScaleAmount
 * setter clamps the factor and writes localScale as baseScale times the factor times per-axis
 * weights.
 */
using UnityEngine;

/// <summary>
/// 模型点击缩放组件，动作动画
/// </summary>
public class ISARTouchScaleModel : MonoBehaviour
{
    private Vector3 scaleWeights = Vector3.one;
    public float minScaleAmount = 0.5f;
    public float maxScaleAmount = 100f;
    private float sensitivity = 1f;
    private float smoothingSpeed = 12f;

    private float idealScaleAmount = 1f;

    private float scaleAmount = 1f;
    private Vector3 baseScale = Vector3.one;


    public float ScaleAmount
    {
        get { return scaleAmount; }

        set
        {
            // A value outside 0.5–100 by default is clamped, so the factor stays within the
            // inspector limits.
            value = Mathf.Clamp(value, minScaleAmount, maxScaleAmount);

            // scale only when needed
            if (value != scaleAmount)
            {
                scaleAmount = value;

                Vector3 scale = scaleAmount * baseScale;
                scale.x *= scaleWeights.x;
                scale.y *= scaleWeights.y;
                scale.z *= scaleWeights.z;

                transform.localScale = scale;
            }
        }
    }

    public float IdealScaleAmount
    {
        get { return idealScaleAmount; }

        set
        {
            idealScaleAmount = Mathf.Clamp(value, minScaleAmount, maxScaleAmount);
        }
    }

    // Use this for initialization
    void Start()
    {
        baseScale = transform.localScale;
        IdealScaleAmount = ScaleAmount;
    }

    public void UpdateLocalScale()
    {
        // Later factors multiply this new base, so it should be called whenever localScale is
        // changed elsewhere.
        baseScale = transform.localScale;
    }

    // Update is called once per frame
    void Update()
    {
        // The step fraction is deltaTime × 12; at 60 fps about 0.2, so each frame covers a fifth
        // of the remaining difference.
        ScaleAmount = Mathf.Lerp(ScaleAmount, IdealScaleAmount, Time.deltaTime * smoothingSpeed);
    }

    public void setScaleData(float val)
    {
        this.IdealScaleAmount += sensitivity * val.Centimeters();
    }
}
