/*
 * Tints the camera plane to suit the weather. Start takes the plane's MeshRenderer material and
 * sets _IsRgb to 1. ChangeShaderData copies one row of shaderData into six shader properties.
 * OnDestroy sets _IsRgb back to 0.
 */
using UnityEngine;

public class ISARCameraShaderEffect : MonoBehaviour {


    Material material;
    /// <summary>
    /// One row per WeatherType, from OverCast (row 0) to Fog (row 11), indexed by the enum's int
    /// value; the columns are hue, saturation, value and the R, G, B factors, and the three haze
    /// types have no row.
    /// </summary>
    public float[,] shaderData = new float[,] {
        {0f, 0.48f, 0.71f, 1f, 1f, 1.13f},
        {0f, 0.64f, 1.21f, 1f, 1f, 0.97f},
        {0f, 0.64f, 1.30f, 1.08f, 1.05f, 1.04f},
        {0f, 0.64f, 0.66f, 1.08f, 1.05f, 1.04f},
        {0f, 0.64f, 0.62f, 1.08f, 1.05f, 1.04f},
        {0f, 0.64f, 0.58f, 1.08f, 1.05f, 1.04f},
        {0f, 0.44f, 0.60f, 1.08f, 1.05f, 1.04f},
        {0f, 0.48f, 0.85f, 0.85f, 0.96f, 1.12f},
        {0f, 0.48f, 0.85f, 0.85f, 0.96f, 1.12f},
        {0f, 0.49f, 0.91f, 0.85f, 1.00f, 1.12f},
        {0f, 0.48f, 0.85f, 0.85f, 1.00f, 1.12f},
        {0f, 0.77f, 0.83f, 1.00f, 1.00f, 1.08f}
    };

	// Use this for initialization
	void Start () {
        material = this.gameObject.GetComponent<MeshRenderer>().material;
        material.SetFloat("_IsRgb", 1f);
	}
	
	// Update is called once per frame
	void Update () {

	}

    public void ChangeShaderData(ISARWeatherController.WeatherType type)
    {
        // Haze weathers leave the current tint in place, and returning here keeps (int)type from
        // reaching rows 12 to 14, which do not exist.
        if (type == ISARWeatherController.WeatherType.HazeLight || 
            type == ISARWeatherController.WeatherType.HazeMedium || 
            type == ISARWeatherController.WeatherType.HazeHeavy)
        {
            return;
        }

        float[] dataArr = null;


        // getDataArr always returns six values; Sunny is 2, so row 2 sets _Saturation 0.64, _Value
        // 1.30 and R, G, B factors 1.08, 1.05, 1.04.
        dataArr = getDataArr((int)type);

        if (dataArr.Length > 0)
        {
            material.SetFloat("_Hue", dataArr[0]);
            material.SetFloat("_Saturation", dataArr[1]);
            material.SetFloat("_Value", dataArr[2]);
            material.SetFloat("_RValue", dataArr[3]);
            material.SetFloat("_GValue", dataArr[4]);
            material.SetFloat("_BValue", dataArr[5]);
        }
    }

    float[] getDataArr(int type)
    {
        float[] arr = new float[6];

        for (int i = 0; i < arr.Length; i++)
        {
            arr[i] = shaderData[type, i];
        }
        return arr;
    }

    void OnDestroy()
    {
        material.SetFloat("_IsRgb", 0f);
    }



}
