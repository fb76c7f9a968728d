/*
 * Pushes each collider that stays in this trigger and has a rigidbody: a drag against its motion,
 * a push along flow while it is slower than flow or off its direction, and a lift for vehicles.
 * With ignoreWheelColliders set, wheel colliders and colliders carrying WheelEnhance are skipped,
 * and all three forces are tripled.
 */
using UnityEngine;

[System.Serializable]
public class WaterScript : MonoBehaviour
{
	public Vector3 flow;
	public bool ignoreWheelColliders;

	float forceFactor = 1;

	public virtual void OnTriggerStay (Collider trig)
	{
		forceFactor = ignoreWheelColliders ? 3 : 1;
		if (trig.attachedRigidbody)
			if (!ignoreWheelColliders || (ignoreWheelColliders && trig.GetType () != typeof(WheelCollider) && !trig.GetComponent (typeof(WheelEnhance)))) {
				// The drag scales as 0.1 times (1 minus the cosine between flow and velocity), so
				// it is 0 when moving with the flow, 0.1 across it and 0.2 against it.
				trig.attachedRigidbody.AddForceAtPosition (-trig.attachedRigidbody.GetPointVelocity (trig.bounds.center) * (0.1f - 0.1f * Vector3.Dot (flow.normalized, trig.attachedRigidbody.GetPointVelocity (trig.bounds.center).normalized)) * forceFactor, trig.bounds.center, ForceMode.Acceleration);
				if (trig.attachedRigidbody.GetPointVelocity (trig.bounds.center).sqrMagnitude < flow.sqrMagnitude || !(Vector3.Dot (flow.normalized, trig.attachedRigidbody.GetPointVelocity (trig.bounds.center).normalized) >= 0.9f))
					trig.attachedRigidbody.AddForceAtPosition (flow * 100 * forceFactor, trig.bounds.center);
				// The lift is 0.2 g times (2 minus density), clamped to 0..2: density 1 gives 0.2
				// g, and density 2 or more gives none.
				if ((trig.attachedRigidbody.GetComponent (typeof(VehicleParent)) != null) && flow.y >= 0)
					trig.attachedRigidbody.AddForceAtPosition (-Physics.gravity * 0.2f * (Mathf.Clamp (2 - (trig.attachedRigidbody.GetComponent (typeof(VehicleParent)) as VehicleParent).density, 0, 2)) * forceFactor, trig.bounds.center, ForceMode.Acceleration);
			}
	}

	public virtual void Main ()
	{
	}
}
