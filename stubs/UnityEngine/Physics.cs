// Stand-in for the game engine (not rebuilt): simple physics. Bodies move by velocity and gravity and stop
// on what does not move; overlapping boxes raise trigger and collision messages; sphere and ray queries.
using System;
using System.Collections.Generic;

namespace UnityEngine
{
	public enum ForceMode { Force, Impulse, VelocityChange, Acceleration }

	public class Rigidbody : Component
	{
		public Vector3 velocity;
		public Vector3 angularVelocity;
		public float mass = 1f;
		public bool useGravity = true;
		public bool isKinematic;
		Vector3 pushes;
		internal bool resting;

		/// <summary>Changes the velocity at the next physics step; a plain force acts over that step.</summary>
		public void AddForce(Vector3 force, ForceMode mode = ForceMode.Force)
		{
			float step = mode == ForceMode.Force || mode == ForceMode.Acceleration ? Time.deltaTime : 1f;
			float perMass = mode == ForceMode.Force || mode == ForceMode.Impulse ? 1f / mass : 1f;
			pushes += force * (step * perMass);
		}
		public void AddForce(float x, float y, float z, ForceMode mode = ForceMode.Force) { AddForce(new Vector3(x, y, z), mode); }
		public void AddTorque(Vector3 torque) { angularVelocity += torque * (Time.deltaTime / mass); }

		/// <summary>Pushes away from the centre (lowered by upwardsModifier), weaker with distance.</summary>
		public void AddExplosionForce(float force, Vector3 position, float radius, float upwardsModifier = 0f)
		{
			Vector3 from = position - Vector3.up * upwardsModifier;
			Vector3 away = transform.position - from;
			float falloff = radius > 0f ? Mathf.Clamp01(1f - (transform.position - position).magnitude / radius) : 1f;
			AddForce(away.normalized * (force * falloff));
		}

		internal void Move(float dt)
		{
			if (!isKinematic)
			{
				if (useGravity && !resting) velocity += Physics.gravity * dt;
				velocity += pushes;
				transform.position += velocity * dt;
			}
			pushes = Vector3.zero;
			resting = false;
		}
	}

	public class Collider : Component
	{
		public bool enabled = true;
		public bool isTrigger;
		public Vector3 center;
		public Vector3 size = Vector3.one;

		public Bounds bounds { get { return new Bounds(transform.position + Vector3.Scale(center, transform.localScale), Vector3.Scale(size, transform.localScale)); } }
		public Rigidbody attachedRigidbody { get { return GetComponent<Rigidbody>(); } }
	}

	public class BoxCollider : Collider { }

	public class Collision
	{
		public Collider collider;
		public GameObject gameObject { get { return collider.gameObject; } }
	}

	public struct RaycastHit
	{
		public Vector3 point;
		public Collider collider;
	}

	public static class Physics
	{
		public static Vector3 gravity = new Vector3(0f, -9.81f, 0f);
		static HashSet<long> contacts = new HashSet<long>();

		internal static void Reset()
		{
			gravity = new Vector3(0f, -9.81f, 0f);
			contacts.Clear();
		}

		static List<Collider> Colliders()
		{
			List<Collider> all = new List<Collider>();
			foreach (GameObject go in EngineHost.SceneObjects())
				if (go.activeSelf) foreach (Collider c in go.GetComponents<Collider>()) if (c.enabled && c.bounds.size != Vector3.zero) all.Add(c);
			return all;
		}

		/// <summary>Moves the bodies, then sends OnTriggerEnter (then OnTriggerStay) where either of two
		/// touching colliders is a trigger, else OnCollisionEnter once, when one of them has a body. A moving
		/// body stops where it first touches a collider that does not move, and rests while it touches one.</summary>
		internal static void Simulate(float dt)
		{
			foreach (GameObject go in EngineHost.SceneObjects())
				if (go.activeSelf) foreach (Rigidbody rb in go.GetComponents<Rigidbody>()) rb.Move(dt);
			List<Collider> all = Colliders();
			HashSet<long> touching = new HashSet<long>();
			for (int i = 0; i < all.Count; i++)
				for (int j = i + 1; j < all.Count; j++)
				{
					Collider a = all[i], b = all[j];
					Rigidbody ra = a.attachedRigidbody, rb = b.attachedRigidbody;
					bool trigger = a.isTrigger || b.isTrigger;
					if (a.gameObject == b.gameObject || (ra == null && rb == null)) continue;
					if (!trigger && !Moving(ra) && !Moving(rb)) continue;
					if (!a.bounds.Intersects(b.bounds)) continue;
					long key = (long)Math.Min(a.GetInstanceID(), b.GetInstanceID()) << 32 | (uint)Math.Max(a.GetInstanceID(), b.GetInstanceID());
					touching.Add(key);
					bool known = contacts.Contains(key);
					if (trigger) Contact(a, b, known ? "OnTriggerStay" : "OnTriggerEnter");
					else if (!known) Contact(a, b, "OnCollisionEnter");
					if (trigger || Moving(ra) == Moving(rb)) continue;
					Rigidbody mover = Moving(ra) ? ra : rb;
					if (!known) mover.velocity = Vector3.zero;
					mover.resting = true;
				}
			contacts = touching;
		}

		static bool Moving(Rigidbody body) { return body != null && !body.isKinematic; }

		static void Contact(Collider a, Collider b, string message)
		{
			bool collision = message == "OnCollisionEnter";
			Send(a, b, message, collision);
			Send(b, a, message, collision);
		}

		static void Send(Collider to, Collider other, string message, bool collision)
		{
			if (!to || !other || !to.gameObject.activeSelf) return;
			to.gameObject.SendMessage(message, collision ? new Collision { collider = other } : (object)other);
		}

		/// <summary>Colliders whose boxes reach within the radius of the position.</summary>
		public static Collider[] OverlapSphere(Vector3 position, float radius)
		{
			return Colliders().FindAll(c => (c.bounds.ClosestPoint(position) - position).sqrMagnitude <= radius * radius).ToArray();
		}

		/// <summary>The nearest collider box on the masked layers that the ray meets within the distance.</summary>
		public static bool Raycast(Vector3 origin, Vector3 direction, out RaycastHit hitInfo, float distance, int layerMask)
		{
			hitInfo = new RaycastHit();
			Vector3 dir = direction.normalized;
			float best = distance;
			bool hit = false;
			foreach (Collider c in Colliders())
			{
				if ((layerMask & (1 << c.gameObject.layer)) == 0) continue;
				float t = c.bounds.Ray(origin, dir);
				if (t < 0f || t > best) continue;
				best = t;
				hit = true;
				hitInfo = new RaycastHit { point = origin + dir * t, collider = c };
			}
			return hit;
		}
	}
}
