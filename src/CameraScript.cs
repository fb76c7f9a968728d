/*
 * Drives a chase camera for a target vehicle, either orbiting behind it (pos 0) or placed inside
 * it (pos 1). Awake creates four chained helper transforms plus a perspective transform, and Start
 * links the chain: follower at the vehicle, follower2 for yaw and pitch, follower3 pushed back by
 * distance, and follower4 adding the second pitch. Start therefore needs target assigned before it
 * runs. Update reads stick and look-back input, sets rig angles and decides facing and position
 * mode. FixedUpdate moves the rig onto the vehicle and eases the camera toward follower4, or
 * parents it to the vehicle. OnTriggerStay pulls the camera in front of geometry between it and
 * the target.
 */
using UnityEngine;

public class CameraScript : MonoBehaviour {

	/// <summary>
	/// Copied from ControlScript each Update and FixedUpdate; every lerp rate in this class is
	/// scaled by one of them.
	/// </summary>
	private float delta;
	private float fixedDelta;

	public Transform target;
	public bool mode = false; //Controller mode or mouse mode
	public int pos = 0; //Camera Position: 0 is far back, 1 is in car
	
	/// <summary>
	/// True while the rig follows the vehicle's heading, false while it follows unlockedDirection.
	/// Any change of state resets lerpSpeed to 0.
	/// </summary>
	bool locked = true;
	
	//PARAMETERS
	public float distance = 9;
	/// <summary>
	/// Distance captured in Start; Update always eases distance back toward it.
	/// </summary>
	float initialDistance;
	
	float initialFOV;
	public float boostFOV = 80;
	public float angle = 25;
	public float angle2 = -15;
	public float modeAngle = 135;
	public float modeAngle2 = 40;
	public float inCarAngle = 60;
	
	Transform follower;
	GameObject tempFollow;
	Transform follower2;
	GameObject tempFollow2;
	Transform follower3;
	GameObject tempFollow3;
	Transform follower4;
	GameObject tempFollow4;
	/// <summary>
	/// Sits on the target and eases toward the norm object's facing; it is the in-car parent for
	/// vehicles with at most one wheel.
	/// </summary>
	Transform perspective;
	GameObject tempPerspective;
	/// <summary>
	/// Ramps from 0 to 1 by delta*0.005 per Update (200 updates at delta 1) and scales how fast the
	/// unlocked rig turns.
	/// </summary>
	float lerpSpeed;
	Vector3 upDirection;
	/// <summary>
	/// Unsmoothed up vector, used for the ground raycast under the camera.
	/// </summary>
	Vector3 upDirectionLerpless;
	Vector3 unlockedDirection;
	float lockDirLerp;

	/// <summary>
	/// moveLerp ranges from 1 to 10 with sideways stick; moveLerp2 is 0.2 or 1 and slows catch-up
	/// while airborne.
	/// </summary>
	float moveLerp = 1;
	float moveLerp2 = 1;
	bool lookForward = true;
	/// <summary>
	/// wantsLookForward is the requested facing; lookForward only adopts it when locked or in the
	/// car.
	/// </summary>
	bool wantsLookForward = true;
	
	VehicleParent targetScript;
	
	Vector2 camAxis;
	bool lookBackButton;
	bool lookBackButtonDown;

	void Awake () {
		initialFOV = GetComponent<Camera>().fieldOfView;
		tempFollow = new GameObject();
		follower = tempFollow.transform;
		tempFollow2 = new GameObject();
		follower2 = tempFollow2.transform;
		tempFollow3 = new GameObject();
		follower3 = tempFollow3.transform;
		tempFollow4 = new GameObject();
		follower4 = tempFollow4.transform;
		tempPerspective = new GameObject();
		perspective = tempPerspective.transform;
	}

	public void Start () {
		if (target) {
			targetScript = target.GetComponent<VehicleParent>();
			
			angle += targetScript.camAngleChange;
			angle2 -= targetScript.camAngleChange;
			
			follower.localPosition = Vector3.zero;
			follower.localEulerAngles = Vector3.zero;
			
			follower2.parent = follower;
			follower2.localPosition = Vector3.zero;
			follower2.localEulerAngles = new Vector3(angle, 0, 0);
			
			follower3.parent = follower2;
			follower3.localPosition = new Vector3(0, 0, -distance);
			initialDistance = distance;
			follower3.localEulerAngles = Vector3.zero;
			
			follower4.parent = follower3;
			follower4.localPosition = Vector3.zero;	
			follower4.localEulerAngles = new Vector3(angle2, 0, 0);
			
			upDirection = target.up;
			upDirectionLerpless = upDirection;
			unlockedDirection = target.forward;
		}
	}
	
	void Update () {
		delta = ControlScript.delta;
		// The stick direction is normalized, then scaled by its length clamped to 1. A diagonal of
		// (1,1) therefore becomes about (0.707,0.707) instead of length 1.414.
		camAxis = new Vector2(Input.GetAxis(ControlScript.camAxisXStatic), Input.GetAxis(ControlScript.camAxisYStatic)).normalized * Mathf.Clamp01(new Vector2(Input.GetAxis(ControlScript.camAxisXStatic), Input.GetAxis(ControlScript.camAxisYStatic)).magnitude);
		lookBackButton = Input.GetButton(ControlScript.lookBackButtonStatic);
		lookBackButtonDown = Input.GetButtonDown(ControlScript.lookBackButtonStatic);
		
		if (target) {
			if (targetScript.hitSource) {
				// While the hit sound plays during a crash, distance eases toward one unit closer
				// at rate delta. Otherwise it returns at delta*0.01.
				distance = Mathf.Lerp(distance, targetScript.hitSource.isPlaying && targetScript.crashing ? initialDistance - 1 : initialDistance, delta * (targetScript.hitSource.isPlaying ? 1 : 0.01f));
			} else {
				distance = initialDistance;
			}
		
			follower3.localPosition = new Vector3(0, 0, Mathf.Lerp(follower3.localPosition.z, -distance, delta * 0.1f));
		}
		
		lerpSpeed = Mathf.Min(1, lerpSpeed + delta * 0.005f);
		
		if (target) {
		
			// The control mode only toggles in the far position.
			if (Input.GetButtonDown(ControlScript.changeCamModeButtonStatic) && pos == 0) {
				mode = !mode;
			}
			
			//FOV boosting
			GetComponent<Camera>().fieldOfView = Mathf.Lerp(GetComponent<Camera>().fieldOfView, targetScript.boosting ? boostFOV : initialFOV, 0.003f * delta);
			
			if (pos == 0) {
				// Volume scales with camera distance times 0.2, kept between 0.3 and 1: 9 units
				// gives 1, and 2 units gives 0.4.
				targetScript.volumeFactor = Mathf.Min(1, Mathf.Max(0.3f, Vector3.Distance(transform.position, target.position) * 0.2f));
			
				if (!mode) { //If you're using the traditional 3rd person camera
				
					//Crazy look back camera rotation
					float lookAngle = (camAxis.y >= 0 ? camAxis.x * (90-90*Mathf.Abs(camAxis.y)*0.5f) : 180-camAxis.x * (90-90*Mathf.Abs(camAxis.y)*0.5f));
					Vector3 euler = follower2.localEulerAngles;
					euler.y = lookAngle;
					follower2.localEulerAngles = euler;
					euler = follower2.localEulerAngles;
					euler.x = angle;
					follower2.localEulerAngles = euler;
					euler = follower4.localEulerAngles;
					euler.x = angle2;
					follower4.localEulerAngles = euler;
					
				} else { //If you're using the mouse camera
					Vector3 euler = follower2.localEulerAngles;
					// Mouse mode: vertical input tilts follower2 by 10 degrees and follower4 by
					// modeAngle2 the other way. Horizontal input yaws by modeAngle, turned 180
					// when looking back.
					euler.x = angle + camAxis.y*10;
					follower2.localEulerAngles = euler;
					euler = follower4.localEulerAngles;
					euler.x = angle2 - camAxis.y*modeAngle2;
					follower4.localEulerAngles = euler;
					euler = follower2.localEulerAngles;
					euler.y = camAxis.x*modeAngle - (lookForward && !lookBackButton ? 0 : 180);
					follower2.localEulerAngles = euler;
				}
			} else {
				targetScript.volumeFactor = 0.35f;
			}
			
			// Turn around when look-back is held (far) or pressed (in car), when already facing
			// back with no sideways stick, or when the stick is pulled down without full sideways
			// input in far third-person mode.
			if ((lookBackButton && pos == 0) || (lookBackButtonDown && pos > 0) || (!lookForward && camAxis.x == 0) || (!(camAxis.y >= 0) && !(Mathf.Abs(camAxis.x) >= 1) && !mode && pos == 0)) {
				
				// Only reversing faster than 1 unit asks to look backward.
				if (!(targetScript.forwardSpeed >= -1)) wantsLookForward = false;
				if (Mathf.Abs(camAxis.x) == 0 || mode) {
					Vector3 euler = follower2.localEulerAngles;
					euler.y = 180 + (mode ? camAxis.x*modeAngle : 0);
					follower2.localEulerAngles = euler;
				}
			}
			// Forward facing is requested when driving faster than 1, when the stick is pushed up
			// in far third-person mode, or when look-back is pressed again in the car.
			if (targetScript.forwardSpeed > 1 || (!(camAxis.y <= 0) && !mode && pos == 0) || (pos > 0 && lookBackButtonDown && !lookForward)) {
				wantsLookForward = true;
			}
			
			if (locked || pos > 0) lookForward = wantsLookForward;
			else lookForward = true;

			if (Input.GetButtonDown(ControlScript.changeCamPosButtonStatic)) {
				pos = pos == 0 ? 1 : 0;
				// The in-car position uses the smaller near clip plane.
				GetComponent<Camera>().nearClipPlane = pos > 0 ? 0.01f : 0.03f;
			}
		} //End of target check
	}
	
	void FixedUpdate () {
		fixedDelta = ControlScript.fixedDelta;
		if (target) {			
			perspective.position = target.position;
			perspective.rotation = Quaternion.Lerp(perspective.rotation, Quaternion.LookRotation(targetScript.norm.transform.forward, target.up), 0.1f * fixedDelta);
			
			if (pos == 0) {
				follower.gameObject.SetActive(true);
				follower2.gameObject.SetActive(true);
				follower3.gameObject.SetActive(true);
				follower4.gameObject.SetActive(true);
				
				transform.parent = null;
				
				// Lock when a wheel is grounded, or when looking back out of water and not
				// crashing. Also lock when airborne but calm: spin below 1, up within dot 0.8 of
				// world up, vertical speed under 30, and not in water or crashing. Stick input
				// without crash or spin locks too. Otherwise unlock.
				if (targetScript.oneGrounded
					|| (!lookForward && !targetScript.inWater && !targetScript.crashing)
					|| (!targetScript.oneGrounded && !(target.rigidbody.angularVelocity.sqrMagnitude >= 1) && !(Vector3.Dot(Vector3.up, target.up) <= 0.8f) && !(Mathf.Abs(target.rigidbody.velocity.y) >= 30) && !targetScript.inWater && !targetScript.crashing)
					|| ((camAxis.x != 0 || camAxis.y != 0) && !targetScript.crashing && !(target.rigidbody.angularVelocity.sqrMagnitude >= 1))) {
					if (!locked) lerpSpeed = 0;
					locked = true;
				} else {
					if (locked) lerpSpeed = 0;
					locked = false;
				}
				
				// Catch-up slows to 0.2 when locked and airborne with no input, and the camera
				// faces within dot 0.7 of the car.
				moveLerp2 = (locked && !targetScript.oneGrounded && camAxis.x == 0 && camAxis.y == 0 && !lookBackButton && !(Vector3.Dot(target.forward, transform.forward) <= 0.7f)) ? 0.2f : 1;
				// Without camera roll, or in a crash without rollCrash, the rig keeps only the
				// car's yaw and eases up toward world up. Otherwise it follows the ground-normal
				// frame.
				if (!targetScript.camRoll || (!targetScript.rollCrash && targetScript.crashing)) {
					upDirection = Vector3.Lerp(upDirection, Vector3.up, 0.01f * fixedDelta);
					upDirectionLerpless = Vector3.up;
					follower.rotation = Quaternion.Lerp(follower.rotation, Quaternion.AngleAxis(target.eulerAngles.y, Vector3.up), fixedDelta*0.1f);
					follower.position = target.TransformPoint(target.rigidbody.centerOfMass);
				} else {
					upDirection = Vector3.Lerp(upDirection, targetScript.normalAverage, 0.01f * fixedDelta);
					upDirectionLerpless = targetScript.normalAverage;
					follower.rotation = Quaternion.Lerp(follower.rotation, targetScript.norm.transform.rotation, fixedDelta*0.1f);
					follower.position = target.TransformPoint(target.rigidbody.centerOfMass);
				}
				
				// Use the slow rate 0.01 when moving mostly vertically and roughly along
				// unlockedDirection; otherwise use 0.1.
				lockDirLerp = (Mathf.Abs(Vector3.Dot(target.rigidbody.velocity.normalized, Vector3.up)) >= 0.7f && Vector3.Dot(unlockedDirection, target.rigidbody.velocity.normalized) >= 0.2f) ? 0.01f : 0.1f;
				// The direction is only refreshed above 5 units/s, since the sqrMagnitude limit is
				// 25.
				if (!(target.rigidbody.velocity.sqrMagnitude <= 25)) {
					if (locked) unlockedDirection = target.forward;
					else unlockedDirection = Vector3.Lerp(unlockedDirection, target.rigidbody.velocity.normalized, lockDirLerp*fixedDelta);
				}
				
				if (!locked)
					follower.rotation = Quaternion.Lerp(follower.rotation, Quaternion.LookRotation(unlockedDirection, upDirection), lerpSpeed * fixedDelta);
				
				//Sensitivity to controller movement
				moveLerp = Mathf.Min(10, Mathf.Max(1, Mathf.Abs(camAxis.x*10)));
				
				//Camera sway when driving on wheels
				if (targetScript.oneGrounded) {
					Vector3 swayEuler = follower2.localEulerAngles;
					// Sway amplitude is 0.05 degrees times forwardSpeed/80, capped at full
					// strength from speed 80.
					swayEuler.x += Mathf.Sin(Time.time*40)*0.05f*Mathf.Min(1, Mathf.Abs(targetScript.forwardSpeed/80));
					follower2.localEulerAngles = swayEuler;
				}
				
				RaycastHit hit;
				float moveBuffer;
				// Ground distance below the camera, up to 3, is measured only when locked; a hit
				// tagged "Spikes" counts as 3. The camera is lifted along normalAverage by 3 minus
				// that distance, so ground 1 unit below lifts it 2.
				moveBuffer = (Physics.Raycast (transform.position, -upDirectionLerpless, out hit, 3) && locked) ? (hit.collider.tag != "Spikes" ? hit.distance : 3) : 3;
				// Each axis, in follower4 space, moves toward follower4.localPosition, which Start
				// sets to zero. Rates are clamped to [0.1,1]: x uses 0.001 and y and z use 0.01,
				// times velMag. At velMag 20 and fixedDelta 1, x moves at 0.1 and y at 0.2.
				transform.position = follower4.TransformPoint(Mathf.Lerp(follower4.InverseTransformPoint(transform.position + targetScript.normalAverage * Mathf.Max(0, Mathf.Min(3,3-moveBuffer))).x, follower4.localPosition.x, Mathf.Max(0.1f, Mathf.Min(1, 0.001f*moveLerp*moveLerp2*targetScript.velMag*fixedDelta))), Mathf.Lerp(follower4.InverseTransformPoint(transform.position + targetScript.normalAverage * Mathf.Max(0, Mathf.Min(3,3-moveBuffer))).y, follower4.localPosition.y, Mathf.Max(0.1f, Mathf.Min(1, 0.01f*moveLerp*moveLerp2*targetScript.velMag*fixedDelta))), Mathf.Lerp(follower4.InverseTransformPoint(transform.position + targetScript.normalAverage * Mathf.Max(0, Mathf.Min(3,3-moveBuffer))).z, follower4.localPosition.z, Mathf.Max(0.1f, Mathf.Min(1, 0.01f*moveLerp*targetScript.velMag*fixedDelta))));
				// The camera aims along follower4.forward, pulled toward the target when near
				// ground. This pull is zero while mouse mode has vertical input.
				transform.localRotation = Quaternion.Lerp(transform.rotation, Quaternion.LookRotation(follower4.forward + (target.position - transform.position)*Mathf.Max(0, Mathf.Min(3,3-moveBuffer))*(mode && camAxis.y != 0 ? 0 : 0.5f), upDirection), moveLerp2 * Mathf.Max(0.1f, Mathf.Min(1, 0.001f * targetScript.velMag * fixedDelta)));
				
			} else { //Non-follow position
				follower.gameObject.SetActive(false);
				follower2.gameObject.SetActive(false);
				follower3.gameObject.SetActive(false);
				follower4.gameObject.SetActive(false);
				
				transform.parent = targetScript.wheels.Length <= 1 ? perspective : target;
				
				// Offsets come from the vehicle, switching with facing.
				if (pos == 1) if (lookForward && !lookBackButton) transform.localPosition = targetScript.camForward; else transform.localPosition = targetScript.camBack;
				
				// The rate is divided by timeScale (with a 0.0001 floor) and multiplied by its
				// ceiling. At timeScale 0.5 this gives 0.2*fixedDelta; at 0 the ceiling is 0, so
				// rotation stops.
				transform.localRotation = Quaternion.Lerp(transform.localRotation, Quaternion.Euler(new Vector3(camAxis.y*-inCarAngle, camAxis.x*inCarAngle + (lookForward && !lookBackButton ? 0 : 180), 0)), 0.1f * fixedDelta / Mathf.Max(0.0001f, Time.timeScale) * Mathf.Ceil(Time.timeScale));
			}
		}
	}
	
	/// <summary>
	/// In the far position, casts from the target toward the camera against the touched trigger,
	/// skipping layer 4. A hit that is not part of the target moves the camera onto the hit point.
	/// </summary>
	void OnTriggerStay (Collider trig) {
		if (pos == 0 && target && trig.gameObject.layer != 4) {
			Ray r = new Ray();
			r.origin = target.position;
			r.direction = transform.position - target.position;
			RaycastHit hit;
			if (trig.Raycast (r, out hit, Vector3.Distance(transform.position, target.position)) && !hit.collider.transform.IsChildOf(target)) {
				transform.position = hit.point;
			}
		}
	}
}
