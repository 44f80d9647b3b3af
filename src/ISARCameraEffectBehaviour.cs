/*
 * Switches the scan overlay and the shader animation on or off together, keeping a flag so that
 * repeated calls with the same state do nothing. The overlay is loaded and instantiated once, then
 * only shown or hidden, while the shader component is added on first use and resumed or stopped
 * afterwards.
 */
using UnityEngine;

public class ISARCameraEffectBehaviour : MonoBehaviour {
    bool isScanEffect;
    GameObject scanEffectObj;
    public bool isAllowEffect = true;
    static ISARCameraEffectBehaviour mCameraEffectBehaviour = null;
    public static ISARCameraEffectBehaviour Instance {
        get {
            // Finds the scene instance on first access and caches it for later calls.
            if (mCameraEffectBehaviour == null) {
                mCameraEffectBehaviour = FindObjectOfType<ISARCameraEffectBehaviour>();
            }
            return mCameraEffectBehaviour;
        }
    }

    public void SetScanEnable(bool enable) {
        if (isScanEffect == enable) return;
        if (enable) {
            // When effects are disallowed, enabling is refused and the flag stays false.
            if (!isAllowEffect)
                return;
            if (scanEffectObj == null) {
                scanEffectObj = Resources.Load("ScanEffect") as GameObject;
                scanEffectObj = Instantiate(scanEffectObj);
            } else {
                scanEffectObj.SetActive(true);
            }

            var isar = gameObject.GetComponent<ISARShaderChange>();
            if (isar == null)
                gameObject.AddComponent<ISARShaderChange>();
            else isar.ContinueChange();
            isScanEffect = true;
        } else {
            if (scanEffectObj != null) {
                scanEffectObj.SetActive(false);
            }
            var isar = gameObject.GetComponent<ISARShaderChange>();
            if (isar) {
                isar.StopChange();
                isScanEffect = false;
            }
        }
    }

    public void SetScanEnable(string enableString) {
        bool enable = (enableString == "true") ? true : false;
        SetScanEnable(enable);
    }
}
