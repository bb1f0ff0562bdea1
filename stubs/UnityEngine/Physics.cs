// Stand-in for the game engine (UnityEngine): colliders as world boxes and spheres, ray casts,
// overlaps, rigid bodies that move by their velocity and stop at static colliders, and triggers.
// No gravity.
using System;
using System.Collections.Generic;
using System.Linq;

namespace UnityEngine
{
	public class Collider : Component
	{
		public bool isTrigger;
		public bool enabled = true;
		public Vector3 center;
		/// <summary>The collider's box in world space.</summary>
		public virtual Bounds bounds { get { return new Bounds(transform.position, Vector3.zero); } }
		internal Bounds Box(Vector3 localSize)
		{
			Vector3 s = transform.lossyScale, e = Vector3.Scale(s, localSize) / 2;
			Quaternion r = transform.rotation;
			Vector3 ax = r * Vector3.right, ay = r * Vector3.up, az = r * Vector3.forward;
			Vector3 ext = new Vector3(
				Math.Abs(ax.x * e.x) + Math.Abs(ay.x * e.y) + Math.Abs(az.x * e.z),
				Math.Abs(ax.y * e.x) + Math.Abs(ay.y * e.y) + Math.Abs(az.y * e.z),
				Math.Abs(ax.z * e.x) + Math.Abs(ay.z * e.y) + Math.Abs(az.z * e.z));
			return new Bounds(transform.TransformPoint(center), ext * 2);
		}
		internal virtual float Radius { get { return -1; } }
	}

	public class BoxCollider : Collider
	{
		public Vector3 size = Vector3.one;
		public override Bounds bounds { get { return Box(size); } }
	}

	public class SphereCollider : Collider
	{
		public float radius = 0.5f;
		internal override float Radius { get { Vector3 s = transform.lossyScale; return radius * Math.Max(Math.Abs(s.x), Math.Max(Math.Abs(s.y), Math.Abs(s.z))); } }
		public override Bounds bounds { get { float r = Radius; return new Bounds(transform.TransformPoint(center), new Vector3(r, r, r) * 2); } }
	}

	public class CapsuleCollider : Collider
	{
		public float radius = 0.5f;
		public float height = 2;
		public override Bounds bounds { get { return Box(new Vector3(radius * 2, Math.Max(height, radius * 2), radius * 2)); } }
	}

	public class Rigidbody : Component
	{
		public float mass = 1;
		Vector3 _velocity;
		internal bool driven;
		public Vector3 velocity { get { return _velocity; } set { _velocity = value; driven = true; } }
		public void AddForce(Vector3 force) { _velocity += force / mass * 0.02f; }
		/// <summary>
		/// Velocity that was not set since the last step halves each step and drops to zero below a
		/// squared length of 1e-4. Unity keeps a body's velocity when there is no drag.
		/// </summary>
		internal void Decay() { if (!driven) _velocity = _velocity.sqrMagnitude < 1e-4f ? Vector3.zero : _velocity * 0.5f; driven = false; }
	}

	public struct RaycastHit
	{
		public Collider collider;
		public Vector3 point;
		public float distance;
		public Transform transform { get { return collider == null ? null : collider.transform; } }
	}

	public static class Physics
	{
		static HashSet<(Collider, Collider)> touching = new HashSet<(Collider, Collider)>();

		static List<Collider> Colliders()
		{
			List<Collider> list = Engine.All<Collider>();
			list.RemoveAll(c => !c.enabled || !c.gameObject.activeInHierarchy);
			return list;
		}

		public static bool Raycast(Vector3 origin, Vector3 direction, out RaycastHit hit, float maxDistance = float.PositiveInfinity)
		{
			RaycastHit[] all = RaycastAll(origin, direction, maxDistance);
			hit = all.Length > 0 ? all[0] : new RaycastHit();
			return all.Length > 0;
		}
		public static bool Raycast(Ray ray, out RaycastHit hit, float maxDistance = float.PositiveInfinity)
		{
			return Raycast(ray.origin, ray.direction, out hit, maxDistance);
		}
		/// <summary>Every collider the ray meets within maxDistance, nearest first.</summary>
		public static RaycastHit[] RaycastAll(Vector3 origin, Vector3 direction, float maxDistance = float.PositiveInfinity)
		{
			Vector3 d = direction.normalized;
			List<RaycastHit> hits = new List<RaycastHit>();
			foreach (Collider c in Colliders()) {
				float t = Intersect(c, origin, d);
				if (t >= 0 && t <= maxDistance) hits.Add(new RaycastHit { collider = c, distance = t, point = origin + d * t });
			}
			// Unity's RaycastAll does not promise any order.
			return hits.OrderBy(h => h.distance).ToArray();
		}
		/// <summary>
		/// A ray that starts inside a collider hits it at distance 0 here. Unity's ray casts skip
		/// colliders that contain the origin.
		/// </summary>
		static float Intersect(Collider c, Vector3 o, Vector3 d)
		{
			Bounds b = c.bounds;
			float r = c.Radius;
			if (r >= 0) {
				Vector3 m = o - b.center;
				float bb = Vector3.Dot(m, d), cc = m.sqrMagnitude - r * r;
				if (cc <= 0) return 0;
				float disc = bb * bb - cc;
				if (bb > 0 || disc < 0) return -1;
				return -bb - (float)Math.Sqrt(disc);
			}
			float tmin = 0, tmax = float.PositiveInfinity;
			for (int i = 0; i < 3; i++) {
				float oi = i == 0 ? o.x : i == 1 ? o.y : o.z, di = i == 0 ? d.x : i == 1 ? d.y : d.z;
				float lo = i == 0 ? b.min.x : i == 1 ? b.min.y : b.min.z, hi = i == 0 ? b.max.x : i == 1 ? b.max.y : b.max.z;
				if (Math.Abs(di) < 1e-8f) {
					if (oi < lo || oi > hi) return -1;
					continue;
				}
				float t1 = (lo - oi) / di, t2 = (hi - oi) / di;
				tmin = Math.Max(tmin, Math.Min(t1, t2));
				tmax = Math.Min(tmax, Math.Max(t1, t2));
				if (tmin > tmax) return -1;
			}
			return tmin;
		}

		public static Collider[] OverlapSphere(Vector3 position, float radius)
		{
			return Colliders().Where(c => {
				Bounds b = c.bounds;
				Vector3 p = new Vector3(Mathf.Clamp(position.x, b.min.x, b.max.x), Mathf.Clamp(position.y, b.min.y, b.max.y), Mathf.Clamp(position.z, b.min.z, b.max.z));
				return (p - position).magnitude <= radius + Math.Max(c.Radius, 0);
			}).ToArray();
		}

		static bool Overlap(Bounds a, Bounds b)
		{
			const float e = 0.001f;
			return a.min.x < b.max.x - e && a.max.x > b.min.x + e && a.min.y < b.max.y - e && a.max.y > b.min.y + e
				&& a.min.z < b.max.z - e && a.max.z > b.min.z + e;
		}

		/// <summary>Moves each rigid body by its velocity, sliding along static colliders, then sends
		/// OnTriggerEnter for each body that has entered a trigger.</summary>
		internal static void Step()
		{
			List<Collider> colliders = Colliders();
			List<Collider> walls = colliders.Where(c => !c.isTrigger && c.GetComponent<Rigidbody>() == null).ToList();
			foreach (Rigidbody rb in Engine.All<Rigidbody>()) {
				if (!rb.gameObject.activeInHierarchy) continue;
				Vector3 move = rb.velocity * Time.deltaTime;
				Collider own = rb.GetComponent<Collider>();
				if (move.sqrMagnitude > 0) {
					foreach (Vector3 m in new[] { move, new Vector3(move.x, move.y, 0), new Vector3(0, move.y, move.z) }) {
						rb.transform.position += m;
						if (own == null || own.isTrigger || !walls.Any(w => w.gameObject != rb.gameObject && Overlap(own.bounds, w.bounds))) break;
						rb.transform.position -= m;
					}
				}
				rb.Decay();
			}
			HashSet<(Collider, Collider)> now = new HashSet<(Collider, Collider)>();
			foreach (Collider body in colliders.Where(c => c.GetComponent<Rigidbody>() != null).ToList())
				foreach (Collider trigger in colliders.Where(c => c.isTrigger && c.gameObject != body.gameObject).ToList()) {
					if (!Overlap(body.bounds, trigger.bounds)) continue;
					now.Add((body, trigger));
					if (touching.Contains((body, trigger))) continue;
					trigger.gameObject.SendMessage("OnTriggerEnter", body);
					if (body) body.gameObject.SendMessage("OnTriggerEnter", trigger);
				}
			// Only OnTriggerEnter is ever sent. Unlike Unity, there is no OnTriggerStay,
			// OnTriggerExit or collision message.
			touching = now;
		}
	}
}
