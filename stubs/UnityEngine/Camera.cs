// Stand-in for the Unity engine API (UnityEngine): Camera projection and screen/world mapping, no rendering, not Unity's code.
namespace UnityEngine
{
	public class Camera : Behaviour
	{
		float? aspectSet;
		Matrix4x4? projectionSet;

		public float fieldOfView { get; set; } = 60f;
		public float nearClipPlane { get; set; } = 0.3f;
		public float farClipPlane { get; set; } = 1000f;
		public bool orthographic { get; set; }
		public float orthographicSize { get; set; } = 5f;
		public float depth { get; set; }

		public float aspect
		{
			get { return aspectSet ?? (float)Screen.width / Screen.height; }
			set { aspectSet = value; }
		}

		// The first enabled camera of an active object tagged "MainCamera".
		public static Camera main
		{
			get
			{
				foreach (Component c in Engine.components)
				{
					Camera cam = c as Camera;
					if (cam != null && cam.enabledField && cam.go.tag == "MainCamera" && cam.go.activeInHierarchy) return cam;
				}
				return null;
			}
		}

		// OpenGL-style, as Unity's: a set matrix is used until ResetProjectionMatrix.
		public Matrix4x4 projectionMatrix
		{
			get
			{
				if (projectionSet.HasValue) return projectionSet.Value;
				float s = orthographicSize, a = aspect;
				return orthographic ? Matrix4x4.Ortho(-s * a, s * a, -s, s, nearClipPlane, farClipPlane)
					: Matrix4x4.Perspective(fieldOfView, a, nearClipPlane, farClipPlane);
			}
			set { projectionSet = value; }
		}

		public void ResetProjectionMatrix() { projectionSet = null; }

		// The camera looks along its +Z; view space is right-handed, looking down -Z.
		public Matrix4x4 worldToCameraMatrix
		{
			get { return Matrix4x4.Scale(new Vector3(1f, 1f, -1f)) * Matrix4x4.TRS(transform.position, transform.rotation, Vector3.one).inverse; }
		}

		public Vector3 WorldToScreenPoint(Vector3 position)
		{
			Vector3 v = worldToCameraMatrix.MultiplyPoint3x4(position);
			Vector4 clip = projectionMatrix * new Vector4(v.x, v.y, v.z, 1f);
			return new Vector3((clip.x / clip.w + 1f) * 0.5f * Screen.width, (clip.y / clip.w + 1f) * 0.5f * Screen.height, -v.z);
		}

		// position.z is the distance from the camera along its view direction.
		public Vector3 ScreenToWorldPoint(Vector3 position)
		{
			Vector4 clip = projectionMatrix * new Vector4(0f, 0f, -position.z, 1f);
			return Unproject(position, clip.z / clip.w);
		}

		// From the near plane through the screen point.
		public Ray ScreenPointToRay(Vector3 position)
		{
			Vector3 near = Unproject(position, -1f), far = Unproject(position, 1f);
			return new Ray(near, far - near);
		}

		Vector3 Unproject(Vector3 screen, float ndcZ)
		{
			Matrix4x4 inverse = (projectionMatrix * worldToCameraMatrix).inverse;
			return inverse.MultiplyPoint(new Vector3(screen.x / Screen.width * 2f - 1f, screen.y / Screen.height * 2f - 1f, ndcZ));
		}
	}
}
