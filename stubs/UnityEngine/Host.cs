// Stand-in for the Unity engine API (UnityEngine): the host's side (frames, input, resources) and the scene registry with message dispatch, not Unity's code.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Diagnostics;
using System.IO;
using System.Reflection;

namespace UnityEngine
{
	public static class Host
	{
		public const float FrameTime = 1f / 60f;
		internal static readonly Dictionary<string, Object> resources = new Dictionary<string, Object>();
		static string persistentDataPath;
		static bool frameOpen;

		// What the app or the device sends arrives at the start of the next frame, as Unity takes it before Update.
		static void OpenFrame()
		{
			if (!frameOpen) Time.Advance(FrameTime);
			frameOpen = true;
		}

		/// <summary>
		/// Each frame runs FixedUpdate exactly once, whatever deltaTime is, whereas Unity runs it
		/// zero or more times to keep a fixed timestep; OnGUI is also called once here, where Unity
		/// may call it several times a frame, once per GUI event.
		/// </summary>
		public static void Frame(float deltaTime = FrameTime)
		{
			if (!frameOpen) Time.Advance(deltaTime);
			frameOpen = false;
			Engine.RunStarts();
			MonoBehaviour[] all = Engine.behaviours.ToArray();
			Engine.Broadcast(all, Engine.Msg.FixedUpdate);
			Engine.Broadcast(all, Engine.Msg.Update);
			Coroutines.Resume();
			Engine.Broadcast(all, Engine.Msg.LateUpdate);
			Engine.Broadcast(all, Engine.Msg.OnRenderObject);
			Engine.Broadcast(all, Engine.Msg.OnGUI);
			Coroutines.EndOfFrame();
			// Trigger messages go out here, after OnGUI and the end-of-frame coroutines, whereas
			// Unity sends them in its physics step right after FixedUpdate.
			Physics.CheckTriggers();
			Engine.RunDestroys();
			Input.EndFrame();
		}

		public static void RunFor(float seconds)
		{
			double end = Time.now + seconds;
			while (Time.now < end - 1e-6) Frame();
		}

		public static bool SendMessage(string objectName, string methodName, string arg)
		{
			OpenFrame();
			GameObject go = GameObject.Find(objectName);
			if (go == null) return false;
			bool found = false;
			foreach (Component c in go.components.ToArray())
			{
				MonoBehaviour b = c as MonoBehaviour;
				if (b == null) continue;
				MethodInfo none = null, text = null;
				foreach (MethodInfo m in Engine.Methods(b.GetType(), methodName))
				{
					ParameterInfo[] ps = m.GetParameters();
					if (ps.Length == 0 && none == null) none = m;
					else if (ps.Length == 1 && text == null && ps[0].ParameterType.IsAssignableFrom(typeof(string))) text = m;
				}
				MethodInfo call = arg == null ? none ?? text : text ?? none;
				if (call == null) continue;
				found = true;
				Engine.Call(b, call, call == text ? new object[] { arg ?? "" } : null);
			}
			return found;
		}

		public static void ApplicationPause(bool paused)
		{
			OpenFrame();
			foreach (MonoBehaviour b in Engine.behaviours.ToArray())
				if (!b.destroyed && b.go.activeInHierarchy)
				{
					object[] args;
					MethodInfo m = Engine.Pick(b.GetType(), "OnApplicationPause", paused, out args);
					if (m != null) Engine.Call(b, m, args);
				}
		}

		public static void SetScreen(int width, int height) { Screen.Set(width, height, true); }
		// As Unity's mouse simulation: the first touch is the mouse; OnMouseDown to the collider it begins on, OnMouseUp when it ends.
		public static void SetTouches(params Touch[] touches)
		{
			Input.touchList = touches ?? new Touch[0];
			if (Input.touchList.Length == 0) return;
			Touch touch = Input.touchList[0];
			Input.mouse = touch.position;
			RaycastHit hit;
			if (touch.phase == TouchPhase.Began && Camera.main != null && Physics.Raycast(Camera.main.ScreenPointToRay(touch.position), out hit))
				MouseDown(pressed = hit.collider.gameObject);
			else if ((touch.phase == TouchPhase.Ended || touch.phase == TouchPhase.Canceled) && pressed != null)
			{
				MouseUp(pressed);
				pressed = null;
			}
		}

		static GameObject pressed;

		public static void SetGyroAttitude(Quaternion attitude) { Input.gyro.SetAttitude(attitude); }
		public static void SetMousePosition(Vector3 position) { Input.mouse = position; }
		public static void MouseDown(GameObject target) { OpenFrame(); Engine.SendToAll(target, "OnMouseDown", null); }
		public static void MouseUp(GameObject target) { OpenFrame(); Engine.SendToAll(target, "OnMouseUp", null); }
		public static void RegisterResource(string path, Object asset) { resources[path] = asset; }

		public static bool CreatingAssets { get; set; }

		public static string PersistentDataPath
		{
			get
			{
				// A new folder under the temp directory for each process, so saved data does not
				// carry over between runs as it does in Unity's per-app folder.
				if (persistentDataPath == null)
				{
					persistentDataPath = Path.Combine(Path.GetTempPath(), "unity-persistent-" + Environment.ProcessId);
					Directory.CreateDirectory(persistentDataPath);
				}
				return persistentDataPath;
			}
			set { persistentDataPath = value; }
		}

		public static IEnumerable<GameObject> SceneRoots()
		{
			return Engine.objects.FindAll(go => go.transform.parent == null);
		}
	}

	// The scene: its objects and components in creation order, and Unity's messages sent by name.
	internal static class Engine
	{
		internal enum Msg { Awake, Start, OnEnable, OnDisable, OnDestroy, FixedUpdate, Update, LateUpdate, OnRenderObject, OnGUI }

		internal static readonly List<GameObject> objects = new List<GameObject>();
		internal static readonly List<Component> components = new List<Component>();
		internal static readonly List<MonoBehaviour> behaviours = new List<MonoBehaviour>();
		static readonly List<MonoBehaviour> unstarted = new List<MonoBehaviour>();
		internal static readonly List<KeyValuePair<Object, double>> pendingDestroys = new List<KeyValuePair<Object, double>>();
		static readonly string[] msgNames = Enum.GetNames(typeof(Msg));
		static readonly Dictionary<Type, MethodInfo[]> tables = new Dictionary<Type, MethodInfo[]>();
		static readonly Dictionary<Type, Dictionary<string, MethodInfo[]>> methods = new Dictionary<Type, Dictionary<string, MethodInfo[]>>();

		internal static void Register(Component c)
		{
			components.Add(c);
			MonoBehaviour b = c as MonoBehaviour;
			if (b == null) return;
			MethodInfo[] table;
			if (!tables.TryGetValue(b.GetType(), out table))
			{
				table = new MethodInfo[msgNames.Length];
				for (int i = 0; i < table.Length; i++) table[i] = Message(b.GetType(), msgNames[i]);
				tables[b.GetType()] = table;
			}
			b.messages = table;
			behaviours.Add(b);
			unstarted.Add(b);
		}

		static void Unregister(Component c)
		{
			components.Remove(c);
			MonoBehaviour b = c as MonoBehaviour;
			if (b == null) return;
			behaviours.Remove(b);
			unstarted.Remove(b);
		}

		// The methods of that name a script declares or inherits (private too), most derived first.
		internal static MethodInfo[] Methods(Type type, string name)
		{
			Dictionary<string, MethodInfo[]> byName;
			if (!methods.TryGetValue(type, out byName)) methods[type] = byName = new Dictionary<string, MethodInfo[]>();
			MethodInfo[] found;
			if (byName.TryGetValue(name, out found)) return found;
			var list = new List<MethodInfo>();
			for (Type t = type; t != null && t != typeof(MonoBehaviour); t = t.BaseType)
				foreach (MemberInfo m in t.GetMember(name, MemberTypes.Method, BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
					if (!((MethodInfo)m).IsGenericMethodDefinition) list.Add((MethodInfo)m);
			return byName[name] = list.ToArray();
		}

		internal static MethodInfo Message(Type type, string name)
		{
			foreach (MethodInfo m in Methods(type, name))
				if (m.GetParameters().Length == 0) return m;
			return null;
		}

		// With a value: the overload taking it, else the parameterless one; without: the other way round.
		internal static MethodInfo Pick(Type type, string name, object value, out object[] args)
		{
			MethodInfo none = null, one = null;
			foreach (MethodInfo m in Methods(type, name))
			{
				ParameterInfo[] ps = m.GetParameters();
				if (ps.Length == 0) { if (none == null) none = m; }
				else if (ps.Length == 1 && one == null && (value == null ? !ps[0].ParameterType.IsValueType : ps[0].ParameterType.IsInstanceOfType(value))) one = m;
			}
			bool useOne = one != null && (value != null || none == null);
			args = useOne ? new object[] { value } : null;
			return useOne ? one : none;
		}

		internal static void Call(MonoBehaviour b, MethodInfo m, object[] args)
		{
			if (m == null) return;
			try
			{
				IEnumerator routine = m.Invoke(b, BindingFlags.DoNotWrapExceptions, null, args, null) as IEnumerator;
				if (routine != null) Coroutines.Start(b, routine, null);
			}
			catch (Exception e) { Report(e); }
		}

		internal static void Report(Exception e)
		{
			Console.Out.WriteLine("exception: " + e.GetType().Name + ": " + e.Message + " at " + Where(e));
		}

		// The innermost frame of the scripts (not .NET's, not the engine's).
		static string Where(Exception e)
		{
			foreach (StackFrame f in new StackTrace(e, false).GetFrames())
			{
				MethodBase m = f.GetMethod();
				if (m == null || m.DeclaringType == null) continue;
				Assembly a = m.DeclaringType.Assembly;
				string an = a.GetName().Name;
				if (a == typeof(Engine).Assembly || a == typeof(object).Assembly || an.StartsWith("System") || an.StartsWith("Microsoft")) continue;
				return Name(m.DeclaringType, m.Name);
			}
			return e.TargetSite == null ? "?" : Name(e.TargetSite.DeclaringType, e.TargetSite.Name);
		}

		static string Name(Type t, string method)
		{
			if (t != null && t.Name.StartsWith("<") && t.DeclaringType != null)
			{
				method = t.Name;
				t = t.DeclaringType;
			}
			if (method.StartsWith("<")) method = method.Substring(1, Math.Max(0, method.IndexOf('>') - 1));
			return (t == null ? "" : t.Name + ".") + method;
		}

		// Whether any script of the object took the message.
		internal static bool SendToAll(GameObject go, string message, object value)
		{
			bool received = false;
			if (go == null || go.asset || !go.activeInHierarchy) return received;
			foreach (Component c in go.components.ToArray())
			{
				MonoBehaviour b = c as MonoBehaviour;
				object[] args = null;
				MethodInfo m = b == null ? null : Pick(b.GetType(), message, value, out args);
				if (m == null) continue;
				received = true;
				Call(b, m, args);
			}
			return received;
		}

		internal static void Broadcast(MonoBehaviour[] all, Msg msg)
		{
			foreach (MonoBehaviour b in all)
			{
				MethodInfo m = b.messages[(int)msg];
				if (m != null && b.started && b.enabledField && !b.destroyed && b.go.activeInHierarchy) Call(b, m, null);
			}
		}

		internal static void RunStarts()
		{
			for (bool any = true; any; )
			{
				any = false;
				foreach (MonoBehaviour b in unstarted.ToArray())
					if (!b.started && b.awoken && b.enabledField && !b.destroyed && b.go.activeInHierarchy)
					{
						b.started = any = true;
						unstarted.Remove(b);
						Call(b, b.messages[(int)Msg.Start], null);
					}
			}
		}

		// Awake once, when first active in the scene; then OnEnable if enabled.
		internal static void Awaken(Component c)
		{
			if (c.destroyed) return;
			MonoBehaviour b = c as MonoBehaviour;
			if (!c.awoken)
			{
				c.awoken = true;
				if (b != null) Call(b, b.messages[(int)Msg.Awake], null);
				else c.EngineAwake();
			}
			if (b != null && !b.destroyed && b.enabledField && !b.enabledState && b.go.activeInHierarchy)
			{
				b.enabledState = true;
				Call(b, b.messages[(int)Msg.OnEnable], null);
			}
		}

		internal static void Activate(GameObject go)
		{
			if (go.asset || go.destroyed || !go.activeInHierarchy) return;
			foreach (Component c in go.components.ToArray())
				if (go.activeInHierarchy) Awaken(c);
			foreach (Transform t in go.transform.children.ToArray())
				if (t.go.activeSelfField) Activate(t.go);
		}

		// OnDisable to the enabled scripts; their coroutines stop.
		static void Deactivate(GameObject go)
		{
			foreach (Component c in go.components.ToArray())
			{
				MonoBehaviour b = c as MonoBehaviour;
				if (b == null) continue;
				Coroutines.Stop(b, co => true);
				if (b.enabledState)
				{
					b.enabledState = false;
					Call(b, b.messages[(int)Msg.OnDisable], null);
				}
			}
			foreach (Transform t in go.transform.children.ToArray())
				if (t.go.activeSelfField) Deactivate(t.go);
		}

		internal static void ActiveChanged(GameObject go, bool wasActive)
		{
			if (go.asset || go.destroyed) return;
			bool now = go.activeInHierarchy;
			if (now && !wasActive) Activate(go);
			else if (!now && wasActive) Deactivate(go);
		}

		internal static void EnabledChanged(Behaviour behaviour)
		{
			MonoBehaviour b = behaviour as MonoBehaviour;
			if (b == null || b.go == null || b.go.asset || !b.awoken || b.destroyed) return;
			if (b.enabledField && !b.enabledState && b.go.activeInHierarchy)
			{
				b.enabledState = true;
				Call(b, b.messages[(int)Msg.OnEnable], null);
			}
			else if (!b.enabledField && b.enabledState)
			{
				b.enabledState = false;
				Call(b, b.messages[(int)Msg.OnDisable], null);
			}
		}

		internal static void RunDestroys()
		{
			if (pendingDestroys.Count == 0) return;
			double now = Time.now + 1e-6;
			List<KeyValuePair<Object, double>> due = pendingDestroys.FindAll(p => p.Value <= now);
			pendingDestroys.RemoveAll(p => p.Value <= now);
			foreach (KeyValuePair<Object, double> p in due) DestroyNow(p.Key);
		}

		internal static void DestroyNow(Object obj)
		{
			if (obj.destroyed || obj.destroying) return;
			Component comp = obj as Component;
			GameObject go = obj as GameObject;
			if (comp is Transform)
			{
				Debug.LogError("Destroying the transform component is not permitted. Destroy the GameObject instead.");
				return;
			}
			if (comp != null)
			{
				comp.destroying = true;
				MonoBehaviour b = comp as MonoBehaviour;
				if (b != null && !comp.go.asset)
				{
					Coroutines.Stop(b, co => true);
					if (b.enabledState) { b.enabledState = false; Call(b, b.messages[(int)Msg.OnDisable], null); }
					if (b.awoken) Call(b, b.messages[(int)Msg.OnDestroy], null);
				}
				comp.go.components.Remove(comp);
				if (!comp.go.asset) Unregister(comp);
				comp.destroyed = true;
				return;
			}
			if (go == null) { obj.destroyed = true; return; }
			var tree = new List<GameObject>();
			Subtree(go, tree);
			foreach (GameObject g in tree)
			{
				g.destroying = true;
				foreach (Component c in g.components) c.destroying = true;
			}
			if (go.activeInHierarchy && !go.asset) Deactivate(go);
			foreach (GameObject g in tree)
				foreach (Component c in g.components.ToArray())
				{
					MonoBehaviour b = c as MonoBehaviour;
					if (b != null && b.awoken && !g.asset) Call(b, b.messages[(int)Msg.OnDestroy], null);
				}
			go.transform.Unlink();
			foreach (GameObject g in tree)
			{
				if (!g.asset) objects.Remove(g);
				foreach (Component c in g.components)
				{
					if (!g.asset) Unregister(c);
					c.destroyed = true;
				}
				g.destroyed = true;
			}
		}

		static void Subtree(GameObject go, List<GameObject> list)
		{
			list.Add(go);
			foreach (Transform t in go.transform.children) Subtree(t.go, list);
		}
	}
}
