// Stand-in for the Unity engine API (UnityEngine): Transform hierarchy and its math, not Unity's code.
using System.Collections;
using System.Collections.Generic;

namespace UnityEngine
{
	public enum Space { World = 0, Self = 1 }

	public class Transform : Component, IEnumerable
	{
		Vector3 lp;
		Quaternion lr = Quaternion.identity;
		Vector3 ls = Vector3.one;
		internal Transform parentField;
		internal readonly List<Transform> children = new List<Transform>();

		internal Transform() { }

		internal void SetLocal(Vector3 position, Quaternion rotation, Vector3 scale) { lp = position; lr = rotation; ls = scale; }
		internal void Link(Transform parent) { parentField = parent; parent.children.Add(this); }

		internal void Unlink()
		{
			if (parentField != null) parentField.children.Remove(this);
			parentField = null;
		}

		public Vector3 localPosition { get { return lp; } set { lp = value; } }
		public Quaternion localRotation { get { return lr; } set { lr = value; } }
		public Vector3 localScale { get { return ls; } set { ls = value; } }
		public Vector3 localEulerAngles { get { return lr.eulerAngles; } set { lr = Quaternion.Euler(value); } }

		public Vector3 position
		{
			get { return parentField == null ? lp : parentField.TransformPoint(lp); }
			set { lp = parentField == null ? value : parentField.InverseTransformPoint(value); }
		}

		public Quaternion rotation
		{
			get { return parentField == null ? lr : parentField.rotation * lr; }
			set { lr = parentField == null ? value : Quaternion.Inverse(parentField.rotation) * value; }
		}

		public Vector3 eulerAngles { get { return rotation.eulerAngles; } set { rotation = Quaternion.Euler(value); } }
		public Vector3 lossyScale { get { return parentField == null ? ls : Vector3.Scale(parentField.lossyScale, ls); } }
		public Vector3 forward { get { return rotation * Vector3.forward; } }
		public Vector3 up { get { return rotation * Vector3.up; } }
		public Vector3 right { get { return rotation * Vector3.right; } }

		public Vector3 TransformPoint(Vector3 p)
		{
			Vector3 q = lp + lr * Vector3.Scale(ls, p);
			return parentField == null ? q : parentField.TransformPoint(q);
		}

		public Vector3 InverseTransformPoint(Vector3 p)
		{
			Vector3 q = parentField == null ? p : parentField.InverseTransformPoint(p);
			return Divide(Quaternion.Inverse(lr) * (q - lp), ls);
		}

		static Vector3 Divide(Vector3 a, Vector3 b)
		{
			return new Vector3(b.x != 0f ? a.x / b.x : 0f, b.y != 0f ? a.y / b.y : 0f, b.z != 0f ? a.z / b.z : 0f);
		}

		public Transform parent { get { return parentField; } set { SetParent(value, true); } }
		public void SetParent(Transform parent) { SetParent(parent, true); }

		public void SetParent(Transform parent, bool worldPositionStays)
		{
			if (ReferenceEquals(parent, parentField)) return;
			for (Transform t = parent; t != null; t = t.parentField)
				if (t == this) { Debug.LogError("Can't make a transform a child of itself or of its own children."); return; }
			bool wasActive = go.activeInHierarchy;
			Vector3 pos = position, scale = lossyScale;
			Quaternion rot = rotation;
			Unlink();
			if (parent != null) Link(parent);
			if (worldPositionStays)
			{
				position = pos;
				rotation = rot;
				ls = parent == null ? scale : Divide(scale, parent.lossyScale);
			}
			Engine.ActiveChanged(go, wasActive);
		}

		public void Rotate(Vector3 eulerAngles) { Rotate(eulerAngles, Space.Self); }

		public void Rotate(Vector3 eulerAngles, Space relativeTo)
		{
			Quaternion q = Quaternion.Euler(eulerAngles);
			if (relativeTo == Space.Self) lr = lr * q;
			else rotation = q * rotation;
		}

		public void RotateAround(Vector3 point, Vector3 axis, float angle)
		{
			Quaternion q = Quaternion.AngleAxis(angle, axis);
			position = point + q * (position - point);
			rotation = q * rotation;
		}

		public int childCount { get { return children.Count; } }
		/// <summary>
		/// An index out of range throws from the list here, where Unity throws its own
		/// out-of-bounds exception.
		/// </summary>
		public Transform GetChild(int index) { return children[index]; }
		public IEnumerator GetEnumerator() { return children.ToArray().GetEnumerator(); }

		// Direct children only; a path with '/' walks down the hierarchy. Inactive children are found too.
		public Transform Find(string name)
		{
			Transform t = this;
			foreach (string part in name.Split('/'))
			{
				Transform next = null;
				foreach (Transform c in t.children)
					if (c.name == part) { next = c; break; }
				if (next == null) return null;
				t = next;
			}
			return t;
		}

		public Transform FindChild(string name) { return Find(name); }
	}
}
