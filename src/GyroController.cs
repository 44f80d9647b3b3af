/*
 * Turns the camera with the device: enabling stores the camera's rotation and the current
 * attitude, and each LateUpdate adds the attitude's change since then onto that rotation.
 */
using UnityEngine;

/// <summary>
/// 自由模式: 摄像机跟随设备姿态转动
/// </summary>
public class GyroController : MonoBehaviour {

	private bool enableGyro = false;
	private Quaternion baseRotation = Quaternion.identity;
	private Quaternion baseAttitude = Quaternion.identity;

	//打开时记录摄像机的旋转和设备姿态作为参照
	public bool EnableGyro
	{
		get{return enableGyro;}
		set
		{
			enableGyro = value;
			if (enableGyro)
			{
				Input.gyro.enabled = true;
				baseRotation = transform.rotation;
				baseAttitude = ConvertRotation(Input.gyro.attitude);
			}
		}
	}

	//在跟踪更新摄像机之后执行
	void LateUpdate()
	{
		if (!enableGyro)
		{
			return;
		}
		// Right after enabling, the converted attitude equals baseAttitude, so the product is
		// baseRotation and the camera does not jump.
		transform.rotation = baseRotation * Quaternion.Inverse(baseAttitude) * ConvertRotation(Input.gyro.attitude);
	}

	//陀螺仪右手坐标系转换为Unity左手坐标系
	private static Quaternion ConvertRotation(Quaternion q)
	{
		return new Quaternion(q.x, q.y, -q.z, -q.w);
	}
}
