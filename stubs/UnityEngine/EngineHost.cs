// Stand-in for the game engine (not rebuilt): the host side that runs scenes built in code, sends the
// engine's messages, clones objects, fills serialized fields and steps frames. Only the example and the
// tests call EngineHost; the game's scripts use the engine's own API.
using System;
using System.Collections;
using System.Collections.Generic;
using System.IO;
using System.Reflection;
using System.Runtime.ExceptionServices;

namespace UnityEngine
{
	public static class EngineHost
	{
		static readonly List<GameObject> scene = new List<GameObject>();
		static readonly List<MonoBehaviour> toStart = new List<MonoBehaviour>();
		static readonly List<Coroutine> coroutines = new List<Coroutine>();
		static readonly List<KeyValuePair<Object, float>> destroys = new List<KeyValuePair<Object, float>>();
		static readonly Dictionary<string, Action> builders = new Dictionary<string, Action>();
		static readonly Dictionary<string, MethodInfo[]> methods = new Dictionary<string, MethodInfo[]>();
		static List<GameObject> loading;
		static string pendingLevel;
		internal static int frame;

		/// <summary>Where Debug.Log writes.</summary>
		public static TextWriter log = Console.Error;

		/// <summary>Stand-ins with state of their own clear it here.</summary>
		public static event Action resetting;

		/// <summary>Clears the scene, the settings, the clock, every registered scene and the
		/// stand-ins' state.</summary>
		public static void Reset()
		{
			if (resetting != null) resetting();
			scene.Clear(); toStart.Clear(); coroutines.Clear(); destroys.Clear(); builders.Clear();
			loading = null; pendingLevel = null; frame = 0;
			Physics.Reset();
			PlayerPrefs.DeleteAll();
			Time.Reset();
			Application.platform = RuntimePlatform.OSXEditor;
			Application.loadedLevelName = "";
			iPhoneSettings.generation = iPhoneGeneration.Unknown;
			RenderSettings.skybox = null;
			Random.Reset();
		}

		/// <summary>Runs a scene builder as the engine loads a scene: the objects it makes get Awake and
		/// OnEnable once all of them are made and their fields set.</summary>
		public static void Build(Action build)
		{
			List<GameObject> outer = loading;
			loading = new List<GameObject>();
			try { build(); }
			finally
			{
				List<GameObject> made = loading;
				loading = outer;
				foreach (GameObject go in made)
					if (!go.destroyed && !go.isAsset && go.activeSelf) Wake(go);
			}
		}

		public static void RegisterScene(string name, Action build) { builders[name] = build; }

		/// <summary>Loads a registered scene now: every object not kept by DontDestroyOnLoad goes.</summary>
		public static void LoadScene(string name)
		{
			Action build;
			if (!builders.TryGetValue(name, out build))
			{
				Debug.LogError("Level '" + name + "' couldn't be loaded: it is not registered");
				return;
			}
			foreach (GameObject go in scene.ToArray())
				if (go.keepOnLoad && !Kept(go.transform.parent == null ? go : go.transform.parent.gameObject)) go.transform.parent = null;
			foreach (GameObject go in scene.ToArray())
				if (!go.destroyed && go.transform.parent == null && !go.keepOnLoad) DestroyNow(go);
			Application.loadedLevelName = name;
			Build(build);
		}

		static bool Kept(GameObject go)
		{
			for (Transform t = go.transform; t != null; t = t.parent) if (t.gameObject.keepOnLoad) return true;
			return false;
		}

		/// <summary>Takes an object and its children out of the scene, as a prefab: it gets no messages
		/// and is not found, and its clones are scene objects.</summary>
		public static GameObject MakePrefab(GameObject go)
		{
			foreach (Transform t in go.GetComponentsInChildren<Transform>(true))
			{
				t.gameObject.isAsset = true;
				scene.Remove(t.gameObject);
			}
			return go;
		}

		/// <summary>Sends a message, such as OnApplicationPause, to every active object.</summary>
		public static void SendToAll(string message, object value)
		{
			foreach (GameObject go in scene.ToArray())
				if (go.activeSelf && !go.destroyed) SendMessage(go, message, value, true);
		}

		/// <summary>Runs frames of the given length until the given real seconds have passed.</summary>
		public static void Run(float seconds, float frameSeconds = 1f / 30f)
		{
			for (float t = 0; t < seconds - 1e-5f; t += frameSeconds) Step(frameSeconds);
		}

		/// <summary>One frame: Start, FixedUpdate and physics, Update, coroutines, animation, destroys,
		/// then a pending level load.</summary>
		public static void Step(float seconds)
		{
			frame++;
			Time.Advance(seconds);
			RunStarts();
			if (Time.deltaTime > 0f)
			{
				// FixedUpdate and the physics step run once per frame with that frame's delta; the
				// engine runs them zero or more times per frame on its fixed time step.
				Broadcast("FixedUpdate");
				Physics.Simulate(Time.deltaTime);
				RunStarts();
			}
			Broadcast("Update");
			RunCoroutines();
			foreach (GameObject go in scene.ToArray())
				if (go.activeSelf)
					foreach (Animation a in go.GetComponents<Animation>()) a.Advance(Time.deltaTime);
			RunDestroys();
			if (pendingLevel != null)
			{
				string level = pendingLevel;
				pendingLevel = null;
				LoadScene(level);
			}
		}

		internal static void LoadLevel(string name) { pendingLevel = name; }

		internal static IEnumerable<GameObject> SceneObjects() { return scene.ToArray(); }

		internal static void Register(GameObject go)
		{
			scene.Add(go);
			if (loading != null) loading.Add(go);
		}

		internal static Component AddComponent(GameObject go, Type type)
		{
			foreach (RequireComponent req in type.GetCustomAttributes(typeof(RequireComponent), true))
				if (go.GetComponent(req.type) == null) AddComponent(go, req.type);
			Component c = (Component)Activator.CreateInstance(type, true);
			c.owner = go;
			go.components.Add(c);
			Serializer.Defaults(c);
			MonoBehaviour mb = c as MonoBehaviour;
			if (mb != null && go.activeSelf && !go.isAsset && loading == null) Wake(mb);
			return c;
		}

		static void Wake(GameObject go)
		{
			foreach (Component c in go.components.ToArray())
			{
				MonoBehaviour mb = c as MonoBehaviour;
				if (mb != null && !mb.destroyed && go.activeSelf) Wake(mb);
			}
		}

		static void Wake(MonoBehaviour mb)
		{
			if (!mb.awoken)
			{
				mb.awoken = true;
				toStart.Add(mb);
				Send(mb, "Awake", null, false);
			}
			if (!mb.enableSent && mb.gameObject.activeSelf && !mb.destroyed)
			{
				mb.enableSent = true;
				Send(mb, "OnEnable", null, false);
			}
		}

		static void Disable(MonoBehaviour mb)
		{
			if (!mb.enableSent) return;
			mb.enableSent = false;
			Send(mb, "OnDisable", null, false);
		}

		static void Destroyed(MonoBehaviour mb)
		{
			if (mb.awoken) Send(mb, "OnDestroy", null, false);
		}

		internal static void SetActive(GameObject go, bool value)
		{
			if (go.activeSelf == value) return;
			go.activeSelf = value;
			if (go.isAsset || go.destroyed || loading != null) return;
			if (value)
			{
				Wake(go);
				return;
			}
			coroutines.RemoveAll(c => c.owner.gameObject == go);
			foreach (Component c in go.components.ToArray())
				if (c is MonoBehaviour) Disable((MonoBehaviour)c);
		}

		static void RunStarts()
		{
			foreach (MonoBehaviour mb in toStart.ToArray())
			{
				if (mb.destroyed) { toStart.Remove(mb); continue; }
				if (!mb.gameObject.activeSelf) continue;
				toStart.Remove(mb);
				mb.started = true;
				Send(mb, "Start", null, false);
			}
		}

		static void Broadcast(string message)
		{
			foreach (GameObject go in scene.ToArray())
				foreach (Component c in go.components.ToArray())
				{
					MonoBehaviour mb = c as MonoBehaviour;
					// Only the object's own active flag is checked, neither its parents' flags nor
					// the behaviour's enabled flag; the engine sends Update only to enabled
					// behaviours whose whole hierarchy is active.
					if (mb != null && mb.started && !mb.destroyed && go.activeSelf) Send(mb, message, null, false);
				}
		}

		/// <summary>Calls the named method, private ones too, on every behaviour of the object.</summary>
		internal static void SendMessage(GameObject go, string name, object value, bool hasValue)
		{
			bool received = false;
			foreach (Component c in go.components.ToArray())
				if (c is MonoBehaviour && !c.destroyed) received |= Send((MonoBehaviour)c, name, value, hasValue);
			// A name starting with On never logs here; the engine's SendMessage, with its default
			// option, logs this error for any name that has no receiver.
			if (!received && !name.StartsWith("On")) Debug.LogError("SendMessage " + name + " has no receiver!");
		}

		static bool Send(MonoBehaviour mb, string name, object value, bool hasValue)
		{
			MethodInfo[] found = Methods(mb.GetType(), name);
			MethodInfo m = Array.Find(found, o => hasValue && o.GetParameters().Length == 1
				&& (value == null || o.GetParameters()[0].ParameterType.IsInstanceOfType(value)));
			object[] args = m == null ? null : new[] { value };
			if (m == null) m = Array.Find(found, o => o.GetParameters().Length == 0);
			if (m == null) return false;
			object result;
			try { result = m.Invoke(mb, args); }
			catch (TargetInvocationException e) { ExceptionDispatchInfo.Capture(e.InnerException).Throw(); throw; }
			if (result is IEnumerator) StartCoroutine(mb, (IEnumerator)result);
			return true;
		}

		static MethodInfo[] Methods(Type type, string name)
		{
			string key = type.FullName + ":" + name;
			MethodInfo[] found;
			if (methods.TryGetValue(key, out found)) return found;
			List<MethodInfo> list = new List<MethodInfo>();
			for (Type t = type; t != null && t != typeof(MonoBehaviour); t = t.BaseType)
				foreach (MethodInfo m in t.GetMethods(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
					if (m.Name == name && !list.Exists(o => o.GetBaseDefinition() == m.GetBaseDefinition())) list.Add(m);
			return methods[key] = list.ToArray();
		}

		internal static Coroutine StartCoroutine(MonoBehaviour owner, IEnumerator routine)
		{
			if (!owner.gameObject.activeSelf)
			{
				Debug.LogError("Coroutine couldn't be started because the game object '" + owner.name + "' is inactive!");
				return null;
			}
			Coroutine c = new Coroutine(owner, routine);
			coroutines.Add(c);
			c.MoveNext();
			return c;
		}

		internal static void StopCoroutines(MonoBehaviour owner)
		{
			foreach (Coroutine c in coroutines.FindAll(c => c.owner == owner)) c.done = true;
			coroutines.RemoveAll(c => c.owner == owner);
		}

		static void RunCoroutines()
		{
			foreach (Coroutine c in coroutines.ToArray())
			{
				if (c.done || c.owner.destroyed || !c.owner.gameObject.activeSelf) { coroutines.Remove(c); continue; }
				if (c.Ready()) c.MoveNext();
				if (c.done) coroutines.Remove(c);
			}
		}

		internal static void DestroyLater(Object obj, float delay)
		{
			if (ReferenceEquals(obj, null)) return;
			destroys.Add(new KeyValuePair<Object, float>(obj, Time.time + delay));
		}

		static void RunDestroys()
		{
			foreach (KeyValuePair<Object, float> d in destroys.ToArray())
			{
				if (d.Value > Time.time) continue;
				destroys.Remove(d);
				DestroyNow(d.Key);
			}
		}

		static void DestroyNow(Object obj)
		{
			if (obj.destroyed) return;
			GameObject go = obj as GameObject;
			Component comp = obj as Component;
			if (go != null)
			{
				foreach (Transform child in go.transform.children.ToArray()) DestroyNow(child.gameObject);
				if (go.activeSelf) foreach (Component c in go.components.ToArray()) if (c is MonoBehaviour) Disable((MonoBehaviour)c);
				foreach (Component c in go.components.ToArray()) if (c is MonoBehaviour) Destroyed((MonoBehaviour)c);
				foreach (Component c in go.components) c.destroyed = true;
				go.destroyed = true;
				if (go.transform.parentTransform != null) go.transform.parentTransform.children.Remove(go.transform);
				scene.Remove(go);
				coroutines.RemoveAll(c => c.owner.gameObject == go);
			}
			else if (comp != null && !(comp is Transform))
			{
				if (comp is MonoBehaviour) { Disable((MonoBehaviour)comp); StopCoroutines((MonoBehaviour)comp); Destroyed((MonoBehaviour)comp); }
				comp.gameObject.components.Remove(comp);
				comp.destroyed = true;
			}
			else obj.destroyed = true;
		}

		/// <summary>Clones an object with its children and components; fields that point inside the
		/// cloned hierarchy point at the clones.</summary>
		internal static Object Clone(Object original, Action<Transform> place)
		{
			GameObject source = original as GameObject ?? ((Component)original).gameObject;
			Dictionary<object, object> map = new Dictionary<object, object>(ReferenceEqualityComparer.Instance);
			List<Component> pairs = new List<Component>();
			GameObject root = CloneObject(source, null, map, pairs);
			root.name = source.name + "(Clone)";
			if (place != null) place(root.transform);
			for (int i = 0; i < pairs.Count; i += 2)
			{
				Serializer.Copy(pairs[i], pairs[i + 1], map);
				pairs[i + 1].CopyState(pairs[i]);
				Serializer.Defaults(pairs[i + 1]);
			}
			foreach (Transform t in root.GetComponentsInChildren<Transform>(true))
			{
				Register(t.gameObject);
				if (loading == null && t.gameObject.activeSelf) Wake(t.gameObject);
			}
			return (Object)map[original];
		}

		static GameObject CloneObject(GameObject source, Transform parent, Dictionary<object, object> map, List<Component> pairs)
		{
			GameObject go = new GameObject(source.name, false);
			go.tag = source.tag;
			go.layer = source.layer;
			go.activeSelf = source.activeSelf;
			map[source] = go;
			map[source.transform] = go.transform;
			go.transform.CopyPose(source.transform);
			if (parent != null)
			{
				go.transform.parentTransform = parent;
				parent.children.Add(go.transform);
			}
			foreach (Component c in source.components)
			{
				if (c is Transform) continue;
				Component copy = (Component)Activator.CreateInstance(c.GetType(), true);
				copy.owner = go;
				go.components.Add(copy);
				map[c] = copy;
				pairs.Add(c);
				pairs.Add(copy);
			}
			foreach (Transform child in source.transform.children) CloneObject(child.gameObject, go.transform, map, pairs);
			return go;
		}
	}

	/// <summary>What the engine's serializer does to a component's fields.</summary>
	static class Serializer
	{
		static bool IsEngine(Type t) { return t.Assembly == typeof(Object).Assembly; }

		static bool IsSerializableClass(Type t)
		{
			return t.IsClass && !t.IsAbstract && !t.IsArray && !t.IsGenericType && !typeof(Object).IsAssignableFrom(t)
				&& t.Assembly != typeof(object).Assembly && t.IsDefined(typeof(SerializableAttribute), false);
		}

		static IEnumerable<FieldInfo> Fields(Type type)
		{
			// Private script fields are never kept, even with [SerializeField], which the engine's
			// serializer does keep; a clone gets such fields only from its own constructor and
			// field initializers.
			for (Type t = type; t != null && t != typeof(object); t = t.BaseType)
				foreach (FieldInfo f in t.GetFields(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
					if (!f.IsNotSerialized && !f.IsInitOnly && (f.IsPublic || IsEngine(t))) yield return f;
		}

		/// <summary>Null strings become "", null arrays empty ones, and [Serializable] classes (and the
		/// null elements of arrays of them) new instances, as a freshly loaded component has them.</summary>
		internal static void Defaults(object o) { Defaults(o, 0); }

		static void Defaults(object o, int depth)
		{
			if (depth > 7) return;
			foreach (FieldInfo f in Fields(o.GetType()))
			{
				if (IsEngine(f.DeclaringType)) continue;
				Type ft = f.FieldType;
				object v = f.GetValue(o);
				if (ft == typeof(string)) { if (v == null) f.SetValue(o, ""); }
				else if (ft.IsArray && ft.GetArrayRank() == 1)
				{
					Array a = (Array)v ?? Array.CreateInstance(ft.GetElementType(), 0);
					f.SetValue(o, a);
					if (!IsSerializableClass(ft.GetElementType())) continue;
					for (int i = 0; i < a.Length; i++)
					{
						if (a.GetValue(i) == null) a.SetValue(Activator.CreateInstance(ft.GetElementType(), true), i);
						Defaults(a.GetValue(i), depth + 1);
					}
				}
				else if (IsSerializableClass(ft))
				{
					if (v == null) f.SetValue(o, v = Activator.CreateInstance(ft, true));
					Defaults(v, depth + 1);
				}
			}
		}

		/// <summary>Copies what the serializer keeps: public fields of scripts, all fields of the
		/// engine's own components.</summary>
		internal static void Copy(object from, object to, Dictionary<object, object> map)
		{
			foreach (FieldInfo f in Fields(from.GetType())) f.SetValue(to, Value(f.GetValue(from), map, 0));
		}

		static object Value(object v, Dictionary<object, object> map, int depth)
		{
			if (v == null) return null;
			object mapped;
			if (v is Object) return map.TryGetValue(v, out mapped) ? mapped : v;
			Array a = v as Array;
			if (a != null)
			{
				Array copy = Array.CreateInstance(a.GetType().GetElementType(), a.Length);
				for (int i = 0; i < a.Length; i++) copy.SetValue(Value(a.GetValue(i), map, depth), i);
				return copy;
			}
			// Any other object, a List or a Dictionary too, is copied as the same reference, so
			// the original and its clone share it; the engine deep-copies a serializable List and
			// leaves a Dictionary field as the clone's own constructor made it.
			if (!IsSerializableClass(v.GetType()) || depth > 7) return v;
			object o = Activator.CreateInstance(v.GetType(), true);
			foreach (FieldInfo f in Fields(v.GetType())) f.SetValue(o, Value(f.GetValue(v), map, depth + 1));
			return o;
		}
	}

	public class YieldInstruction { }

	public sealed class WaitForSeconds : YieldInstruction
	{
		internal readonly float seconds;
		public WaitForSeconds(float seconds) { this.seconds = seconds; }
	}

	public sealed class Coroutine : YieldInstruction
	{
		internal readonly MonoBehaviour owner;
		readonly IEnumerator routine;
		internal bool done;
		int yieldFrame;
		float resumeAt;

		internal Coroutine(MonoBehaviour owner, IEnumerator routine) { this.owner = owner; this.routine = routine; }

		/// <summary>Not in the frame it yielded, not before its wait ends.</summary>
		internal bool Ready()
		{
			return EngineHost.frame > yieldFrame && Time.time >= resumeAt;
		}

		internal void MoveNext()
		{
			if (!routine.MoveNext())
			{
				done = true;
				return;
			}
			WaitForSeconds wait = routine.Current as WaitForSeconds;
			// Any yield other than WaitForSeconds, a yielded Coroutine included, waits only until
			// the next frame here; the engine waits for a yielded coroutine to finish.
			resumeAt = wait != null ? Time.time + wait.seconds : 0f;
			yieldFrame = EngineHost.frame;
		}
	}
}
