// Stand-in for the Unity engine's physics (UnityEngine). Physics is not simulated: a Rigidbody
// keeps its velocities, forces change them by ForceMode and mass, and each fixed step moves the
// body by its velocity. A WheelCollider's ground contact is what the host gives it. Rays are
// tested against collider bounds boxes.
using System.Collections.Generic;

namespace UnityEngine {

	public enum ForceMode { Force, Acceleration, Impulse, VelocityChange }

	public enum RigidbodyConstraints { None = 0, FreezeRotation = 112, FreezeAll = 126 }

	public enum PhysicMaterialCombine { Average, Minimum, Multiply, Maximum }

	public class Rigidbody : Component {
		public Vector3 velocity;
		public Vector3 angularVelocity;
		public Vector3 centerOfMass;
		public float mass = 1;
		public float angularDrag = 0.05f;
		public RigidbodyConstraints constraints;

		Vector3 Change (Vector3 f, ForceMode mode) {
			switch (mode) {
				case ForceMode.Force: return f / mass * Time.fixedDeltaTime;
				case ForceMode.Acceleration: return f * Time.fixedDeltaTime;
				case ForceMode.Impulse: return f / mass;
				default: return f;
			}
		}

		public void AddForce (Vector3 force, ForceMode mode = ForceMode.Force) { velocity += Change(force, mode); }
		public void AddRelativeForce (Vector3 force, ForceMode mode = ForceMode.Force) { AddForce(transform.TransformDirection(force), mode); }
		/// <summary>
		/// Torque goes through the same Change as force, so Force and Impulse divide it by mass
		/// here, whereas Unity divides torque by the body's inertia tensor.
		/// </summary>
		public void AddTorque (Vector3 torque, ForceMode mode = ForceMode.Force) { angularVelocity += Change(torque, mode); }
		public void AddRelativeTorque (Vector3 torque, ForceMode mode = ForceMode.Force) { AddTorque(transform.TransformDirection(torque), mode); }
		public void AddForceAtPosition (Vector3 force, Vector3 position, ForceMode mode = ForceMode.Force) {
			AddForce(force, mode);
			AddTorque(Vector3.Cross(position - transform.TransformPoint(centerOfMass), force), mode);
		}

		public Vector3 GetPointVelocity (Vector3 worldPoint) {
			return velocity + Vector3.Cross(angularVelocity, worldPoint - transform.TransformPoint(centerOfMass));
		}
		public Vector3 GetRelativePointVelocity (Vector3 relativePoint) { return GetPointVelocity(transform.TransformPoint(relativePoint)); }

		public void MovePosition (Vector3 position) { transform.position = position; }
		public void MoveRotation (Quaternion rot) { transform.rotation = rot; }
	}

	public class PhysicMaterial : Object {
		public float dynamicFriction = 0.6f;
		public float staticFriction = 0.6f;
		public float dynamicFriction2;
		public float staticFriction2;
		public Vector3 frictionDirection2;
		public float bounciness;
		public PhysicMaterialCombine frictionCombine;
		public PhysicMaterialCombine bounceCombine;
	}

	public class Collider : Component {
		PhysicMaterial shared;

		public PhysicMaterial material {
			get { return shared ?? (shared = new PhysicMaterial()); }
			set { shared = value; }
		}

		public Rigidbody attachedRigidbody {
			get {
				for (Transform t = transform; t != null; t = t.parent)
					if (t.GetComponent<Rigidbody>())
						return t.GetComponent<Rigidbody>();
				return null;
			}
		}

		public virtual Bounds bounds { get { return new Bounds(transform.position, Vector3.zero); } }

		public bool Raycast (Ray ray, out RaycastHit hitInfo, float maxDistance) {
			hitInfo = default(RaycastHit);
			ray.direction = ray.direction.normalized;
			if (!bounds.IntersectRay(ray, out float distance, out Vector3 normal) || distance > maxDistance)
				return false;
			hitInfo = new RaycastHit { point = ray.origin + ray.direction * distance, normal = normal, distance = distance, collider = this };
			return true;
		}

		// The box that holds a shape of the given half sizes, turned by the transform.
		protected Bounds Box (Vector3 center, Vector3 half) {
			Vector3 e = Vector3.zero;
			foreach (Vector3 axis in new[] { transform.right * half.x, transform.up * half.y, transform.forward * half.z })
				e += new Vector3(Mathf.Abs(axis.x), Mathf.Abs(axis.y), Mathf.Abs(axis.z));
			return new Bounds(transform.TransformPoint(center), e * 2);
		}
	}

	public class BoxCollider : Collider {
		public Vector3 center;
		public Vector3 size = Vector3.one;

		public override Bounds bounds { get { return Box(center, size * 0.5f); } }
	}

	public class CapsuleCollider : Collider {
		public Vector3 center;
		public float radius = 0.5f;
		public float height = 2;

		public override Bounds bounds { get { return Box(center, new Vector3(radius, Mathf.Max(radius, height * 0.5f), radius)); } }
	}

	public class TerrainCollider : Collider { }

	public class TerrainData : Object {
		public PhysicMaterial physicMaterial;
	}

	public class Terrain : Component {
		public TerrainData terrainData;
	}

	public struct WheelFrictionCurve {
		public float extremumValue;
	}

	public struct WheelHit {
		public Collider collider;
		public Vector3 point;
		public Vector3 normal;
		public float sidewaysSlip;
	}

	public class WheelCollider : Collider {
		public float radius = 0.5f;
		public float suspensionDistance = 0.3f;
		public float motorTorque;
		public float brakeTorque;
		public float steerAngle;
		/// <summary>
		/// A plain writable field here; in Unity rpm is read-only and comes from the wheel
		/// simulation.
		/// </summary>
		public float rpm;
		public WheelFrictionCurve forwardFriction;
		public WheelFrictionCurve sidewaysFriction;

		/// <summary>
		/// The ground contact the host gives the wheel, null for none; like Unity's contacts it
		/// takes effect at the next physics step, after FixedUpdate.
		/// </summary>
		public WheelHit? ground;
		WheelHit? contact;

		internal void Simulate () { contact = ground; }

		public bool isGrounded { get { return contact.HasValue; } }

		public bool GetGroundHit (out WheelHit hit) {
			hit = contact ?? default(WheelHit);
			return contact.HasValue;
		}

		public override Bounds bounds { get { return Box(Vector3.zero, Vector3.one * radius); } }
	}

	public struct ContactPoint {
		public Vector3 point;
		public Vector3 normal;
		public Collider thisCollider;
		public Collider otherCollider;
	}

	/// <summary>
	/// A collision as the host builds it and hands to a script's handler.
	/// </summary>
	public class Collision {
		public ContactPoint[] contacts = new ContactPoint[0];
		public Vector3 relativeVelocity;
	}

	public static class Physics {
		public static Vector3 gravity = new Vector3(0, -9.81f, 0);

		public static bool Raycast (Vector3 origin, Vector3 direction, float maxDistance) {
			return Raycast(origin, direction, out RaycastHit hit, maxDistance);
		}

		public static bool Raycast (Vector3 origin, Vector3 direction, out RaycastHit hitInfo, float maxDistance, int layerMask = ~4) {
			hitInfo = default(RaycastHit);
			bool found = false;
			foreach (Collider c in Colliders())
				if ((layerMask & (1 << c.gameObject.layer)) != 0 && c.Raycast(new Ray(origin, direction), out RaycastHit hit, maxDistance) && (!found || hit.distance < hitInfo.distance)) {
					hitInfo = hit;
					found = true;
				}
			return found;
		}

		static IEnumerable<Collider> Colliders () {
			foreach (Component o in Host.Scene())
				if (o is Collider c)
					yield return c;
		}
	}
}
