using UnityEngine;

[System.Serializable]
public class WaterScript : MonoBehaviour
{
	public Vector3 flow;
	public bool ignoreWheelColliders;

	float forceFactor = 1;

	public virtual void OnTriggerStay (Collider trig)
	{
		// Zones that skip wheel colliders apply triple force, since only the body receives it.
		forceFactor = ignoreWheelColliders ? 3 : 1;
		if (trig.attachedRigidbody)
			if (!ignoreWheelColliders || (ignoreWheelColliders && trig.GetType () != typeof(WheelCollider) && !trig.GetComponent (typeof(WheelEnhance)))) {
				// Damping scales with 0.1*(1 - dot(flow, velocity)), so it is 0 when moving with
				// the current and 0.2 when moving against it. For example, a body moving across
				// the current (dot 0) gets -0.1*v.
				trig.attachedRigidbody.AddForceAtPosition (-trig.attachedRigidbody.GetPointVelocity (trig.bounds.center) * (0.1f - 0.1f * Vector3.Dot (flow.normalized, trig.attachedRigidbody.GetPointVelocity (trig.bounds.center).normalized)) * forceFactor, trig.bounds.center, ForceMode.Acceleration);
				// The current pushes only while the body is slower than the flow or heading more
				// than about 26 degrees (cos 0.9) off its direction.
				if (trig.attachedRigidbody.GetPointVelocity (trig.bounds.center).sqrMagnitude < flow.sqrMagnitude || !(Vector3.Dot (flow.normalized, trig.attachedRigidbody.GetPointVelocity (trig.bounds.center).normalized) >= 0.9f))
					trig.attachedRigidbody.AddForceAtPosition (flow * 100 * forceFactor, trig.bounds.center);
				// Lift is -gravity*0.2*clamp(2-density,0,2). A density of 1 gives 0.2g upward, and
				// a density of 2 or more gives none. Zones whose flow points downward never lift.
				if ((trig.attachedRigidbody.GetComponent (typeof(VehicleParent)) != null) && flow.y >= 0)
					trig.attachedRigidbody.AddForceAtPosition (-Physics.gravity * 0.2f * (Mathf.Clamp (2 - (trig.attachedRigidbody.GetComponent (typeof(VehicleParent)) as VehicleParent).density, 0, 2)) * forceFactor, trig.bounds.center, ForceMode.Acceleration);
			}
	}

	public virtual void Main ()
	{
	}
}

[System.Serializable]
public class WheelEnhance : MonoBehaviour
{
	[System.NonSerialized] public Transform car;
	[System.NonSerialized] public PhysicMaterial mat;
	[System.NonSerialized] public float poppedRadius;
	[System.NonSerialized] public float poppedHeight;

	public virtual void Start ()
	{
		mat.dynamicFriction2 = ((transform.parent.GetComponent (typeof(CarWheelColScript)) as CarWheelColScript).grip * (transform.parent.GetComponent (typeof(CarWheelColScript)) as CarWheelColScript).wideFric) * 0.5f;
		mat.staticFriction2 = ((transform.parent.GetComponent (typeof(CarWheelColScript)) as CarWheelColScript).grip * (transform.parent.GetComponent (typeof(CarWheelColScript)) as CarWheelColScript).wideFric) * 0.5f;
	}

	public virtual void FixedUpdate ()
	{
		var steerAngle = (transform.parent.GetComponent (typeof(WheelCollider)) as WheelCollider).steerAngle;
		var steerEuler = transform.localEulerAngles;
		steerEuler.y = steerAngle;
		transform.localEulerAngles = steerEuler;
		var camber = (transform.parent.GetComponent (typeof(CarWheelColScript)) as CarWheelColScript).camber;
		// Euler angles are read again so the steering set above is kept.
		var camberEuler = transform.localEulerAngles;
		camberEuler.z = camber;
		transform.localEulerAngles = camberEuler;
		// While braking with auto shift, friction is grip*wideFric*0.5. For example, grip 2 and
		// wideFric 1 give 1. With manual shift it is grip*wideFric*0.3 times the brake.
		if ((car.GetComponent (typeof(VehicleParent)) as VehicleParent).autoShift && !(ControlScript.globalBrake <= 0)) {
			mat.dynamicFriction = ((transform.parent.GetComponent (typeof(CarWheelColScript)) as CarWheelColScript).grip * (transform.parent.GetComponent (typeof(CarWheelColScript)) as CarWheelColScript).wideFric) * 0.5f;
			mat.staticFriction = ((transform.parent.GetComponent (typeof(CarWheelColScript)) as CarWheelColScript).grip * (transform.parent.GetComponent (typeof(CarWheelColScript)) as CarWheelColScript).wideFric) * 0.5f;
			mat.frictionCombine = PhysicMaterialCombine.Average;
		} else 
			if (!(car.GetComponent (typeof(VehicleParent)) as VehicleParent).autoShift && !(ControlScript.globalBrake <= 0)) {
				mat.dynamicFriction = (((transform.parent.GetComponent (typeof(CarWheelColScript)) as CarWheelColScript).grip * (transform.parent.GetComponent (typeof(CarWheelColScript)) as CarWheelColScript).wideFric) * 0.3f) * ControlScript.globalBrake;
				mat.staticFriction = (((transform.parent.GetComponent (typeof(CarWheelColScript)) as CarWheelColScript).grip * (transform.parent.GetComponent (typeof(CarWheelColScript)) as CarWheelColScript).wideFric) * 0.3f) * ControlScript.globalBrake;
				mat.frictionCombine = PhysicMaterialCombine.Average;
			} else {
				// With Minimum combine and 0 friction, the wheel slides whatever surface it
				// touches.
				mat.dynamicFriction = 0;
				mat.staticFriction = 0;
				mat.frictionCombine = PhysicMaterialCombine.Minimum;
			}
	}

	public virtual void Main ()
	{
		// Start and FixedUpdate write to mat, so it must be created before they run.
		mat = new PhysicMaterial ();
		// The secondary friction acts along the wheel's local right axis, which is the sideways
		// grip.
		mat.frictionDirection2 = Vector3.right;
		mat.dynamicFriction2 = ((transform.parent.GetComponent (typeof(CarWheelColScript)) as CarWheelColScript).grip * (transform.parent.GetComponent (typeof(CarWheelColScript)) as CarWheelColScript).wideFric) * 0.5f;
		mat.staticFriction2 = ((transform.parent.GetComponent (typeof(CarWheelColScript)) as CarWheelColScript).grip * (transform.parent.GetComponent (typeof(CarWheelColScript)) as CarWheelColScript).wideFric) * 0.5f;
		mat.bounciness = 0.2f;
		mat.bounceCombine = PhysicMaterialCombine.Average;
		(GetComponent (typeof(CapsuleCollider)) as CapsuleCollider).material = mat;
	}
}
