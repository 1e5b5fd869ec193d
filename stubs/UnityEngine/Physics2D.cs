// Stand-in for Unity's 2D physics: collider bounds from their transforms, point and overlap queries, plain gravity
// for dynamic bodies that stop on solid colliders, and the trigger and collision messages between overlapping colliders.
using System;
using System.Collections.Generic;
using System.Linq;

namespace UnityEngine
{
	public enum RigidbodyType2D { Dynamic, Kinematic, Static }

	public class Collider2D : Behaviour
	{
		public bool isTrigger;
		public Vector2 offset;
		public Rigidbody2D attachedRigidbody => GetComponentInParent<Rigidbody2D>();
		public virtual Bounds bounds => new Bounds(transform.TransformPoint(offset), Vector3.zero);
		public virtual bool OverlapPoint(Vector2 p) => bounds.Contains(new Vector3(p.x, p.y, bounds.center.z));
		internal bool Live => enabled && gameObject.activeInHierarchy && !m_destroyed;
		internal static Bounds Box(IEnumerable<Vector3> pts, float z)
		{
			var list = pts.ToList();
			Vector3 lo = new Vector3(list.Min(p => p.x), list.Min(p => p.y), z), hi = new Vector3(list.Max(p => p.x), list.Max(p => p.y), z);
			return new Bounds((lo + hi) / 2, hi - lo);
		}
	}

	public sealed class BoxCollider2D : Collider2D
	{
		public Vector2 size = Vector2.one;
		internal override void Attach(GameObject go)
		{
			base.Attach(go);
			var sr = go.GetComponent<SpriteRenderer>();
			if (sr != null && sr.sprite) { size = sr.sprite.bounds.size; offset = sr.sprite.bounds.center; }
		}
		Vector3[] Corners => new[] { new Vector3(-size.x / 2, -size.y / 2), new Vector3(size.x / 2, -size.y / 2), new Vector3(size.x / 2, size.y / 2), new Vector3(-size.x / 2, size.y / 2) }
			.Select(c => transform.TransformPoint(c + (Vector3)offset)).ToArray();
		public override Bounds bounds => Box(Corners, transform.position.z);
		public override bool OverlapPoint(Vector2 p)
		{
			Vector3 local = transform.InverseTransformPoint(new Vector3(p.x, p.y, transform.position.z)) - (Vector3)offset;
			return Math.Abs(local.x) <= size.x / 2 + 1e-4f && Math.Abs(local.y) <= size.y / 2 + 1e-4f;
		}
	}

	public sealed class CircleCollider2D : Collider2D
	{
		public float radius = 0.5f;
		float WorldRadius { get { Vector3 s = transform.lossyScale; return radius * Math.Max(Math.Abs(s.x), Math.Abs(s.y)); } }
		public override Bounds bounds => new Bounds(transform.TransformPoint(offset), new Vector3(WorldRadius * 2, WorldRadius * 2, 0));
		public override bool OverlapPoint(Vector2 p) => ((Vector2)transform.TransformPoint(offset) - p).magnitude <= WorldRadius;
	}

	public sealed class PolygonCollider2D : Collider2D
	{
		public Vector2[] points = { new Vector2(-0.5f, -0.5f), new Vector2(0.5f, -0.5f), new Vector2(0.5f, 0.5f), new Vector2(-0.5f, 0.5f) };
		Vector2[] World => points.Select(p => (Vector2)transform.TransformPoint(p + offset)).ToArray();
		public override Bounds bounds => Box(World.Select(p => (Vector3)p), transform.position.z);
		public override bool OverlapPoint(Vector2 p)
		{
			var w = World;
			bool inside = false;
			for (int i = 0, j = w.Length - 1; i < w.Length; j = i++)
				if ((w[i].y > p.y) != (w[j].y > p.y) && p.x < (w[j].x - w[i].x) * (p.y - w[i].y) / (w[j].y - w[i].y) + w[i].x) inside = !inside;
			return inside;
		}
	}

	public sealed class Rigidbody2D : Component
	{
		public RigidbodyType2D bodyType = RigidbodyType2D.Dynamic;
		public float gravityScale = 1;
		public float drag;
		public float angularDrag = 0.05f;
		public Vector2 velocity;
		public bool simulated = true;
		public Vector2 position { get => transform.position; set => transform.position = new Vector3(value.x, value.y, transform.position.z); }
	}

	public struct RaycastHit2D
	{
		public Collider2D collider { get; internal set; }
		public Vector2 point { get; internal set; }
		public float distance { get; internal set; }
		public Transform transform => collider ? collider.transform : null;
		public Rigidbody2D rigidbody => collider ? collider.attachedRigidbody : null;
		public static implicit operator bool(RaycastHit2D h) => h.collider;
	}

	public class Collision2D
	{
		public Collider2D collider { get; internal set; }
		public GameObject gameObject => collider.gameObject;
		public Transform transform => collider.transform;
		public Rigidbody2D rigidbody => collider.attachedRigidbody;
	}

	public static class Physics2D
	{
		public static Vector2 gravity = new Vector2(0, -9.81f);
		public const int DefaultRaycastLayers = -5;
		static readonly HashSet<(Collider2D, Collider2D)> s_contacts = new HashSet<(Collider2D, Collider2D)>();

		static IEnumerable<Collider2D> All() =>
			Host.LiveObjects().SelectMany(g => g.m_components.OfType<Collider2D>()).Where(c => c.Live);
		static bool InMask(Collider2D c, int mask) => (mask & (1 << c.gameObject.layer)) != 0;

		// nearest the camera first, then the highest sorting
		internal static IEnumerable<Collider2D> PointHits(Vector2 p, int mask = DefaultRaycastLayers) =>
			All().Where(c => InMask(c, mask) && c.OverlapPoint(p))
				.OrderBy(c => c.transform.position.z)
				.ThenByDescending(c => { var r = c.GetComponent<Renderer>(); return r ? SortingLayer.GetLayerValueFromName(r.sortingLayerName) : 0; })
				.ThenByDescending(c => { var r = c.GetComponent<Renderer>(); return r ? r.sortingOrder : 0; });

		public static Collider2D OverlapPoint(Vector2 p, int mask = DefaultRaycastLayers) => PointHits(p, mask).FirstOrDefault();

		/// <summary>
		/// Unlike Unity, which intersects the ray exactly with each collider's shape, this stub
		/// samples points every 0.02 units and stops at 100 units. A hit's distance is therefore
		/// the sampled step, and a collider thinner than a step can be missed.
		/// </summary>
		public static RaycastHit2D[] RaycastAll(Vector2 origin, Vector2 direction, float distance = float.PositiveInfinity, int mask = DefaultRaycastLayers)
		{
			var hits = new List<RaycastHit2D>();
			if (direction.sqrMagnitude < 1e-8f || distance <= 0)
			{
				foreach (var c in PointHits(origin, mask)) hits.Add(new RaycastHit2D { collider = c, point = origin });
				return hits.ToArray();
			}
			Vector2 d = direction.normalized;
			float max = Math.Min(distance, 100f), step = 0.02f;
			var seen = new HashSet<Collider2D>();
			for (float t = 0; t <= max; t += step)
				foreach (var c in PointHits(origin + d * t, mask))
					if (seen.Add(c)) hits.Add(new RaycastHit2D { collider = c, point = origin + d * t, distance = t });
			return hits.ToArray();
		}

		static bool Intersects(Bounds a, Bounds b) =>
			a.min.x <= b.max.x && a.max.x >= b.min.x && a.min.y <= b.max.y && a.max.y >= b.min.y;

		/// <summary>
		/// Only Dynamic bodies move here, while Unity also moves Kinematic bodies by their
		/// velocity. Drag, angular drag and rotation are ignored. A blocked move is undone whole
		/// and its velocity zeroed, whereas Unity's solver lets the body keep sliding along the
		/// contact. Contacts and messages come from axis-aligned bounds, not from the colliders'
		/// shapes.
		/// </summary>
		internal static void Simulate(float dt)
		{
			var colliders = All().ToList();
			var touching = new List<(Collider2D, Collider2D)>();	// bodies stopped against a solid collider touch it
			foreach (var body in colliders.Select(c => c.attachedRigidbody).Where(b => b && b.simulated && b.bodyType == RigidbodyType2D.Dynamic).Distinct().ToList())
			{
				var own = body.GetComponentsInChildren<Collider2D>().Where(c => c.Live && !c.isTrigger).ToList();
				// a body sunk into what it rests on (its centre still above that top, as when the support moved or scaled) is
				// pushed back out onto it, as Unity's solver separates them
				float lift = (from o in own from c in colliders
					where !c.isTrigger && c.attachedRigidbody != body && Intersects(o.bounds, c.bounds) && o.bounds.center.y > c.bounds.max.y
					select c.bounds.max.y - o.bounds.min.y).DefaultIfEmpty(0).Max();
				if (lift > 0) { body.transform.position += new Vector3(0, lift + 1e-4f, 0); body.velocity = Vector2.zero; }
				body.velocity += gravity * body.gravityScale * dt;
				Vector3 before = body.transform.position;
				body.transform.position = before + (Vector3)(body.velocity * dt);
				var hits = (from o in own from c in colliders
					where !c.isTrigger && c.attachedRigidbody != body && Intersects(o.bounds, c.bounds) && !Intersects(BoundsAt(o, before - body.transform.position), c.bounds)
					select (o, c)).ToList();
				if (hits.Count > 0) { body.transform.position = before; body.velocity = Vector2.zero; touching.AddRange(hits.Select(h => Key(h.o, h.c))); }
			}
			var now = new HashSet<(Collider2D, Collider2D)>(touching);
			for (int i = 0; i < colliders.Count; i++)
				for (int j = i + 1; j < colliders.Count; j++)
				{
					Collider2D a = colliders[i], b = colliders[j];
					var ra = a.attachedRigidbody; var rb = b.attachedRigidbody;
					// Unlike Unity, which by default gives a Kinematic body no contacts with
					// Static colliders, here any pair counts once their bounds overlap and either
					// side has a Rigidbody2D of any body type.
					if ((!ra && !rb) || (ra && ra == rb) || !Intersects(a.bounds, b.bounds)) continue;
					now.Add(Key(a, b));
				}
			foreach (var pair in now)
				Send(pair, s_contacts.Contains(pair) ? "Stay" : "Enter");
			foreach (var pair in s_contacts.Where(p => !now.Contains(p)).ToList())
				if (pair.Item1 && pair.Item2) Send(pair, "Exit");
			s_contacts.Clear();
			s_contacts.UnionWith(now);
		}

		static (Collider2D, Collider2D) Key(Collider2D a, Collider2D b) => a.GetInstanceID() < b.GetInstanceID() ? (a, b) : (b, a);

		static Bounds BoundsAt(Collider2D c, Vector3 shift) { Bounds b = c.bounds; b.center += shift; return b; }

		static void Send((Collider2D a, Collider2D b) pair, string phase)
		{
			bool trigger = pair.a.isTrigger || pair.b.isTrigger;
			if (trigger)
			{
				if (pair.a) pair.a.gameObject.SendMessage("OnTrigger" + phase + "2D", pair.b, SendMessageOptions.DontRequireReceiver);
				if (pair.b) pair.b.gameObject.SendMessage("OnTrigger" + phase + "2D", pair.a, SendMessageOptions.DontRequireReceiver);
			}
			else
			{
				if (pair.a) pair.a.gameObject.SendMessage("OnCollision" + phase + "2D", new Collision2D { collider = pair.b }, SendMessageOptions.DontRequireReceiver);
				if (pair.b) pair.b.gameObject.SendMessage("OnCollision" + phase + "2D", new Collision2D { collider = pair.a }, SendMessageOptions.DontRequireReceiver);
			}
		}

		internal static void Reset() => s_contacts.Clear();
	}
}
