// Stand-in for the game engine (not rebuilt): the object model of objects, components, behaviours and transforms.
using System;
using System.Collections;
using System.Collections.Generic;

namespace UnityEngine
{
	public class Object
	{
		static int lastId;
		[NonSerialized] readonly int id = ++lastId;
		[NonSerialized] internal bool destroyed;
		string objectName = "";

		public virtual string name { get { return objectName; } set { objectName = value; } }
		public int GetInstanceID() { return id; }

		static bool Alive(Object o) { return !ReferenceEquals(o, null) && !o.destroyed; }
		public static implicit operator bool(Object o) { return Alive(o); }
		public static bool operator ==(Object a, Object b)
		{
			if (ReferenceEquals(a, null) || ReferenceEquals(b, null)) return !Alive(a) && !Alive(b);
			return ReferenceEquals(a, b);
		}
		public static bool operator !=(Object a, Object b) { return !(a == b); }
		public override bool Equals(object o) { return o is Object && this == (Object)o; }
		public override int GetHashCode() { return id; }
		public override string ToString() { return name + " (" + GetType().Name + ")"; }

		public static Object Instantiate(Object original) { return EngineHost.Clone(original, null); }
		public static Object Instantiate(Object original, Vector3 position, Quaternion rotation)
		{
			return EngineHost.Clone(original, t => { t.position = position; t.rotation = rotation; });
		}
		public static void Destroy(Object obj) { EngineHost.DestroyLater(obj, 0f); }
		public static void Destroy(Object obj, float t) { EngineHost.DestroyLater(obj, t); }
		public static void DontDestroyOnLoad(Object target)
		{
			GameObject go = target as GameObject ?? ((Component)target).gameObject;
			go.keepOnLoad = true;
		}
		public static Object FindObjectOfType(Type type)
		{
			Object[] all = FindObjectsOfType(type);
			return all.Length > 0 ? all[0] : null;
		}
		public static Object[] FindObjectsOfType(Type type)
		{
			List<Object> found = new List<Object>();
			foreach (GameObject go in EngineHost.SceneObjects())
			{
				if (!go.activeSelf) continue;
				if (type.IsInstanceOfType(go)) found.Add(go);
				foreach (Component c in go.components)
					if (type.IsInstanceOfType(c)) found.Add(c);
			}
			Array typed = Array.CreateInstance(type, found.Count);
			for (int i = 0; i < found.Count; i++) typed.SetValue(found[i], i);
			return (Object[])typed;
		}
	}

	public sealed class GameObject : Object
	{
		internal readonly List<Component> components = new List<Component>();
		internal bool activeSelf = true, keepOnLoad, isAsset;
		readonly Transform ownTransform;

		/// <summary>
		/// Any string is accepted as a tag here, unlike Unity, which throws when a tag that is not
		/// defined in the project is assigned.
		/// </summary>
		public string tag = "Untagged";
		public int layer;

		public GameObject(string name, params Type[] types) : this(name, true)
		{
			foreach (Type t in types) AddComponent(t);
		}
		internal GameObject(string name, bool register)
		{
			this.name = name;
			ownTransform = new Transform();
			ownTransform.owner = this;
			components.Add(ownTransform);
			if (register) EngineHost.Register(this);
		}

		public GameObject gameObject { get { return this; } }
		public Transform transform { get { return ownTransform; } }
		public bool active { get { return activeSelf; } set { EngineHost.SetActive(this, value); } }

		public void SetActiveRecursively(bool state)
		{
			active = state;
			foreach (Transform child in transform.children.ToArray()) child.gameObject.SetActiveRecursively(state);
		}

		public Component AddComponent(Type type) { return EngineHost.AddComponent(this, type); }
		public T AddComponent<T>() where T : Component { return (T)AddComponent(typeof(T)); }

		public Component GetComponent(Type type)
		{
			foreach (Component c in components) if (type.IsInstanceOfType(c)) return c;
			return null;
		}
		public T GetComponent<T>() where T : Component { return (T)GetComponent(typeof(T)); }
		public Component GetComponent(string type)
		{
			foreach (Component c in components) if (c.GetType().Name == type) return c;
			return null;
		}
		public T[] GetComponents<T>() where T : Component
		{
			return components.FindAll(c => c is T).ConvertAll(c => (T)c).ToArray();
		}

		public T GetComponentInChildren<T>() where T : Component
		{
			T[] all = GetComponentsInChildren<T>(false);
			return all.Length > 0 ? all[0] : null;
		}
		public T[] GetComponentsInChildren<T>() where T : Component { return GetComponentsInChildren<T>(false); }
		public T[] GetComponentsInChildren<T>(bool includeInactive) where T : Component
		{
			List<T> found = new List<T>();
			Collect(this, includeInactive, found);
			return found.ToArray();
		}
		static void Collect<T>(GameObject go, bool includeInactive, List<T> found) where T : Component
		{
			if (!includeInactive && !go.activeSelf) return;
			foreach (Component c in go.components) if (c is T) found.Add((T)c);
			foreach (Transform child in go.transform.children) Collect(child.gameObject, includeInactive, found);
		}

		public void SendMessage(string methodName) { EngineHost.SendMessage(this, methodName, null, false); }
		public void SendMessage(string methodName, object value) { EngineHost.SendMessage(this, methodName, value, true); }

		public Rigidbody rigidbody { get { return GetComponent<Rigidbody>(); } }
		public Renderer renderer { get { return GetComponent<Renderer>(); } }
		public Collider collider { get { return GetComponent<Collider>(); } }
		public Camera camera { get { return GetComponent<Camera>(); } }
		public Animation animation { get { return GetComponent<Animation>(); } }
		public ParticleEmitter particleEmitter { get { return GetComponent<ParticleEmitter>(); } }

		/// <summary>An active object by name, or by a path from a root object such as "a/b".</summary>
		public static GameObject Find(string name)
		{
			foreach (GameObject go in EngineHost.SceneObjects())
			{
				if (!go.activeSelf) continue;
				if (name.Contains("/"))
				{
					if (go.transform.parent != null) continue;
					string[] parts = name.Split(new[] { '/' }, 2);
					if (go.name != parts[0]) continue;
					Transform t = go.transform.Find(parts[1]);
					if (t != null && t.gameObject.activeSelf) return t.gameObject;
				}
				else if (go.name == name) return go;
			}
			return null;
		}
	}

	public class Component : Object
	{
		[NonSerialized] internal GameObject owner;

		public GameObject gameObject { get { return owner; } }
		public Transform transform { get { return owner.transform; } }
		public override string name { get { return owner.name; } set { owner.name = value; } }
		public bool active { set { owner.active = value; } }

		public T GetComponent<T>() where T : Component { return owner.GetComponent<T>(); }
		public T GetComponentInChildren<T>() where T : Component { return owner.GetComponentInChildren<T>(); }
		public T[] GetComponentsInChildren<T>() where T : Component { return owner.GetComponentsInChildren<T>(); }
		public T[] GetComponentsInChildren<T>(bool includeInactive) where T : Component
		{
			return owner.GetComponentsInChildren<T>(includeInactive);
		}

		public Rigidbody rigidbody { get { return owner.rigidbody; } }
		public Renderer renderer { get { return owner.renderer; } }
		public Collider collider { get { return owner.collider; } }
		public Camera camera { get { return owner.camera; } }
		public Animation animation { get { return owner.animation; } }

		/// <summary>Called on a fresh clone after its fields were copied from the original.</summary>
		internal virtual void CopyState(Component original) { }
	}

	public class Behaviour : Component { }

	public class MonoBehaviour : Behaviour
	{
		[NonSerialized] internal bool awoken, enableSent, started;

		public Coroutine StartCoroutine(IEnumerator routine) { return EngineHost.StartCoroutine(this, routine); }
		public void StopAllCoroutines() { EngineHost.StopCoroutines(this); }
	}

	public class Transform : Component
	{
		[NonSerialized] internal Transform parentTransform;
		[NonSerialized] internal List<Transform> children = new List<Transform>();
		Vector3 local = Vector3.zero, scale = Vector3.one, facing = Vector3.forward, upward = Vector3.up;

		public Vector3 localPosition { get { return local; } set { local = value; } }
		/// <summary>
		/// The world position is only the parent's world position plus the local offset. The
		/// parent's rotation and scale are ignored, unlike Unity, which applies both. For example,
		/// a parent at (1, 0, 0) with scale (2, 2, 2) and a child at local (1, 0, 0) gives (2, 0,
		/// 0) here, where Unity gives (3, 0, 0).
		/// </summary>
		public Vector3 position
		{
			get { return parentTransform == null ? local : parentTransform.position + local; }
			set { local = parentTransform == null ? value : value - parentTransform.position; }
		}
		public Vector3 localScale { get { return scale; } set { scale = value; } }
		public Vector3 up { get { return upward; } }
		public Vector3 right { get { return Vector3.Cross(upward, facing); } }
		public Vector3 forward
		{
			get { return facing; }
			set
			{
				Vector3 f = value.normalized;
				if (f == Vector3.zero) return;
				Vector3 r = Vector3.Cross(Vector3.up, f);
				if (r.sqrMagnitude < 1e-6f) r = Vector3.Cross(upward, f);
				if (r.sqrMagnitude < 1e-6f) r = Vector3.right;
				facing = f;
				upward = Vector3.Cross(f, r.normalized).normalized;
			}
		}
		/// <summary>
		/// Rotation can only be set in this stub, while Unity can also read it. The facing and up
		/// axes are kept per object, so turning a parent neither turns its children nor swings
		/// their positions around it, as Unity would.
		/// </summary>
		public Quaternion rotation { set { facing = value * Vector3.forward; upward = value * Vector3.up; } }

		public Transform parent
		{
			get { return parentTransform; }
			set
			{
				Vector3 world = position;
				if (parentTransform != null) parentTransform.children.Remove(this);
				parentTransform = value;
				if (value != null) value.children.Add(this);
				position = world;
			}
		}

		/// <summary>A child by name or path ("a/b"), inactive children included.</summary>
		public Transform Find(string path)
		{
			Transform t = this;
			foreach (string part in path.Split('/'))
			{
				Transform next = null;
				foreach (Transform c in t.children) if (c.name == part) { next = c; break; }
				if (next == null) return null;
				t = next;
			}
			return t;
		}

		/// <summary>Moves along the object's own axes.</summary>
		public void Translate(float x, float y, float z) { position += right * x + upward * y + facing * z; }

		/// <summary>Turns by Euler degrees about the object's own axes (z, then x, then y).</summary>
		public void Rotate(float x, float y, float z)
		{
			float rad = Mathf.PI / 180f;
			Turn(facing, z * rad);
			Turn(right, x * rad);
			Turn(upward, y * rad);
		}

		/// <summary>Turns about an axis through the object's position, angle in radians.</summary>
		public void RotateAround(Vector3 axis, float angle) { Turn(axis, angle); }

		void Turn(Vector3 axis, float angle)
		{
			if (angle == 0f || axis == Vector3.zero) return;
			facing = Vector3.Rotate(facing, axis, angle).normalized;
			upward = Vector3.Rotate(upward, axis, angle).normalized;
		}

		internal void CopyPose(Transform t) { local = t.local; scale = t.scale; facing = t.facing; upward = t.upward; }
	}
}
