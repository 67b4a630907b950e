// Stand-in for Unity's 2D and 3D physics and the camera: circle and box colliders, layer-mask queries,
// trigger detection between overlapping colliders, Rigidbody2D moved by its velocity in scaled time.
using System;
using System.Collections.Generic;
using System.Linq;

namespace UnityEngine
{
	public class Collider2D : Behaviour
	{
		public bool isTrigger;
		public Vector2 offset;
		internal Vector2 Center { get { Vector3 s = transform.lossyScale; return (Vector2)transform.position + new Vector2(offset.x * s.x, offset.y * s.y); } }
		internal bool Live { get { return !destroyed && enabled && gameObject.activeInHierarchy; } }
		internal virtual Vector2 HalfSize { get { return Vector2.zero; } }
		internal virtual float Radius { get { return 0; } }
		public Bounds bounds { get { Vector2 h = Radius > 0 ? new Vector2(Radius, Radius) : HalfSize; return new Bounds(Center, new Vector3(h.x * 2, h.y * 2, 0)); } }

		internal bool Contains(Vector2 p)
		{
			Vector2 d = p - Center, h = HalfSize;
			return Radius > 0 ? d.magnitude <= Radius : Math.Abs(d.x) <= h.x && Math.Abs(d.y) <= h.y;
		}

		// Distance from p to the shape (0 inside).
		internal float Distance(Vector2 p)
		{
			Vector2 d = p - Center, h = HalfSize;
			if (Radius > 0) return Math.Max(0, d.magnitude - Radius);
			return new Vector2(Math.Max(0, Math.Abs(d.x) - h.x), Math.Max(0, Math.Abs(d.y) - h.y)).magnitude;
		}

		// Where the segment a-b first touches the shape, as a fraction of its length (0 when a is inside), or -1.
		internal float Intersect(Vector2 a, Vector2 b)
		{
			if (Contains(a)) return 0;
			Vector2 d = b - a, f = a - Center;
			if (Radius > 0)
			{
				float qa = d.x * d.x + d.y * d.y, qb = 2 * (f.x * d.x + f.y * d.y), qc = f.x * f.x + f.y * f.y - Radius * Radius;
				float disc = qb * qb - 4 * qa * qc;
				if (qa == 0 || disc < 0) return -1;
				float t = (-qb - (float)Math.Sqrt(disc)) / (2 * qa);
				return t >= 0 && t <= 1 ? t : -1;
			}
			float tMin = 0, tMax = 1;
			float[] o = { f.x, f.y }, dir = { d.x, d.y }, h = { HalfSize.x, HalfSize.y };
			for (int i = 0; i < 2; i++)
			{
				if (Math.Abs(dir[i]) < 1e-9f)
				{
					if (Math.Abs(o[i]) > h[i]) return -1;
					continue;
				}
				float t1 = (-h[i] - o[i]) / dir[i], t2 = (h[i] - o[i]) / dir[i];
				tMin = Math.Max(tMin, Math.Min(t1, t2));
				tMax = Math.Min(tMax, Math.Max(t1, t2));
				if (tMin > tMax) return -1;
			}
			return tMin;
		}

		internal bool Overlaps(Collider2D o)
		{
			if (Radius > 0) return o.Distance(Center) <= Radius;
			if (o.Radius > 0) return Distance(o.Center) <= o.Radius;
			Vector2 d = o.Center - Center;
			return Math.Abs(d.x) <= HalfSize.x + o.HalfSize.x && Math.Abs(d.y) <= HalfSize.y + o.HalfSize.y;
		}
	}

	public class CircleCollider2D : Collider2D
	{
		public float radius = 0.5f;
		internal override float Radius { get { Vector3 s = transform.lossyScale; return radius * Math.Max(Math.Abs(s.x), Math.Abs(s.y)); } }
	}

	public class BoxCollider2D : Collider2D
	{
		public Vector2 size = Vector2.one;
		internal override Vector2 HalfSize { get { Vector3 s = transform.lossyScale; return new Vector2(Math.Abs(size.x * s.x) / 2, Math.Abs(size.y * s.y) / 2); } }
	}

	public class Rigidbody2D : Component
	{
		public Vector2 velocity;
	}

	public struct RaycastHit2D
	{
		public Collider2D collider { get; internal set; }
		public Vector2 point { get; internal set; }
		public float distance { get; internal set; }
		public Transform transform { get { return collider == null ? null : collider.transform; } }
	}

	public static class Physics2D
	{
		internal static readonly List<Collider2D> colliders = new List<Collider2D>();
		internal static readonly List<Rigidbody2D> bodies = new List<Rigidbody2D>();
		static HashSet<long> touching = new HashSet<long>();

		/// <summary>
		/// Callers that pass no mask get -1, every layer, while Unity's default raycast mask leaves
		/// out the Ignore Raycast layer.
		/// </summary>
		static IEnumerable<Collider2D> Query(int mask)
		{
			colliders.RemoveAll(c => c.destroyed);
			return colliders.Where(c => c.Live && (mask & (1 << c.gameObject.layer)) != 0).ToList();
		}

		public static Collider2D OverlapPoint(Vector2 point, int layerMask = -1)
		{
			return Query(layerMask).FirstOrDefault(c => c.Contains(point));
		}

		public static Collider2D[] OverlapCircleAll(Vector2 point, float radius, int layerMask = -1)
		{
			return Query(layerMask).Where(c => c.Distance(point) <= radius).ToArray();
		}

		public static RaycastHit2D Linecast(Vector2 start, Vector2 end, int layerMask = -1)
		{
			return LinecastAll(start, end, layerMask).FirstOrDefault();
		}

		// Every collider the segment touches, nearest first.
		public static RaycastHit2D[] LinecastAll(Vector2 start, Vector2 end, int layerMask = -1)
		{
			float length = (end - start).magnitude;
			return Query(layerMask).Select(c => new { c, t = c.Intersect(start, end) }).Where(h => h.t >= 0).OrderBy(h => h.t)
				.Select(h => new RaycastHit2D { collider = h.c, point = start + (end - start) * h.t, distance = length * h.t }).ToArray();
		}

		public static RaycastHit2D Raycast(Vector2 origin, Vector2 direction, float distance = 1000f, int layerMask = -1)
		{
			// The cast stops at 1000 units even when a longer or default distance is asked for,
			// while Unity's default distance is unlimited.
			return Linecast(origin, origin + direction.normalized * Math.Min(distance, 1000f), layerMask);
		}

		// One physics step: move bodies, then raise OnTriggerEnter2D on both sides of each pair that starts to overlap.
		internal static void Simulate(float deltaTime)
		{
			bodies.RemoveAll(b => b.destroyed);
			foreach (Rigidbody2D b in bodies.ToArray())
				if (b.gameObject.activeInHierarchy) b.transform.position += (Vector3)(b.velocity * deltaTime);
			List<Collider2D> live = Query(-1).ToList();
			HashSet<long> now = new HashSet<long>();
			List<KeyValuePair<Collider2D, Collider2D>> entered = new List<KeyValuePair<Collider2D, Collider2D>>();
			for (int i = 0; i < live.Count; i++)
				for (int j = i + 1; j < live.Count; j++)
				{
					Collider2D a = live[i], b = live[j];
					// A pair fires whether or not either side has a Rigidbody2D, and only entry is
					// reported, whereas Unity needs a Rigidbody2D on one side and also sends stay
					// and exit messages.
					if (!(a.isTrigger || b.isTrigger) || a.gameObject == b.gameObject || !a.Overlaps(b)) continue;
					long key = Math.Min(a.instanceId, b.instanceId) * 1000000000L + Math.Max(a.instanceId, b.instanceId);
					now.Add(key);
					if (!touching.Contains(key)) entered.Add(new KeyValuePair<Collider2D, Collider2D>(a, b));
				}
			touching = now;
			foreach (KeyValuePair<Collider2D, Collider2D> p in entered)
			{
				Notify(p.Key, p.Value);
				Notify(p.Value, p.Key);
			}
		}

		static void Notify(Collider2D self, Collider2D other)
		{
			if (self.destroyed || other.destroyed) return;
			foreach (MonoBehaviour mb in self.gameObject.GetComponents<MonoBehaviour>())
				Engine.Send(mb, "OnTriggerEnter2D", typeof(Collider2D), other);
		}

		internal static void Clear()
		{
			colliders.Clear();
			bodies.Clear();
			touching.Clear();
		}
	}

	public class Collider : Component
	{
		public bool enabled = true;
		internal virtual float Radius { get { return 0; } }
	}

	public class SphereCollider : Collider
	{
		public float radius = 0.5f;
		internal override float Radius { get { Vector3 s = transform.lossyScale; return radius * Math.Max(Math.Abs(s.x), Math.Max(Math.Abs(s.y), Math.Abs(s.z))); } }
	}

	public static class Physics
	{
		public static Collider[] OverlapSphere(Vector3 position, float radius, int layerMask = -1)
		{
			return Engine.gameObjects.Where(g => g.activeInHierarchy && (layerMask & (1 << g.layer)) != 0)
				.SelectMany(g => g.GetComponents<Collider>())
				.Where(c => c.enabled && Vector3.Distance(c.transform.position, position) <= radius + c.Radius).ToArray();
		}
	}

	public class Camera : Behaviour
	{
		public float orthographicSize = 5f;

		public static Camera main
		{
			get { return Engine.gameObjects.Where(g => g.activeInHierarchy && g.CompareTag("MainCamera")).Select(g => g.GetComponent<Camera>()).FirstOrDefault(c => c != null && c.enabled); }
		}

		/// <summary>
		/// The mapping assumes an orthographic camera looking down +z with no rotation, unlike
		/// Unity, which applies the camera's real projection and orientation.
		/// </summary>
		float PixelsPerUnit { get { return Screen.height / (2f * orthographicSize); } }

		public Vector3 ScreenToWorldPoint(Vector3 p)
		{
			Vector3 c = transform.position;
			return new Vector3(c.x + (p.x - Screen.width / 2f) / PixelsPerUnit, c.y + (p.y - Screen.height / 2f) / PixelsPerUnit, c.z + p.z);
		}

		public Vector3 WorldToScreenPoint(Vector3 p)
		{
			Vector3 c = transform.position;
			return new Vector3((p.x - c.x) * PixelsPerUnit + Screen.width / 2f, (p.y - c.y) * PixelsPerUnit + Screen.height / 2f, p.z - c.z);
		}

		public Ray ScreenPointToRay(Vector3 p) { return new Ray(ScreenToWorldPoint(new Vector3(p.x, p.y, 0)), Vector3.forward); }
	}

	public static class RectTransformUtility
	{
		public static Vector2 WorldToScreenPoint(Camera cam, Vector3 worldPoint)
		{
			return cam == null ? new Vector2(worldPoint.x, worldPoint.y) : (Vector2)cam.WorldToScreenPoint(worldPoint);
		}
	}
}
