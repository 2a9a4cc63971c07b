// Stand-in for the Unity engine's physics (UnityEngine): rigidbodies with gravity and constraints, and a dynamic
// sphere against boxes and triggers, which is all the scene needs. Boxes are never pushed; spheres are.
using System;
using System.Collections.Generic;

namespace UnityEngine
{
	[Flags]
	public enum RigidbodyConstraints
	{
		None = 0,
		FreezePositionX = 2,
		FreezePositionY = 4,
		FreezePositionZ = 8,
		FreezeRotationX = 16,
		FreezeRotationY = 32,
		FreezeRotationZ = 64,
		FreezePosition = 14,
		FreezeRotation = 112,
		FreezeAll = 126
	}

	public enum RigidbodyInterpolation { None, Interpolate, Extrapolate }

	public enum ForceMode { Force, Acceleration, Impulse, VelocityChange }

	public class Rigidbody : Component
	{
		public Vector3 velocity;
		public float mass = 1f;
		public bool useGravity = true, isKinematic;
		public RigidbodyConstraints constraints;
		public RigidbodyInterpolation interpolation;

		public void AddForce(Vector3 force, ForceMode mode)
		{
			// The velocity changes at once here. Unity applies the force at the next physics step.
			if (mode == ForceMode.Force || mode == ForceMode.Impulse)
				force = force / mass;
			if (mode == ForceMode.Force || mode == ForceMode.Acceleration)
				force = force * Time.fixedDeltaTime;
			velocity += force;
		}

		internal Vector3 Free(Vector3 v)
		{
			if ((constraints & RigidbodyConstraints.FreezePositionX) != 0) v.x = 0f;
			if ((constraints & RigidbodyConstraints.FreezePositionY) != 0) v.y = 0f;
			if ((constraints & RigidbodyConstraints.FreezePositionZ) != 0) v.z = 0f;
			return v;
		}
	}

	public class Collider : Component
	{
		public bool enabled = true, isTrigger;

		public Rigidbody attachedRigidbody
		{
			get
			{
				for (Transform t = transform; t != null; t = t.parent)
					if (t.GetComponent<Rigidbody>() != null)
						return t.GetComponent<Rigidbody>();
				return null;
			}
		}
	}

	public class BoxCollider : Collider
	{
		public Vector3 center, size = Vector3.one;
	}

	public class SphereCollider : Collider
	{
		public Vector3 center;
		public float radius = 0.5f;
	}

	public struct ContactPoint
	{
		public Vector3 point, normal;
		public Collider thisCollider, otherCollider;
	}

	public class Collision
	{
		public GameObject gameObject;
		public Transform transform;
		public Collider collider;
		public Rigidbody rigidbody;
		public ContactPoint[] contacts;
		public Vector3 relativeVelocity;
	}

	public static class Physics
	{
		public static Vector3 gravity = new Vector3(0f, -9.81f, 0f);
		static HashSet<Tuple<Collider, Collider>> touching = new HashSet<Tuple<Collider, Collider>>();
		static HashSet<Tuple<Collider, Collider>> inside = new HashSet<Tuple<Collider, Collider>>();

		static bool Live(Component c)
		{
			Collider col = c as Collider;
			return !c.destroyed && !c.gameObject.prefab && c.gameObject.activeInHierarchy && (col == null || col.enabled);
		}

		internal static void Step(float dt)
		{
			List<Component> bodies = Host.all.FindAll(delegate(Component c) { return c is Rigidbody && Live(c); });
			foreach (Rigidbody b in bodies)
			{
				if (b.isKinematic)
					continue;
				if (b.useGravity)
					b.velocity += gravity * dt;
				// Rotation constraints are ignored, and bodies never turn, unlike Unity, which
				// rotates dynamic bodies on contact.
				b.velocity = b.Free(b.velocity);
				b.transform.position += b.velocity * dt;
			}

			List<Component> colliders = Host.all.FindAll(delegate(Component c) { return c is Collider && Live(c); });
			HashSet<Tuple<Collider, Collider>> nowTouching = new HashSet<Tuple<Collider, Collider>>();
			HashSet<Tuple<Collider, Collider>> nowInside = new HashSet<Tuple<Collider, Collider>>();
			foreach (Component c in colliders)
			{
				SphereCollider s = c as SphereCollider;
				Rigidbody body = s == null ? null : s.attachedRigidbody;
				if (s == null || s.isTrigger || body == null || body.isKinematic)
					continue;
				foreach (Collider other in colliders)
				{
					if (other.gameObject == s.gameObject)
						continue;
					Tuple<Collider, Collider> pair = Tuple.Create<Collider, Collider>(s, other);
					Vector3 point, normal;
					float depth = Depth(s, other, out point, out normal);
					if (depth < -0.001f)
						continue;
					// Triggers only get OnTriggerEnter here. Unity also sends OnTriggerStay and
					// OnTriggerExit.
					if (other.isTrigger)
					{
						nowInside.Add(pair);
						if (!inside.Contains(pair))
						{
							s.gameObject.SendMessage("OnTriggerEnter", other);
							other.gameObject.SendMessage("OnTriggerEnter", s);
						}
						continue;
					}
					// Only spheres collide with boxes in this stub. Two solid spheres pass through
					// each other, unlike in Unity.
					if (!(other is BoxCollider))
						continue;
					Rigidbody ob = other.attachedRigidbody;
					Vector3 relative = (ob == null ? Vector3.zero : ob.velocity) - body.velocity;
					if (depth > 0f)
						body.transform.position += normal * depth;
					float into = Vector3.Dot(relative, normal);
					if (into > 0f)
						body.velocity += normal * into;
					nowTouching.Add(pair);
					string message = touching.Contains(pair) ? "OnCollisionStay" : "OnCollisionEnter";
					s.gameObject.SendMessage(message, Make(other, s, point, normal, relative));
					other.gameObject.SendMessage(message, Make(s, other, point, -normal, -relative));
				}
			}
			foreach (Tuple<Collider, Collider> pair in touching)
			{
				if (nowTouching.Contains(pair))
					continue;
				if (pair.Item1)
					pair.Item1.gameObject.SendMessage("OnCollisionExit", Make(pair.Item2, pair.Item1, Vector3.zero, Vector3.up, Vector3.zero));
				if (pair.Item2)
					pair.Item2.gameObject.SendMessage("OnCollisionExit", Make(pair.Item1, pair.Item2, Vector3.zero, Vector3.up, Vector3.zero));
			}
			touching = nowTouching;
			inside = nowInside;
		}

		static Collision Make(Collider other, Collider self, Vector3 point, Vector3 normal, Vector3 relative)
		{
			Collision c = new Collision();
			c.collider = other;
			if (other)
			{
				c.gameObject = other.gameObject;
				c.transform = other.transform;
				c.rigidbody = other.attachedRigidbody;
			}
			ContactPoint p = new ContactPoint();
			p.point = point;
			p.normal = normal;
			p.thisCollider = self;
			p.otherCollider = other;
			c.contacts = new ContactPoint[] { p };
			c.relativeVelocity = relative;
			return c;
		}

		/// <summary>How deep the sphere is in the other collider (negative: the gap), with the contact point and the
		/// normal that points from the other collider to the sphere.</summary>
		static float Depth(SphereCollider s, Collider other, out Vector3 point, out Vector3 normal)
		{
			Vector3 centre = s.transform.TransformPoint(s.center);
			Vector3 scale = s.transform.lossyScale;
			float radius = s.radius * Mathf.Max(Mathf.Abs(scale.x), Mathf.Max(Mathf.Abs(scale.y), Mathf.Abs(scale.z)));
			SphereCollider sphere = other as SphereCollider;
			if (sphere != null)
			{
				Vector3 c = sphere.transform.TransformPoint(sphere.center);
				Vector3 os = sphere.transform.lossyScale;
				normal = (centre - c).normalized;
				point = c + normal * sphere.radius * Mathf.Abs(os.x);
				return radius + sphere.radius * Mathf.Abs(os.x) - (centre - c).magnitude;
			}
			BoxCollider box = (BoxCollider)other;
			Quaternion rotation = box.transform.rotation;
			Vector3 boxCentre = box.transform.TransformPoint(box.center);
			Vector3 half = Vector3.Scale(box.size * 0.5f, box.transform.lossyScale);
			half = new Vector3(Mathf.Abs(half.x), Mathf.Abs(half.y), Mathf.Abs(half.z));
			Vector3 p = Quaternion.Inverse(rotation) * (centre - boxCentre);
			Vector3 q = new Vector3(Mathf.Clamp(p.x, -half.x, half.x), Mathf.Clamp(p.y, -half.y, half.y), Mathf.Clamp(p.z, -half.z, half.z));
			Vector3 local;
			float depth;
			if ((p - q).magnitude > 1e-5f)
			{
				local = (p - q).normalized;
				depth = radius - (p - q).magnitude;
			}
			else
			{
				// The centre is inside: out through the nearest face.
				float dx = half.x - Mathf.Abs(p.x), dy = half.y - Mathf.Abs(p.y), dz = half.z - Mathf.Abs(p.z);
				if (dy <= dx && dy <= dz)
				{
					local = new Vector3(0f, Mathf.Sign(p.y), 0f);
					depth = radius + dy;
				}
				else if (dx <= dz)
				{
					local = new Vector3(Mathf.Sign(p.x), 0f, 0f);
					depth = radius + dx;
				}
				else
				{
					local = new Vector3(0f, 0f, Mathf.Sign(p.z));
					depth = radius + dz;
				}
			}
			normal = rotation * local;
			point = boxCentre + rotation * q;
			return depth;
		}
	}
}
