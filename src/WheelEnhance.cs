/*
 * Drives a wheel's capsule collider from its parent wheel. Main builds a physics material whose
 * sideways friction comes from the parent CarWheelColScript's grip and wideFric. Each physics
 * step, FixedUpdate copies the parent WheelCollider's steer angle and the camber into the local
 * rotation, then sets the main friction from the brake input and the car's shift mode. Main must
 * run before Start and FixedUpdate, since both write into mat. car is not serialized, so it has to
 * be set from code.
 */
using UnityEngine;

[System.Serializable]
public class WheelEnhance : MonoBehaviour
{
	/// <summary>
	/// Used here only to reach the car's VehicleParent and read its autoShift flag.
	/// </summary>
	[System.NonSerialized] public Transform car;
	[System.NonSerialized] public PhysicMaterial mat;
	[System.NonSerialized] public float poppedRadius;
	[System.NonSerialized] public float poppedHeight;

	public virtual void Start ()
	{
		// Sideways friction is half of grip times wideFric, so grip 1.5 and wideFric 0.8 give 0.6.
		mat.dynamicFriction2 = ((transform.parent.GetComponent (typeof(CarWheelColScript)) as CarWheelColScript).grip * (transform.parent.GetComponent (typeof(CarWheelColScript)) as CarWheelColScript).wideFric) * 0.5f;
		mat.staticFriction2 = ((transform.parent.GetComponent (typeof(CarWheelColScript)) as CarWheelColScript).grip * (transform.parent.GetComponent (typeof(CarWheelColScript)) as CarWheelColScript).wideFric) * 0.5f;
	}

	public virtual void FixedUpdate ()
	{
		var steerAngle = (transform.parent.GetComponent (typeof(WheelCollider)) as WheelCollider).steerAngle;
		// localEulerAngles returns a copy, so the angle is changed on a local vector and then
		// written back.
		var steerEuler = transform.localEulerAngles;
		steerEuler.y = steerAngle;
		transform.localEulerAngles = steerEuler;
		var camber = (transform.parent.GetComponent (typeof(CarWheelColScript)) as CarWheelColScript).camber;
		// Read again after the steer write, so that setting z keeps the new y.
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
				// With no brake, the Minimum combine against any non-negative ground friction
				// yields zero, so only the sideways values from Main and Start still grip.
				mat.dynamicFriction = 0;
				mat.staticFriction = 0;
				mat.frictionCombine = PhysicMaterialCombine.Minimum;
			}
	}

	public virtual void Main ()
	{
		mat = new PhysicMaterial ();
		// A non-zero frictionDirection2 turns on anisotropic friction, so the secondary values act
		// along the collider's local X axis.
		mat.frictionDirection2 = Vector3.right;
		mat.dynamicFriction2 = ((transform.parent.GetComponent (typeof(CarWheelColScript)) as CarWheelColScript).grip * (transform.parent.GetComponent (typeof(CarWheelColScript)) as CarWheelColScript).wideFric) * 0.5f;
		mat.staticFriction2 = ((transform.parent.GetComponent (typeof(CarWheelColScript)) as CarWheelColScript).grip * (transform.parent.GetComponent (typeof(CarWheelColScript)) as CarWheelColScript).wideFric) * 0.5f;
		mat.bounciness = 0.2f;
		mat.bounceCombine = PhysicMaterialCombine.Average;
		(GetComponent (typeof(CapsuleCollider)) as CapsuleCollider).material = mat;
	}
}
