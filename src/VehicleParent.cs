/*
 * Simulates a wheeled vehicle on a Unity Rigidbody. It turns player or AI input into per-wheel
 * motor, brake, steer and friction settings on WheelColliders, adds assist forces for air control,
 * leaning, drifting and roll-over, and runs boost, scoring, shadow and audio. Main must run before
 * Start and the update loops, because they read its norm and crabby helper transforms and its
 * fricMat material. Start caches derived values such as top speed, averaged suspension and wheel
 * radius, and the grounded center of mass. Update works out speeds, drive, steer, gear and boost
 * each frame, and FixedUpdate turns them into wheel settings and forces. Collision and trigger
 * callbacks set crashing, colliding and inWater, and both loops read these flags.
 */
using System;
using UnityEngine;
[Serializable]
public class VehicleParent : MonoBehaviour
{
	/// <summary>
	/// Multiplies the manual-shift brake amount when FixedUpdate builds brakeConstant.
	/// </summary>
	public float brakeFactor;

	public AudioClip[] clickSnds;

	public AudioSource clickSource;

	/// <summary>
	/// Countdown, in ControlScript.delta units, to the next coasting click sound; clickTimeSet is
	/// the value it is reloaded from.
	/// </summary>
	private float clickTime;

	private float clickTimeSet;

	/// <summary>
	/// Sum of local pitch rate while airborne. flips = floor(|flipAmount| /
	/// (flipDegrees·Deg2Rad·100)); with the default 270 degrees the divisor is about 471.2, so a
	/// sum of 500 counts one flip.
	/// </summary>
	private float flipAmount;

	public float clickFactor;

	public int flips;

	public float flipDegrees;

	private float delta;

	private float fixedDelta;

	public bool ai;

	public bool ignition;

	/// <summary>
	/// Requested ignition state. When canSink is set, ToggleIgnition flips this instead of
	/// ignition, and Update copies it into ignition unless density is above 1.5.
	/// </summary>
	private bool wantsToBeOn;

	public Transform[] wheels;

	/// <summary>
	/// When set, Start derives groundedCenterOfMass from the suspension distances, and FixedUpdate
	/// uses it while any wheel touches ground.
	/// </summary>
	public bool susCenterOfMass;

	public Vector3 startCenterOfMass;

	private Vector3 groundedCenterOfMass;

	public float centerOfMassOffset;

	[NonSerialized]
	public float drive;

	public float maxDrive;

	public float forceMaxSpeed;

	/// <summary>
	/// Effective top speed. Start derives it, and each frame rebuilds it from tempMaxSpeed plus a
	/// boost bonus.
	/// </summary>
	private float maxSpeed;

	[NonSerialized]
	public float tempMaxSpeed;

	[NonSerialized]
	public float driveFactor;

	[NonSerialized]
	public float steer;

	public float maxSteer;

	public float steerSpeed;

	private float tempSteer;

	private float targetSteer;

	public bool crabSteer;

	/// <summary>
	/// Velocity relative to the ground body, expressed in crabby's frame. It is used for speeds
	/// while crabSteer is on.
	/// </summary>
	private Vector3 crabConstant;

	/// <summary>
	/// Child transform that Update yaws to the current steer angle, so crab-steer speeds are
	/// measured along the steered heading.
	/// </summary>
	private Transform crabby;

	private GameObject tempCrab;

	/// <summary>
	/// Each of these grounded flags is rebuilt from the wheel colliders in both FixedUpdate and
	/// Update, so a reader sees whichever pass ran last.
	/// </summary>
	public bool allGrounded;

	[NonSerialized]
	public bool allDrivenGrounded;

	public bool oneDrivenGrounded;

	public bool oneGrounded;

	private bool wasGrounded;

	public bool onlyOneGrounded;

	public bool oneEBrakeGrounded;

	public bool steerGrounded;

	private bool inAirPrev;

	[NonSerialized]
	public bool allWheelsPopped;

	/// <summary>
	/// E-brake hold timer. It is set to 30 while the e-brake is held, counts down by fixedDelta,
	/// and is cleared whenever forward speed is below 1.
	/// </summary>
	private float ebrakeTimer;

	[NonSerialized]
	public int gear;

	public int maxGears;

	/// <summary>
	/// Vehicle velocity relative to the ground body, in the vehicle's local frame. Its x, y and z
	/// become sideSpeed, upSpeed and forwardSpeed.
	/// </summary>
	private Vector3 speedConstant;

	[NonSerialized]
	public float forwardSpeed;

	[NonSerialized]
	public float sideSpeed;

	[NonSerialized]
	public float upSpeed;

	[NonSerialized]
	public Vector3 otherVelocity;

	public bool autoShift;

	public int shiftDelay;

	public float gearLength;

	public float brake;

	private bool shifting;

	private int shiftDir;

	/// <summary>
	/// Remaining shift delay in fixedDelta units. The new gear is applied when it reaches 0.
	/// </summary>
	private float shiftTimer;

	/// <summary>
	/// Per-wheel motor torque basis computed in Update and applied in FixedUpdate. It is zero while
	/// the ignition is off.
	/// </summary>
	private float wheelTorque;

	[NonSerialized]
	public float spawnTime;

	[NonSerialized]
	public bool hasEngine;

	/// <summary>
	/// Local angular acceleration used for air control. It is built axis by axis in FixedUpdate and
	/// applied only while no wheel is grounded.
	/// </summary>
	private Vector3 flip;

	public float maxFlipSpeed;

	public bool stopFlip;

	/// <summary>
	/// Up direction the vehicle tries to lean toward. It is set in Update only for one- and
	/// two-wheel vehicles.
	/// </summary>
	private Vector3 targetLean;

	private float turnVar;

	private float bikeTurn;

	/// <summary>
	/// Smoothed yaw torque added while sliding with the steered wheels grounded. It eases back to 0
	/// otherwise.
	/// </summary>
	private float driftTorque;

	[NonSerialized]
	public float downForce;

	public float downForceFactor;

	public float flipOverFactor;

	public bool avoidRollOver;

	public bool canCrash;

	public bool canBoost;

	public float boost;

	[NonSerialized]
	public float tempBoost;

	private bool wantsToBoost;

	/// <summary>
	/// Time since boost was last requested. Types 1 and 3 use it as a 200-unit grace window before
	/// boosting ends.
	/// </summary>
	private float boostStopTime;

	/// <summary>
	/// Integer mode, 0 to 4, that selects how boost is started, refilled, held and ended in Update.
	/// </summary>
	public int boostType;

	[NonSerialized]
	public int boostChain;

	public float boostBurnRate;

	public float boostFillRate;

	[NonSerialized]
	public bool boosting;

	public float boostPower;

	public float gravityFactor;

	[NonSerialized]
	public bool inWater;

	public float density;

	/// <summary>
	/// Lowest density the vehicle dries back to after leaving water. Start clamps it to 0..1.5 so
	/// that drying never leaves the ignition cut off.
	/// </summary>
	private float initialDensity;

	public bool canSink;

	public float sinkSpeed;

	public AudioSource engine;

	public float engineTime;

	public AudioSource boostSnd;

	public AudioSource boostStartSource;

	public AudioClip boostStartSnd;

	public AudioClip boostEndSnd;

	public AudioSource reverseSnd;

	private float targetPitch;

	private float tempPitch;

	private float pitchT;

	private float pitchLerp;

	public AudioSource hitSource;

	public AudioClip[] hits;

	public AudioSource crashSnd;

	public ParticleSystem sparks;

	public AudioSource spinWhoosh;

	/// <summary>
	/// Camera-to-spin-axis alignment this frame and last frame. The whoosh plays only on the frame
	/// it first rises above 0.8.
	/// </summary>
	private float rotDot;

	private float prevRotDot;

	private Vector3 angVelRelative;

	[NonSerialized]
	public float volumeFactor;

	private float camDot;

	public float minPitch;

	public float maxPitch;

	public Vector3 engineDirection;

	public bool bilateralEngineSound;

	private float boostFlameScale;

	public float boostFlameScaleFactor;

	private float initialBoostPower;

	public ParticleSystem[] boostFlames;

	[NonSerialized]
	public float slip;

	[NonSerialized]
	public Vector3 normalAverage;

	/// <summary>
	/// Last nonzero normalAverage, kept so that the shadow logic still has a surface direction
	/// while airborne.
	/// </summary>
	private Vector3 lastNormal;

	[NonSerialized]
	public Transform norm;

	private GameObject tempNorm;

	public bool crashing;

	[NonSerialized]
	public bool rollCrash;

	private bool colliding;

	private float colTime;

	/// <summary>
	/// Forward-friction band per wheel: 0 for an e-braked wheel, 1 for braking, 2 for driving or
	/// free rolling. Any other value (-1) collapses the band terms in FixedUpdate to zero forward
	/// friction.
	/// </summary>
	private int forFricConstant;

	public Collider[] undertrayColliders;

	public Collider[] frictionColliders;

	/// <summary>
	/// Shared material that Start gives to every friction collider. FixedUpdate raises its friction
	/// while crashing.
	/// </summary>
	private PhysicMaterial fricMat;

	/// <summary>
	/// True when a vehicle with 3 or more wheels has some wheel airborne but ground close beneath
	/// it. The roll-over assist needs it.
	/// </summary>
	private bool balanceGrounded;

	private float susMax;

	/// <summary>
	/// Running pairwise average, which weights later wheels more. Radii 0.4, 0.4 and 0.6 give 0.4,
	/// then 0.5, not the true mean of about 0.467.
	/// </summary>
	private float averageWheelRadius;

	private float averageSusDistance;

	/// <summary>
	/// Latched parking brake. It engages only with the e-brake held while nearly still, then stays
	/// on without the button until throttle or motion releases it.
	/// </summary>
	private bool stopBrake;

	public Projector shadow;

	private Vector3 initialShadowPos;

	private float groundedShadowNearClip;

	private float groundedShadowFarClip;

	private float initialShadowAspect;

	/// <summary>
	/// Fixed-step time since any wheel last touched ground. The shadow uses its grounded pose while
	/// this is below 10.
	/// </summary>
	private float groundedTimer;

	[NonSerialized]
	public float accelConstant;

	[NonSerialized]
	public float brakeConstant;

	[NonSerialized]
	public Transform camFollow;

	[NonSerialized]
	public bool camRoll;

	public Vector3 camForward;

	public Vector3 camBack;

	public float camZoom;

	public float camAngleChange;

	private float horFlipAxis;

	private float vertFlipAxis;

	private float rollFlipAxis;

	public Vector3 angVel;

	[NonSerialized]
	public float velMag;

	[NonSerialized]
	public float angVelMag;

	private float initialAngularDrag;

	[NonSerialized]
	public float normalDot;

	[NonSerialized]
	public float upDot;

	[NonSerialized]
	public float rightDot;

	[NonSerialized]
	public float forwardDot;

	[NonSerialized]
	public bool drifting;

	private bool driftingActual;

	[NonSerialized]
	public float driftTimer;

	private float endDriftTimer;

	[NonSerialized]
	public float driftDist;

	[NonSerialized]
	public float score;

	[NonSerialized]
	public float tempScore;

	[NonSerialized]
	public float airTimer;

	[NonSerialized]
	public float airDistance;

	[NonSerialized]
	public float airHeight;

	private float leaveAirTime;

	private Vector3 leaveAirPos;

	[NonSerialized]
	public float accelInput;

	[NonSerialized]
	public float gasInput;

	[NonSerialized]
	public float brakeInput;

	[NonSerialized]
	public float steerInput;

	[NonSerialized]
	public float verticalInput;

	[NonSerialized]
	public bool boostButton;

	[NonSerialized]
	public bool boostButtonDown;

	[NonSerialized]
	public bool boostButtonUp;

	private bool boostButtonPrev;

	[NonSerialized]
	public float ebrakeInput;

	[NonSerialized]
	public bool ebrakeButton;

	[NonSerialized]
	public bool ebrakeButtonDown;

	private bool ebrakePrev;

	public bool axisAssist;

	public bool debugTeleport;

	public bool resetRotation;

	public Transform steeringWheel;

	/// <summary>
	/// Height recorded on the last frame that was not crashing. The reset-rotation respawn places
	/// the vehicle one unit above it.
	/// </summary>
	private float lastValidYPos;

	/// <summary>
	/// Impact speed above which a landing or an enhanced-wheel hit counts as a crash.
	/// </summary>
	public float hitDieSpeed;

	public bool jumping;

	public VehicleParent()
	{
		brakeFactor = 1;
		clickTimeSet = 200;
		clickFactor = 1;
		flipDegrees = 270;
		ignition = true;
		wantsToBeOn = true;
		susCenterOfMass = true;
		maxDrive = 60;
		maxSteer = 30;
		steerSpeed = 1;
		gear = 1;
		maxGears = 6;
		autoShift = true;
		shiftDelay = 20;
		gearLength = 1;
		brake = 1;
		hasEngine = true;
		stopFlip = true;
		downForceFactor = 1;
		flipOverFactor = 1;
		avoidRollOver = true;
		canCrash = true;
		canBoost = true;
		boost = 1;
		tempBoost = 1;
		boostBurnRate = 1;
		boostFillRate = 1;
		boostPower = 0.3f;
		gravityFactor = 4;
		density = 1;
		initialDensity = 1;
		canSink = true;
		sinkSpeed = 1;
		volumeFactor = 1;
		minPitch = 0.5f;
		maxPitch = 1.5f;
		engineDirection = Vector3.forward;
		boostFlameScaleFactor = 0.65f;
		axisAssist = true;
		debugTeleport = true;
		resetRotation = true;
		hitDieSpeed = 10f;
	}

	public virtual void Start()
	{
		// The requested state must be copied before any later toggle, or a canSink vehicle would
		// fall back to the default true.
		wantsToBeOn = ignition;
		// The baseline is capped at 3, the value FixedUpdate uses to steady slow airborne spins,
		// and it is restored from here whenever that steadying is off.
		initialAngularDrag = Mathf.Min(3, base.rigidbody.angularDrag);
		camFollow = ControlScript.cam;
		maxSpeed = maxDrive * 0.1f * (maxGears * 0.1f) * 20 * gearLength;
		if (forceMaxSpeed > 0)
		{
			maxSpeed = forceMaxSpeed;
		}
		// Clamped to 1.5 so the drying floor stays at or below the 1.5 level where Update cuts the
		// ignition.
		initialDensity = Mathf.Clamp(density, 0, 1.5f);
		tempMaxSpeed = maxSpeed;
		maxDrive /= gearLength;
		hasEngine = engine != null;
		// Boost needs both boost audio sources and an engine. Otherwise boostPower is zeroed,
		// which also disables the boost audio block in Update.
		if (boostStartSource == null || boostSnd == null || !hasEngine)
		{
			canBoost = false;
			boostPower = 0;
		}
		// A running average of suspension distances, negated so the center of mass sits below the
		// origin and then lowered by centerOfMassOffset. Distances 0.2 and 0.3 with offset 0.1
		// give y = -0.35.
		if (susCenterOfMass)
		{
			Vector3 centerOfMass = startCenterOfMass;
			for (int i = 0; i < wheels.Length; i++)
			{
				susMax = Mathf.Max(susMax, ((WheelCollider)wheels[i].GetComponent(typeof(WheelCollider))).suspensionDistance);
				if (i == 0)
				{
					centerOfMass.y = ((WheelCollider)wheels[i].GetComponent(typeof(WheelCollider))).suspensionDistance;
				}
				else
				{
					centerOfMass.y = (centerOfMass.y + ((WheelCollider)wheels[i].GetComponent(typeof(WheelCollider))).suspensionDistance) * 0.5f;
				}
			}
			averageSusDistance = centerOfMass.y;
			centerOfMass.y = centerOfMass.y * -1;
			groundedCenterOfMass = centerOfMass;
			groundedCenterOfMass.y = groundedCenterOfMass.y - centerOfMassOffset;
		}
		// Requires Main to have created fricMat already. Every listed collider shares that one
		// material, so FixedUpdate's friction changes reach all of them.
		foreach (Collider frictionCollider in frictionColliders)
		{
			frictionCollider.material = fricMat;
		}
		for (int k = 0; k < wheels.Length; k++)
		{
			if (k == 0)
			{
				averageWheelRadius = ((WheelCollider)wheels[k].GetComponent(typeof(WheelCollider))).radius;
			}
			else
			{
				averageWheelRadius = (averageWheelRadius + ((WheelCollider)wheels[k].GetComponent(typeof(WheelCollider))).radius) * 0.5f;
			}
			// A wheel mounted facing backwards gets invert, which makes FixedUpdate flip its motor
			// torque and rpm sign tests through wheelDir.
			if (Vector3.Dot(wheels[k].forward, base.transform.forward) < 0)
			{
				((CarWheelColScript)wheels[k].GetComponent(typeof(CarWheelColScript))).invert = true;
			}
		}
		RecalculateDriveFactor();
		// Records the grounded shadow pose so Update can restore it after an airborne projection.
		if (shadow != null)
		{
			initialShadowPos = shadow.transform.localPosition;
			groundedShadowNearClip = shadow.nearClipPlane;
			groundedShadowFarClip = shadow.farClipPlane;
			initialShadowAspect = shadow.aspectRatio;
		}
		// Boost type 3 starts with both meters empty and fills only through drifting.
		if (boostType == 3)
		{
			boost = 0;
			tempBoost = 0;
		}
		// Taken after the possible zeroing above; types 0 and 3 rebuild boostPower from this
		// value.
		initialBoostPower = boostPower;
		// A Doppler level of 0 removes pitch shift from motion on every vehicle sound source.
		SetDoppler(0);
	}

	public virtual void FixedUpdate()
	{
		// AI code sets only the held button states, so the press and release edges are derived
		// here from last step's values. For the player, ControlScript and Input supply them
		// directly.
		if (ai)
		{
			ebrakeButtonDown = ebrakeButton && !ebrakePrev;
			boostButtonDown = boostButton && !boostButtonPrev;
			boostButtonUp = !boostButton && boostButtonPrev;
			boostButtonPrev = boostButton;
			ebrakePrev = ebrakeButton;
		}
		else
		{
			// Jumping zeroes the throttle used for auto-shift drive, while gasInput keeps the raw
			// value.
			accelInput = ((!jumping) ? ControlScript.globalAccel : 0);
			gasInput = ControlScript.globalAccel;
			brakeInput = -ControlScript.globalBrake;
			verticalInput = ControlScript.globalAnalog.x;
			boostButton = Input.GetButton(ControlScript.boostButtonStatic);
			boostButtonDown = Input.GetButtonDown(ControlScript.boostButtonStatic);
			boostButtonUp = Input.GetButtonUp(ControlScript.boostButtonStatic);
			ebrakeInput = ControlScript.globalBrake;
			ebrakeButton = (ControlScript.globalBrake > 0);
			ebrakeButtonDown = Input.GetButtonDown(ControlScript.ebrakeButtonStatic);
		}
		// Angular velocity in local axes: x is pitch, y is yaw and z is roll, as used by the flip
		// logic below.
		velMag = base.rigidbody.velocity.magnitude;
		angVel = base.transform.InverseTransformDirection(base.rigidbody.angularVelocity);
		accelConstant = ((!autoShift) ? gasInput : accelInput);
		brakeConstant = ((!autoShift) ? (-brakeInput) * brakeFactor : accelInput);
		// tempMaxSpeed 72 with boostPower 0.3 gives 72 + 2.16 = 74.16 while boosting, and type 2
		// doubles the bonus to 76.32.
		maxSpeed = tempMaxSpeed + ((!boosting) ? 0 : (tempMaxSpeed * boostPower * 0.1f * ((boostType != 2) ? 1 : 2)));
		fixedDelta = ControlScript.fixedDelta;
		normalDot = Vector3.Dot(normalAverage, Vector3.up);
		upDot = Vector3.Dot(base.transform.up, Vector3.up);
		rightDot = Vector3.Dot(base.transform.right, Vector3.up);
		forwardDot = Vector3.Dot(base.transform.forward, Vector3.up);
		spawnTime += fixedDelta;
		// Tests norm's previous forward, so the ground-aligned pose is kept only while it stays
		// within about 60 degrees of the vehicle's heading. Otherwise it snaps back.
		if (oneGrounded && !(Vector3.Dot(norm.forward, base.transform.forward) <= 0.5f))
		{
			norm.rotation = Quaternion.LookRotation(new Vector3(base.transform.forward.x, (Quaternion.AngleAxis(90, norm.right) * normalAverage).y, base.transform.forward.z), normalAverage);
		}
		else
		{
			norm.rotation = base.transform.rotation;
		}
		// Crab steering is forced off on one- and two-wheel vehicles.
		if (wheels.Length < 3)
		{
			crabSteer = false;
		}
		ebrakeTimer = Mathf.Max(0, ebrakeTimer - fixedDelta);
		groundedTimer += fixedDelta;
		colTime = Mathf.Max(0, colTime - fixedDelta);
		if (shifting)
		{
			shiftTimer -= fixedDelta;
		}
		// Below forward speed 1 the e-brake hold is dropped. The wheel loop re-arms it while the
		// button is still held.
		if (!(Mathf.Abs(forwardSpeed) >= 1))
		{
			ebrakeTimer = 0;
		}
		// For a vehicle the camera is not following, volume scales with distance·0.2, clamped
		// between 0.3 and 1, so it reaches 1 at 5 units away.
		if (((CameraScript)camFollow.GetComponent(typeof(CameraScript))).target != base.transform)
		{
			volumeFactor = Mathf.Min(1, Mathf.Max(0.3f, Vector3.Distance(base.transform.position, camFollow.position) * 0.2f));
		}
		// Completes a pending shift. Landing on gear 0 is replaced by shiftDir, so 1 shifted down
		// becomes -1 and -1 shifted up becomes 1.
		if (!(shiftTimer > 0) && shifting)
		{
			gear = Mathf.Clamp(gear + shiftDir, -1, maxGears);
			gear = ((gear != 0) ? gear : shiftDir);
			shifting = false;
			shiftDir = 0;
			shiftTimer = 0;
		}
		// A crashing body drags along surfaces. In normal driving the near-zero friction keeps
		// body contacts from snagging.
		if (crashing)
		{
			fricMat.dynamicFriction = 0.2f;
			fricMat.staticFriction = 0.3f;
		}
		else
		{
			fricMat.dynamicFriction = 0.01f;
			fricMat.staticFriction = 0.02f;
		}
		if (susCenterOfMass && oneGrounded)
		{
			base.rigidbody.centerOfMass = groundedCenterOfMass;
		}
		else
		{
			base.rigidbody.centerOfMass = startCenterOfMass;
		}
		if (oneGrounded)
		{
			// Downforce applies on 3 or more wheels, or on two wheels when both are down and the
			// lean input is under 0.5. It equals half the local forward speed times
			// downForceFactor, so 40 units/s gives 20.
			if (wheels.Length > 2 || (wheels.Length == 2 && allGrounded && !(Mathf.Abs(verticalInput) >= 0.5f)))
			{
				downForce = Mathf.Abs(base.transform.InverseTransformDirection(base.rigidbody.velocity).z) * 0.5f * downForceFactor;
				base.rigidbody.AddRelativeForce(new Vector3(0, -downForce, 0), ForceMode.Acceleration);
				base.rigidbody.AddRelativeTorque(new Vector3(Mathf.Min(0, downForce) * base.transform.InverseTransformDirection(base.rigidbody.velocity).z, 0, 0), ForceMode.Acceleration);
			}
		}
		// AI-driven vehicles, including any that are crashing, get no air-control input.
		if (ai)
		{
			horFlipAxis = 0;
			vertFlipAxis = 0;
			rollFlipAxis = 0;
		}
		else
		{
			horFlipAxis = steerInput;
			vertFlipAxis = verticalInput;
			rollFlipAxis = Input.GetAxis(ControlScript.rollAxisStatic);
		}
		float flipTarget = vertFlipAxis * 7;
		// Pitch control. Under maxFlipSpeed, it pushes angVel.x toward the target with the error
		// squared and at least 10; target 7 and rate 2 give 25. Upright with no input, it damps
		// pitch by |rate|^1.5·5·upDot.
		if (!(Mathf.Abs(angVel.x) >= maxFlipSpeed) && (vertFlipAxis != 0 || upDot <= 0.8f || Mathf.Abs(rightDot) >= 0.5f || Math.Sign(vertFlipAxis) == Math.Sign(angVel.x)))
		{
			flip.x = Mathf.Sign(flipTarget - angVel.x) * Mathf.Max(10, Mathf.Pow(Mathf.Abs(flipTarget - angVel.x), 2));
		}
		else if (vertFlipAxis == 0 && upDot > 0.8f && Mathf.Abs(rightDot) < 0.5f && Math.Sign(vertFlipAxis) != Math.Sign(angVel.x) && !crashing && stopFlip)
		{
			flip.x = -Mathf.Sign(angVel.x) * Mathf.Pow(Mathf.Abs(angVel.x), 1.5f) * 5 * upDot;
		}
		else
		{
			flip.x = 0;
		}
		// Yaw input is scaled by fixedDelta. The damping branch runs only when heading within the
		// 0.9 dot of horizontal travel, faster than 5 units/s (sqrMagnitude above 25), and not
		// steeply tilted.
		if (horFlipAxis != 0 && !(Mathf.Abs(angVel.y) >= maxFlipSpeed))
		{
			flip.y = horFlipAxis * 7 * fixedDelta;
		}
		else if (Vector3.Dot(base.transform.forward, new Vector3(base.rigidbody.velocity.x, 0, base.rigidbody.velocity.z).normalized) > 0.9f && !(Mathf.Abs(upDot) <= 0.5f) && !(new Vector3(base.rigidbody.velocity.x, 0, base.rigidbody.velocity.z).sqrMagnitude <= 25) && Math.Sign(horFlipAxis) != Math.Sign(angVel.y) && !crashing && stopFlip)
		{
			flip.y = -Mathf.Sign(angVel.y) * Mathf.Pow(Mathf.Abs(angVel.y), 1.5f) * 10 * Vector3.Dot(new Vector3(base.transform.forward.x, 0, base.transform.forward.z).normalized, new Vector3(base.rigidbody.velocity.x, 0, base.rigidbody.velocity.z).normalized);
		}
		else
		{
			flip.y = 0;
		}
		// Roll works like pitch, with damping only when upright (upDot above 0.8) and neither nose
		// nor side strongly tilted.
		if (rollFlipAxis != 0 && !(Mathf.Abs(angVel.z) >= maxFlipSpeed))
		{
			flip.z = rollFlipAxis * 5 * fixedDelta;
		}
		else if (!(upDot <= 0.8f) && !(Mathf.Abs(forwardDot) >= 0.7f) && !(Mathf.Abs(rightDot) >= 0.5f) && Math.Sign(rollFlipAxis) != Math.Sign(angVel.z) && !crashing && stopFlip)
		{
			flip.z = -Mathf.Sign(angVel.z) * Mathf.Pow(Mathf.Abs(angVel.z), 1.5f) * 10 * upDot;
		}
		else
		{
			flip.z = 0;
		}
		// Flip counting runs only in clean air; touching ground or crashing resets it.
		if (!oneGrounded && !crashing)
		{
			flipAmount += angVel.x;
			flips = Mathf.FloorToInt(Mathf.Abs(flipAmount) / (flipDegrees * Mathf.Deg2Rad * 100));
		}
		else
		{
			flipAmount = 0;
			flips = 0;
		}
		if (oneGrounded && !crashing)
		{
			// On the ground air control is cleared, and one- and two-wheel vehicles get the
			// balance and steering help below instead.
			flip = Vector3.zero;
			if (wheels.Length < 3)
			{
				// Presses a bike or unicycle into the surface along the ground normal, with a
				// magnitude of at least 10·0.5 per second.
				base.rigidbody.AddForce(normalAverage * -Mathf.Max(10, Mathf.Abs(forwardSpeed)) * 0.5f * fixedDelta, ForceMode.Acceleration);
				if (wheels.Length == 2)
				{
					// Two-wheel roll balance: a velocity change about local z turns the bike
					// toward targetLean, which Update sets from the analog x axis. The pitch part
					// is scaled by how far the lean input differs from the pitch rate.
					base.rigidbody.AddRelativeTorque(new Vector3(Mathf.Min(0.1f, Mathf.Abs((base.transform.InverseTransformDirection(targetLean) - Vector3.up).z * (Math.Sign(Mathf.Abs(verticalInput - angVel.x) * Mathf.Max(0.1f, Mathf.Abs(verticalInput))) * Mathf.Min(1, Mathf.Abs(Mathf.Abs(verticalInput - angVel.x) * Mathf.Max(0.1f, Mathf.Abs(verticalInput))))))) * Math.Sign((base.transform.InverseTransformDirection(targetLean) - Vector3.up).z * (Math.Sign(Mathf.Abs(verticalInput - angVel.x) * Mathf.Max(0.1f, Mathf.Abs(verticalInput))) * Mathf.Min(1, Mathf.Abs(Mathf.Abs(verticalInput - angVel.x) * Mathf.Max(0.1f, Mathf.Abs(verticalInput)))))), 0, 0.5f * Mathf.Min(Mathf.Max(1, velMag * 0.05f), Mathf.Abs((Vector3.up - base.transform.InverseTransformDirection(targetLean) * 10).x - angVel.z)) * Math.Sign((Vector3.up - base.transform.InverseTransformDirection(targetLean) * 10).x - angVel.z)) * 2 * fixedDelta, ForceMode.VelocityChange);
				}
				else
				{
					// Single wheel: with no steer, or a yaw rate above 5, turnVar damps yaw.
					// Otherwise it yaws by steer at a rate that falls as forward speed rises.
					if (steerInput == 0 || !(Mathf.Abs(angVel.y) <= 5))
					{
						turnVar = -angVel.y * 0.05f * steerSpeed;
					}
					else
					{
						turnVar = steerInput * Mathf.Abs(maxSpeed * 0.1f / Mathf.Max(1, Mathf.Abs(forwardSpeed)) * 0.01f) * 10 * steerSpeed;
					}
					base.rigidbody.AddRelativeTorque(new Vector3(Mathf.Min(3, Mathf.Max(1, velMag * 0.1f), Mathf.Abs((Vector3.up + base.transform.InverseTransformDirection(targetLean) * 10).z - angVel.x)) * Math.Sign((Vector3.up + base.transform.InverseTransformDirection(targetLean) * 10).z - angVel.x) * Mathf.Min(1, Vector3.Angle(base.transform.up, targetLean)) * 0.5f, turnVar * 2 * ((steerInput == 0) ? 1 : Mathf.Abs(steerInput)), Mathf.Min(3, Mathf.Max(1, velMag * 0.1f), Mathf.Abs((Vector3.up - base.transform.InverseTransformDirection(targetLean) * 10).x - angVel.z)) * Math.Sign((Vector3.up - base.transform.InverseTransformDirection(targetLean) * 10).x - angVel.z) * Mathf.Min(1, Vector3.Angle(base.transform.up, targetLean)) * 0.1f) * 2 * fixedDelta, ForceMode.VelocityChange);
				}
				// bikeTurn rises slowly toward 1 while steering and falls ten times slower when
				// released, so a lean-in turn builds over time.
				if (steerInput != 0)
				{
					bikeTurn = Mathf.Lerp(bikeTurn, 1, 0.01f * fixedDelta);
				}
				else
				{
					bikeTurn = Mathf.Lerp(bikeTurn, 0, 0.001f * fixedDelta);
				}
				// Forward-rolling two-wheelers with little side slip get a small push along norm,
				// plus a steering force at the front wheel that grows with lean angle and with
				// speed up to 70.
				if (!(forwardSpeed <= 0) && !(Mathf.Abs(sideSpeed) >= 1) && wheels.Length == 2)
				{
					if (Mathf.Abs(accelConstant) > 0 || !(forwardSpeed <= 30))
					{
						base.rigidbody.AddForce(norm.forward + norm.right * (steer * 0.2f) * Mathf.Abs(forwardSpeed) * fixedDelta, ForceMode.Acceleration);
					}
					base.rigidbody.AddForceAtPosition(bikeTurn * (norm.right * steerInput * Vector3.Angle(base.transform.up, normalAverage) * 0.5f * Mathf.Min(1, Mathf.Abs(forwardSpeed) / 70)) * fixedDelta, wheels[0].position, ForceMode.Acceleration);
				}
				// Counter-steers a side slip: yaw from steer input, scaled by speed, minus up to 1
				// from sideSpeed, clamped to 0.5.
				if (allGrounded && !(Mathf.Abs(sideSpeed) >= 1) && wheels.Length == 2)
				{
					base.rigidbody.AddTorque(normalAverage * Mathf.Min(0.5f, Mathf.Abs(steerInput * Mathf.Min(0.7f, Mathf.Abs(forwardSpeed * 0.005f / 0.2f)) + Mathf.Min(10, Mathf.Abs(sideSpeed)) * 0.1f * -Mathf.Sign(sideSpeed))) * Mathf.Sign(steerInput) * Mathf.Sign(forwardSpeed) * 10 * fixedDelta, ForceMode.Acceleration);
				}
			}
		}
		else
		{
			base.rigidbody.AddRelativeTorque(flip, ForceMode.Acceleration);
			turnVar = 0;
		}
		// A slow, upright, dry airborne vehicle gets angular drag 3 to settle its attitude. Every
		// other case restores the baseline from Start.
		if (!oneGrounded && !(base.rigidbody.angularVelocity.sqrMagnitude >= 1) && !(Vector3.Dot(Vector3.up, base.transform.up) <= 0.8f) && !inWater && !crashing)
		{
			base.rigidbody.angularDrag = 3;
		}
		else
		{
			base.rigidbody.angularDrag = initialAngularDrag;
		}
		// Roll-over assist for 3 or more wheels: lying on a side (right axis within the 0.9 dot of
		// vertical), slow, and touching something, it rolls back toward upright, scaled by
		// flipOverFactor.
		if (wheels.Length > 2 && !(Mathf.Abs(Vector3.Dot(base.transform.right, -Physics.gravity)) <= 0.9f) && base.rigidbody.velocity.sqrMagnitude < 20 && colliding)
		{
			base.rigidbody.AddRelativeTorque(new Vector3(0, 0, Mathf.Max(Vector3.Dot(base.transform.right, -Physics.gravity), Vector3.Dot(-base.transform.right, -Physics.gravity)) * -Mathf.Sign(Vector3.Dot(base.transform.right, -Physics.gravity)) * 0.5f) * flipOverFactor * fixedDelta, ForceMode.Acceleration);
		}
		// stopBrake starts only with the e-brake held, no throttle, speed relative to the ground
		// body under 1, on a surface that is not vertical. Once set it holds without the button
		// while the other conditions last.
		if (!((base.rigidbody.velocity - otherVelocity).sqrMagnitude >= 1) && accelConstant == 0 && ((!stopBrake && ebrakeButton) || stopBrake) && !(Mathf.Abs(normalDot) <= 0.01f))
		{
			stopBrake = true;
		}
		else
		{
			stopBrake = false;
		}
		// Update also refreshes the takeoff time and position on every grounded frame, so a
		// takeoff keeps a start time even when this runs first.
		if (!oneGrounded)
		{
			inAirPrev = true;
		}
		else
		{
			inAirPrev = false;
		}
		// Remembers last step's contact for the landing-impact test before the flags below are
		// reset.
		wasGrounded = oneGrounded;
		// These start at their pass-through values and the wheel loop narrows them. With zero
		// wheels the all- flags stay true and the one- flags stay false.
		allGrounded = true;
		allDrivenGrounded = true;
		oneDrivenGrounded = false;
		oneGrounded = false;
		onlyOneGrounded = false;
		oneEBrakeGrounded = false;
		steerGrounded = false;
		allWheelsPopped = true;
		CarWheelColScript carWheelColScript = null;
		WheelCollider wheelCollider = null;
		WheelHit hit = default(WheelHit);
		for (int i = 0; i < wheels.Length; i++)
		{
			carWheelColScript = (CarWheelColScript)wheels[i].GetComponent(typeof(CarWheelColScript));
			wheelCollider = (WheelCollider)wheels[i].GetComponent(typeof(WheelCollider));
			if (!((CarWheelScript)carWheelColScript.visualWheel.GetComponent(typeof(CarWheelScript))).popped)
			{
				allWheelsPopped = false;
			}
			if (!wheelCollider.isGrounded)
			{
				allGrounded = false;
				if (carWheelColScript.driven)
				{
					allDrivenGrounded = false;
				}
			}
			else
			{
				// Landing impact: speed into the contact normal over hitDieSpeed crashes. velMag
				// 15 at dot 0.8 gives 12, which exceeds the default 10; the crash sound plays once
				// per crash.
				if (wheelCollider.GetGroundHit(out hit) && wasGrounded && velMag * Vector3.Dot(-hit.normal, base.rigidbody.velocity.normalized) > hitDieSpeed)
				{
					if (!crashing && crashSnd != null)
					{
						crashSnd.Play();
						crashSnd.pitch = Time.timeScale;
						crashSnd.volume = Mathf.Clamp01(0.2f + (Mathf.Abs(upSpeed) - Mathf.Abs(hitDieSpeed)) * 0.2f);
					}
					crashing = true;
				}
				// True for the first grounded wheel and false for any later one, so after the loop
				// it means exactly one wheel is down.
				if (!oneGrounded)
				{
					onlyOneGrounded = true;
				}
				else
				{
					onlyOneGrounded = false;
				}
				if (carWheelColScript.driven)
				{
					oneDrivenGrounded = true;
				}
				oneGrounded = true;
				groundedTimer = 0;
				if (carWheelColScript.ebrake)
				{
					oneEBrakeGrounded = true;
				}
				if (carWheelColScript.steered)
				{
					steerGrounded = true;
				}
			}
		}
		balanceGrounded = false;
		normalAverage = Vector3.zero;
		hit = default(WheelHit);
		Vector3 normalSum = default(Vector3);
		float surfaceFriction = 1f;
		otherVelocity = Vector3.zero;
		// Grounded vehicles start with camRoll on and any wheel off a "Roll Camera" surface clears
		// it. While airborne it is cleared only once the drag is 3 or more; otherwise it keeps its
		// last value.
		if (oneGrounded)
		{
			camRoll = true;
		}
		else if (!(base.rigidbody.angularDrag < 3))
		{
			camRoll = false;
		}
		for (int i = 0; i < wheels.Length; i++)
		{
			carWheelColScript = (CarWheelColScript)wheels[i].GetComponent(typeof(CarWheelColScript));
			wheelCollider = (WheelCollider)wheels[i].GetComponent(typeof(WheelCollider));
			// Crab steering makes every wheel steer in the same direction. Otherwise each wheel's
			// initial steer settings are restored.
			carWheelColScript.steered = ((!crabSteer) ? carWheelColScript.initialSteered : true);
			carWheelColScript.inverseSteer = ((!crabSteer) ? carWheelColScript.initialInverseSteer : false);
			if (wheelCollider.GetGroundHit(out hit))
			{
				if (hit.collider.tag != "Roll Camera")
				{
					camRoll = false;
				}
				// Surface grip: a terrain material's friction ×2, or 1 without one; another
				// wheel's average grip; otherwise the collider material's friction ×2. A wheel off
				// the ground keeps the previous wheel's value, since it is declared outside the
				// loop.
				if (hit.collider.GetType() == typeof(TerrainCollider))
				{
					if (((Terrain)hit.collider.GetComponent(typeof(Terrain))).terrainData.physicMaterial != null)
					{
						surfaceFriction = ((Terrain)hit.collider.GetComponent(typeof(Terrain))).terrainData.physicMaterial.dynamicFriction * 2;
					}
					else
					{
						surfaceFriction = 1;
					}
				}
				else if (hit.collider.GetType() == typeof(WheelCollider))
				{
					surfaceFriction = ((((CarWheelColScript)hit.collider.GetComponent(typeof(CarWheelColScript))).grip + ((CarWheelColScript)hit.collider.GetComponent(typeof(CarWheelColScript))).sideGrip) * 0.5f);
				}
				else
				{
					surfaceFriction = hit.collider.material.dynamicFriction * 2;
				}
				// Ground-body velocity at the contact. Later contacts add direction and average
				// magnitude: 4 units/s and 2 units/s along x give 3 units/s along x.
				if (hit.collider.rigidbody != null)
				{
					if (i == 0)
					{
						otherVelocity = hit.collider.rigidbody.GetRelativePointVelocity(hit.collider.transform.InverseTransformPoint(hit.point));
					}
					else
					{
						float previousSpeed = otherVelocity.magnitude;
						float contactSpeed = hit.collider.rigidbody.GetRelativePointVelocity(hit.collider.transform.InverseTransformPoint(hit.point)).magnitude;
						otherVelocity += hit.collider.rigidbody.GetRelativePointVelocity(hit.collider.transform.InverseTransformPoint(hit.point));
						otherVelocity.Normalize();
						otherVelocity *= (previousSpeed + contactSpeed) * 0.5f;
					}
				}
				// Each grounded normal is added and renormalized. Airborne wheels after the first
				// only renormalize the running sum, and the sum becomes zero if wheel 0 is
				// airborne and no earlier wheel was grounded.
				if (i == 0)
				{
					normalAverage = hit.normal;
					normalAverage.Normalize();
					normalSum = normalAverage;
				}
				else
				{
					normalAverage = hit.normal + normalSum;
					normalAverage.Normalize();
					normalSum = normalAverage;
				}
			}
			else if (i == 0)
			{
				normalAverage = Vector3.zero;
				normalSum = Vector3.zero;
			}
			else
			{
				normalAverage = Vector3.zero + normalSum;
				normalAverage.Normalize();
				normalSum = normalAverage;
			}
			// A wheel in the air with ground within min(2, 4·susMax) below marks the vehicle as
			// balancing on some wheels.
			if (oneGrounded && !allGrounded && wheels.Length > 2 && !wheelCollider.isGrounded && Physics.Raycast(wheels[i].position, -wheels[i].up, Mathf.Min(2, susMax * 4)))
			{
				balanceGrounded = true;
			}
			int wheelDir = ((!carWheelColScript.invert) ? 1 : (-1));
			int steerDir = ((!carWheelColScript.inverseSteer) ? 1 : (-1));
			if (carWheelColScript.driven && ignition)
			{
				// Speed cap: forward gears use maxSpeed, and reverse uses 30% of it because the
				// sign term evaluates to 1 only at gear -1. With maxSpeed 72 and full throttle,
				// reverse stops pushing at 21.6. Manual reverse can still push while moving
				// forward.
				if ((((Mathf.Abs(forwardSpeed) < (maxSpeed - maxSpeed * Mathf.Abs(Math.Sign(Math.Sign(gear) - Mathf.Abs(Mathf.Min(1, Mathf.Abs(gear)))) * 0.7f)) * Mathf.Abs(accelConstant) || (gear == -1 && !autoShift && !(forwardSpeed <= 0))) && wheels.Length > 1) || (!(Mathf.Abs(forwardSpeed) >= maxSpeed * Mathf.Abs(accelConstant)) && wheels.Length == 1)) && (wheelCollider.isGrounded || !onlyOneGrounded))
				{
					// Torque is normalized to wheel size: 0.44/radius is 1 for radius 0.44 and 2
					// for radius 0.22.
					wheelCollider.motorTorque = wheelTorque * wheelDir * Mathf.Abs(accelConstant) * driveFactor * (0.44f / wheelCollider.radius);
				}
				else
				{
					wheelCollider.motorTorque = 0;
					// Engine braking grows as speed drops: Max(1, 10-|v|) is 10 at standstill and
					// 1 at 9 units/s or more.
					wheelCollider.brakeTorque = 10 * Mathf.Max(1, 10 - Mathf.Abs(forwardSpeed)) * (0.44f / wheelCollider.radius) * brake;
				}
			}
			else if ((!(forwardSpeed >= 0) && !(accelInput <= 0) && autoShift) || (!autoShift && !(gasInput <= 0) && Mathf.Sign(forwardSpeed) != Mathf.Sign(gear) && !(Mathf.Abs(forwardSpeed) <= 0)))
			{
				wheelCollider.brakeTorque = 70 * brake * (0.44f / wheelCollider.radius);
			}
			else
			{
				wheelCollider.brakeTorque = 10 * Mathf.Max(1, 10 - Mathf.Abs(forwardSpeed)) * (0.44f / wheelCollider.radius) * brake;
			}
			if (!ignition)
			{
				wheelCollider.motorTorque = 0;
			}
			if (carWheelColScript.steered)
			{
				wheelCollider.steerAngle = steer * steerDir;
			}
			// Service brake: with autoShift, negative accel while the wheel rolls forward, or
			// positive accel while it rolls backward. A two-wheeler with one driven wheel airborne
			// counts as rolling. E-brake wheels are excluded while their e-brake is engaging or
			// active.
			if (((((wheelCollider.rpm * wheelDir > 0 || (onlyOneGrounded && !allDrivenGrounded && wheels.Length == 2)) && brakeConstant < 0) || ((wheelCollider.rpm * wheelDir < 0 || (onlyOneGrounded && !allDrivenGrounded && wheels.Length == 2)) && ((!(accelConstant <= 0) && autoShift) || (!(brakeConstant >= 0) && !autoShift)))) && (!carWheelColScript.ebrake || (!ebrakeButtonDown && ebrakeTimer <= 0))) || (!ignition && !(brakeConstant >= 0)))
			{
				wheelCollider.motorTorque = 0;
				wheelCollider.brakeTorque = Mathf.Abs(brakeConstant) * 70 * brake + Mathf.Max(0, 10 - forwardSpeed) * (0.44f / wheelCollider.radius);
			}
			else
			{
				wheelCollider.brakeTorque = 0;
			}
			// Holding the e-brake re-arms its 30-unit timer every step, and stopBrake reuses this
			// branch.
			if (ebrakeButton || ebrakeTimer > 0 || stopBrake)
			{
				if (ebrakeButton)
				{
					ebrakeTimer = 30;
				}
				if (carWheelColScript.ebrake)
				{
					wheelCollider.motorTorque = 0;
					if (wheelCollider.isGrounded)
					{
						// A grounded e-brake wheel gets (120 + 30·k)·0.5, where k is 1 for 3+
						// wheels or forward motion and 0 for a reversing bike, so 75 or 60 before
						// scaling. An airborne e-brake wheel is locked outright.
						wheelCollider.brakeTorque = (120 + 30 * Mathf.Max((wheels.Length < 3) ? 0 : 1, Mathf.Clamp01(Mathf.Sign(forwardSpeed)))) * 0.5f * (0.44f / wheelCollider.radius) * brake;
					}
					else
					{
						wheelCollider.brakeTorque = 10000;
					}
				}
				else if (!oneEBrakeGrounded && wheels.Length > 1 && oneGrounded)
				{
					wheelCollider.motorTorque = 0;
					wheelCollider.brakeTorque = 70 * brake * (0.44f / wheelCollider.radius);
				}
			}
			// Side grip scale: a two-wheeler sliding faster than 10 ramps in over 2 units; two or
			// fewer wheels double; a driving wheel gets ×70/maxDrive, which is about 1.17 at
			// maxDrive 60.
			float sideScale = ((!(wheels.Length == 2 && !(Mathf.Abs(sideSpeed) <= 10))) ? 1 : Mathf.Min(1, (Mathf.Abs(sideSpeed) - 10) * 0.5f)) * ((wheels.Length >= 3) ? 1 : 2) * ((!(carWheelColScript.driven && !(Mathf.Abs(drive) <= 0))) ? 1 : (70 / maxDrive)) * carWheelColScript.sideGrip * carWheelColScript.wideFric;
			float sideFrictionFactor;
			// Three regimes: near standstill, very high grip (1000/v², so 250 at sqrMagnitude 4);
			// e-braking or launching slower than the torque-based threshold, nearly none;
			// otherwise grip inverse to slip.
			if (base.rigidbody.velocity.sqrMagnitude < 5 || (carWheelColScript.ebrake && (ebrakeButton || ebrakeTimer > 0)) || (!(Mathf.Abs(forwardSpeed) >= 13 * (wheelTorque / 70) * driveFactor * accelConstant) && accelConstant != 0 && carWheelColScript.driven && Mathf.Sign((!autoShift) ? gasInput : accelInput) == Mathf.Sign(forwardSpeed)))
			{
				if (!(base.rigidbody.velocity.sqrMagnitude >= 5))
				{
					sideFrictionFactor = 1000 / Mathf.Max(0.01f, base.rigidbody.velocity.sqrMagnitude);
				}
				else if ((carWheelColScript.ebrake && (ebrakeButton || ebrakeTimer > 0)) || (!(Mathf.Abs(forwardSpeed) >= 13 * (wheelTorque / 70) * driveFactor * ((Mathf.Abs(accelConstant) <= Mathf.Abs(steerInput)) ? (Mathf.Abs(steerInput) * Mathf.Sign(forwardSpeed)) : accelConstant)) && accelConstant != 0 && carWheelColScript.driven && Mathf.Sign((!autoShift) ? gasInput : accelInput) == Mathf.Sign(forwardSpeed)))
				{
					sideFrictionFactor = 100 / (velMag * 0.5f) * Mathf.Pow(fixedDelta, 2);
				}
				else
				{
					sideFrictionFactor = 0;
				}
			}
			else
			{
				// 1000 (2000 for an unsteered single wheel) times clamp(0.1/slip, 0.005, 1) times
				// fixedDelta²; slip 0.5 keeps 20%. Holding the e-brake halves the slip term, which
				// doubles that fraction.
				sideFrictionFactor = ((!carWheelColScript.steered) ? ((wheels.Length <= 1) ? 2000 : 1000) : 1000) * Mathf.Min(1, Mathf.Max(0.005f, 0.1f / (((!carWheelColScript.steered) ? Mathf.Abs(sideSpeed) : Mathf.Abs((base.transform.InverseTransformDirection(base.rigidbody.velocity.normalized + new Vector3(0, -Mathf.Abs(steer) * ((!(wheels.Length > 2 && !(Mathf.Abs(sideSpeed) >= 3))) ? 0 : 1), 0).normalized) * velMag).x)) * ((!ebrakeButton) ? 1 : 0.5f))) * Mathf.Pow(fixedDelta, 2));
			}
			WheelFrictionCurve sidewaysCurve = wheelCollider.sidewaysFriction;
			sidewaysCurve.extremumValue = sideScale * (surfaceFriction * sideFrictionFactor);
			wheelCollider.sidewaysFriction = sidewaysCurve;
			if (ebrakeButton || !(ebrakeTimer <= 0))
			{
				// E-brake wheels use band 0. Other wheels use 1 when no e-brake wheel is grounded,
				// and otherwise -1, which gives zero forward friction.
				forFricConstant = (!carWheelColScript.ebrake) ? ((!oneEBrakeGrounded && wheels.Length > 1) ? 1 : (-1)) : 0;
			}
			else if ((((wheelCollider.rpm * wheelDir > 0 || (onlyOneGrounded && !allDrivenGrounded && wheels.Length == 2)) && brakeConstant < 0) || ((wheelCollider.rpm * wheelDir < 0 || (onlyOneGrounded && !allDrivenGrounded && wheels.Length == 2)) && ((!(accelConstant <= 0) && autoShift) || (!(brakeConstant >= 0) && !autoShift)))) && (!carWheelColScript.ebrake || (!ebrakeButton && !(ebrakeTimer > 0))))
			{
				forFricConstant = 1;
			}
			else
			{
				forFricConstant = 2;
			}
			// Band results are clamped: 0 to 100..6000 from brake over rpm, 1 to 1000..2000 from
			// rpm over brake, 2 to 1500..3000 from rpm over motor. Band 2 with rpm 100, maxDrive
			// 60 and motor 50 gives 5000·38.7/50 ≈ 3873, clamped to 3000. Steep surfaces triple
			// grip on 3+ wheels.
			float forwardExtremum = Mathf.Max(1, Mathf.Max(0, forwardDot * Mathf.Sign(gear)) * (4 - Mathf.Abs(forwardSpeed)) * Mathf.Max(1, 2 * Mathf.Abs(1 / carWheelColScript.grip))) * ((wheels.Length >= 3) ? (1 + (2 - 2 * Mathf.Abs(normalDot))) : 1) * ((!(carWheelColScript.driven && !(Mathf.Abs(drive) <= 0))) ? 1 : (70 / maxDrive)) * ((!(accelConstant != 0 && carWheelColScript.driven && gear < 2)) ? 1 : Mathf.Pow(maxDrive / (Mathf.Abs(wheelTorque * accelConstant) + 5), 2)) * carWheelColScript.grip * carWheelColScript.wideFric * (surfaceFriction * Mathf.Min((forFricConstant != 0) ? ((forFricConstant != 1) ? ((forFricConstant != 2) ? 0 : 3000) : 2000) : 6000, Mathf.Max((forFricConstant != 0) ? ((forFricConstant != 1) ? ((forFricConstant != 2) ? 0 : 1500) : 1000) : 100, ((forFricConstant != 0) ? ((forFricConstant != 1) ? ((forFricConstant != 2) ? 0 : 5000) : 3000) : 4000) * ((forFricConstant != 0) ? ((forFricConstant != 1) ? ((forFricConstant != 2) ? 0 : (Mathf.Sqrt(Mathf.Abs(wheelCollider.rpm) * (maxDrive / 4)) / Mathf.Max(Mathf.Abs(wheelCollider.motorTorque), 1))) : (Mathf.Sqrt(Mathf.Abs(wheelCollider.rpm) * 4) / Mathf.Max(Mathf.Abs(wheelCollider.brakeTorque), 1))) : Mathf.Min(100, Mathf.Max(4 * Mathf.Abs(wheelCollider.brakeTorque) / (Mathf.Abs(wheelCollider.rpm) / 4), 1))))));
			WheelFrictionCurve forwardCurve = wheelCollider.forwardFriction;
			forwardCurve.extremumValue = forwardExtremum;
			wheelCollider.forwardFriction = forwardCurve;
			// Near standstill or parked, side grip is raised to 1000/v² so the vehicle does not
			// creep sideways; vertical surfaces are skipped.
			if (base.rigidbody.velocity.sqrMagnitude < 5 || stopBrake)
			{
				if (!(Mathf.Abs(normalDot) <= 0.01f))
				{
					WheelFrictionCurve stopSideCurve = wheelCollider.sidewaysFriction;
					stopSideCurve.extremumValue = carWheelColScript.sideGrip * carWheelColScript.wideFric * (surfaceFriction * (1000 / Mathf.Max(0.01f, base.rigidbody.velocity.sqrMagnitude)));
					wheelCollider.sidewaysFriction = stopSideCurve;
				}
			}
			// Forward grip of 10000/v² holds a stopped vehicle in place when there is no throttle,
			// or when braking while rolling forward.
			if ((!(base.rigidbody.velocity.sqrMagnitude >= 1) && ((accelConstant == 0 || (!(brakeConstant >= 0) && !(forwardSpeed <= 0))) && Mathf.Abs(normalDot) > 0.01f)) || stopBrake)
			{
				WheelFrictionCurve stopForwardCurve = wheelCollider.forwardFriction;
				stopForwardCurve.extremumValue = carWheelColScript.grip * carWheelColScript.wideFric * (surfaceFriction * (10000 / Mathf.Max(0.01f, base.rigidbody.velocity.sqrMagnitude)));
				wheelCollider.forwardFriction = stopForwardCurve;
			}
		}
		if (normalAverage != Vector3.zero)
		{
			lastNormal = normalAverage;
		}
		// Drift torque needs side slip over 1, forward speed over 5, throttle matching the
		// direction of travel (or side slip over 5), and grounded steered wheels.
		if (!(Mathf.Abs(sideSpeed) <= 1) && !(Mathf.Abs(forwardSpeed) <= 5) && (((!autoShift) ? (Math.Sign(accelConstant) * Math.Sign(gear)) : Math.Sign(accelConstant)) == Math.Sign(forwardSpeed) || !(Mathf.Abs(sideSpeed) <= 5)) && steerGrounded && !crabSteer)
		{
			// Counter-rotating yaw pushes harder (at least 8) than yaw already turning with the
			// steer (3). The brake input adds more, and the approach rate is
			// clamp01(steerSpeed)·fixedDelta.
			driftTorque = Mathf.Lerp(driftTorque, (steerInput * (((forwardSpeed >= 0) ? Mathf.Sign(forwardSpeed) : ((!autoShift) ? (Mathf.Sign(accelConstant) * -Mathf.Sign(gear)) : Mathf.Sign(accelConstant))) * ((!autoShift) ? Mathf.Sign(forwardSpeed) : 1)) * ((Math.Sign(angVel.y) != Math.Sign(steerInput) * Mathf.Sign(forwardSpeed)) ? Mathf.Max(8, Mathf.Abs(angVel.y) * 10) : 3) + Math.Sign(steerInput) * (ControlScript.globalBrake * Mathf.Sign(forwardSpeed) * steerSpeed) * 10) * Mathf.Max(1, steerSpeed), Mathf.Clamp01(steerSpeed) * fixedDelta);
			base.rigidbody.AddRelativeTorque(new Vector3(0, driftTorque, 0) * fixedDelta, ForceMode.Acceleration);
		}
		else
		{
			driftTorque = Mathf.Lerp(driftTorque, 0, Mathf.Clamp01(steerSpeed) * fixedDelta);
		}
		// Above about 3.16 rad/s of spin (sqrMagnitude 10) on the ground, all rotation is damped.
		if (!(base.rigidbody.angularVelocity.sqrMagnitude <= 10) && oneGrounded)
		{
			base.rigidbody.AddTorque((-base.rigidbody.angularVelocity) * 40 * fixedDelta, ForceMode.Acceleration);
		}
		if (oneGrounded && wheels.Length > 2 && !(Mathf.Abs(Vector3.Dot(base.transform.right, normalAverage)) <= 0.1f))
		{
			// Roll-over guard: faster than about 7 units/s with a wheel balancing and the body
			// tilted against the surface, it rolls back by a fixed 40·fixedDelta.
			if (!(base.rigidbody.velocity.sqrMagnitude <= 50) && balanceGrounded && avoidRollOver)
			{
				base.rigidbody.AddRelativeTorque(new Vector3(0, 0, -Vector3.Dot(base.transform.right, normalAverage) * 2).normalized * 40 * fixedDelta, ForceMode.Acceleration);
			}
		}
		if (!(Mathf.Abs(sideSpeed) > 1) && wheels.Length > 2 && !(base.rigidbody.velocity.sqrMagnitude <= 2) && steerGrounded && !crabSteer)
		{
			// Extra yaw on slopes for 3+ wheels, proportional to how far the surface leans from
			// horizontal.
			base.rigidbody.AddRelativeTorque(new Vector3(0, 1 - Mathf.Abs(Vector3.Dot(Vector3.up, normalAverage)), 0).normalized * steerInput * Mathf.Sign(forwardSpeed) * 4 * fixedDelta, ForceMode.Acceleration);
		}
		if (!(Mathf.Abs(forwardSpeed) >= 13) && steerGrounded && !crabSteer)
		{
			if (wheels.Length != 2 || !onlyOneGrounded)
			{
				// Low-speed turning help below 13: full throttle with wheelTorque 70 at speed 3
				// gives steer·10·0.3 = 3·steer.
				base.rigidbody.AddRelativeTorque(new Vector3(0, steerInput * Mathf.Abs(accelConstant) * (13 - Mathf.Abs(forwardSpeed)) * 0.3f / (70 / (wheelTorque * Mathf.Abs(accelConstant))), 0) * fixedDelta, ForceMode.Acceleration);
			}
		}
		if (!(forwardSpeed >= 1) && steerGrounded && !ebrakeButton && !crabSteer)
		{
			// When slow or reversing, the yaw rate is damped against the steer direction while the
			// manual throttle, or the negative auto throttle, is held.
			base.rigidbody.AddRelativeTorque(new Vector3(0, steerInput * angVel.y * -Math.Sign(steerInput) * (Mathf.Min(20, Mathf.Abs(forwardSpeed)) * 0.25f) * Mathf.Max(0, accelConstant * ((!autoShift) ? 1 : (-1))), 0) * steerSpeed * fixedDelta, ForceMode.Acceleration);
		}
		// A slow two-wheeler on one wheel pivots in place with steer input, or has its yaw damped
		// when there is no steer.
		if (wheels.Length == 2 && onlyOneGrounded && !(Mathf.Abs(forwardSpeed) >= 5))
		{
			if (steerInput != 0)
			{
				base.rigidbody.AddTorque(normalAverage * steerInput * 10 * fixedDelta, ForceMode.Acceleration);
			}
			else
			{
				base.rigidbody.AddTorque(normalAverage * -norm.InverseTransformDirection(base.rigidbody.angularVelocity).y * 10, ForceMode.Acceleration);
			}
		}
		if (steerGrounded && wheels.Length > 2 && !(Mathf.Abs(sideSpeed) >= 1) && !(forwardSpeed <= 10) && !crabSteer)
		{
			base.rigidbody.AddRelativeForce(new Vector3(steerInput * 20 * Mathf.Min(0.8f, 2 - Mathf.Abs(normalDot)) * Mathf.Min(1, forwardSpeed / 20), 0, 0), ForceMode.Acceleration);
			base.rigidbody.AddRelativeTorque(new Vector3(0, steerInput * 3 * Mathf.Min(0.5f, 2 - Mathf.Abs(normalDot)), 0) * Mathf.Min(1, forwardSpeed / 20), ForceMode.Acceleration);
		}
		// Extra gravity while airborne and touching nothing, until falling faster than 5×
		// gravity's y.
		if (!(base.rigidbody.velocity.y <= Physics.gravity.y * 5) && !oneGrounded && !colliding)
		{
			base.rigidbody.AddForce(new Vector3(0, -gravityFactor, 0), ForceMode.Acceleration);
		}
		// The ai flag is forced off whenever the vehicle is not crashing, so outside a crash the
		// player path in both loops supplies input.
		if (!crashing)
		{
			rollCrash = false;
			if (!ignition)
			{
				ToggleIgnition();
			}
			lastValidYPos = base.transform.position.y;
			ai = false;
		}
		else
		{
			// A crash frees every constraint, cuts the ignition through ToggleIgnition, and
			// disables air control by setting maxFlipSpeed to 0.
			base.rigidbody.constraints = RigidbodyConstraints.None;
			if (ignition)
			{
				ToggleIgnition();
			}
			maxFlipSpeed = 0;
			ai = true;
		}
		// Picks a reference axis for the whoosh test from the dominant spin axis.
		if (!(Mathf.Abs(Vector3.Dot(base.rigidbody.angularVelocity.normalized, base.transform.forward)) <= 0.5f))
		{
			angVelRelative = base.transform.right;
		}
		else if (!(Mathf.Abs(Vector3.Dot(base.rigidbody.angularVelocity.normalized, base.transform.right)) <= 0.5f))
		{
			angVelRelative = base.transform.forward;
		}
		else if (!(Mathf.Abs(Vector3.Dot(base.rigidbody.angularVelocity.normalized, base.transform.up)) <= 0.5f))
		{
			angVelRelative = base.transform.forward;
		}
		else
		{
			angVelRelative = base.transform.right;
		}
		if (spinWhoosh != null)
		{
			rotDot = Mathf.Abs(Vector3.Dot((ControlScript.cam.position - base.transform.position).normalized, angVelRelative));
			// The whoosh plays on the rising edge only, when the camera lines up with the axis,
			// the spin is above about 3.16 rad/s, the vehicle is airborne and the camera pos is 0.
			// A sqrMagnitude of 100 gives pitch 0.5, clamped up to 0.7.
			if (!(rotDot <= 0.8f) && !(prevRotDot > 0.8f) && !(base.rigidbody.angularVelocity.sqrMagnitude <= 10) && !oneGrounded && ((CameraScript)camFollow.GetComponent(typeof(CameraScript))).pos == 0)
			{
				spinWhoosh.Play();
				spinWhoosh.pitch = Time.timeScale * Mathf.Clamp(Mathf.Max(10, base.rigidbody.angularVelocity.sqrMagnitude) / 200, 0.7f, 2);
			}
			prevRotDot = rotDot;
		}
		if (!oneGrounded && !crashing)
		{
			// In clean air it pitches about the axis across horizontal travel, so the nose follows
			// the arc. This fades as spin approaches 1 rad/s or when upside down.
			base.rigidbody.AddTorque(Quaternion.AngleAxis(90, Vector3.up) * new Vector3(base.rigidbody.velocity.x, 0, base.rigidbody.velocity.z) * 0.2f * Mathf.Max(0, 1 - angVelMag) * Mathf.Clamp01(upDot) * fixedDelta, ForceMode.Acceleration);
		}
	}

	public virtual void Update()
	{
		// Input is also read per frame, since GetButtonDown edges can fall between fixed steps.
		if (!ai)
		{
			accelInput = ((!jumping) ? ControlScript.globalAccel : 0);
			gasInput = ControlScript.globalAccel;
			brakeInput = -ControlScript.globalBrake;
			verticalInput = ControlScript.globalAnalog.x;
			boostButton = Input.GetButton(ControlScript.boostButtonStatic);
			boostButtonDown = Input.GetButtonDown(ControlScript.boostButtonStatic);
			boostButtonUp = Input.GetButtonUp(ControlScript.boostButtonStatic);
			ebrakeInput = ControlScript.globalBrake;
			ebrakeButton = (ControlScript.globalBrake > 0);
			ebrakeButtonDown = Input.GetButtonDown(ControlScript.ebrakeButtonStatic);
		}
		velMag = base.rigidbody.velocity.magnitude;
		angVelMag = base.rigidbody.angularVelocity.magnitude;
		accelConstant = ((!autoShift) ? gasInput : accelInput);
		brakeConstant = ((!autoShift) ? -brakeInput : accelInput);
		maxSpeed = tempMaxSpeed + ((!boosting) ? 0 : (tempMaxSpeed * boostPower * 0.1f * ((boostType != 2) ? 1 : 2)));
		delta = ControlScript.delta;
		// Speeds are relative to the body under the wheels, so riding a moving platform reads as
		// standing still.
		speedConstant = base.transform.InverseTransformDirection(base.rigidbody.velocity - otherVelocity);
		crabConstant = crabby.InverseTransformDirection(base.rigidbody.velocity - otherVelocity);
		if (debugTeleport && (Input.GetAxis(ControlScript.changeCamPosButtonStatic) < 0 || Input.GetButtonDown(ControlScript.respawnButtonStatic)))
		{
			base.rigidbody.MovePosition(ControlScript.spawnPoint);
			base.rigidbody.MoveRotation(Quaternion.LookRotation(ControlScript.spawnRot, Vector3.up));
			base.rigidbody.velocity = Vector3.zero;
			base.rigidbody.angularVelocity = Vector3.zero;
			crashing = false;
		}
		// Reset only when the rounded pitch or roll is nonzero. It puts the vehicle one unit above
		// lastValidYPos, moves x to the spawn point's x, and keeps z.
		if (resetRotation && Input.GetButtonDown(ControlScript.resetButtonStatic) && (Mathf.Round(base.transform.eulerAngles.x) != 0 || Mathf.Round(base.transform.eulerAngles.z) != 0))
		{
			base.rigidbody.MoveRotation(Quaternion.LookRotation(ControlScript.spawnRot, Vector3.up));
			Vector3 resetPosition = base.transform.position;
			resetPosition.y = lastValidYPos + 1;
			base.transform.position = resetPosition;
			resetPosition = base.transform.position;
			resetPosition.x = ControlScript.spawnPoint.x;
			base.transform.position = resetPosition;
			base.rigidbody.angularVelocity = Vector3.zero;
			base.rigidbody.velocity = Vector3.zero;
			crashing = false;
		}
		if (hasEngine)
		{
			if (ignition)
			{
				engine.enabled = true;
				if (canBoost)
				{
					boostSnd.enabled = true;
					boostStartSource.enabled = true;
				}
			}
			else
			{
				if (canBoost)
				{
					boostSnd.enabled = false;
					boostStartSource.enabled = false;
				}
				// Zeroing throttle here stops drive, boost and engine sound from reacting later
				// this frame while the ignition is off.
				accelConstant = 0;
			}
		}
		RaycastHit shadowHit = default(RaycastHit);
		if (shadow != null && shadow.gameObject.activeSelf)
		{
			// Within 10 fixed units of ground contact and roughly upright, the shadow keeps its
			// grounded pose. Otherwise a downward raycast places it above the hit and shrinks it
			// with distance.
			if (!(groundedTimer >= 10) && !(Vector3.Dot(base.transform.up, lastNormal) <= 0.7f))
			{
				shadow.enabled = true;
				shadow.transform.localEulerAngles = new Vector3(90, 90, 0);
				shadow.transform.localPosition = initialShadowPos;
				shadow.farClipPlane = groundedShadowFarClip;
				shadow.nearClipPlane = groundedShadowNearClip;
				shadow.aspectRatio = initialShadowAspect;
			}
			else if (Physics.Raycast(base.transform.position, -Vector3.up, out shadowHit, averageSusDistance + averageWheelRadius * 2 + initialShadowPos.y + 1.5f, 9))
			{
				shadow.enabled = true;
				shadow.transform.position = shadowHit.point + new Vector3(0, averageSusDistance + averageWheelRadius * 2 + initialShadowPos.y + 1.5f - shadowHit.distance - (1 - Mathf.Max(0, Vector3.Dot(base.transform.up, Vector3.up))), 0);
				shadow.transform.rotation = Quaternion.LookRotation(-Vector3.up, (Mathf.Abs(Vector3.Dot(Vector3.up, base.transform.up)) >= 0.5f) ? base.transform.right : base.transform.up);
				shadow.farClipPlane = groundedShadowFarClip * 2 - shadowHit.distance;
				shadow.nearClipPlane = 2 - Mathf.Min(2, shadowHit.distance);
				// The aspect ratio goes to 1 as the nose points straight up or down, and to the
				// original aspect when level.
				shadow.aspectRatio = Mathf.Abs(forwardDot) + initialShadowAspect * (1 - Mathf.Abs(forwardDot));
			}
			else
			{
				shadow.enabled = false;
			}
		}
		if (canSink)
		{
			if (inWater)
			{
				// Density rises 0.0001·sinkSpeed per delta unit, up to 2. From 1 at sinkSpeed 1,
				// it needs 5000 units to pass 1.5 and cut the ignition.
				density = Mathf.Min(2, density + 0.0001f * sinkSpeed * delta);
			}
			else
			{
				density = Mathf.Max(initialDensity, density - 0.0001f * sinkSpeed * delta);
			}
			if (!(density <= 1.5f) && canSink)
			{
				ignition = false;
			}
			else
			{
				ignition = wantsToBeOn;
			}
		}
		// The same norm alignment as in FixedUpdate, repeated so per-frame code sees the current
		// ground direction.
		if (oneGrounded && !(Vector3.Dot(norm.forward, base.transform.forward) <= 0.5f))
		{
			norm.rotation = Quaternion.LookRotation(new Vector3(base.transform.forward.x, (Quaternion.AngleAxis(90, norm.right) * normalAverage).y, base.transform.forward.z), normalAverage);
		}
		else
		{
			norm.rotation = base.transform.rotation;
		}
		if (wheels.Length == 2)
		{
			// Two-wheelers lean straight from the analog x axis. A single wheel blends speed,
			// ground normal, brake, steer and side slip into a lean that it eases toward.
			targetLean = new Vector3(0, 0, ControlScript.globalAnalog.x);
		}
		else if (wheels.Length == 1)
		{
			if (normalDot > 0.8f || !(velMag >= 5))
			{
				targetLean = Vector3.Lerp(targetLean, (norm.up * (Mathf.Min(10, Mathf.Abs(forwardSpeed)) * 0.1f * Mathf.Sign(forwardSpeed)) + Vector3.up * (1 - Mathf.Min(10, Mathf.Abs(forwardSpeed)) * 0.1f * Mathf.Sign(forwardSpeed)) + norm.up * ((Vector3.Dot(Vector3.up, norm.up) + 1) * 0.5f) + norm.TransformDirection(Vector3.forward * -drive * ((ControlScript.globalBrake > 0) ? 0 : 0.001f) + Vector3.forward * ControlScript.globalBrake * (Mathf.Min(10, Mathf.Abs(forwardSpeed)) * 0.05f * Mathf.Sign(forwardSpeed)) + (Vector3.right * steerInput * Mathf.Min(0.8f, Mathf.Abs(forwardSpeed * 0.005f / 0.2f)) * Mathf.Sign(forwardSpeed) + Vector3.right * (Mathf.Min(10, Mathf.Abs(sideSpeed)) * 0.1f * -Mathf.Sign(sideSpeed))))).normalized, 0.01f * delta);
			}
			else
			{
				targetLean = normalAverage;
			}
		}
		Debug.DrawRay(base.transform.position, norm.up * 2, Color.yellow);
		Debug.DrawRay(base.transform.position, norm.forward * 2, Color.red);
		Debug.DrawRay(base.transform.position, targetLean, Color.green);
		// crabby follows steer so crab-mode speeds below are measured along the steered heading.
		if (crabby != null)
		{
			Vector3 localEulerAngles = crabby.localEulerAngles;
			localEulerAngles.y = steer;
			crabby.localEulerAngles = localEulerAngles;
		}
		if (!crabSteer)
		{
			forwardSpeed = speedConstant.z;
			sideSpeed = speedConstant.x;
			upSpeed = speedConstant.y;
		}
		else
		{
			forwardSpeed = crabConstant.z;
			sideSpeed = crabConstant.x;
			upSpeed = crabConstant.y;
		}
		if (hasEngine)
		{
			engine.pitch = tempPitch;
		}
		slip = 0;
		// Type 3 meter rules: while not boosting, a full tempBoost refills boost, and not sliding
		// or crashing empties both. While boosting, the same test empties tempBoost. The condition
		// is the negation of the drift test in this method.
		if (boostType == 3)
		{
			if (!boosting)
			{
				if (tempBoost == 1)
				{
					boost = 1;
				}
				if ((crashing || (Mathf.Abs(sideSpeed) <= 3 || !(Mathf.Abs(forwardSpeed) > 8)) && (Mathf.Abs(sideSpeed) <= Mathf.Abs(forwardSpeed) || !(Mathf.Abs(forwardSpeed) > 2)) && oneGrounded) || crashing)
				{
					tempBoost = 0;
					boost = 0;
				}
			}
			else if ((crashing || (Mathf.Abs(sideSpeed) <= 3 || !(Mathf.Abs(forwardSpeed) > 8)) && (Mathf.Abs(sideSpeed) <= Mathf.Abs(forwardSpeed) || !(Mathf.Abs(forwardSpeed) > 2)) && oneGrounded) || crashing)
			{
				tempBoost = 0;
			}
			// Type 3 power grows 0.01 per chained boost.
			boostPower = initialBoostPower + boostChain * 0.01f;
		}
		// Start rules: type 1 needs either meter full, types 2 and 4 need boost full, type 3 needs
		// tempBoost full, and type 0 needs any boost above 0. All types also need a forward gear
		// and throttle beating brake, speed over 5 or airborne.
		if (ignition && !(boostPower <= 0) && !(boost <= 0) && (((tempBoost == 1 || boost == 1) && boostType == 1) || (boost == 1 && (boostType == 2 || boostType == 4)) || ((tempBoost == 1 && boostType == 3) || boostType == 0)) && !crashing && boostButtonDown && gear > 0 && ((!(accelConstant <= 0) && accelConstant > brakeInput) || forwardSpeed > 5 || ((boostType == 1 && boosting) || !oneGrounded)))
		{
			wantsToBoost = true;
		}
		// Types 2 and 4 run from one press: releasing does not stop a running boost. They end on
		// ignition loss, a crash or an empty tank.
		bool boostNotHeld;
		if (boostType != 2 && boostType != 4)
		{
			// Held types stop as soon as any start condition fails, except meter fullness.
			boostNotHeld = !(ignition && boostPower > 0 && boost > 0 && !crashing && boostButton && gear > 0 && ((accelConstant > 0 && accelConstant > brakeInput) || forwardSpeed > 5 || (boostType == 1 && boosting) || !oneGrounded));
		}
		else
		{
			boostNotHeld = !(ignition && !crashing && boostPower > 0 && boost > 0);
		}
		if ((boostButtonUp && !((boostType == 2 || boostType == 4) && (boosting || !(boost > 0)))) || boostNotHeld)
		{
			wantsToBoost = false;
		}
		if (wantsToBoost && canBoost)
		{
			if (!boosting)
			{
				boostStartSource.Stop();
				boostStartSource.volume = volumeFactor * ((volumeFactor < 1) ? 0.5f : 1);
				boostStartSource.PlayOneShot(boostStartSnd);
				foreach (ParticleSystem boostFlame in boostFlames)
				{
					boostFlame.Clear();
				}
				// Launch impulse 100·(1+boostPower): 130 at 0.3, ×10 for types 2 and 4. Type 3
				// multiplies by min(100, boostChain)·0.2, which is 0 on the first boost because
				// the chain is counted after.
				if (oneDrivenGrounded && (Mathf.Abs(forwardSpeed) < maxSpeed + 10 || boostType == 1 || boostType == 3))
				{
					base.rigidbody.AddForce(norm.TransformDirection(new Vector3(0, 0, 100 * ((1 + boostPower) * ((boostType != 2 && boostType != 4) ? 1 : 10)) * ((boostType != 3) ? 1 : (Mathf.Min(100, boostChain) * 0.2f)))), ForceMode.Impulse);
				}
				// Starting costs 0.01·(boostPower/0.3), which is 0.01 at the default power.
				boost = Mathf.Max(0, boost - 0.01f * (boostPower / 0.3f));
				if (boostType == 1 || boostType == 3)
				{
					if (boostType == 3)
					{
						boost = 1;
					}
					tempBoost = 0;
					boostChain++;
				}
			}
			boosting = true;
			boostStopTime = 0;
		}
		else
		{
			// Types 1 and 3 (type 3 while tempBoost is under 1) re-request boost for 200 delta
			// units after release, so a boost can carry across brief gaps.
			boostStopTime += ControlScript.delta;
			if (boostType == 1 || (boostType == 3 && !(tempBoost >= 1)))
			{
				if (!(boostStopTime > 200) && canBoost)
				{
					wantsToBoost = true;
				}
			}
			// Types other than 1 and 3 end as soon as boost is not requested. Types 1 and 3 end
			// after the 200-unit grace, or for type 3 once tempBoost refills.
			if ((boostType != 1 && boostType != 3) || ((boostType == 1 || boostType == 3) && boosting && (boostStopTime > 200 || (boostType == 3 && tempBoost == 1))))
			{
				if (canBoost)
				{
					if (boosting && boostStartSource.enabled)
					{
						boostStartSource.Stop();
						boostStartSource.volume = 0.1f * volumeFactor;
						boostStartSource.PlayOneShot(boostEndSnd);
					}
					boosting = false;
					if (boostType == 0)
					{
						boostPower = initialBoostPower;
					}
				}
			}
		}
		if (wheels.Length > 1)
		{
			if (!crabSteer)
			{
				// Steer limit maxSteer / max(0.2·|v|, 1): maxSteer 30 gives the full 30 up to
				// speed 5 and 7.5 at speed 20.
				tempSteer = Mathf.Min(maxSteer / Mathf.Max(Mathf.Abs(forwardSpeed) * 0.2f, 1), maxSteer);
			}
			else
			{
				tempSteer = maxSteer;
			}
		}
		else
		{
			tempSteer = Mathf.Min(maxSteer / Mathf.Max(Mathf.Abs(forwardSpeed) * (Mathf.Min(1, Mathf.Abs(forwardSpeed) * 0.05f) - Mathf.Abs(steerInput * Mathf.Min(0.7f, Mathf.Abs(forwardSpeed * 0.005f / 0.2f)) + Mathf.Min(10, Mathf.Abs(sideSpeed)) * 0.1f * -Mathf.Sign(sideSpeed))), 1), maxSteer);
		}
		targetSteer = tempSteer * steerInput;
		// Drive grows at 100·accel·(0.5 - 0.02·gear) per delta unit, 0.48 in gear 1 and 0.38 in
		// gear 6, under the same speed cap as FixedUpdate. At the cap with throttle held it stops
		// growing but keeps its value.
		if (ignition && accelConstant != 0 && (gear == -1 || !(Mathf.Abs(forwardSpeed) >= (maxSpeed - maxSpeed * Mathf.Abs(Math.Sign(Math.Sign(gear) - Mathf.Abs(Mathf.Min(1, Mathf.Abs(gear)))) * 0.7f)) * Mathf.Abs(accelConstant))))
		{
			if (!shifting)
			{
				drive += 100 * accelConstant * (0.5f - gear * 0.02f) * ((!autoShift) ? Mathf.Sign(gear) : 1) * delta;
			}
		}
		else if (accelConstant == 0)
		{
			drive = 0;
		}
		// Steer eases toward the target at steerSpeed·0.01 per delta unit, then is clamped to the
		// speed-based limit.
		steer = Mathf.Lerp(steer, targetSteer, steerSpeed * delta * 0.01f);
		// Past maxDrive - 10·|gear|, drive is set to |maxDrive - 5·|gear||: maxDrive 60 in gear 2
		// exceeds 40 and is set to 50.
		if (!(Mathf.Abs(drive) <= maxDrive - Mathf.Abs(gear) * 10) && ignition)
		{
			drive = Mathf.Abs(maxDrive - Mathf.Abs(gear) * 5) * Mathf.Sign(drive);
		}
		if (!(Mathf.Abs(steer) <= tempSteer))
		{
			steer = tempSteer * Mathf.Sign(steer);
		}
		// Steering stays locked until 50 fixed-delta units after spawn.
		if (!(spawnTime >= 50))
		{
			steer = 0;
		}
		if (ignition)
		{
			if (autoShift)
			{
				// The upshift point is maxSpeed/maxGears·gear, since (gear·maxGears)/maxGears is
				// integer division back to gear. With 72 and 6 gears that is 12 per gear, so gear
				// 2 shifts up when ceil(speed) exceeds 24.
				if (Mathf.CeilToInt(forwardSpeed) > Mathf.RoundToInt(maxSpeed / maxGears * ((gear * maxGears) / maxGears)) && !shifting && gear < maxGears && Mathf.RoundToInt(forwardSpeed) > 0 && allDrivenGrounded)
				{
					shifting = true;
					shiftTimer = shiftDelay;
					shiftDir = 1;
				}
			}
			// Downshift when below the previous gear's point, or when braking at a crawl
			// (floor(speed) under twice the brake input); the second case walks down through 1
			// into reverse.
			if (autoShift && ((Mathf.FloorToInt(forwardSpeed) < Mathf.RoundToInt(maxSpeed / maxGears * ((gear - Mathf.Sign(gear)) * maxGears / maxGears)) && Mathf.CeilToInt(forwardSpeed) > 0) || (!(Mathf.FloorToInt(forwardSpeed) >= 2 * Mathf.Abs(brakeInput)) && !(accelInput >= 0))) && !shifting && gear > -1 && (accelInput <= 0 || Mathf.RoundToInt(forwardSpeed) >= 0))
			{
				shifting = true;
				shiftTimer = shiftDelay;
				shiftDir = -1;
			}
			// Standing still in a gear above 1 drops a gear per shift delay.
			if (autoShift && Mathf.FloorToInt(forwardSpeed) < 1 && !shifting && gear > 1)
			{
				shifting = true;
				shiftTimer = shiftDelay;
				shiftDir = -1;
			}
			// Rolling backward in reverse with forward throttle shifts up, toward gear 1.
			if (autoShift && Mathf.FloorToInt(forwardSpeed) < 0 && !shifting && gear < 1 && allDrivenGrounded && !(accelInput <= 0))
			{
				shifting = true;
				shiftTimer = shiftDelay;
				shiftDir = 1;
			}
			if (!autoShift && ((Input.GetButtonDown(ControlScript.upShiftButtonStatic) && gear < maxGears) || (Input.GetButtonDown(ControlScript.downShiftButtonStatic) && gear > -1)))
			{
				if (shifting)
				{
					// A second press during a pending shift applies that shift immediately and
					// schedules a new one. The completion step clamps the result to -1..maxGears.
					gear += (Input.GetButtonDown(ControlScript.upShiftButtonStatic) ? 1 : (-1));
				}
				shifting = true;
				shiftTimer = shiftDelay;
				shiftDir = (Input.GetButtonDown(ControlScript.upShiftButtonStatic) ? 1 : (-1));
			}
			if (hasEngine)
			{
				if (oneDrivenGrounded && !(accelConstant > 0))
				{
					// Off throttle with a driven wheel down, auto-shift pitch falls with speed:
					// (maxSpeed/2 - |v|)/(maxSpeed/3), so 1.5 at rest and 0 from half top speed.
					// Manual uses speed over the current gear's top, capped at 1.5.
					pitchLerp = ((!autoShift) ? Mathf.Min(1.5f, Mathf.Min(maxSpeed, forwardSpeed) / (maxSpeed / maxGears * ((gear * maxGears) / maxGears))) : (Mathf.Max(0, maxSpeed * 0.5f - Mathf.Abs(forwardSpeed)) / (maxSpeed / 3)));
				}
				if (camFollow != null)
				{
					if (bilateralEngineSound)
					{
						camDot = Mathf.Abs(Vector3.Dot(base.transform.TransformDirection(engineDirection), (base.transform.position - camFollow.position).normalized));
					}
					else
					{
						camDot = -Vector3.Dot(base.transform.TransformDirection(engineDirection), (base.transform.position - camFollow.position).normalized);
					}
				}
				targetPitch = Mathf.Lerp(targetPitch, pitchLerp, pitchT * delta);
				targetPitch = Mathf.Clamp(targetPitch, minPitch, maxPitch);
				tempPitch = engine.pitch;
				engineTime = Mathf.Max(0, engineTime - delta);
				engine.volume = volumeFactor;
				engine.pitch = Time.timeScale;
				// While coasting above 0.2 units/s the engine clip is retriggered every
				// clamp(pitchLerp, 0.3, 1.5)·150 delta units, from 45 up to 225.
				if (engineTime == 0 && !(accelConstant > 0) && !(Mathf.Abs(forwardSpeed) <= 0.2f))
				{
					engineTime = Mathf.Clamp(pitchLerp, 0.3f, 1.5f) * 150;
					engine.Play();
				}
				if (reverseSnd != null)
				{
					if (gear == -1)
					{
						reverseSnd.enabled = true;
						if (!reverseSnd.isPlaying)
						{
							reverseSnd.Play();
						}
						reverseSnd.pitch = ((!(allDrivenGrounded && !(forwardSpeed >= -1))) ? (Mathf.Lerp(reverseSnd.pitch, ((!autoShift) ? Mathf.Max(0, accelConstant) : -Mathf.Min(0, accelConstant)) * 1.5f * Time.timeScale, 0.001f * delta)) : (engine.pitch / maxPitch * 1.5f * Time.timeScale));
						// Volume follows the reverse pitch. Dividing by timeScale then multiplying
						// by its ceiling boosts slow motion, for example ×2 at 0.5, and mutes it
						// at timeScale 0.
						reverseSnd.volume = reverseSnd.pitch * 0.66f * volumeFactor / Mathf.Max(0.0001f, Time.timeScale) * Mathf.Ceil(Time.timeScale);
					}
					else
					{
						reverseSnd.Stop();
						reverseSnd.enabled = false;
					}
				}
			}
			else if ((!(forwardSpeed >= 0) && drive > 0) || ((!(forwardSpeed <= 0) && !(drive >= 0) && !autoShift) || !(Mathf.Abs(sideSpeed) <= Mathf.Abs(forwardSpeed) * 0.5f)))
			{
				slip = 20 * Mathf.Clamp(Mathf.Abs(accelConstant) - 0.5f, 0, 0.5f);
			}
			if (shifting)
			{
				// During a shift, auto keeps 60% of maxDrive on the wheels while manual cuts
				// torque.
				wheelTorque = ((!autoShift) ? 0 : (maxDrive * 0.6f));
			}
			else
			{
				// The boost adds boostPower·|maxDrive - 5·|gear||, since the /maxDrive·maxDrive
				// cancels out. Power 0.3 in gear 2 with maxDrive 60 adds 15.
				wheelTorque = drive + ((!boosting) ? 0 : (boostPower * (Mathf.Abs(maxDrive - Mathf.Abs(gear) * 5) / maxDrive) * maxDrive));
			}
			// Manual over-rev cut: when the drive and speed estimate for this gear exceeds 1.7
			// below top gear, drive and torque drop to 0.
			if (!(Mathf.Abs((drive + forwardSpeed * 0.5f) / ((maxDrive - gear * 5 + Mathf.Abs(forwardSpeed) * (maxSpeed * 0.001f)) * Mathf.Sign(drive))) * (Mathf.Min(maxSpeed, forwardSpeed) / (maxSpeed / maxGears * ((gear * maxGears) / maxGears))) <= 1.7f) && gear < maxGears && !autoShift)
			{
				drive = 0;
				wheelTorque = 0;
			}
		}
		else
		{
			wheelTorque = 0;
			targetPitch = minPitch;
			tempPitch = minPitch;
		}
		if (!oneGrounded)
		{
			// On the first frame off the ground, the takeoff time and position are recorded for
			// airTimer, airDistance and airHeight.
			if (!inAirPrev)
			{
				leaveAirTime = Time.time;
				leaveAirPos = base.transform.position;
			}
			inAirPrev = true;
			if (!crashing)
			{
				if (!(airTimer <= 0.1f))
				{
					// Air score: velMag 20, 1 s, 10 units and a 2-unit rise while upright give 2 +
					// 1 + 1 + 1 = 5. Tilt adds up to 50% to the height term, and the fill uses at
					// most 50.
					float airScore = velMag * 0.1f + airTimer + airDistance * 0.1f + airHeight * 0.5f * (1 + (1 - upDot) * 0.5f);
					if (boostType == 1 && boosting)
					{
						tempBoost = Mathf.Min(1, tempBoost + 2E-05f * Mathf.Min(airScore, 50) * delta * boostFillRate);
					}
					else if (boostType != 3)
					{
						if (boostType != 4 || !boosting)
						{
							boost = Mathf.Min(1, boost + 5E-06f * Mathf.Min(airScore, 50) * delta * ((boostType != 1) ? ((boostType != 2) ? 1 : 5) : 3) * boostFillRate);
						}
					}
					airDistance = Vector3.Distance(new Vector3(leaveAirPos.x, 0, leaveAirPos.z), new Vector3(base.transform.position.x, 0, base.transform.position.z));
					airHeight = Mathf.Max(airHeight, base.transform.position.y - leaveAirPos.y);
					tempScore += (0.1f + 0.01f * Mathf.Min(airScore, 1000)) * delta;
					if (!(angVel.sqrMagnitude < 1))
					{
						tempScore += angVelMag * 0.02f * airScore * delta;
					}
				}
				airTimer = Time.time - leaveAirTime;
			}
			else
			{
				// Crashing in the air discards the jump's pending score.
				airTimer = 0;
				airDistance = 0;
				airHeight = 0;
				tempScore = 0;
			}
		}
		else
		{
			inAirPrev = false;
			airTimer = 0;
			leaveAirTime = Time.time;
			leaveAirPos = base.transform.position;
			airDistance = 0;
			airHeight = 0;
			// Landing banks tempScore times max(1, boostChain) into score and converts it into
			// boost at a per-type rate.
			score += tempScore * Mathf.Max(1, boostChain);
			if (boostType == 1 && boosting)
			{
				tempBoost = Mathf.Min(1, tempBoost + tempScore * 0.0004f * boostFillRate);
			}
			else if (boostType != 3)
			{
				if (boostType != 4 || !boosting)
				{
					boost = Mathf.Min(1, boost + tempScore * (((boostType != 1) ? ((boostType != 2) ? 0.0001f : 0.0005f) : 0.0003f) * boostFillRate));
				}
			}
			tempScore = 0;
		}
		endDriftTimer = Mathf.Max(0, endDriftTimer - delta);
		// Drifting means side speed over 3 with forward over 8, or side over forward above 2,
		// while grounded and not crashing. It lingers for 500 delta units after the slide ends.
		if (!crashing && ((!(Mathf.Abs(sideSpeed) <= 3) && Mathf.Abs(forwardSpeed) > 8) || (!(Mathf.Abs(sideSpeed) <= Mathf.Abs(forwardSpeed)) && !(Mathf.Abs(forwardSpeed) <= 2))) && oneGrounded)
		{
			drifting = true;
			driftTimer += 0.1f * delta;
			endDriftTimer = 500;
		}
		else if (endDriftTimer == 0)
		{
			drifting = false;
			driftTimer = 0;
		}
		// A slide counts only after driftTimer passes 10, which is 100 delta units at 0.1 per
		// unit.
		if (drifting && !(driftTimer <= 10))
		{
			driftingActual = true;
			if (!crashing && (((!(Mathf.Abs(sideSpeed) <= 3) && Mathf.Abs(forwardSpeed) > 8) || (!(Mathf.Abs(sideSpeed) <= Mathf.Abs(forwardSpeed)) && !(Mathf.Abs(forwardSpeed) <= 2))) && oneGrounded))
			{
				driftDist += velMag * Time.deltaTime;
			}
		}
		else
		{
			driftingActual = false;
			driftDist = 0;
		}
		if (driftingActual)
		{
			// Side 5 against forward 10 at velMag 11.2 gives 0.56, plus 0.2 for driftTimer 20, so
			// 0.76. Fills cap the score at 1.5.
			float driftScore = Mathf.Abs(sideSpeed) / Mathf.Max(0.01f, Mathf.Abs(forwardSpeed)) * velMag * 0.1f + Mathf.Min(driftTimer, 1000) * 0.01f * Mathf.Max(1, boostChain);
			if (boostType == 1 && boosting)
			{
				tempBoost = Mathf.Min(1, tempBoost + 0.0002f * Mathf.Min(driftScore, 1.5f) * delta * boostFillRate);
			}
			else if (boostType == 3)
			{
				tempBoost = Mathf.Min(1, tempBoost + 0.001f * Mathf.Min(driftScore, 1.5f) * delta * boostFillRate);
			}
			else if (boostType != 4 || !boosting)
			{
				boost = Mathf.Min(1, boost + 0.00005f * Mathf.Min(driftScore, 1.5f) * delta * ((boostType != 1) ? ((boostType != 2) ? 1 : 5) : 3) * boostFillRate);
			}
			score += (0.01f + 0.01f * driftScore) * delta;
		}
		// Grounded flags are rebuilt here without the landing crash test or steerGrounded, so
		// FixedUpdate's steerGrounded persists between steps.
		allGrounded = true;
		allDrivenGrounded = true;
		oneDrivenGrounded = false;
		oneGrounded = false;
		onlyOneGrounded = false;
		oneEBrakeGrounded = false;
		CarWheelColScript carWheelColScript = null;
		WheelCollider wheelCollider = null;
		for (int l = 0; l < wheels.Length; l++)
		{
			carWheelColScript = (CarWheelColScript)wheels[l].GetComponent(typeof(CarWheelColScript));
			wheelCollider = (WheelCollider)wheels[l].GetComponent(typeof(WheelCollider));
			if (!wheelCollider.isGrounded)
			{
				allGrounded = false;
				if (carWheelColScript.driven)
				{
					allDrivenGrounded = false;
				}
			}
			else
			{
				if (!oneGrounded)
				{
					onlyOneGrounded = true;
				}
				else
				{
					onlyOneGrounded = false;
				}
				if (carWheelColScript.driven)
				{
					oneDrivenGrounded = true;
				}
				oneGrounded = true;
				if (carWheelColScript.ebrake)
				{
					oneEBrakeGrounded = true;
				}
			}
		}
		if (!(boostPower <= 0))
		{
			boostSnd.pitch = Time.timeScale;
			boostStartSource.pitch = Time.timeScale;
			if (ignition)
			{
				// The boost loop is stopped once its volume has faded to 0 and restarted when
				// enabled and silent.
				if (boostSnd.volume <= 0)
				{
					boostSnd.Stop();
				}
				else if (!boostSnd.isPlaying && boostSnd.enabled)
				{
					boostSnd.Play();
				}
			}
			if (boosting)
			{
				boostFlameScale = Mathf.Lerp(boostFlameScale, boostFlameScaleFactor - ((accelConstant <= 0) ? 0.3f : 0) + UnityEngine.Random.Range(-0.3f, 0.3f), 0.05f * delta);
				boostSnd.volume = Mathf.Min(boostSnd.volume + 0.01f * delta, 0.5f) * volumeFactor;
				if (boostType == 4)
				{
					// Type 4 adds a steady forward acceleration of boostPower·10 while boosting.
					base.rigidbody.AddRelativeForce(new Vector3(0, 0, boostPower * 10), ForceMode.Acceleration);
				}
				// Type 1 burns down to a 0.001 floor, so the test below can detect the end and
				// either chain or stop.
				boost = Mathf.Max((boostType != 1) ? 0 : 0.001f, boost - 0.0001f * boostBurnRate * delta);
				if (boostType == 1 && !(boost > 0.001f))
				{
					// At empty, a full tempBoost refills type 1, extends the chain, awards 100 per
					// chain step, and fires a chained impulse when a driven wheel is down.
					boost = ((tempBoost != 1) ? 0 : 1);
					if (boost == 1)
					{
						tempBoost = 0;
						boostChain++;
						score += boostChain * 100;
						boostStartSource.Stop();
						boostStartSource.volume = volumeFactor * ((volumeFactor < 1) ? 0.5f : 1);
						boostStartSource.PlayOneShot(boostStartSnd);
						if (oneDrivenGrounded)
						{
							base.rigidbody.AddForce(norm.TransformDirection(new Vector3(0, 0, 100 * (1 + boostPower) * Mathf.Min(100, boostChain) * Time.timeScale)), ForceMode.Impulse);
						}
					}
				}
			}
			else
			{
				boostFlameScale = Mathf.Lerp(boostFlameScale, 0, 0.05f * delta);
				boostSnd.volume = Mathf.Max(boostSnd.volume - 0.01f * delta, 0) * volumeFactor;
				// After a type 1 boost ends, stunt credit collected in tempBoost replaces boost if
				// larger.
				if (!(tempBoost <= 0) && boostType == 1)
				{
					if (!(tempBoost <= boost))
					{
						boost = tempBoost;
					}
					tempBoost = 0;
				}
				// The chain resets whenever not boosting, except type 3, which keeps it while
				// drifting.
				if (boostType != 3 || (boostType == 3 && ((crashing || (Mathf.Abs(sideSpeed) <= 3 || !(Mathf.Abs(forwardSpeed) > 8)) && (Mathf.Abs(sideSpeed) <= Mathf.Abs(forwardSpeed) || !(Mathf.Abs(forwardSpeed) > 2)) && oneGrounded) || crashing)))
				{
					boostChain = 0;
				}
			}
			foreach (ParticleSystem boostFlame in boostFlames)
			{
				if (boosting)
				{
					if (!boostFlame.isPlaying)
					{
						boostFlame.Play();
					}
				}
				else if (!boostFlame.isStopped)
				{
					boostFlame.Stop();
				}
				// With throttle the flames are short and fast. Coasting gives slow, rising wisps.
				if (accelConstant != 0)
				{
					boostFlame.gravityModifier = 0;
					boostFlame.startSpeed = 5;
					boostFlame.startLifetime = 0.1f;
					boostFlame.emissionRate = 100;
					boostFlame.startSize = 0.65f + boostFlameScale;
				}
				else
				{
					boostFlame.gravityModifier = -0.15f;
					boostFlame.startSpeed = 1.2f;
					boostFlame.startLifetime = 0.5f;
					boostFlame.emissionRate = 50;
				}
			}
		}
		if (boost == 0)
		{
			wantsToBoost = false;
		}
		// Landing in water while airborne counts as a crash when canCrash is set.
		if (inWater && !oneGrounded && canCrash)
		{
			crashing = true;
		}
		if (steeringWheel != null)
		{
			Vector3 localEulerAngles = steeringWheel.localEulerAngles;
			localEulerAngles.z = steer;
			steeringWheel.localEulerAngles = localEulerAngles;
		}
		// Grounded click interval 400/velMag, clamped to 20..200, so velMag 4 gives 100 and 0
		// gives 200. In the air it lengthens slowly. clickFactor scales it after the clamp.
		clickTimeSet = Mathf.Clamp((!oneGrounded) ? (clickTimeSet + 0.01f * delta) : (20 / velMag * 20), 20, 200) * clickFactor;
		if (accelConstant == 0 && !(velMag <= 0.2f))
		{
			clickTime = Mathf.Max(0, clickTime - delta);
			if (clickTime == 0)
			{
				clickTime = Mathf.Clamp(clickTimeSet, 20, 200);
				// Random.Range with ints excludes the upper bound, so every clip index is
				// reachable.
				clickSource.PlayOneShot(clickSnds[UnityEngine.Random.Range(0, clickSnds.Length)]);
				clickSource.pitch = Mathf.Clamp(velMag * 0.02f, 0.9f, 1.5f) * Time.timeScale;
			}
		}
		else
		{
			clickTime = 0;
		}
	}

	/// <summary>
	/// Sorts the contacts, plays impact effects, and decides whether the hit is a crash. Contacts
	/// on wheel colliders or undertray colliders count as wheel hits; a WheelEnhance component
	/// marks an enhanced wheel.
	/// </summary>
	public virtual void OnCollisionEnter(Collision col)
	{
		bool hitByWheel = false;
		bool hitByEnhancedWheel = false;
		if (col.contacts.Length > 0)
		{
			foreach (ContactPoint contactPoint in col.contacts)
			{
				if (contactPoint.thisCollider.GetType() == typeof(WheelCollider))
				{
					hitByWheel = true;
				}
				if (contactPoint.thisCollider.GetComponent(typeof(WheelEnhance)) != null)
				{
					hitByEnhancedWheel = true;
				}
				foreach (Collider undertrayCollider in undertrayColliders)
				{
					if (contactPoint.thisCollider == undertrayCollider)
					{
						hitByWheel = true;
					}
				}
			}
			// Body hits above sqrMagnitude 5 spark and play a hit clip. Volume is sqrMagnitude/100
			// clamped to 0.1..1, so 50 gives 0.5. colTime is re-armed to 20 on every such hit, so
			// steady scraping stays quiet until it decays.
			if (!hitByWheel && !hitByEnhancedWheel && col.relativeVelocity.sqrMagnitude > 5 && hitSource != null && sparks != null)
			{
				if (colTime == 0)
				{
					if (!sparks.isPlaying)
					{
						sparks.transform.parent.localPosition = base.transform.InverseTransformPoint(col.contacts[0].point);
						sparks.transform.parent.localEulerAngles = base.transform.InverseTransformDirection(Quaternion.LookRotation(-col.contacts[0].normal, col.contacts[0].point - base.transform.position).eulerAngles);
						sparks.Play();
					}
					hitSource.transform.position = col.contacts[0].point;
					hitSource.volume = Mathf.Clamp(Mathf.Max(5, col.relativeVelocity.sqrMagnitude) / 100, 0.1f, 1) * volumeFactor;
					hitSource.pitch = (0.8f + UnityEngine.Random.Range(0f, 0.4f)) * Time.timeScale;
					hitSource.clip = hits[UnityEngine.Random.Range(0, hits.Length)];
					hitSource.Play();
				}
				colTime = 20;
			}
			// Only the first contact is checked. Its parent holds the wheel script, whose visual
			// wheel plays a tire or rim sound once per clip.
			if (col.contacts[0].thisCollider.GetComponent(typeof(WheelEnhance)) != null)
			{
				CarWheelScript carWheelScript = (CarWheelScript)((CarWheelColScript)col.contacts[0].thisCollider.transform.parent.GetComponent(typeof(CarWheelColScript))).visualWheel.GetComponent(typeof(CarWheelScript));
				if (carWheelScript.hitSnd != null && !carWheelScript.hitSnd.isPlaying)
				{
					if (carWheelScript.popped)
					{
						carWheelScript.hitSnd.clip = carWheelScript.rimSnd;
					}
					else
					{
						carWheelScript.hitSnd.clip = carWheelScript.tireSnd[UnityEngine.Random.Range(0, carWheelScript.tireSnd.Length)];
					}
					carWheelScript.hitSnd.volume = Mathf.Clamp(Mathf.Max(5, col.relativeVelocity.sqrMagnitude) / 100, 0.1f, 1) * volumeFactor;
					carWheelScript.hitSnd.pitch = (0.6f + carWheelScript.hitSnd.volume * 0.4f) * Time.timeScale;
					carWheelScript.hitSnd.Play();
				}
			}
			if (!oneGrounded && !hitByWheel && canCrash)
			{
				if (hitByEnhancedWheel)
				{
					// An enhanced wheel crashes only on a head-on hit (normal dot above 0.5)
					// faster than hitDieSpeed. Spike and dynamic objects and layer 8 bodies are
					// exempt.
					if (!(Vector3.Dot(col.contacts[0].normal, col.relativeVelocity.normalized) <= 0.5f) && !(col.relativeVelocity.magnitude <= hitDieSpeed) && col.contacts[0].otherCollider.tag != "Spikes" && col.contacts[0].otherCollider.tag != "Dynamic Object" && ((col.contacts[0].otherCollider.attachedRigidbody == null) ? (col.contacts[0].otherCollider.gameObject.layer != 8) : (col.contacts[0].otherCollider.attachedRigidbody.gameObject.layer != 8)))
					{
						crashing = true;
					}
				}
				else if (!(Vector3.Dot(col.contacts[0].normal, col.relativeVelocity.normalized) <= -0.3f) && col.contacts[0].otherCollider.tag != "Spikes" && col.contacts[0].otherCollider.tag != "Dynamic Object" && ((col.contacts[0].otherCollider.attachedRigidbody == null) ? (col.contacts[0].otherCollider.gameObject.layer != 8) : (col.contacts[0].otherCollider.attachedRigidbody.gameObject.layer != 8)))
				{
					crashing = true;
				}
			}
			if (crashing && col.contacts[0].otherCollider.tag == "Roll Camera")
			{
				rollCrash = true;
			}
		}
	}

	/// <summary>
	/// Marks ongoing contact for FixedUpdate's roll-over and gravity logic. A slow, airborne body
	/// resting on an eligible surface is treated as a crash, and the sparks follow the contact
	/// point.
	/// </summary>
	public virtual void OnCollisionStay(Collision stayCol)
	{
		colliding = true;
		if (stayCol.contacts.Length > 0)
		{
			if (stayCol.contacts[0].thisCollider.GetComponent(typeof(WheelEnhance)) == null && canCrash && base.rigidbody.velocity.sqrMagnitude < 5 && !oneGrounded && stayCol.contacts[0].otherCollider.tag != "Dynamic Object" && ((stayCol.contacts[0].otherCollider.attachedRigidbody == null) ? (stayCol.contacts[0].otherCollider.gameObject.layer != 8) : (stayCol.contacts[0].otherCollider.attachedRigidbody.gameObject.layer != 8)))
			{
				crashing = true;
			}
			if (crashing && stayCol.contacts[0].otherCollider != null && stayCol.contacts[0].otherCollider.tag == "Roll Camera")
			{
				rollCrash = true;
			}
			if (stayCol.contacts[0].thisCollider.GetType() != typeof(WheelCollider) && stayCol.contacts[0].thisCollider.GetComponent(typeof(WheelEnhance)) == null && sparks != null && hitSource != null)
			{
				sparks.transform.parent.position = stayCol.contacts[0].point;
			}
		}
	}

	/// <summary>
	/// Any ending collision clears colliding and rollCrash. The next OnCollisionStay sets colliding
	/// again if other contacts remain.
	/// </summary>
	public virtual void OnCollisionExit()
	{
		colliding = false;
		rollCrash = false;
		if (sparks != null && hitSource != null && !sparks.isStopped)
		{
			sparks.Stop();
		}
	}

	/// <summary>
	/// A trigger on layer 4 marks the vehicle as in water, which drives sinking and the water crash
	/// rule.
	/// </summary>
	public virtual void OnTriggerEnter(Collider trig)
	{
		if (trig.gameObject.layer == 4)
		{
			inWater = true;
		}
	}

	public virtual void OnTriggerExit(Collider trig)
	{
		if (trig.gameObject.layer == 4)
		{
			inWater = false;
		}
	}

	/// <summary>
	/// With canSink the requested state is flipped, and Update copies it into ignition unless the
	/// vehicle is waterlogged. Otherwise ignition flips directly.
	/// </summary>
	public virtual void ToggleIgnition()
	{
		if (canSink)
		{
			wantsToBeOn = !wantsToBeOn;
		}
		else
		{
			ignition = !ignition;
		}
	}

	/// <summary>
	/// Spreads torque over driven wheels: 0 to 2 driven give 1, 3 give 2/2.25 ≈ 0.89, and 4 or more
	/// give 2/3.
	/// </summary>
	public virtual void RecalculateDriveFactor()
	{
		float drivenCount = 0;
		for (int i = 0; i < wheels.Length; i++)
		{
			if (((CarWheelColScript)wheels[i].GetComponent(typeof(CarWheelColScript))).driven)
			{
				drivenCount += 1;
			}
		}
		driveFactor = ((Mathf.Min(4, drivenCount) <= 2) ? 1 : (2 / (Mathf.Min(4, drivenCount) * 0.75f)));
	}

	/// <summary>
	/// Applies one Doppler level to every vehicle and wheel sound source present. Boost sources are
	/// set only when boost is enabled.
	/// </summary>
	public virtual void SetDoppler(float n)
	{
		if (hasEngine)
		{
			engine.dopplerLevel = n;
			if (canBoost)
			{
				boostSnd.dopplerLevel = n;
				boostStartSource.dopplerLevel = n;
			}
		}
		if (reverseSnd != null)
		{
			reverseSnd.dopplerLevel = n;
		}
		if (hitSource != null)
		{
			hitSource.dopplerLevel = n;
		}
		if (crashSnd != null)
		{
			crashSnd.dopplerLevel = n;
		}
		if (spinWhoosh != null)
		{
			spinWhoosh.dopplerLevel = n;
		}
		CarWheelScript carWheelScript = null;
		foreach (Transform wheel in wheels)
		{
			carWheelScript = (CarWheelScript)((CarWheelColScript)wheel.GetComponent(typeof(CarWheelColScript))).visualWheel.GetComponent(typeof(CarWheelScript));
			if (carWheelScript.doesSkid && carWheelScript.screech != null)
			{
				carWheelScript.screech.dopplerLevel = n;
			}
			if (carWheelScript.popSound != null)
			{
				carWheelScript.popSound.dopplerLevel = n;
			}
			if (carWheelScript.hitSnd != null)
			{
				carWheelScript.hitSnd.dopplerLevel = n;
			}
		}
	}

	/// <summary>
	/// Draws editor frustums at the two camera offsets, facing forward and backward (60-degree
	/// field, depth 2, aspect 1.77), plus the engine sound direction, doubled when bilateral.
	/// </summary>
	public virtual void OnDrawGizmosSelected()
	{
		Gizmos.color = Color.magenta;
		Gizmos.matrix = Matrix4x4.TRS(base.transform.TransformPoint(camForward), base.transform.rotation, Vector3.one);
		Gizmos.DrawFrustum(Vector3.zero, 60, 2, 0, 1.77f);
		Gizmos.matrix = Matrix4x4.TRS(base.transform.TransformPoint(camBack), Quaternion.LookRotation(-base.transform.forward, base.transform.up), Vector3.one);
		Gizmos.DrawFrustum(Vector3.zero, 60, 2, 0, 1.77f);
		Gizmos.matrix = Matrix4x4.identity;
		if (engine != null)
		{
			Gizmos.color = Color.red;
			Gizmos.DrawRay(engine.transform.position, base.transform.TransformDirection(engineDirection) * 2);
			if (bilateralEngineSound)
			{
				Gizmos.DrawRay(engine.transform.position, base.transform.TransformDirection(-engineDirection) * 2);
			}
		}
	}

	/// <summary>
	/// Creates the norm and crabby helper children at the vehicle's origin and the shared friction
	/// material. Start, Update and FixedUpdate all dereference these, so this has to run first.
	/// </summary>
	public virtual void Main()
	{
		tempCrab = new GameObject();
		crabby = tempCrab.transform;
		crabby.parent = base.transform;
		crabby.localPosition = Vector3.zero;
		crabby.localRotation = Quaternion.identity;
		tempNorm = new GameObject();
		norm = tempNorm.transform;
		norm.parent = base.transform;
		norm.localPosition = Vector3.zero;
		norm.localRotation = Quaternion.identity;
		fricMat = new PhysicMaterial();
	}
}
