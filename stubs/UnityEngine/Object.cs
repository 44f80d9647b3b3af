// Stand-in for the Unity engine API (UnityEngine): Object identity, Instantiate and Destroy, not Unity's code.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Reflection;

namespace UnityEngine
{
	public class Object
	{
		static int lastId;
		int id = ++lastId;
		string objectName = "";
		internal bool destroyed, destroying;

		public string name { get { return GetName(); } set { SetName(value); } }
		internal virtual string GetName() { return objectName; }
		internal virtual void SetName(string value) { objectName = value; }

		public int GetInstanceID() { return id; }

		static bool Same(Object x, Object y)
		{
			bool xNull = (object)x == null, yNull = (object)y == null;
			if (xNull && yNull) return true;
			if (yNull) return x.destroyed;
			if (xNull) return y.destroyed;
			return ReferenceEquals(x, y);
		}

		public static bool operator ==(Object x, Object y) { return Same(x, y); }
		public static bool operator !=(Object x, Object y) { return !Same(x, y); }
		public static implicit operator bool(Object exists) { return !Same(exists, null); }

		public override bool Equals(object other)
		{
			if (other != null && !(other is Object)) return false;
			return Same(this, other as Object);
		}

		public override int GetHashCode() { return id; }
		public override string ToString() { return name + " (" + GetType().FullName + ")"; }

		// ---- Instantiate ----

		public static Object Instantiate(Object original) { return Clone(original); }
		public static T Instantiate<T>(T original) where T : Object { return (T)Clone(original); }

		static Object Clone(Object original)
		{
			if (original == null) throw new ArgumentException("The Object you want to instantiate is null.");
			GameObject go = original as GameObject;
			Component comp = original as Component;
			if (go == null && comp == null)
			{
				Object copy = (Object)original.MemberwiseClone();
				copy.id = ++lastId;
				copy.objectName = original.objectName + "(Clone)";
				return copy;
			}
			GameObject source = go ?? comp.gameObject;
			var map = new Dictionary<Object, Object>();
			GameObject root = CopyTree(source, null, map);
			root.name = source.name + "(Clone)";
			root.transform.localPosition = source.transform.position;
			root.transform.localRotation = source.transform.rotation;
			foreach (KeyValuePair<Object, Object> pair in map)
				if (pair.Key is Component)
					CopyFields((Component)pair.Key, (Component)pair.Value, map);
			if (!root.asset) Engine.Activate(root);
			return go != null ? root : map[comp];
		}

		static GameObject CopyTree(GameObject source, Transform parent, Dictionary<Object, Object> map)
		{
			GameObject copy = new GameObject(source.name, source, parent);
			map[source] = copy;
			foreach (Component c in source.components)
			{
				if (c is Transform) { map[c] = copy.transform; continue; }
				Component cc = c is MonoBehaviour && c.GetType().Assembly != typeof(Object).Assembly
					? (Component)Activator.CreateInstance(c.GetType(), true)
					: (Component)c.MemberwiseClone();
				cc.id = ++lastId;
				cc.ResetForCopy(c);
				copy.Attach(cc);
				map[c] = cc;
			}
			foreach (Transform child in source.transform.children)
				CopyTree(child.gameObject, copy.transform, map);
			return copy;
		}

		// Scripts get Unity's serialized fields; engine components keep all their state (MemberwiseClone).
		static readonly Dictionary<Type, FieldInfo[]> copiedFields = new Dictionary<Type, FieldInfo[]>();

		static void CopyFields(Component source, Component copy, Dictionary<Object, Object> map)
		{
			FieldInfo[] fields;
			Type type = source.GetType();
			if (!copiedFields.TryGetValue(type, out fields))
			{
				bool script = source is MonoBehaviour && type.Assembly != typeof(Object).Assembly;
				var list = new List<FieldInfo>();
				for (Type t = type; t != typeof(MonoBehaviour) && t != typeof(Behaviour) && t != typeof(Component) && t != typeof(Transform); t = t.BaseType)
					foreach (FieldInfo f in t.GetFields(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
						if (script ? IsSerialized(f) : !f.FieldType.IsValueType)
							list.Add(f);
				copiedFields[type] = fields = list.ToArray();
			}
			foreach (FieldInfo f in fields)
				f.SetValue(copy, Remap(f.GetValue(source), map));
		}

		static bool IsSerialized(FieldInfo f)
		{
			if (f.IsInitOnly || f.IsDefined(typeof(NonSerializedAttribute), false) || !(f.IsPublic || f.IsDefined(typeof(SerializeField), true))) return false;
			Type t = f.FieldType;
			if (t.IsArray) t = t.GetElementType();
			else if (t.IsGenericType && t.GetGenericTypeDefinition() == typeof(List<>)) t = t.GetGenericArguments()[0];
			else return IsSerializable(t);
			return !t.IsArray && !(t.IsGenericType && t.GetGenericTypeDefinition() == typeof(List<>)) && IsSerializable(t);
		}

		/// <summary>
		/// A script field whose type is a [Serializable] class fails this test, whether it stands
		/// alone or in an array or List, because only such value types pass. The clone then keeps
		/// whatever its own constructor put in that field. Unity copies these nested objects by
		/// value.
		/// </summary>
		static bool IsSerializable(Type t)
		{
			return t.IsPrimitive || t.IsEnum || t == typeof(string) || typeof(Object).IsAssignableFrom(t)
				|| (t.IsValueType && (t.Namespace == "UnityEngine" || (t.IsDefined(typeof(SerializableAttribute), false) && !(t.Namespace ?? "").StartsWith("System"))));
		}

		static object Remap(object value, Dictionary<Object, Object> map)
		{
			Object obj = value as Object;
			if ((object)obj != null)
			{
				Object mapped;
				return map.TryGetValue(obj, out mapped) ? mapped : value;
			}
			Array array = value as Array;
			if (array != null && array.Rank == 1)
			{
				Array copy = Array.CreateInstance(array.GetType().GetElementType(), array.Length);
				for (int i = 0; i < array.Length; i++) copy.SetValue(Remap(array.GetValue(i), map), i);
				return copy;
			}
			if (value != null && value.GetType().IsGenericType && value.GetType().GetGenericTypeDefinition() == typeof(List<>))
			{
				IList copy = (IList)Activator.CreateInstance(value.GetType());
				foreach (object item in (IList)value) copy.Add(Remap(item, map));
				return copy;
			}
			return value;
		}

		// ---- Destroy ----

		public static void Destroy(Object obj) { Destroy(obj, 0f); }
		public static void Destroy(Object obj, float t)
		{
			if (obj == null || obj.destroying) return;
			Engine.pendingDestroys.Add(new KeyValuePair<Object, double>(obj, Time.now + t));
		}

		public static void DestroyImmediate(Object obj)
		{
			if (obj != null) Engine.DestroyNow(obj);
		}

		// ---- Find ----

		public static Object FindObjectOfType(Type type)
		{
			Object[] found = Find(type, true);
			return found.Length > 0 ? found[0] : null;
		}

		public static T FindObjectOfType<T>() where T : Object { return (T)FindObjectOfType(typeof(T)); }
		public static Object[] FindObjectsOfType(Type type) { return Find(type, false); }
		public static T[] FindObjectsOfType<T>() where T : Object { return (T[])Find(typeof(T), false); }
		public static Object[] FindSceneObjectsOfType(Type type) { return Find(type, false); }

		// Scene objects on active GameObjects, in creation order; the array has the element type asked for.
		static Object[] Find(Type type, bool first)
		{
			var found = new List<Object>();
			if (type == typeof(GameObject))
			{
				foreach (GameObject go in Engine.objects)
					if (go.activeInHierarchy) { found.Add(go); if (first) break; }
			}
			else
			{
				foreach (Component c in Engine.components)
					if (type.IsInstanceOfType(c) && c.gameObject.activeInHierarchy) { found.Add(c); if (first) break; }
			}
			Array result = Array.CreateInstance(type, found.Count);
			for (int i = 0; i < found.Count; i++) result.SetValue(found[i], i);
			return (Object[])result;
		}
	}
}
