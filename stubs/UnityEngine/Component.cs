// Stand-in for the Unity engine API (UnityEngine): Component and Behaviour, not Unity's code.
namespace UnityEngine
{
	public class Component : Object
	{
		internal GameObject go;
		internal bool awoken;

		public GameObject gameObject { get { return go; } }
		public Transform transform { get { return go.transform; } }
		/// <summary>
		/// Sets the object's tag without checking it, as GameObject.tag does here; Unity throws for
		/// an undefined tag.
		/// </summary>
		public string tag { get { return go.tag; } set { go.tag = value; } }

		internal override string GetName() { return go != null ? go.name : base.GetName(); }
		internal override void SetName(string value) { if (go != null) go.name = value; else base.SetName(value); }

		public Component GetComponent(System.Type type) { return go.GetComponent(type); }
		public T GetComponent<T>() { return go.GetComponent<T>(); }
		public T[] GetComponents<T>() { return go.GetComponents<T>(); }
		public T GetComponentInChildren<T>() { return go.GetComponentInChildren<T>(); }
		public T[] GetComponentsInChildren<T>() { return go.GetComponentsInChildren<T>(); }
		public void SendMessage(string methodName) { go.SendMessage(methodName); }
		public void SendMessage(string methodName, object value) { go.SendMessage(methodName, value); }

		// Hooks of the engine components: right after AddComponent, when first active in the scene, after Instantiate copied it.
		internal virtual void Added() { }
		internal virtual void EngineAwake() { }
		internal virtual void ResetForCopy(Component source) { destroyed = destroying = awoken = false; }
	}

	public class Behaviour : Component
	{
		internal bool enabledField = true;

		public bool enabled
		{
			get { return enabledField; }
			set
			{
				if (enabledField == value) return;
				enabledField = value;
				Engine.EnabledChanged(this);
			}
		}

		public bool isActiveAndEnabled { get { return enabledField && go.activeInHierarchy; } }

		internal override void ResetForCopy(Component source)
		{
			base.ResetForCopy(source);
			enabledField = ((Behaviour)source).enabledField;
		}
	}
}
