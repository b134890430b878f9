// Stands in for Unity's physics: ray tests against the colliders that exist, a ground plane at y = 0, bodies, triggers and collisions.
using System;
using System.Collections.Generic;
using System.Linq;

namespace UnityEngine
{
	public enum ForceMode { Force }

	public struct RaycastHit
	{
		public Vector3 point, normal;
		public float distance;
		internal Collider collider;
		public Rigidbody rigidbody => collider != null ? collider.attachedRigidbody : null;
		public Transform transform => rigidbody != null ? rigidbody.transform : collider != null ? collider.transform : null;
	}

	/// <summary>
	/// OnCollisionEnter receivers get an empty Collision here, with none of the contact, velocity
	/// or other-body data that Unity's Collision carries.
	/// </summary>
	public class Collision { }

	public abstract class Collider : Component
	{
		public bool enabled = true;
		public bool isTrigger;
		internal Rigidbody attachedRigidbody
		{
			get
			{
				for (Transform t = transform; t != null; t = t.parent)
					foreach (Component c in t.gameObject.components) if (c is Rigidbody r && !r.destroyed) return r;
				return null;
			}
		}
		internal bool Live => !destroyed && enabled && gameObject.activeInHierarchy;
		// origin 에서 dir(단위벡터) 방향으로 max 안의 첫 교점; origin 이 안에 있으면 없음
		internal virtual bool Ray(Vector3 origin, Vector3 dir, float max, out float dist, out Vector3 normal) { dist = 0; normal = Vector3.zero; return false; }
		internal virtual bool Bounds(out Vector3 min, out Vector3 max) { min = max = Vector3.zero; return false; }
	}

	public class BoxCollider : Collider
	{
		public Vector3 center = Vector3.zero;
		public Vector3 size = Vector3.one;

		internal override bool Ray(Vector3 origin, Vector3 dir, float max, out float dist, out Vector3 normal)
		{
			dist = 0; normal = Vector3.zero;
			Vector3 a = transform.InverseTransformPoint(origin) - center, b = transform.InverseTransformPoint(origin + dir * max) - center;
			Vector3 h = size / 2, d = b - a;
			float t0 = 0, t1 = 1; int axis = -1;
			for (int i = 0; i < 3; i++)
			{
				float o = i == 0 ? a.x : i == 1 ? a.y : a.z, v = i == 0 ? d.x : i == 1 ? d.y : d.z, e = i == 0 ? h.x : i == 1 ? h.y : h.z;
				if (Math.Abs(v) < 1e-9f) { if (o < -e || o > e) return false; continue; }
				float n = (-e - o) / v, f = (e - o) / v;
				if (n > f) (n, f) = (f, n);
				if (n > t0) { t0 = n; axis = i; }
				t1 = Math.Min(t1, f);
				if (t0 > t1) return false;
			}
			if (axis < 0) return false;	// origin 이 상자 안
			Vector3 ln = Vector3.zero, s = transform.lossyScale;
			float sign = -Math.Sign(axis == 0 ? d.x : axis == 1 ? d.y : d.z);
			if (axis == 0) ln.x = sign / s.x; else if (axis == 1) ln.y = sign / s.y; else ln.z = sign / s.z;
			normal = (transform.rotation * ln).normalized;
			dist = t0 * max;
			return true;
		}
		internal override bool Bounds(out Vector3 min, out Vector3 max)
		{
			min = new Vector3(float.MaxValue, float.MaxValue, float.MaxValue); max = -min;
			for (int i = 0; i < 8; i++)
			{
				Vector3 p = transform.TransformPoint(center + Vector3.Scale(size / 2, new Vector3((i & 1) * 2 - 1, (i & 2) - 1, (i & 4) / 2 - 1)));
				min = new Vector3(Math.Min(min.x, p.x), Math.Min(min.y, p.y), Math.Min(min.z, p.z));
				max = new Vector3(Math.Max(max.x, p.x), Math.Max(max.y, p.y), Math.Max(max.z, p.z));
			}
			return true;
		}
	}

	// 발바닥이 transform 위치, 바닥면은 y = 0
	public class CharacterController : Collider
	{
		public bool isGrounded { get; private set; }
		public Vector3 velocity { get; private set; }

		/// <summary>
		/// Only the ground plane at y = 0 stops the motion here, whereas Unity's
		/// CharacterController.Move also collides and slides against colliders in the scene.
		/// </summary>
		public void Move(Vector3 motion)
		{
			Vector3 from = transform.position, to = from + motion;
			isGrounded = to.y <= 0;
			if (isGrounded) to.y = 0;
			transform.position = to;
			velocity = Time.deltaTime > 0 ? (to - from) / Time.deltaTime : Vector3.zero;
		}
	}

	public class Rigidbody : Component
	{
		internal Vector3 velocity;
		internal float mass = 1;
		public bool useGravity = true;
		public bool isKinematic;
		public bool freezeRotation;
		Vector3 force;

		public void AddForce(Vector3 f, ForceMode mode) => force += f;
		/// <summary>
		/// The position is ignored, so the force only adds to the push, while Unity also applies
		/// the torque that a force at that point causes.
		/// </summary>
		public void AddForceAtPosition(Vector3 f, Vector3 position) => force += f;
		/// <summary>
		/// The torque is dropped here, whereas Unity's AddTorque changes the body's angular
		/// velocity.
		/// </summary>
		public void AddTorque(Vector3 torque) { }

		// 닿아 있는 (몸, 내 콜라이더, 상대 콜라이더); 새로 닿을 때만 Enter 를 보낸다
		static readonly HashSet<(Rigidbody, Collider, Collider)> touching = new HashSet<(Rigidbody, Collider, Collider)>();

		internal override void HostFixed()
		{
			float dt = Time.fixedDeltaTime;
			var now = new HashSet<(Rigidbody, Collider, Collider)>();
			if (!isKinematic)
			{
				velocity += force / mass * dt;
				if (useGravity) velocity += new Vector3(0, -9.81f, 0) * dt;
				Vector3 from = transform.position, step = velocity * dt, to = from + step;
				float len = step.magnitude;
				// 0.02 더 내다봐서 얹혀 있는 동안도 닿은 것으로 본다
				if (len > 0 && Physics.Cast(from, step / len, len + 0.02f, true, c => !c.isTrigger && !Physics.Under(c.transform, transform), out RaycastHit hit))
				{
					to = hit.point - step / len * 0.01f;
					velocity = Vector3.zero;
					now.Add((this, null, hit.collider));
				}
				if (to.y <= 0) { to.y = 0; velocity = Vector3.zero; now.Add((this, null, null)); }
				transform.position = to;
			}
			force = Vector3.zero;
			var mine = gameObject.GetComponentsInChildren<Collider>().Where(c => c.Live && c.attachedRigidbody == this).ToList();
			foreach (Collider other in Physics.Colliders())
				if (!Physics.Under(other.transform, transform) && other.Bounds(out Vector3 omin, out Vector3 omax))
					foreach (Collider c in mine)
						if ((c.isTrigger || other.isTrigger) && c.Bounds(out Vector3 min, out Vector3 max)
							&& min.x <= omax.x && omin.x <= max.x && min.y <= omax.y && omin.y <= max.y && min.z <= omax.z && omin.z <= max.z)
							now.Add((this, c, other));
			touching.RemoveWhere(p => p.Item1 == this && !now.Contains(p) || p.Item1.destroyed);
			foreach (var p in now)
			{
				if (!touching.Add(p)) continue;
				if (p.Item2 != null)
				{
					p.Item2.gameObject.SendMessage("OnTriggerEnter", p.Item3, SendMessageOptions.DontRequireReceiver);
					p.Item3.gameObject.SendMessage("OnTriggerEnter", p.Item2, SendMessageOptions.DontRequireReceiver);
				}
				else
				{
					gameObject.SendMessage("OnCollisionEnter", new Collision(), SendMessageOptions.DontRequireReceiver);
					p.Item3?.gameObject.SendMessage("OnCollisionEnter", new Collision(), SendMessageOptions.DontRequireReceiver);
				}
			}
		}
	}

	public static class Physics
	{
		internal static bool Under(Transform t, Transform root) { for (; t != null; t = t.parent) if (t == root) return true; return false; }
		internal static IEnumerable<Collider> Colliders() =>
			Engine.Scene().Where(g => g.activeInHierarchy).SelectMany(g => g.components.OfType<Collider>()).Where(c => c.Live).ToList();

		internal static bool Cast(Vector3 origin, Vector3 dir, float max, bool allLayers, Func<Collider, bool> which, out RaycastHit hit)
		{
			hit = new RaycastHit();
			if (float.IsInfinity(max)) max = 100000;
			float best = float.MaxValue;
			foreach (Collider c in Colliders())
				if ((allLayers || c.gameObject.layer != 2) && which(c) && c.Ray(origin, dir, max, out float d, out Vector3 n) && d < best)
				{
					best = d;
					hit = new RaycastHit { collider = c, distance = d, normal = n, point = origin + dir * d };
				}
			return hit.collider != null;
		}

		// 2 번 레이어(Ignore Raycast)는 맞지 않는다
		public static bool Raycast(Vector3 origin, Vector3 direction, out RaycastHit hitInfo, float distance) =>
			Cast(origin, direction.normalized, distance, false, c => true, out hitInfo);
	}
}
