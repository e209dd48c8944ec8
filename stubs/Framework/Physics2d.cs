// Stand-in for the studio framework: MirevexPhysics' 2D collision world (shapes, colliders, contacts, detection pass).
using System;
using System.Collections.Generic;
using UnityEngine;

/// <summary>2D pose of a collider owner: Position in collision space, Rotation in radians (counter-clockwise).</summary>
public struct Transform2d
{
	public Vector2 Position;
	public float Rotation;
}

namespace MirevexPhysics
{
	public enum ColliderShape { Invalid, Sphere, Box, Cylinder, Line }

	/// <summary>New on the first detection pass of a contact, Continuing on later passes.</summary>
	public enum ContactState { New, Continuing }

	[Serializable]
	public struct Bounds2d
	{
		public Vector2 Min, Max;
		public Bounds2d(Bounds2d other) { Min = other.Min; Max = other.Max; }
		public Vector2 Extents { get { return 0.5f * (Max - Min); } }
		public bool Overlaps(Bounds2d o) { return Min.x <= o.Max.x && o.Min.x <= Max.x && Min.y <= o.Max.y && o.Min.y <= Max.y; }
	}

	/// <summary>A node of a baked static-collision partition tree (plain holder).</summary>
	public class CollisionTreeNode2d
	{
		public Bounds2d Bounds;
		public bool IsVerticalSplit;
		public float SplitPosition;
		public List<Collider2d> Colliders;
		public CollisionTreeNode2d Behind, Infront;
	}

	/// <summary>
	/// A shape in the collision world, owned by an IOwner that gives its pose and velocity. The shape is
	/// kept as convex parts (a point, a segment or a polygon) each grown by a radius.
	/// </summary>
	public class Collider2d
	{
		public interface IOwner
		{
			Transform2d Transform { get; }
			Vector2 Velocity { get; }
			bool IsStatic { get; }
			bool IsSmall { get; }
			bool IsEnabled { get; }
			int Layer { get; }
			void OnAddRemove(CollisionWorld2d world, bool isAdd);
			bool OnCollisionDetected(Collider2d otherCollider, Collision2d.Result result);
			void OnBeginContact(Collider2d otherCollider);
			void OnEndContact(Collider2d otherCollider);
		}

		readonly IOwner _owner;
		ColliderShape _shape = ColliderShape.Invalid;
		bool _isTrigger;
		Vector2 _offset;
		float _radius;
		readonly List<Vector2[]> _localParts = new List<Vector2[]>();
		internal readonly List<Vector2[]> _parts = new List<Vector2[]>();
		internal Bounds2d _bounds;
		internal CollisionWorld2d _world;
		internal readonly List<Contact2d> _contacts = new List<Contact2d>();

		public Collider2d(IOwner owner) { _owner = owner; }

		public IOwner Owner { get { return _owner; } }
		public ColliderShape Shape { get { return _shape; } }
		public bool IsValid { get { return _shape != ColliderShape.Invalid; } }
		public bool IsTrigger { get { return _isTrigger; } }
		public bool IsSolid { get { return !_isTrigger; } }
		public bool IsStatic { get { return _owner.IsStatic; } }
		public bool IsSmall { get { return _owner.IsSmall; } }
		public bool IsEnabled { get { return _owner.IsEnabled; } }
		internal float Radius { get { return _radius; } }
		public Vector2 Velocity { get { return _owner.Velocity; } }
		/// <summary>World centre of the shape: the owner's pose applied to the offset.</summary>
		public Vector2 Position { get { return ToWorld(_owner.Transform, _offset); } }
		public Bounds2d Bounds { get { Refresh(); return _bounds; } }
		/// <summary>A copy of the current contacts, so owners may add or remove colliders while iterating.</summary>
		public IEnumerable<Contact2d> ContactList { get { return _contacts.ToArray(); } }

		public bool IsOwnerType<T>() where T : class { return _owner is T; }
		public T OwnerAsType<T>() where T : class { return _owner as T; }

		/// <summary>Sphere (and Cylinder, a circle from above): size.x is the radius. Box: size is the half-extents. Centred at offset in owner space.</summary>
		public void Initialise(ColliderShape shape, Vector2 offset, Vector2 size, bool isTrigger)
		{
			_localParts.Clear();
			_shape = shape;
			_isTrigger = isTrigger;
			_offset = offset;
			if (shape == ColliderShape.Sphere) {
				_radius = size.x;
				_localParts.Add(new[] { Vector2.zero });
			} else if (shape == ColliderShape.Cylinder) {
				_radius = size.x;
				_localParts.Add(new[] { Vector2.zero });
			} else if (shape == ColliderShape.Box) {
				_radius = 0f;
				_localParts.Add(new[] { new Vector2(-size.x, -size.y), new Vector2(size.x, -size.y), new Vector2(size.x, size.y), new Vector2(-size.x, size.y) });
			} else if (shape == ColliderShape.Line) {
				throw new ArgumentException("Use InitialiseLine for a line shape");
			}
			RebuildParts();
		}

		/// <summary>
		/// A path in owner space grown by radius: open gives Line (a capsule per segment), closed gives Cylinder
		/// (one rounded polygon, taken as convex).
		/// </summary>
		public void InitialiseLine(IList<Vector2> points, float radius, bool isClosed, bool isTrigger)
		{
			_localParts.Clear();
			_shape = isClosed ? ColliderShape.Cylinder : ColliderShape.Line;
			_isTrigger = isTrigger;
			_offset = Vector2.zero;
			_radius = radius;
			if (points.Count == 0) {
				_shape = ColliderShape.Invalid;
			} else if (points.Count == 1) {
				_localParts.Add(new[] { points[0] });
			} else if (isClosed && points.Count >= 3) {
				_localParts.Add(new List<Vector2>(points).ToArray());
			} else {
				for (int i = 0; i + 1 < points.Count; ++i) _localParts.Add(new[] { points[i], points[i + 1] });
			}
			RebuildParts();
		}

		void RebuildParts()
		{
			_parts.Clear();
			foreach (Vector2[] p in _localParts) _parts.Add(new Vector2[p.Length]);
			Refresh();
		}

		/// <summary>Re-reads the owner's pose into the world-space shape and bounds.</summary>
		public void OnOwnerPositionChanged(bool isTeleport = true)
		{
			Refresh();
		}

		internal void Refresh()
		{
			Transform2d t = _owner.Transform;
			Vector2 min = new Vector2(float.MaxValue, float.MaxValue), max = -min;
			for (int i = 0; i < _localParts.Count; ++i) {
				Vector2[] src = _localParts[i], dst = _parts[i];
				for (int k = 0; k < src.Length; ++k) {
					dst[k] = ToWorld(t, _offset + src[k]);
					min = Vector2.Min(min, dst[k]);
					max = Vector2.Max(max, dst[k]);
				}
			}
			Vector2 r = new Vector2(_radius, _radius);
			_bounds.Min = _parts.Count > 0 ? min - r : Vector2.zero;
			_bounds.Max = _parts.Count > 0 ? max + r : Vector2.zero;
		}

		static Vector2 ToWorld(Transform2d t, Vector2 p)
		{
			float c = (float)Math.Cos(t.Rotation), s = (float)Math.Sin(t.Rotation);
			return t.Position + new Vector2(c * p.x - s * p.y, s * p.x + c * p.y);
		}

		/// <summary>
		/// Sums what this collider's owner must do to leave its solid contacts: a push out of each (half of it
		/// against a moving body), and the velocity change that removes approach speed, with bounce and friction.
		/// </summary>
		public void DoSimpleCollisionResponse(float bounce, float friction, out Vector2 dpos, out Vector2 dvel)
		{
			dpos = Vector2.zero;
			dvel = Vector2.zero;
			if (!IsSolid) return;
			foreach (Contact2d c in _contacts) {
				Collider2d other = c.GetOtherCollider(this);
				if (!other.IsSolid) continue;
				Vector2 n = c.GetNormal(this);
				dpos += n * (other.IsStatic ? c._penetration : 0.5f * c._penetration);
				Vector2 rel = Velocity + dvel - other.Velocity;
				float vn = Vector2.Dot(rel, n);
				if (vn >= 0f) continue;
				float jn = -(1f + bounce) * vn;
				Vector2 vt = rel - vn * n;
				float st = vt.magnitude;
				dvel += jn * n;
				if (st > 1e-6f) dvel -= (Math.Min(st, friction * jn) / st) * vt;
			}
		}

		public void DebugRenderShape(Func<Vector2, Vector3> toScene, Color colour)
		{
			Refresh();
			foreach (Vector2[] p in _parts) {
				for (int k = 0; k < p.Length; ++k) {
					Vector2 a = p[k], b = p[(k + 1) % p.Length];
					if (p.Length > 1 && (p.Length > 2 || k == 0)) global::DebugDraw.DrawLine(toScene(a), toScene(b), colour);
					if (_radius > 0f) {
						for (int s = 0; s < 16; ++s) {
							float a0 = s * Mathf.PI / 8f, a1 = (s + 1) * Mathf.PI / 8f;
							global::DebugDraw.DrawLine(toScene(a + _radius * new Vector2(Mathf.Cos(a0), Mathf.Sin(a0))), toScene(a + _radius * new Vector2(Mathf.Cos(a1), Mathf.Sin(a1))), colour);
						}
					}
				}
			}
		}
	}

	/// <summary>A touching pair found by a detection pass. The stored normal points from B to A.</summary>
	public class Contact2d
	{
		internal readonly Collider2d _a, _b;
		internal Vector2 _normal, _position;
		internal float _penetration;
		internal int _pass;
		public ContactState State;

		internal Contact2d(Collider2d a, Collider2d b) { _a = a; _b = b; }

		public Collider2d GetOtherCollider(Collider2d self) { return self == _a ? _b : _a; }
		public Vector2 GetPosition(Collider2d self) { return _position; }
		/// <summary>Unit normal pointing from the other collider towards self (the way self is pushed out).</summary>
		public Vector2 GetNormal(Collider2d self) { return self == _a ? _normal : -_normal; }
	}

	/// <summary>Narrow phase between two colliders, and the result handed to their owners.</summary>
	public static class Collision2d
	{
		public class Result
		{
			/// <summary>Unit normal pointing from the other collider towards the receiving one.</summary>
			public Vector2 _normal;
			readonly Vector2 _position;
			public Result(Vector2 normal, Vector2 position) { _normal = normal; _position = position; }
			public Vector2 _pAveragePosition { get { return _position; } }
		}

		/// <summary>Deepest overlap over all part pairs; normal points from b towards a.</summary>
		internal static bool Test(Collider2d a, Collider2d b, out Vector2 normal, out float depth, out Vector2 position)
		{
			normal = position = Vector2.zero;
			depth = float.MinValue;
			bool hit = false;
			foreach (Vector2[] pa in a._parts) {
				foreach (Vector2[] pb in b._parts) {
					Vector2 n, p; float d;
					if (TestConvex(pa, a.Radius, pb, b.Radius, out n, out d, out p) && d > depth) {
						hit = true; normal = n; depth = d; position = p;
					}
				}
			}
			if (!hit) depth = 0f;
			return hit;
		}

		/// <summary>Two convex cores (1, 2 or more points) grown by radii: SAT when cores overlap, closest points otherwise.</summary>
		internal static bool TestConvex(Vector2[] a, float ra, Vector2[] b, float rb, out Vector2 normal, out float depth, out Vector2 position)
		{
			Vector2 ca = Centroid(a), cb = Centroid(b);
			float minOverlap = float.MaxValue;
			Vector2 minAxis = Vector2.zero;
			bool separated = a.Length == 1 && b.Length == 1;
			for (int pass = 0; pass < 2 && !separated; ++pass) {
				Vector2[] s = pass == 0 ? a : b;
				int edges = s.Length < 3 ? s.Length - 1 : s.Length;
				for (int e = 0; e < edges && !separated; ++e) {
					Vector2 d = s[(e + 1) % s.Length] - s[e];
					if (d.sqrMagnitude < 1e-12f) continue;
					d = d.normalized;
					for (int ax = 0; ax < (s.Length == 2 ? 2 : 1); ++ax) {
						Vector2 axis = ax == 0 ? new Vector2(-d.y, d.x) : d;
						float push;
						if (!PushOut(a, b, ref axis, out push)) { separated = true; break; }
						if (push < minOverlap) { minOverlap = push; minAxis = axis; }
					}
				}
			}
			if (!separated) {
				normal = minAxis;
				depth = minOverlap + ra + rb;
				Vector2 sum = Vector2.zero; int count = 0;
				foreach (Vector2 v in a) if (Inside(b, v)) { sum += v; ++count; }
				foreach (Vector2 v in b) if (Inside(a, v)) { sum += v; ++count; }
				position = count > 0 ? sum / count : 0.5f * (ca + cb);
				return true;
			}
			Vector2 pa, pb;
			float dist = ClosestPoints(a, b, out pa, out pb);
			normal = position = Vector2.zero;
			depth = ra + rb - dist;
			if (depth <= 0f) return false;
			normal = dist > 1e-6f ? (pa - pb) / dist : ((ca - cb).sqrMagnitude > 1e-12f ? (ca - cb).normalized : Vector2.up);
			position = 0.5f * ((pa - ra * normal) + (pb + rb * normal));
			return true;
		}

		static Vector2 Centroid(Vector2[] p)
		{
			Vector2 s = Vector2.zero;
			foreach (Vector2 v in p) s += v;
			return s / p.Length;
		}

		/// <summary>False when the axis separates the cores; otherwise the shortest push of a out of b along it (axis flipped to that way).</summary>
		static bool PushOut(Vector2[] a, Vector2[] b, ref Vector2 axis, out float push)
		{
			float minA = float.MaxValue, maxA = float.MinValue, minB = float.MaxValue, maxB = float.MinValue;
			foreach (Vector2 v in a) { float d = Vector2.Dot(v, axis); minA = Math.Min(minA, d); maxA = Math.Max(maxA, d); }
			foreach (Vector2 v in b) { float d = Vector2.Dot(v, axis); minB = Math.Min(minB, d); maxB = Math.Max(maxB, d); }
			float up = maxB - minA, down = maxA - minB;
			push = Math.Min(up, down);
			if (push < 0f) return false;
			if (down < up) axis = -axis;
			return true;
		}

		static bool Inside(Vector2[] poly, Vector2 p)
		{
			if (poly.Length < 3) return false;
			float sign = 0f;
			for (int i = 0; i < poly.Length; ++i) {
				Vector2 e = poly[(i + 1) % poly.Length] - poly[i], r = p - poly[i];
				float c = e.x * r.y - e.y * r.x;
				if (c * sign < 0f) return false;
				if (c != 0f) sign = c;
			}
			return true;
		}

		/// <summary>Distance between the cores, with the closest point on each.</summary>
		internal static float ClosestPoints(Vector2[] a, Vector2[] b, out Vector2 pa, out Vector2 pb)
		{
			float best = float.MaxValue;
			pa = a[0]; pb = b[0];
			for (int pass = 0; pass < 2; ++pass) {
				Vector2[] verts = pass == 0 ? a : b, edges = pass == 0 ? b : a;
				int n = edges.Length < 3 ? Math.Max(1, edges.Length - 1) : edges.Length;
				foreach (Vector2 v in verts) {
					for (int e = 0; e < n; ++e) {
						Vector2 q = ClosestOnSegment(edges[e], edges[(e + 1) % edges.Length], v);
						float d = (q - v).sqrMagnitude;
						if (d < best) { best = d; pa = pass == 0 ? v : q; pb = pass == 0 ? q : v; }
					}
				}
			}
			return (float)Math.Sqrt(best);
		}

		static Vector2 ClosestOnSegment(Vector2 s0, Vector2 s1, Vector2 p)
		{
			Vector2 d = s1 - s0;
			float len2 = d.sqrMagnitude;
			if (len2 < 1e-12f) return s0;
			float t = Mathf.Clamp01(Vector2.Dot(p - s0, d) / len2);
			return s0 + t * d;
		}
	}

	/// <summary>
	/// Holds colliders and finds their contacts in DoCollisionDetection: every pair of valid, enabled colliders
	/// with different owners (not both static, not both small) whose shapes overlap is offered to both owners;
	/// when both accept, the pair becomes (or stays) a contact. Contacts no longer found end.
	/// Debug switches: pairs with a static collider, else pairs with a small collider, else pairs of large
	/// ones are tested only while their switch is on.
	/// </summary>
	public class CollisionWorld2d
	{
		readonly List<Collider2d> _colliders = new List<Collider2d>();
		readonly Dictionary<(Collider2d, Collider2d), Contact2d> _contacts = new Dictionary<(Collider2d, Collider2d), Contact2d>();
		int _pass;

		public bool IsStaticCollisionEnabled = true;
		public bool IsLargeDynamicCollisionEnabled = true;
		public bool IsSmallDynamicCollisionEnabled = true;

		public event Action _pOnBeginCollisionDetection;
		public event Action<float> _pOnEndCollisionDetection;

		public bool IsColliderAdded(Collider2d collider) { return collider != null && collider._world == this; }

		public void AddCollider(Collider2d collider)
		{
			if (collider == null || collider._world == this) return;
			if (collider._world != null) collider._world.RemoveCollider(collider);
			collider._world = this;
			_colliders.Add(collider);
			collider.Refresh();
			collider.Owner.OnAddRemove(this, true);
		}

		public void RemoveCollider(Collider2d collider)
		{
			if (!IsColliderAdded(collider)) return;
			foreach (Contact2d c in collider._contacts.ToArray()) EndContact(c);
			_colliders.Remove(collider);
			collider._world = null;
			collider.Owner.OnAddRemove(this, false);
		}

		public void DoCollisionDetection(float dt)
		{
			if (_pOnBeginCollisionDetection != null) _pOnBeginCollisionDetection();
			++_pass;
			Collider2d[] cols = _colliders.ToArray();
			foreach (Collider2d c in cols) c.Refresh();
			for (int i = 0; i < cols.Length; ++i) {
				for (int j = i + 1; j < cols.Length; ++j) {
					Collider2d a = cols[i], b = cols[j];
					if (a._world != this || b._world != this || !IsPairable(a, b) || !a._bounds.Overlaps(b._bounds)) continue;
					Vector2 n, p; float depth;
					if (!Collision2d.Test(a, b, out n, out depth, out p)) continue;
					bool acceptA = a.Owner.OnCollisionDetected(b, new Collision2d.Result(n, p));
					bool acceptB = b.Owner.OnCollisionDetected(a, new Collision2d.Result(-n, p));
					if (!acceptA || !acceptB || a._world != this || b._world != this) continue;
					Contact2d contact;
					if (_contacts.TryGetValue((a, b), out contact)) {
						contact.State = ContactState.Continuing;
					} else {
						contact = new Contact2d(a, b) { State = ContactState.New };
						_contacts[(a, b)] = contact;
						a._contacts.Add(contact);
						b._contacts.Add(contact);
						a.Owner.OnBeginContact(b);
						b.Owner.OnBeginContact(a);
					}
					contact._normal = n; contact._position = p; contact._penetration = depth; contact._pass = _pass;
				}
			}
			foreach (Contact2d c in new List<Contact2d>(_contacts.Values)) {
				if (c._pass != _pass) EndContact(c);
			}
			if (_pOnEndCollisionDetection != null) _pOnEndCollisionDetection(dt);
		}

		bool IsPairable(Collider2d a, Collider2d b)
		{
			return a.IsValid && b.IsValid && a.Owner != b.Owner && a.IsEnabled && b.IsEnabled
				&& !(a.IsStatic && b.IsStatic) && !(a.IsSmall && b.IsSmall)
				&& (a.IsStatic || b.IsStatic ? IsStaticCollisionEnabled : a.IsSmall || b.IsSmall ? IsSmallDynamicCollisionEnabled : IsLargeDynamicCollisionEnabled);
		}

		void EndContact(Contact2d c)
		{
			if (!_contacts.Remove((c._a, c._b))) return;
			c._a._contacts.Remove(c);
			c._b._contacts.Remove(c);
			c._a.Owner.OnEndContact(c._b);
			c._b.Owner.OnEndContact(c._a);
		}
	}
}
