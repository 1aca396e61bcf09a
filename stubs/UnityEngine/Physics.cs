// Stands in for UnityEngine 2D physics: circle/box colliders, overlap and line queries, a plain Rigidbody2D.
using System;
using System.Collections.Generic;
using System.Linq;

namespace UnityEngine
{
	public class Collider2D : Behaviour
	{
		public Vector2 offset;
		internal bool Live { get { return enabledFlag && !destroyed && go.activeInHierarchy; } }
		internal Vector2 Center { get { Vector3 s = transform.lossyScale; return transform.position + transform.rotation * new Vector3(offset.x * s.x, offset.y * s.y, 0); } }
		internal virtual bool Overlaps(Vector2 c, float r) { return false; }
		internal virtual bool Cross(Vector2 a, Vector2 b, out float t) { t = 0; return false; }
		internal virtual float Reach { get { return 0; } }
	}

	public class CircleCollider2D : Collider2D
	{
		public float radius = 0.5f;
		internal override float Reach { get { Vector3 s = transform.lossyScale; return radius * Math.Max(Math.Abs(s.x), Math.Abs(s.y)); } }
		internal override bool Overlaps(Vector2 c, float r) { return (Center - c).magnitude <= Reach + r; }
		internal override bool Cross(Vector2 a, Vector2 b, out float t)
		{
			Vector2 d = b - a, f = a - Center;
			float R = Reach, A = Vector2.Dot(d, d), B = 2 * Vector2.Dot(f, d), C = Vector2.Dot(f, f) - R * R;
			t = 0;
			if (C <= 0) return true;
			float disc = B * B - 4 * A * C;
			if (A == 0 || disc < 0) return false;
			t = (-B - (float)Math.Sqrt(disc)) / (2 * A);
			return t >= 0 && t <= 1;
		}
	}

	public class BoxCollider2D : Collider2D
	{
		public Vector2 size = Vector2.one;
		void Frame(out Vector2 c, out Vector2 u, out float hx, out float hy)
		{
			Vector3 s = transform.lossyScale, r = transform.rotation * Vector3.right;
			float a = (float)Math.Atan2(r.y, r.x);
			c = Center; u = new Vector2((float)Math.Cos(a), (float)Math.Sin(a));
			hx = Math.Abs(size.x * s.x) / 2; hy = Math.Abs(size.y * s.y) / 2;
		}
		static Vector2 Local(Vector2 p, Vector2 c, Vector2 u) { Vector2 q = p - c; return new Vector2(q.x * u.x + q.y * u.y, -q.x * u.y + q.y * u.x); }
		internal override float Reach { get { Frame(out _, out _, out float hx, out float hy); return (float)Math.Sqrt(hx * hx + hy * hy); } }
		internal override bool Overlaps(Vector2 p, float r)
		{
			Frame(out Vector2 c, out Vector2 u, out float hx, out float hy);
			Vector2 l = Local(p, c, u);
			float dx = Math.Max(Math.Abs(l.x) - hx, 0), dy = Math.Max(Math.Abs(l.y) - hy, 0);
			return dx * dx + dy * dy <= r * r;
		}
		internal override bool Cross(Vector2 a, Vector2 b, out float t)
		{
			Frame(out Vector2 c, out Vector2 u, out float hx, out float hy);
			Vector2 la = Local(a, c, u), d = Local(b, c, u) - la;
			float t0 = 0, t1 = 1;
			t = 0;
			if (!Slab(la.x, d.x, hx, ref t0, ref t1) || !Slab(la.y, d.y, hy, ref t0, ref t1)) return false;
			t = t0;
			return true;
		}
		static bool Slab(float p, float d, float h, ref float t0, ref float t1)
		{
			if (Math.Abs(d) < 1e-9f) return p >= -h && p <= h;
			float a = (-h - p) / d, b = (h - p) / d;
			if (a > b) { float x = a; a = b; b = x; }
			t0 = Math.Max(t0, a); t1 = Math.Min(t1, b);
			return t0 <= t1;
		}
	}

	public struct RaycastHit2D
	{
		public Collider2D collider { get; internal set; }
		public Vector2 point { get; internal set; }
		public float fraction { get; internal set; }
		public float distance { get; internal set; }
		public Transform transform { get { return collider != null ? collider.transform : null; } }
	}

	public static class Physics2D
	{
		public static Vector2 gravity = new Vector2(0, -9.81f);
		public static Collider2D[] OverlapCircleAll(Vector2 point, float radius)
		{
			return ConsoleEngine.colliders.Where(c => c.Live && c.Overlaps(point, radius)).ToArray();
		}
		public static Collider2D OverlapPoint(Vector2 point) { return ConsoleEngine.colliders.FirstOrDefault(c => c.Live && c.Overlaps(point, 0)); }
		public static RaycastHit2D[] LinecastAll(Vector2 start, Vector2 end)
		{
			var hits = new List<RaycastHit2D>();
			float len = (end - start).magnitude;
			foreach (Collider2D c in ConsoleEngine.colliders)
				if (c.Live && c.Cross(start, end, out float t))
					hits.Add(new RaycastHit2D { collider = c, fraction = t, distance = t * len, point = start + (end - start) * t });
			return hits.OrderBy(h => h.fraction).ToArray();
		}
		public static RaycastHit2D Raycast(Vector2 origin, Vector2 direction)
		{
			if (direction.sqrMagnitude == 0)
			{
				Collider2D c = OverlapPoint(origin);
				return new RaycastHit2D { collider = c, point = origin };
			}
			// Rays end after 100000 units, where Unity's default distance is unlimited.
			RaycastHit2D[] hits = LinecastAll(origin, origin + direction / direction.magnitude * 1e5f);
			return hits.Length > 0 ? hits[0] : default(RaycastHit2D);
		}
	}

	public class Collision2D
	{
		public GameObject gameObject { get; internal set; }
		public Transform transform { get { return gameObject.transform; } }
		public Rigidbody2D rigidbody { get; internal set; }
		public Collider2D collider { get; internal set; }
	}

	public sealed class Rigidbody2D : Component
	{
		public Vector2 velocity;
		public float angularVelocity, mass = 1, gravityScale = 1;
		public bool isKinematic;
		[NonSerialized] readonly HashSet<Collider2D> touching = new HashSet<Collider2D>();

		/// <summary>
		/// Velocity changes at once, as if the force acted for one fixed step, where Unity applies
		/// forces during the next physics step.
		/// </summary>
		public void AddForce(Vector2 force) { velocity = velocity + force * (Time.fixedDeltaTime / mass); }
		public void AddRelativeForce(Vector2 relativeForce) { AddForce(transform.rotation * (Vector3)relativeForce); }
		/// <summary>
		/// Divides by mass, where Unity divides the torque by the body's rotational inertia.
		/// </summary>
		public void AddTorque(float torque) { angularVelocity += torque * Time.fixedDeltaTime / mass * Mathf.Rad2Deg; }

		bool Dynamic { get { return !isKinematic && !destroyed && go.activeInHierarchy; } }

		// Moves free bodies and sends OnCollisionEnter2D when one starts touching a collider of a body-less or kinematic object.
		internal static void Step(float dt)
		{
			Collider2D[] all = null;
			// Bodies pass through each other: nothing is pushed apart, two dynamic bodies never
			// collide, and no Stay or Exit messages are sent, unlike Unity's contact solver.
			foreach (Rigidbody2D b in ConsoleEngine.bodies.ToArray())
			{
				if (!b.Dynamic) continue;
				b.velocity = b.velocity + Physics2D.gravity * (b.gravityScale * dt);
				Transform t = b.transform;
				t.position = t.position + (Vector3)(b.velocity * dt);
				t.rotation = t.rotation * Quaternion.Euler(0, 0, b.angularVelocity * dt);
				Collider2D own = b.GetComponent<Collider2D>();
				if (own == null || !own.Live) continue;
				Vector2 c = own.Center;
				float r = own.Reach;
				foreach (Collider2D o in all ??= ConsoleEngine.colliders.ToArray())
				{
					if (o.go == b.go || !o.Live) continue;
					Rigidbody2D ob = o.GetComponent<Rigidbody2D>();
					if (ob != null && ob.Dynamic) continue;
					bool now = o.Overlaps(c, r);
					if (now && b.touching.Add(o))
					{
						SendCollision(b.go, o.go, ob, o);
						SendCollision(o.go, b.go, b, own);
						if (!b.Dynamic) break;
					}
					else if (!now) b.touching.Remove(o);
				}
			}
		}
		static void SendCollision(GameObject to, GameObject other, Rigidbody2D rb, Collider2D col)
		{
			var info = new Collision2D { gameObject = other, rigidbody = rb, collider = col };
			foreach (Component c in to.components.ToArray())
				if (c is MonoBehaviour mb && mb.awoken && !mb.destroyed && mb.enabledFlag) ConsoleEngine.Send(mb, "OnCollisionEnter2D", info);
		}
	}
}
