// Stand-in for the studio framework: MirevexPhysics' bodies and helpers (RigidBody1d/2d/3d, RollingParticle, PhysicsHelper, Gjk2dSolver).
using System;
using System.Collections.Generic;
using LitJson;
using UnityEngine;

namespace MirevexPhysics
{
	static class MassUtil
	{
		/// <summary>Zero for an immovable body (infinite, float.MaxValue or non-positive mass).</summary>
		public static float Inverse(float m) { return (m <= 0f || m >= float.MaxValue || float.IsInfinity(m)) ? 0f : 1f / m; }
	}

	/// <summary>Impulse formulas for two bodies along one axis.</summary>
	public static class PhysicsHelper
	{
		/// <summary>Impulse on A (along the axis) that leaves relative speed -restitution times the approach speed.</summary>
		public static float ComputeCollisionImpulse(float massA, float massB, float velA, float velB, float restitution)
		{
			float w = MassUtil.Inverse(massA) + MassUtil.Inverse(massB);
			return w > 0f ? -(1f + restitution) * (velA - velB) / w : 0f;
		}

		/// <summary>Impulse on A (along the axis) that brings the relative speed velA - velB to wantSpeed.</summary>
		public static float ComputeRequiredImpulse(float massA, float massB, float velA, float velB, float wantSpeed)
		{
			float w = MassUtil.Inverse(massA) + MassUtil.Inverse(massB);
			return w > 0f ? (wantSpeed - (velA - velB)) / w : 0f;
		}

		/// <summary>Overlap of two boxes on their axis of least overlap; the normal points from b towards a.</summary>
		public static bool DoBoundsCollisionTest(Bounds a, Bounds b, out Vector3 normal, out float overlap)
		{
			normal = Vector3.zero;
			overlap = float.MaxValue;
			Vector3 d = a.center - b.center;
			for (int i = 0; i < 3; ++i) {
				float o = a.extents[i] + b.extents[i] - Math.Abs(d[i]);
				if (o < overlap) {
					overlap = o;
					normal = Vector3.zero;
					normal[i] = d[i] < 0f ? -1f : 1f;
				}
			}
			if (overlap >= 0f) return true;
			overlap = 0f;
			return false;
		}
	}

	/// <summary>A mass moving on one axis.</summary>
	public class RigidBody1d
	{
		public static readonly RigidBody1d _staticWorldBody = new RigidBody1d { _pMass = float.PositiveInfinity };

		public float _pMass { get; set; } = 1f;
		/// <summary>Velocity decay rate per second.</summary>
		public float _pLambda { get; set; }
		public float _pVelocity { get; set; }
		public float _pPosition { get; set; }

		public void ApplyAccel(float accel, float dt) { if (MassUtil.Inverse(_pMass) > 0f) _pVelocity += accel * dt; }

		public void Update(float dt)
		{
			_pVelocity *= Mathf.Exp(-_pLambda * dt);
			_pPosition += _pVelocity * dt;
		}

		/// <summary>Pushes the bodies apart by penetration along normal (a goes +normal) and removes approach speed.</summary>
		public static void DoCollisionResponse(RigidBody1d a, RigidBody1d b, float normal, float penetration, float bounce)
		{
			float wa = MassUtil.Inverse(a._pMass), wb = MassUtil.Inverse(b._pMass), w = wa + wb;
			if (w <= 0f) return;
			if (penetration > 0f) {
				a._pPosition += normal * penetration * wa / w;
				b._pPosition -= normal * penetration * wb / w;
			}
			float vn = (a._pVelocity - b._pVelocity) * normal;
			if (vn >= 0f) return;
			float j = -(1f + bounce) * vn / w;
			a._pVelocity += j * wa * normal;
			b._pVelocity -= j * wb * normal;
		}
	}

	/// <summary>A point mass moving in a plane.</summary>
	public class RigidBody2d
	{
		float _mass = 1f;

		public float _pLinearLambda { get; set; }
		public Vector2 _pVelocity { get; set; }
		public Vector2 _pPosition { get; set; }
		public float _pAngularVelocity { get; set; }

		public void SetPointMass(float mass) { _mass = mass; }

		public void ApplyForce(Vector2 force, float dt) { _pVelocity += force * (MassUtil.Inverse(_mass) * dt); }

		public void Update(float dt)
		{
			_pVelocity *= Mathf.Exp(-_pLinearLambda * dt);
			_pPosition += _pVelocity * dt;
		}
	}

	/// <summary>A rigid body with a diagonal inertia (body space), linear and angular damping, and impulse contacts.</summary>
	public class RigidBody3d
	{
		float _invMass = 1f;
		Vector3 _invInertia = Vector3.one;
		float _mass = 1f;

		public Vector3 Position { get; set; }
		public Quaternion Rotation { get; set; } = Quaternion.identity;
		public Vector3 Velocity { get; set; }
		/// <summary>Radians per second, world space.</summary>
		public Vector3 AngularVelocity { get; set; }
		public float Mass { get { return _mass; } }
		public float LinearLambda { get; set; }
		public float AngularLambda { get; set; }

		public void SetSphereMass(float mass, float radius) { float i = 0.4f * mass * radius * radius; SetMass(mass, new Vector3(i, i, i)); }

		public void SetBoxMass(float mass, float x, float y, float z)
		{
			SetMass(mass, new Vector3(mass * (y * y + z * z) / 12f, mass * (x * x + z * z) / 12f, mass * (x * x + y * y) / 12f));
		}

		public void SetCylinderMass(float mass, float radius, float height)
		{
			float side = mass * (3f * radius * radius + height * height) / 12f;
			SetMass(mass, new Vector3(side, 0.5f * mass * radius * radius, side));
		}

		void SetMass(float mass, Vector3 inertia)
		{
			_mass = mass;
			_invMass = MassUtil.Inverse(mass);
			_invInertia = _invMass == 0f ? Vector3.zero : new Vector3(MassUtil.Inverse(inertia.x), MassUtil.Inverse(inertia.y), MassUtil.Inverse(inertia.z));
		}

		public void ApplyAccel(Vector3 accel, float dt) { if (_invMass > 0f) Velocity += accel * dt; }
		public void ApplyForce(Vector3 force, float dt) { Velocity += force * (_invMass * dt); }
		public void ApplyForceAtPosition(Vector3 force, Vector3 position, float dt) { ApplyImpulseAt(force * dt, position - Position); }
		public void ApplyImpulse(Vector3 impulse) { Velocity += impulse * _invMass; }

		public void Update(float dt)
		{
			Velocity *= Mathf.Exp(-LinearLambda * dt);
			AngularVelocity *= Mathf.Exp(-AngularLambda * dt);
			Position += Velocity * dt;
			float w = AngularVelocity.magnitude;
			if (w > 1e-7f) Rotation = Quaternion.Normalize(Quaternion.AngleAxis(w * dt * Mathf.Rad2Deg, AngularVelocity / w) * Rotation);
		}

		Vector3 InvInertiaWorld(Vector3 v) { return Rotation * Vector3.Scale(Quaternion.Inverse(Rotation) * v, _invInertia); }
		Vector3 PointVelocity(Vector3 r) { return Velocity + Vector3.Cross(AngularVelocity, r); }
		void ApplyImpulseAt(Vector3 impulse, Vector3 r) { Velocity += impulse * _invMass; AngularVelocity += InvInertiaWorld(Vector3.Cross(r, impulse)); }
		float EffectiveInvMass(Vector3 r, Vector3 n) { return _invMass + Vector3.Dot(n, Vector3.Cross(InvInertiaWorld(Vector3.Cross(r, n)), r)); }

		/// <summary>One contact at position; normal points from b towards a.</summary>
		public static void DoCollisionResponse(RigidBody3d a, RigidBody3d b, Vector3 normal, Vector3 position, float penetration, float bounce, float friction)
		{
			Separate(a, b, normal, penetration);
			ContactImpulse(a, b, normal, position, bounce, friction);
		}

		/// <summary>Several contact points sharing one normal and penetration.</summary>
		public static void DoCollisionResponse2(RigidBody3d a, RigidBody3d b, Vector3 normal, Vector3[] points, int count, float penetration, float bounce, float friction)
		{
			Separate(a, b, normal, penetration);
			for (int i = 0; i < count; ++i) ContactImpulse(a, b, normal, points[i], bounce, friction);
		}

		static void Separate(RigidBody3d a, RigidBody3d b, Vector3 n, float penetration)
		{
			float w = a._invMass + b._invMass;
			if (penetration <= 0f || w <= 0f) return;
			a.Position += n * (penetration * a._invMass / w);
			b.Position -= n * (penetration * b._invMass / w);
		}

		static void ContactImpulse(RigidBody3d a, RigidBody3d b, Vector3 n, Vector3 p, float bounce, float friction)
		{
			Vector3 ra = p - a.Position, rb = p - b.Position;
			float vn = Vector3.Dot(a.PointVelocity(ra) - b.PointVelocity(rb), n);
			float k = a.EffectiveInvMass(ra, n) + b.EffectiveInvMass(rb, n);
			if (vn >= 0f || k <= 0f) return;
			float jn = -(1f + bounce) * vn / k;
			a.ApplyImpulseAt(jn * n, ra);
			b.ApplyImpulseAt(-jn * n, rb);
			Vector3 rel = a.PointVelocity(ra) - b.PointVelocity(rb);
			Vector3 vt = rel - Vector3.Dot(rel, n) * n;
			float st = vt.magnitude;
			if (st < 1e-6f) return;
			Vector3 t = vt / st;
			float kt = a.EffectiveInvMass(ra, t) + b.EffectiveInvMass(rb, t);
			float jt = Math.Min(st / kt, friction * jn);
			a.ApplyImpulseAt(-jt * t, ra);
			b.ApplyImpulseAt(jt * t, rb);
		}
	}

	/// <summary>
	/// A point mass that rolls on a ground plane along its forward axis: sideways speed is held by static
	/// friction or worn down by dynamic friction (slipping). Walls are planes added per step.
	/// </summary>
	public class RollingParticle
	{
		/// <summary>How walls answer a particle: restitution of the approach speed and Coulomb friction along the wall.</summary>
		[Serializable]
		public class WallCollisionParams
		{
			public float _bounce = 0.2f;
			public float _friction = 0.5f;

			public void Copy(WallCollisionParams src) { _bounce = src._bounce; _friction = src._friction; }

			/// <summary>Config keys: bounce, friction. An unknown key or a non-number is warned about and dropped.</summary>
			public void SetConfigValue(ConfigData.IPath path, JsonData value)
			{
				bool isNumber = value != null && (value.IsDouble || value.IsInt || value.IsLong);
				float f = !isNumber ? 0f : value.IsDouble ? (float)(double)value : value.IsInt ? (int)value : (long)value;
				if (isNumber && path._pFullPath == "bounce") _bounce = f;
				else if (isNumber && path._pFullPath == "friction") _friction = f;
				else Debug.LogWarning("[WallCollisionParams] Unexpected config data: " + path._pFullPath);
			}

			public JsonData GetConfigValue(ConfigData.IPath path)
			{
				switch (path._pFullPath) {
				case "bounce": return new JsonData((double)_bounce);
				case "friction": return new JsonData((double)_friction);
				}
				Debug.LogWarning("[WallCollisionParams] Unexpected config data: " + path._pFullPath);
				return null;
			}
		}

		struct Wall { public Vector3 Normal; public float Depth; }

		readonly List<Wall> _walls = new List<Wall>();
		Vector3 _groundNormal = Vector3.up;
		bool _isOnGround;

		public bool IsAirAllowed { get; set; }
		public float OnGroundTolerance { get; set; }
		public Vector3 Position { get; set; }
		public Vector3 Velocity { get; set; }
		public Vector3 Gravity { get; set; }
		public Vector3 TransformUp { get; set; } = Vector3.up;
		public Vector3 TransformForward { get; set; } = Vector3.forward;
		public float Mass { get; set; } = 1f;
		public float _staticFriction = 1f;
		public float _dynamicFriction = 0.75f;
		/// <summary>Sum of the wall impulses of the last DoWallCollision.</summary>
		public Vector3 wallImpulse;
		/// <summary>On the ground with no sliding and (almost) no speed.</summary>
		public bool IsLocked { get; private set; }
		/// <summary>Sideways speed beat static friction on the last DoFriction.</summary>
		public bool IsSlipping { get; private set; }

		public Quaternion Rotation
		{
			get { return TransformForward.sqrMagnitude > 1e-12f ? Quaternion.LookRotation(TransformForward, TransformUp) : Quaternion.identity; }
			set { TransformUp = value * Vector3.up; TransformForward = value * Vector3.forward; }
		}

		/// <summary>Velocity along the last ground plane.</summary>
		public Vector3 GroundVelocity { get { return Velocity - Vector3.Dot(Velocity, _groundNormal) * _groundNormal; } }

		public void ApplyForce(Vector3 force, float dt) { Velocity += force * (dt / Mass); }
		public void ApplyImpulse(Vector3 impulse, bool isUseMass) { Velocity += isUseMass ? impulse / Mass : impulse; }

		/// <summary>Adds gravity, then keeps the particle on or above the plane (snapped to it when air is not allowed).</summary>
		public void DoGroundCollision(Plane ground, float dt)
		{
			Velocity += Gravity * dt;
			_groundNormal = ground.normal;
			float h = ground.GetDistanceToPoint(Position);
			_isOnGround = h <= OnGroundTolerance || !IsAirAllowed;
			if (h < 0f || !IsAirAllowed) Position -= h * _groundNormal;
			float vn = Vector3.Dot(Velocity, _groundNormal);
			if (_isOnGround && vn < 0f) Velocity -= vn * _groundNormal;
		}

		public void DoFriction(float dt)
		{
			IsSlipping = false;
			if (_isOnGround) {
				float g = Math.Abs(Vector3.Dot(Gravity, _groundNormal));
				Vector3 side = Vector3.Cross(_groundNormal, TransformForward).normalized;
				float vs = Vector3.Dot(Velocity, side);
				if (Math.Abs(vs) <= _staticFriction * g * dt) {
					Velocity -= vs * side;
				} else {
					Velocity -= Math.Sign(vs) * _dynamicFriction * g * dt * side;
					IsSlipping = true;
				}
			}
			IsLocked = _isOnGround && !IsSlipping && GroundVelocity.sqrMagnitude < 1e-6f;
		}

		public void ResetWalls() { _walls.Clear(); }

		/// <summary>A wall through point facing along normal (towards the particle); depth is how far to push out.</summary>
		public void AddWall(Vector3 point, Vector3 normal, float depth) { _walls.Add(new Wall { Normal = normal.normalized, Depth = depth }); }

		public void DoWallCollision(WallCollisionParams param, float dt)
		{
			wallImpulse = Vector3.zero;
			float bounce = param != null ? param._bounce : 0f, friction = param != null ? param._friction : 0f;
			foreach (Wall w in _walls) {
				if (w.Depth > 0f) Position += w.Depth * w.Normal;
				float vn = Vector3.Dot(Velocity, w.Normal);
				if (vn >= 0f) continue;
				float jn = -(1f + bounce) * vn;
				Vector3 vt = Velocity - vn * w.Normal;
				float st = vt.magnitude;
				Velocity += jn * w.Normal;
				if (st > 1e-6f) Velocity -= (Math.Min(st, friction * jn) / st) * vt;
				wallImpulse += (jn * Mass) * w.Normal;
			}
		}

		public void IntegratePosition(float dt) { Position += Velocity * dt; }
	}

	/// <summary>Closest points between the convex hulls of two point sets (the same point twice when they overlap).</summary>
	public class Gjk2dSolver
	{
		readonly List<Vector2> _a = new List<Vector2>(), _b = new List<Vector2>();

		public Vector2 ResultPointA { get; private set; }
		public Vector2 ResultPointB { get; private set; }

		public void Reset() { _a.Clear(); _b.Clear(); ResultPointA = ResultPointB = Vector2.zero; }
		public void AddVertexA(Vector2 p) { _a.Add(p); }
		public void AddVertexB(Vector2 p) { _b.Add(p); }

		public void Solve()
		{
			if (_a.Count == 0 || _b.Count == 0) return;
			Vector2[] ha = Hull(_a), hb = Hull(_b);
			Vector2 n, p; float depth;
			if (Collision2d.TestConvex(ha, 0f, hb, 0f, out n, out depth, out p) && depth > 0f) { ResultPointA = ResultPointB = p; return; }
			Vector2 pa, pb;
			Collision2d.ClosestPoints(ha, hb, out pa, out pb);
			ResultPointA = pa; ResultPointB = pb;
		}

		/// <summary>Monotone-chain convex hull (counter-clockwise).</summary>
		static Vector2[] Hull(List<Vector2> pts)
		{
			List<Vector2> p = new List<Vector2>(pts);
			p.Sort((u, v) => u.x != v.x ? u.x.CompareTo(v.x) : u.y.CompareTo(v.y));
			if (p.Count < 3) return p.ToArray();
			Vector2[] h = new Vector2[2 * p.Count];
			int k = 0;
			for (int i = 0; i < p.Count; ++i) {
				while (k >= 2 && Cross(h[k - 2], h[k - 1], p[i]) <= 0f) --k;
				h[k++] = p[i];
			}
			for (int i = p.Count - 2, t = k + 1; i >= 0; --i) {
				while (k >= t && Cross(h[k - 2], h[k - 1], p[i]) <= 0f) --k;
				h[k++] = p[i];
			}
			Vector2[] r = new Vector2[k - 1];
			Array.Copy(h, r, k - 1);
			return r;
		}

		static float Cross(Vector2 o, Vector2 a, Vector2 b) { return (a.x - o.x) * (b.y - o.y) - (a.y - o.y) * (b.x - o.x); }
	}
}
