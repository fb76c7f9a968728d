/*
 * Eases a fixed-offset camera toward the target once it has a VehicleParent, which FixedUpdate
 * looks up while missing. The offset grows with speed and while airborne, and the view aims ahead
 * by velocity times lookFactor.
 */
using UnityEngine;

public class CameraScript2 : MonoBehaviour {

	public Transform target;
	public float minZoomFactor = 0.5f;
	public float maxZoomFactor = 1.5f;
	public float lookFactor = 0.2f;
	public Vector3 offset = new Vector3(10,5,-5);
	public float maxLookDown = 2;
	private float lookDownAmount;
	
	VehicleParent vehicleScript;
	
	public float maxZoom = 1.01f;
	public float zoomRate = 0.01f;
	
	void FixedUpdate () {
		if (target && vehicleScript) {

			lookDownAmount = Mathf.Lerp(lookDownAmount, !vehicleScript.oneGrounded ? maxLookDown : 0, zoomRate * ControlScript.fixedDelta);
			
			// The offset is scaled by speed*0.05 clamped to the zoom range, so speed 20 gives 1.
			// It is then enlarged by up to 1+maxZoom. The position rate is speed*0.01, capped at
			// 0.1.
			transform.position = Vector3.Lerp(transform.position, target.position + offset * Mathf.Clamp(target.rigidbody.velocity.magnitude * 0.05f, minZoomFactor, maxZoomFactor) * (1+maxZoom*(lookDownAmount/maxLookDown)), Mathf.Clamp(target.rigidbody.velocity.magnitude*0.01f, 0, 0.1f) * ControlScript.fixedDelta);
			transform.rotation = Quaternion.Lerp(transform.rotation, Quaternion.LookRotation(target.position - transform.position + (target.rigidbody.velocity + new Vector3(0,-lookDownAmount,0)) * lookFactor, Vector3.up), 0.05f * ControlScript.fixedDelta);
		} else {
			if (target && target.GetComponent<VehicleParent>()) vehicleScript = target.GetComponent<VehicleParent>();
		}
	}
}
