/*
 * Turns the device gyroscope into camera rotation and reports motion to the ISARWeatherController
 * on the same GameObject. Start enables the gyro, and AttachGyro builds the calibration and
 * reference rotation once. Each Update eases the transform toward the gyro attitude, decides from
 * the pitch whether the device is static and reports turn direction from the rotation rate. Update
 * also compresses pitch below 90 degrees and undoes that at the start of the next frame, keeping
 * the factor in lastX.
 */
using UnityEngine;

public class ISARGyroController : MonoBehaviour {

    /// <summary>
    /// Share of the gap to the target rotation that Slerp covers each frame, so the smoothing
    /// depends on frame rate.
    /// </summary>
    private const float lowPassFilterFactor = 0.1f;
    private readonly Quaternion baseIdentity = Quaternion.Euler(90, 0, 0);
    private readonly Quaternion landscapeRight = Quaternion.Euler(0, 0, 90);
    private readonly Quaternion landscapeLeft = Quaternion.Euler(0, 0, -90);
    private readonly Quaternion upsideDown = Quaternion.Euler(0, 0, 180);
    private bool gyroEnabled = true;
    private bool isStaticOk = false;
    private Quaternion cameraBase = Quaternion.identity;
    private Quaternion calibration = Quaternion.identity;
    private Quaternion baseOrientation = Quaternion.Euler(90, 0, 0);
    private Quaternion baseOrientationRotationFix = Quaternion.identity;
    private Quaternion referanceRotation = Quaternion.identity;
    private Vector3 lastVec3 = Vector3.zero;

    private float lastX = 0;


   protected void Start()
   {
       Input.gyro.enabled = gyroEnabled;
       if (Input.gyro.enabled)
       {
           AttachGyro();
       }
       else
       {
           this.transform.localEulerAngles = new Vector3(0, 0, 0);
       }
   }
   protected void Update()
   {
       if(!Input.gyro.enabled){
           return;
       }
       if (!gyroEnabled) 
       {
           return;
       }
       Vector3 startVec3 = this.transform.localEulerAngles;
       // Undoes last frame's compression: with lastX at 0.5, a stored pitch of 22.5 becomes 45
       // again before smoothing.
       if (startVec3.x <= 90)
       {
           if (lastX >= 0.001f)
           {
               startVec3.x = startVec3.x / lastX;
           }
           this.transform.localEulerAngles = startVec3;
       }

       // The target is the horizontal camera base times the converted, recalibrated gyro attitude,
       // and each frame covers 10% of the way there.
       transform.rotation = Quaternion.Slerp(transform.rotation, cameraBase * (ConvertRotation(referanceRotation * Input.gyro.attitude) * GetRotFix()), lowPassFilterFactor);

       Quaternion gyroRotation = Input.gyro.attitude;

       Vector3 vec3 = this.transform.localEulerAngles;


       // A pitch strictly between 60 and 100 degrees sets isStaticOk to false; any other pitch
       // sets it true.
       if (vec3.x > 60 && vec3.x < 100)
       {
           //静帧状态
           isStaticOk = false;
       }
       else 
       {
           //移动状态
           isStaticOk = true;
       }
       // The controller's setter notifies the platform, so it is written only when the value
       // differs.
       bool tempStatic = this.gameObject.GetComponent<ISARWeatherController>().IsStaticOK;
       if (tempStatic != isStaticOk)
       {
           this.gameObject.GetComponent<ISARWeatherController>().IsStaticOK = isStaticOk;
       }

       //右下移提示判定

       int tempDir = dirHandler2();
       if (tempDir != 0)
       {
           this.gameObject.GetComponent<ISARWeatherController>().rightMoveDir((tempDir == 1) ? true : false);
       }

       Vector3 vec4 = this.transform.localEulerAngles;

       // Pitch from 0 to 90 is scaled by pitch/90, so 45 becomes 22.5 and lastX becomes 0.5; below
       // a factor of 0.001 the angle is left as is, and next frame's division is skipped.
       if (vec4.x <= 90)
       {
           float val = vec4.x;
           val = val / 90f;
           vec4.x *= val;
           lastX = val;
           if (lastX >= 0.001f)
           {
               this.transform.localEulerAngles = vec4;
           }
       }
       

   }


    private int dirHandler2()
   {
       Vector3 vec3 = Input.gyro.rotationRateUnbiased;


       // A yaw rate beyond 0.2 rad/s either way gives a direction: y = -0.5 returns 1, which
       // Update reports as a right move.
       if (Mathf.Abs(vec3.y) > 0.2f)
       {
           if (vec3.y > 0)
           {
               return -1;
           }
           else
           {
               return 1;
           }
       }

       return 0;
   }

   private void AttachGyro()
   {
       gyroEnabled = true;
       // The base fix is set before calibration uses it, and the reference rotation is built from
       // both, so the order matters.
       ResetBaseOrientation();
       UpdateCalibration(true);
       UpdateCameraBaseRotation(true);
       RecalculateReferenceRotation();
   }
   private void DetachGyro()
   {
       gyroEnabled = false;
   }
   private void UpdateCalibration(bool onlyHorizontal)
   {
       if (onlyHorizontal)
       {
           // The device forward is flattened onto the XY plane; if that leaves zero, calibration
           // falls back to identity.
           var fw = (Input.gyro.attitude) * (-Vector3.forward);
           fw.z = 0;
           if (fw == Vector3.zero)
           {
               calibration = Quaternion.identity;
           }
           else
           {
               calibration = (Quaternion.FromToRotation((baseOrientationRotationFix * Vector3.up), fw));
           }
       }
       else
           calibration = Input.gyro.attitude;
   }
   private void UpdateCameraBaseRotation(bool onlyHorizontal)
   {
       if (onlyHorizontal)
       {
           var fw = transform.forward;
           fw.y = 0;
           if (fw == Vector3.zero)
               cameraBase = Quaternion.identity;
           else
               cameraBase = Quaternion.FromToRotation(Vector3.forward, fw);
       }
       else
           cameraBase = transform.rotation;
   }

   private static Quaternion ConvertRotation(Quaternion q)
   {
       // Negating z and w converts the gyro's right-handed attitude into Unity's left-handed
       // space.
       return new Quaternion(q.x, q.y, -q.z, -q.w);
   }
   private Quaternion GetRotFix()
   {
       return Quaternion.identity;
   }
   private void ResetBaseOrientation()
   {
       baseOrientationRotationFix = GetRotFix();
       baseOrientation = baseOrientationRotationFix * baseIdentity;
   }
   private void RecalculateReferenceRotation()
   {
       referanceRotation = Quaternion.Inverse(baseOrientation) * Quaternion.Inverse(calibration);
   }

   public void OnDestroy()
    {
        Input.gyro.enabled = false;
    }
}
