// Stand-in for the Unity engine API (UnityEngine): GameObject of the scene graph, not Unity's code.
using System;
using System.Collections.Generic;

namespace UnityEngine
{
	public enum SendMessageOptions { RequireReceiver = 0, DontRequireReceiver = 1 }

	public sealed class GameObject : Object
	{
		internal readonly List<Component> components = new List<Component>();
		internal readonly bool asset;
		internal bool activeSelfField = true;
		readonly Transform transformField;
		string tagField = "Untagged";

		public GameObject() : this("New Game Object") { }

		public GameObject(string name)
		{
			this.name = name;
			asset = Host.CreatingAssets;
			if (!asset) Engine.objects.Add(this);
			transformField = new Transform();
			Attach(transformField);
		}

		public GameObject(string name, params Type[] components) : this(name)
		{
			foreach (Type t in components) AddComponent(t);
		}

		// A copy for Instantiate: same tag, active flag and local pose, no components yet.
		internal GameObject(string name, GameObject source, Transform parent) : this(name)
		{
			tagField = source.tagField;
			activeSelfField = source.activeSelfField;
			Transform from = source.transform;
			transformField.SetLocal(from.localPosition, from.localRotation, from.localScale);
			if (parent != null) transformField.Link(parent);
		}

		internal void Attach(Component c)
		{
			c.go = this;
			components.Add(c);
			if (!asset) Engine.Register(c);
		}

		public Transform transform { get { return transformField; } }
		public GameObject gameObject { get { return this; } }
		/// <summary>
		/// Any string is taken as a tag here; Unity throws for a tag not defined in its tag
		/// manager.
		/// </summary>
		public string tag { get { return tagField; } set { tagField = value; } }

		public bool activeSelf { get { return activeSelfField; } }

		public bool activeInHierarchy
		{
			get { return activeSelfField && (transformField.parentField == null || transformField.parentField.go.activeInHierarchy); }
		}

		public void SetActive(bool value)
		{
			if (activeSelfField == value) return;
			bool was = activeInHierarchy;
			activeSelfField = value;
			Engine.ActiveChanged(this, was);
		}

		public T AddComponent<T>() where T : Component { return (T)AddComponent(typeof(T)); }

		public Component AddComponent(Type componentType)
		{
			if (componentType == typeof(Transform)) throw new ArgumentException("A GameObject already has a Transform.");
			Component c = (Component)Activator.CreateInstance(componentType, true);
			Attach(c);
			c.Added();
			if (!asset && activeInHierarchy) Engine.Awaken(c);
			return c;
		}

		public Component GetComponent(Type type)
		{
			foreach (Component c in components)
				if (type.IsInstanceOfType(c)) return c;
			return null;
		}

		public T GetComponent<T>()
		{
			foreach (Component c in components)
				if (c is T) return (T)(object)c;
			return default(T);
		}

		public T[] GetComponents<T>()
		{
			var list = new List<T>();
			Collect(this, false, true, list);
			return list.ToArray();
		}

		public T GetComponentInChildren<T>()
		{
			var list = new List<T>();
			Collect(this, true, false, list, true);
			return list.Count > 0 ? list[0] : default(T);
		}

		public T[] GetComponentsInChildren<T>() { return GetComponentsInChildren<T>(false); }

		public T[] GetComponentsInChildren<T>(bool includeInactive)
		{
			var list = new List<T>();
			Collect(this, true, includeInactive, list);
			return list.ToArray();
		}

		// Depth first: this object, then its children; inactive objects only when includeInactive.
		static void Collect<T>(GameObject go, bool children, bool includeInactive, List<T> list, bool first = false)
		{
			if (!includeInactive && !go.activeInHierarchy) return;
			foreach (Component c in go.components)
				if (c is T) { list.Add((T)(object)c); if (first) return; }
			if (children)
				foreach (Transform child in go.transformField.children)
				{
					Collect(child.go, true, includeInactive, list, first);
					if (first && list.Count > 0) return;
				}
		}

		public void SendMessage(string methodName) { SendMessage(methodName, null, SendMessageOptions.RequireReceiver); }
		public void SendMessage(string methodName, object value) { SendMessage(methodName, value, SendMessageOptions.RequireReceiver); }

		public void SendMessage(string methodName, object value, SendMessageOptions options)
		{
			bool received = Engine.SendToAll(this, methodName, value);
			if (!received && options == SendMessageOptions.RequireReceiver)
				Debug.LogError("SendMessage " + methodName + " has no receiver!");
		}

		public static GameObject Find(string name)
		{
			int slash = name.Length > 1 ? name.IndexOf('/', 1) : -1;
			string first = slash < 0 ? name.TrimStart('/') : name.Substring(0, slash).TrimStart('/');
			foreach (GameObject go in Engine.objects)
			{
				if (go.name != first || !go.activeInHierarchy || (name.StartsWith("/") && go.transform.parent != null)) continue;
				if (slash < 0) return go;
				Transform t = go.transform.Find(name.Substring(slash + 1));
				if (t != null && t.gameObject.activeInHierarchy) return t.gameObject;
			}
			return null;
		}

		public static GameObject FindWithTag(string tag)
		{
			GameObject[] found = FindGameObjectsWithTag(tag);
			return found.Length > 0 ? found[0] : null;
		}

		/// <summary>
		/// A tag that is not defined gives an empty array here, and through FindWithTag null, where
		/// Unity throws.
		/// </summary>
		public static GameObject[] FindGameObjectsWithTag(string tag)
		{
			var list = new List<GameObject>();
			foreach (GameObject go in Engine.objects)
				if (go.tagField == tag && go.activeInHierarchy) list.Add(go);
			return list.ToArray();
		}
	}
}
