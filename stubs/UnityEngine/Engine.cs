// Stand-in for the Unity engine: the frame loop, time, coroutines, invokes, scenes, copies of objects and the host's calls.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Reflection;

namespace UnityEngine
{
	/// <summary>
	/// Values advance only when the host runs frames; realtimeSinceStartup grows by each step here,
	/// not by wall-clock time as in Unity.
	/// </summary>
	public static class Time
	{
		public static float deltaTime { get; internal set; }
		public static float time { get; internal set; }
		public static float unscaledDeltaTime { get; internal set; }
		public static float unscaledTime { get; internal set; }
		public static float realtimeSinceStartup { get; internal set; }
		public static int frameCount { get; internal set; }
		public static float timeScale { get; set; } = 1.0f;
	}

	public static class Debug
	{
		public static void Log(object message) { Console.WriteLine(message); }
		/// <summary>
		/// Does nothing here; in Unity it pauses the editor.
		/// </summary>
		public static void Break() { }
	}

	/// <summary>
	/// Empty here; Unity's LayerMask holds a value and converts to and from int.
	/// </summary>
	public struct LayerMask { }

	public class YieldInstruction { }

	public sealed class WaitForSeconds : YieldInstruction
	{
		internal readonly float seconds;
		public WaitForSeconds(float seconds) { this.seconds = seconds; }
	}

	public sealed class Coroutine : YieldInstruction
	{
		internal MonoBehaviour owner;
		internal IEnumerator routine;
		internal string methodName;
		internal readonly Stack<IEnumerator> stack = new Stack<IEnumerator>();
		internal object waitFor;
		internal float resumeAt;
		internal int lastFrame;
		internal bool done;
	}

	[AttributeUsage(AttributeTargets.Field)] public sealed class HideInInspector : Attribute { }
	[AttributeUsage(AttributeTargets.Field)] public sealed class SerializeField : Attribute { }
	[AttributeUsage(AttributeTargets.Field)] public sealed class HeaderAttribute : Attribute { public HeaderAttribute(string header) { } }
	/// <summary>
	/// The type argument is ignored: Unity adds the required component when this class is added to
	/// a game object, while this stub adds nothing.
	/// </summary>
	[AttributeUsage(AttributeTargets.Class, AllowMultiple = true)]
	public sealed class RequireComponent : Attribute { public RequireComponent(Type type) { } }

	/// <summary>The calls an engine's host makes: frames, input, scenes, prefabs, and a reset between runs.</summary>
	public static class Host
	{
		static readonly List<GameObject> objects = new List<GameObject>();
		static readonly List<GameObject> pendingWake = new List<GameObject>();
		static readonly List<Coroutine> coroutines = new List<Coroutine>();
		static readonly List<(MonoBehaviour owner, string method, float time, float repeat)> invokes = new List<(MonoBehaviour, string, float, float)>();
		static readonly List<(Object obj, float time)> destroys = new List<(Object, float)>();
		static readonly Dictionary<string, Action> sceneBuilders = new Dictionary<string, Action>();
		static readonly Dictionary<(Type, string), MethodInfo> methods = new Dictionary<(Type, string), MethodInfo>();
		static int building;
		static string pendingScene;
		internal static string activeScene = string.Empty;

		/// <summary>Exceptions thrown by the scripts; the engine logs them and goes on.</summary>
		public static readonly List<Exception> Exceptions = new List<Exception>();
		public static List<string> Labels { get { return GUI.HostLabels; } }
		public static bool QuitRequested { get { return Application.HostQuitRequested; } }

		public static void Press(string key) { Input.HostSetKey(key, true); }
		public static void Release(string key) { Input.HostSetKey(key, false); }
		public static void SetAxis(string axis, float value) { Input.HostSetAxis(axis, value); }
		public static void SetButton(string button, bool down) { Input.HostSetButton(button, down); }
		public static void SetPlayerPrefsPath(string file) { PlayerPrefs.HostSetPath(file); }
		public static void RegisterScene(string name, Action build) { sceneBuilders[name] = build; }

		public static void Reset()
		{
			foreach (GameObject go in objects.ToArray()) MarkDestroyed(go);
			objects.Clear(); pendingWake.Clear(); coroutines.Clear(); invokes.Clear(); destroys.Clear();
			sceneBuilders.Clear(); Exceptions.Clear();
			pendingScene = null; activeScene = string.Empty; building = 0;
			Time.deltaTime = Time.time = Time.unscaledDeltaTime = Time.unscaledTime = Time.realtimeSinceStartup = 0;
			Time.frameCount = 0; Time.timeScale = 1.0f;
			Input.HostReset(); GUI.HostReset(); PlayerPrefs.HostReset(); Physics.HostReset();
			Application.HostReset(); Screen.HostReset(); QualitySettings.HostReset();
		}

		/// <summary>Builds objects as a scene file would: they all wake after the builder returns.</summary>
		public static void Build(Action build)
		{
			building++;
			try { build(); }
			finally { building--; }
			if (building > 0) return;
			GameObject[] wake = pendingWake.ToArray();
			pendingWake.Clear();
			foreach (GameObject go in wake) WakeObject(go);
		}

		/// <summary>Loads a scene at once, as the engine does with the first scene.</summary>
		public static void Load(string scene)
		{
			if (!sceneBuilders.TryGetValue(scene, out Action build))
			{
				Debug.Log("ERROR: Scene '" + scene + "' couldn't be loaded because it has not been added to the build settings.");
				return;
			}
			foreach (GameObject go in objects.ToArray())
			{
				if (go.transform.parent == null && !go.keepOnLoad) DestroyNow(go);
			}
			activeScene = scene;
			Build(build);
		}

		/// <summary>Marks an object and its children as an asset: no messages, not found, copied by Instantiate.</summary>
		public static void MakePrefab(GameObject go)
		{
			go.isPrefab = true;
			objects.Remove(go);
			pendingWake.Remove(go);
			for (int i = 0; i < go.transform.childCount; i++) MakePrefab(go.transform.GetChild(i).gameObject);
		}

		public static void Frame(float step = 1.0f / 60.0f)
		{
			Time.frameCount++;
			Time.unscaledDeltaTime = step;
			Time.deltaTime = step * Time.timeScale;
			Time.time += Time.deltaTime;
			Time.unscaledTime += step;
			Time.realtimeSinceStartup += step;
			Input.HostNextFrame();

			foreach (MonoBehaviour b in Behaviours())
			{
				if (!b.started && b.isActiveAndEnabled) { b.started = true; Call(b, "Start", null); }
			}
			Send("Update");
			RunCoroutines();
			RunInvokes();
			Send("LateUpdate");
			// Physics steps once here, after LateUpdate, whereas Unity runs its fixed-step physics
			// before Update, as many times as the frame's time calls for, which may be none.
			Physics.HostStep();
			GUI.HostBeginFrame();
			Send("OnGUI");

			foreach (var d in destroys.ToArray())
			{
				if (d.time > Time.time) continue;
				destroys.Remove(d);
				DestroyNow(d.obj);
			}
			if (pendingScene != null)
			{
				string scene = pendingScene;
				pendingScene = null;
				Load(scene);
			}
		}

		public static void Frames(int count, float step = 1.0f / 60.0f)
		{
			for (int i = 0; i < count; i++) Frame(step);
		}

		#region engine internals
		internal static GameObject[] LiveObjects() { return objects.FindAll(go => !go.destroyed).ToArray(); }

		static List<MonoBehaviour> Behaviours()
		{
			List<MonoBehaviour> list = new List<MonoBehaviour>();
			foreach (GameObject go in LiveObjects())
			{
				if (!go.awake || !go.activeInHierarchy) continue;
				foreach (Component c in go.components) if (c is MonoBehaviour b && b.awoken) list.Add(b);
			}
			return list;
		}

		static void Send(string message)
		{
			foreach (MonoBehaviour b in Behaviours()) if (b.started && b.isActiveAndEnabled) Call(b, message, null);
		}

		internal static void RequestScene(string scene) { pendingScene = scene; }

		internal static void Register(GameObject go)
		{
			objects.Add(go);
			if (building > 0) pendingWake.Add(go);
			else go.awake = true;
		}

		internal static void Added(Component c)
		{
			GameObject go = c.gameObject;
			if (go.isPrefab || !go.awake || !go.activeInHierarchy) return;
			WakeComponent(c);
		}

		static void WakeComponent(Component c)
		{
			if (!c.awoken)
			{
				c.awoken = true;
				Call(c, "Awake", null);
			}
			if (c is Behaviour b && b.enabled && c.IsAlive) Call(c, "OnEnable", null);
		}

		static void WakeObject(GameObject go)
		{
			if (go.isPrefab || go.destroyed || !go.activeInHierarchy) return;
			go.awake = true;
			foreach (Component c in go.components.ToArray()) WakeComponent(c);
		}

		internal static void ActivationChanged(GameObject go, bool active)
		{
			if (go.isPrefab || (building > 0 && !go.awake)) return;
			if (active) WakeObject(go);
			else foreach (Component c in go.components.ToArray()) if (c is Behaviour b && b.enabled && c.awoken) Call(c, "OnDisable", null);
			for (int i = 0; i < go.transform.childCount; i++)
			{
				GameObject child = go.transform.GetChild(i).gameObject;
				if (child.activeSelf) ActivationChanged(child, active);
			}
		}

		internal static MethodInfo FindMethod(Type type, string name)
		{
			if (methods.TryGetValue((type, name), out MethodInfo found)) return found;
			const BindingFlags flags = BindingFlags.DeclaredOnly | BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic;
			for (Type t = type; t != null && found == null; t = t.BaseType)
			{
				foreach (MethodInfo m in t.GetMethods(flags))
				{
					if (m.Name == name && m.GetParameters().Length <= 1) { found = m; break; }
				}
			}
			methods[(type, name)] = found;
			return found;
		}

		internal static bool Call(Component c, string name, object arg)
		{
			MethodInfo m = FindMethod(c.GetType(), name);
			if (m == null) return false;
			try
			{
				m.Invoke(c, m.GetParameters().Length == 1 ? new object[] { arg } : null);
			}
			catch (TargetInvocationException e)
			{
				Exceptions.Add(e.InnerException);
				Debug.Log(e.InnerException);
			}
			return true;
		}

		internal static void ScheduleDestroy(Object obj, float t) { destroys.Add((obj, Time.time + t)); }

		static void MarkDestroyed(GameObject go)
		{
			go.destroyed = true;
			foreach (Component c in go.components) c.destroyed = true;
			for (int i = 0; i < go.transform.childCount; i++) MarkDestroyed(go.transform.GetChild(i).gameObject);
		}

		static void DestroyNow(Object obj)
		{
			if (obj.destroyed) return;
			if (obj is GameObject go)
			{
				if (go.activeInHierarchy && go.awake) ActivationChanged(go, false);
				go.transform.parent = null;
				MarkDestroyed(go);
				objects.RemoveAll(o => o.destroyed);
			}
			else if (obj is Component c && !(c is Transform))
			{
				if (c is Behaviour b && b.enabled && c.awoken && c.gameObject.activeInHierarchy) Call(c, "OnDisable", null);
				c.destroyed = true;
				c.gameObject.components.Remove(c);
			}
			else obj.destroyed = true;
		}
		#endregion

		#region coroutines and invokes
		internal static Coroutine StartCoroutine(MonoBehaviour owner, IEnumerator routine, string methodName)
		{
			Coroutine co = new Coroutine { owner = owner, routine = routine, methodName = methodName };
			co.stack.Push(routine);
			Step(co);
			if (!co.done) coroutines.Add(co);
			return co;
		}

		internal static void StopCoroutines(MonoBehaviour owner, Predicate<Coroutine> match)
		{
			foreach (Coroutine co in coroutines) if (co.owner == (object)owner && match(co)) co.done = true;
			coroutines.RemoveAll(co => co.done);
		}

		static void Step(Coroutine co)
		{
			co.lastFrame = Time.frameCount;
			while (co.stack.Count > 0)
			{
				IEnumerator top = co.stack.Peek();
				bool moved;
				try { moved = top.MoveNext(); }
				catch (Exception e)
				{
					Exceptions.Add(e);
					Debug.Log(e);
					co.done = true;
					return;
				}
				if (!moved) { co.stack.Pop(); continue; }
				if (top.Current is IEnumerator nested) { co.stack.Push(nested); continue; }
				co.waitFor = top.Current;
				if (co.waitFor is WaitForSeconds w) co.resumeAt = Time.time + w.seconds;
				return;
			}
			co.done = true;
		}

		static void RunCoroutines()
		{
			foreach (Coroutine co in coroutines.ToArray())
			{
				if (co.done || co.lastFrame == Time.frameCount) continue;
				if (!co.owner || !co.owner.gameObject.activeInHierarchy) { co.done = true; continue; }
				if (co.waitFor is WaitForSeconds && Time.time < co.resumeAt) continue;
				if (co.waitFor is Coroutine other && !other.done) continue;
				Step(co);
			}
			coroutines.RemoveAll(co => co.done);
		}

		internal static void AddInvoke(MonoBehaviour owner, string method, float time, float repeat)
		{
			invokes.Add((owner, method, Time.time + time, repeat));
		}

		internal static void CancelInvokes(MonoBehaviour owner, string method)
		{
			invokes.RemoveAll(i => i.owner == (object)owner && (method == null || i.method == method));
		}

		static void RunInvokes()
		{
			foreach (var inv in invokes.ToArray())
			{
				if (inv.time > Time.time || !invokes.Contains(inv)) continue;
				invokes.Remove(inv);
				if (!inv.owner) continue;
				if (inv.repeat > 0) invokes.Add((inv.owner, inv.method, inv.time + inv.repeat, inv.repeat));
				Call(inv.owner, inv.method, null);
			}
		}
		#endregion

		#region copies
		internal static T Clone<T>(T original, Vector3? position, Quaternion? rotation) where T : Object
		{
			GameObject source = original as GameObject ?? ((Component)(Object)original).gameObject;
			Dictionary<Object, Object> map = new Dictionary<Object, Object>();
			building++;
			GameObject root = CopyTree(source, null, map);
			building--;
			foreach (var pair in map)
			{
				if (pair.Key is Component c && !(c is Transform)) CopyFields(c, (Component)pair.Value, map);
			}
			root.name = source.name + "(Clone)";
			if (position.HasValue) root.transform.position = position.Value;
			if (rotation.HasValue) root.transform.rotation = rotation.Value;
			if (building == 0)
			{
				foreach (Object o in map.Values) if (o is GameObject go) { pendingWake.Remove(go); WakeObject(go); }
			}
			return (T)map[original];
		}

		static GameObject CopyTree(GameObject source, Transform parent, Dictionary<Object, Object> map)
		{
			GameObject copy = new GameObject(source.name);
			copy.tag = source.tag;
			copy.layer = source.layer;
			if (!source.activeSelf) copy.SetActive(false);
			map[source] = copy;
			map[source.transform] = copy.transform;
			copy.transform.localPosition = source.transform.localPosition;
			copy.transform.localRotation = source.transform.localRotation;
			copy.transform.localScale = source.transform.localScale;
			if (parent != null) copy.transform.SetParent(parent, false);
			foreach (Component c in source.components)
			{
				if (c is Transform) continue;
				Component n = copy.AttachComponent(c.GetType());
				if (c is Behaviour b) ((Behaviour)n).isEnabled = b.isEnabled;
				map[c] = n;
			}
			for (int i = 0; i < source.transform.childCount; i++) CopyTree(source.transform.GetChild(i).gameObject, copy.transform, map);
			return copy;
		}

		static readonly Type[] engineBases = { typeof(Object), typeof(Component), typeof(Behaviour), typeof(MonoBehaviour) };

		static void CopyFields(object source, object target, Dictionary<Object, Object> map)
		{
			for (Type t = source.GetType(); t != null && Array.IndexOf(engineBases, t) < 0; t = t.BaseType)
			{
				bool engineType = t.Assembly == typeof(Object).Assembly;
				foreach (FieldInfo f in t.GetFields(BindingFlags.DeclaredOnly | BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic))
				{
					if (f.IsInitOnly || f.IsNotSerialized) continue;
					if (!engineType && !f.IsPublic && !f.IsDefined(typeof(SerializeField))) continue;
					if (CopyValue(f.FieldType, f.GetValue(source), map, out object value)) f.SetValue(target, value);
				}
			}
		}

		// Copies a value the way the engine serialises it; false for what it does not serialise.
		static bool CopyValue(Type type, object value, Dictionary<Object, Object> map, out object copy)
		{
			copy = value;
			if (type.IsPrimitive || type.IsEnum || type == typeof(string)) return true;
			if (typeof(Object).IsAssignableFrom(type))
			{
				if (value != null && map.TryGetValue((Object)value, out Object mapped)) copy = mapped;
				return true;
			}
			if (type.IsArray && type.GetArrayRank() == 1)
			{
				if (value == null) return true;
				Array source = (Array)value;
				Array array = Array.CreateInstance(type.GetElementType(), source.Length);
				for (int i = 0; i < source.Length; i++)
				{
					if (!CopyValue(type.GetElementType(), source.GetValue(i), map, out object element)) return false;
					array.SetValue(element, i);
				}
				copy = array;
				return true;
			}
			if (type.IsGenericType && type.GetGenericTypeDefinition() == typeof(List<>))
			{
				if (value == null) return true;
				IList list = (IList)Activator.CreateInstance(type);
				foreach (object item in (IList)value)
				{
					if (!CopyValue(type.GetGenericArguments()[0], item, map, out object element)) return false;
					list.Add(element);
				}
				copy = list;
				return true;
			}
			bool serializable = type.Assembly == typeof(Object).Assembly ? type.IsValueType : type.IsSerializable && type.Assembly != typeof(object).Assembly;
			if (!serializable || type.IsSubclassOf(typeof(Delegate))) return false;
			if (value == null) return true;
			copy = type.IsValueType ? value : Activator.CreateInstance(type, true);
			CopyFields(value, copy, map);
			return true;
		}
		#endregion
	}
}

namespace UnityEngine.SceneManagement
{
	public struct Scene
	{
		public string name { get; internal set; }
	}

	public static class SceneManager
	{
		public static void LoadScene(string sceneName) { Host.RequestScene(sceneName); }
		public static Scene GetActiveScene() { return new Scene { name = Host.activeScene }; }
	}
}
