/*
 * Shows a value as a whole-number percentage in the TextMesh on wbObject, for example 42.6 as 43%.
 */
using UnityEngine;
/// <summary>
/// 设置百分比显示
/// </summary>
public class ISARPercentVal : MonoBehaviour {

    public GameObject wbObject;

    private TextMesh txt;

    private void Awake() {
        txt = wbObject.GetComponent<TextMesh>();
    }
    // Update is called once per frame
    void Update () {

	}

    public void SetPercent(float val) {
        txt.text = val.ToString("0") + "%";
    }
}
