// Plain stand-in of Unity's physics (UnityEngine): axis-aligned boxes around each collider's object,
// trigger and collision messages, gravity and impulses, and a raycast. No physics engine.
using System;
using System.Collections.Generic;
using System.Linq;

namespace UnityEngine
{
	public enum ForceMode
	{
		Impulse
	}

	public class Rigidbody : Component
	{
		public bool isKinematic;
		public Vector3 velocity;

		/// <summary>An impulse on a body of mass 1.</summary>
		public void AddForce (float x, float y, float z, ForceMode mode)
		{
			velocity = velocity + new Vector3 (x, y, z);
		}
	}

	public abstract class Collider : Component
	{
		public bool enabled = true;
		public bool isTrigger;
		internal abstract Vector3 half { get; }
	}

	public class BoxCollider : Collider
	{
		public Vector3 size = new Vector3 (1, 1, 1);
		internal override Vector3 half => size * 0.5f;
	}

	public class SphereCollider : Collider
	{
		public float radius = 0.5f;
		internal override Vector3 half => new Vector3 (radius, radius, radius);
	}

	public class Collision
	{
		public GameObject gameObject;
	}

	public struct RaycastHit
	{
		public float distance;
		public Collider collider;
	}

	public static class Physics
	{
		/// <summary>Overlapping pairs; the first of each has a Rigidbody.</summary>
		internal static HashSet<(Collider a, Collider b)> touching = new HashSet<(Collider, Collider)> ();

		static List<Collider> Colliders () => Engine.Objects.Where (o => o.activeInHierarchy).SelectMany (o => o.GetComponents<Collider> ()).Where (c => c.enabled).ToList ();

		static bool Body (Collider c) => c.GetComponent<Rigidbody> () != null;

		static bool Overlap (Collider a, Collider b)
		{
			Vector3 d = a.transform.position - b.transform.position, h = a.half + b.half;
			return Math.Abs (d.x) < h.x && Math.Abs (d.y) < h.y && Math.Abs (d.z) < h.z;
		}

		/// <summary>Moves the bodies, then sends Enter and Exit messages for the pairs that changed.</summary>
		internal static void Step ()
		{
			DG.Tweening.Tween.Step (true);
			var all = Colliders ();
			foreach (var body in all.Select (c => c.GetComponent<Rigidbody> ()).Where (r => r != null && !r.isKinematic).Distinct ())
			{
				body.velocity.y -= 9.81f * Time.deltaTime;
				// A body stops falling while it rests on a solid without a Rigidbody.
				if (body.velocity.y < 0 && touching.Any (p => p.a.gameObject == body.gameObject && !p.b.isTrigger && !Body (p.b)))
					body.velocity.y = 0;
				body.transform.position += body.velocity * Time.deltaTime;
			}
			var now = new HashSet<(Collider a, Collider b)> ();
			for (int i = 0; i < all.Count; i++)
				for (int j = 0; j < all.Count; j++)
					if (i != j && Body (all[i]) && (j > i || !Body (all[j])) && Overlap (all[i], all[j]))
						now.Add ((all[i], all[j]));
			foreach (var p in now.Except (touching).ToList ())
				Contact (p, "Enter");
			foreach (var p in touching.Except (now).ToList ())
				Contact (p, "Exit");
			touching = now;
		}

		static void Contact ((Collider a, Collider b) p, string phase)
		{
			bool trigger = p.a.isTrigger || p.b.isTrigger;
			string message = (trigger ? "OnTrigger" : "OnCollision") + phase;
			Engine.SendAll (p.a.gameObject, message, trigger ? p.b : new Collision { gameObject = p.b.gameObject });
			Engine.SendAll (p.b.gameObject, message, trigger ? p.a : new Collision { gameObject = p.a.gameObject });
		}

		/// <summary>The nearest solid collider that the ray enters; one around its origin is skipped.</summary>
		public static bool Raycast (Vector3 origin, Vector3 direction, out RaycastHit hit)
		{
			hit = new RaycastHit { distance = float.MaxValue };
			foreach (var c in Colliders ().Where (c => !c.isTrigger))
			{
				Vector3 low = c.transform.position - c.half, high = c.transform.position + c.half;
				float near = float.MinValue, far = float.MaxValue;
				for (int i = 0; i < 3; i++)
				{
					if (direction[i] == 0)
					{
						if (origin[i] <= low[i] || origin[i] >= high[i])
							far = -1;
						continue;
					}
					float t1 = (low[i] - origin[i]) / direction[i], t2 = (high[i] - origin[i]) / direction[i];
					near = Math.Max (near, Math.Min (t1, t2));
					far = Math.Min (far, Math.Max (t1, t2));
				}
				if (near > 0 && near <= far && near < hit.distance)
					hit = new RaycastHit { distance = near, collider = c };
			}
			return hit.collider != null;
		}
	}
}
