/*
 * Cycles hue, saturation and value on the shared material of this object's mesh renderer through a
 * coroutine started in Awake. Callers can stop the cycle or restart it. Because it writes to the
 * shared material, every renderer using that material changes along with it.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class ISARShaderChange : MonoBehaviour {
    private MeshRenderer mesh = null;
    private Material material = null;

    private float h = 0;
    private float s = 1;
    private float v = 1;

    private bool isBreakChange = false; 

    private Coroutine colorCoroutine = null;

    private void Awake() {
        mesh = this.gameObject.GetComponent<MeshRenderer>();
        material = mesh.sharedMaterial;
        h = 0;
        s = 1;
        v = 1;
        material.SetFloat("_Hue", h);
        material.SetFloat("_Saturation", s);
        material.SetFloat("_Value", v);
        material.SetFloat("_IsRgb", 1);
        colorCoroutine = StartCoroutine(changeColor());
    }

    public void ContinueChange() {
        h = 0;
        s = 1;
        v = 1;
        isBreakChange = false;
        if (colorCoroutine != null) {
            StopCoroutine(colorCoroutine);
        }
        material.SetFloat("_Hue", h);
        material.SetFloat("_Saturation", s);
        material.SetFloat("_Value", v);
        material.SetFloat("_Hue", h);
        material.SetFloat("_IsRgb", 1);
        colorCoroutine = StartCoroutine(changeColor());
    }

    /// <summary>
    /// Stops the cycle, writes the neutral values and sets _IsRgb to 0. ContinueChange resets to
    /// hue 0, saturation 1 and value 1, then starts a new cycle.
    /// </summary>
    public void StopChange() {
        isBreakChange = true;
        if (colorCoroutine != null) {
            StopCoroutine(colorCoroutine);
            colorCoroutine = null;
        }
        material.SetFloat("_Hue", 0);
        material.SetFloat("_Saturation", 1);
        material.SetFloat("_Value", 1);
        material.SetFloat("_IsRgb", 0);
    }

    /// <summary>
    /// Each step adds 2 to time, at most once per frame, so a 150-unit cycle has three 25-step
    /// phases. Hue rises to 50, saturation falls to -1.5 and value rises to 1.25. Then hue goes to
    /// 25, saturation to 3.5 and value to 1.125. The last phase brings them back to 0, 1 and 1.
    /// Passing 150 resets the values to clear rounding drift and starts again.
    /// </summary>
    IEnumerator changeColor() {
        int time = 0;
        int sVal = (int)s * 100;
        int vVal = (int)v * 1000;

        while (true) {
            yield return new WaitForSeconds(0.01f);
            time += 2;
            if (time > 150) {
                h = 0;
                s = 1;
                v = 1;
                material.SetFloat("_Hue", h);
                material.SetFloat("_Saturation", s);
                material.SetFloat("_Value", v);
                time = 0;
            }
            if (time <= 50) {
                h += 2;
                s -= 0.1f;
                v += 0.01f;
            } else if (time > 50 && time <= 100) {
                h -= 1;
                s += 0.2f;
                v -= 0.005f;
            } else if (time > 100 && time <= 150) {
                h -= 1;
                s -= 0.1f;
                v -= 0.005f;
            }

            material.SetFloat("_Hue", h);
            material.SetFloat("_Saturation", s);
            material.SetFloat("_Value", v);

            if (isBreakChange) {
                material.SetFloat("_Hue", 0);
                material.SetFloat("_Saturation", 1);
                material.SetFloat("_Value", 1);
                break;
            }
        }
    }
}
