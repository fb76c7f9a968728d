/*
 * Start copies inspector-set input names, spawn pose, camera, HUD boost materials, unit choice and
 * tire-mark settings into static fields, so any script can read them through the class name. Each
 * frame, Update refreshes frame-time values and keeps a vehicle spawned from the first prefab. It
 * returns that vehicle to the spawn pose when it drops below fallLimit, and reloads the scene on
 * restart. Input comes either from on-screen mobile controls plus a smoothed accelerometer value,
 * or from Input Manager axes, and is shared through globalAnalog, globalAccel and globalBrake.
 */
using UnityEngine;

[System.Serializable]
public class ControlScript : MonoBehaviour
{
	[HideInInspector()]
	public static float delta;
	[HideInInspector()]
	public static float frameDelta;
	/// <summary>
	/// Set in FixedUpdate to Time.fixedDeltaTime * 100. Because OnGUI ties fixedDeltaTime to the
	/// time scale, this equals Time.timeScale, e.g. 1 at normal speed and 0.5 at half speed.
	/// </summary>
	[HideInInspector()]
	public static float fixedDelta;
	public GameObject vehicle;
	int vehicleIndex = -1;
	GameObject newVehicle;

	public GameObject[] vehicles;

	/// <summary>
	/// Statics like this one are filled only in Start, so they hold type defaults (null, zero
	/// vectors, false) until this component's Start has run.
	/// </summary>
	[HideInInspector()]
	public static Vector3 spawnPoint;
	public Vector3 spawnPointSet = new Vector3(0,7,0);
	[HideInInspector()]
	public static Vector3 spawnRot;
	public Vector3 spawnRotation = Vector3.forward;

	public Transform mainCam;
	[HideInInspector()]
	public static Transform cam;

	public GameObject title;

	bool automaticShift = true;

	int boostType;

	public bool useMetricUnits;
	[HideInInspector()]
	public static bool metricUnits;

	public bool setBoostPower = true;

	public Transform hud;

	public Material[] hudBoostMaterials;
	[HideInInspector()]
	public static Material[] boostMaterials;

	/// <summary>
	/// World height compared with the spawned vehicle's position.y each Update; going below it
	/// sends the vehicle back to the spawn pose.
	/// </summary>
	public float fallLimit = -300;

	[HideInInspector()]
	public static Transform tireMark;
	public Transform tireMarkObject;
	[HideInInspector()]
	public static int tireMarkLength;
	public int tireMarkLengthSet = 100;
	[HideInInspector()]
	public static int tireMarkQuality;
	public int tireMarkQualitySet = 10;
	[HideInInspector()]
	public static int tireMarkTime;
	public int tireMarkTimeSet = 10000;

	[HideInInspector()]
	public static string accelAxisStatic;
	[HideInInspector()]
	public static string gasAxisStatic;
	[HideInInspector()]
	public static string brakeAxisStatic;
	[HideInInspector()]
	public static string steerAxisStatic;
	[HideInInspector()]
	public static string flipAxisStatic;
	[HideInInspector()]
	public static string rollAxisStatic;
	[HideInInspector()]
	public static string boostButtonStatic;
	[HideInInspector()]
	public static string ebrakeButtonStatic;
	[HideInInspector()]
	public static string upShiftButtonStatic;
	[HideInInspector()]
	public static string downShiftButtonStatic;
	[HideInInspector()]
	public static string camAxisXStatic;
	[HideInInspector()]
	public static string camAxisYStatic;
	[HideInInspector()]
	public static string changeCamModeButtonStatic;
	[HideInInspector()]
	public static string changeCamPosButtonStatic;
	[HideInInspector()]
	public static string lookBackButtonStatic;
	[HideInInspector()]
	public static string resetButtonStatic;
	[HideInInspector()]
	public static string respawnButtonStatic;
	[HideInInspector()]
	public static string restartButtonStatic;

	public string accelAxis = "Accel";
	public string gasAxis = "Gas";
	public string brakeAxis = "Brake";
	public string steerAxis = "Horizontal";
	public string flipAxis = "Vertical";
	public string rollAxis = "Roll";
	public string boostButton = "Boost";
	public string ebrakeButton = "EBrake";
	public string upShiftButton = "UpShift";
	public string downShiftButton = "DownShift";
	public string camAxisX = "CameraX";
	public string camAxisY = "CameraY";
	public string changeCamModeButton = "Camera Mode";
	public string changeCamPosButton = "Camera Pos";
	public string lookBackButton = "Fire2";
	public string resetButton = "Reset";
	public string respawnButton = "Respawn";
	public string restartButton = "Restart";


	public VCDPadPlaymakerUpdater analogStick;
	public VCButtonPlaymakerUpdater accelButton;
	public VCButtonPlaymakerUpdater brakeButton;
	public VCButtonPlaymakerUpdater reset;

	/// <summary>
	/// Shared steering and flip input. x is written in both input modes, y only from the mobile
	/// stick, and stick values are -1, 0 or 1 before the accelerometer may replace x.
	/// </summary>
	[HideInInspector()]
	public static Vector2 globalAnalog;
	[HideInInspector()]
	public static float globalAccel;
	[HideInInspector()]
	public static float globalBrake;

	public float accelerometerInput;
	/// <summary>
	/// Smoothed, clamped and dead-zoned copy of accelerometerInput, recomputed every Update.
	/// </summary>
	float accelerometerInputActual;
	public float accelerometerDeadzone = 0.15f;

	public float flipSensitivity = 2;
	public bool invertAccelerometer = true;

	public bool useMobileInput;

	// Use this for initialization
	void Start()
	{
		 // Each inspector value is copied to its static twin. Start runs before this object's
		 // first Update, so cam is set before Update uses it.
		 accelAxisStatic = accelAxis;
		 gasAxisStatic = gasAxis;
		 brakeAxisStatic = brakeAxis;
		 steerAxisStatic = steerAxis;
		 flipAxisStatic = flipAxis;
		 rollAxisStatic = rollAxis;
		 boostButtonStatic = boostButton;
		 ebrakeButtonStatic = ebrakeButton;
		 upShiftButtonStatic = upShiftButton;
		 downShiftButtonStatic = downShiftButton;
		 camAxisXStatic = camAxisX;
		 camAxisYStatic = camAxisY;
		 changeCamModeButtonStatic = changeCamModeButton;
		 changeCamPosButtonStatic = changeCamPosButton;
		 lookBackButtonStatic = lookBackButton;
		 resetButtonStatic = resetButton;
		 respawnButtonStatic = respawnButton;
		 restartButtonStatic = restartButton;

		 spawnPoint = spawnPointSet;
		 spawnRot = spawnRotation;
		 cam = mainCam;

		 boostMaterials = hudBoostMaterials;
		 metricUnits = useMetricUnits;

		 tireMark = tireMarkObject;
		 tireMarkLength = tireMarkLengthSet;
		 tireMarkQuality = tireMarkQualitySet;
		 tireMarkTime = tireMarkTimeSet;
	}

	// Update is called once per frame
	void Update()
	{
		// Delta is milliseconds scaled by time scale, e.g. 16.7 ms at 0.5 scale gives about 8.3;
		// frameDelta takes the same scaled frame time.
		delta = Time.deltaTime * 1000;
		frameDelta = Time.deltaTime * 1000;

		// Time.timeScale outlives a scene load, so it is set back to 1 before reloading. reset
		// must be assigned, since its pressed flag is read every frame.
		if(Input.GetButtonDown(restartButton) || reset.pressed)
		{
			Time.timeScale = 1;
			Application.LoadLevel(Application.loadedLevel);
		}

		// newVehicle is null at start, and again if the instance is destroyed. Either way a fresh
		// copy of vehicles[0] is spawned, so the array needs at least one entry.
		if(newVehicle)
		{
			if(newVehicle.transform.position.y < fallLimit)
			{
				// Uses the static spawnPoint and spawnRot filled in Start. Clearing both
				// velocities stops the vehicle from keeping its fall speed after the move.
				newVehicle.rigidbody.MovePosition(spawnPoint);
				newVehicle.rigidbody.MoveRotation(Quaternion.LookRotation(spawnRot, Vector3.up));
				newVehicle.rigidbody.velocity = Vector3.zero;
				newVehicle.rigidbody.angularVelocity = Vector3.zero;
			}
		}
		else
		{
			// Spawns at the inspector pose and points the CameraScript2 on cam at the new
			// instance, so cam must carry that component.
			newVehicle = (GameObject)Instantiate(vehicles[0], spawnPointSet, Quaternion.LookRotation(spawnRotation, Vector3.up));
			((CameraScript2)cam.GetComponent(typeof(CameraScript2))).target = newVehicle.transform;
		}

		// Mathf.Lerp clamps its factor to 0..1, so with 0.1 * delta the value moves halfway at a 5
		// ms frame and snaps fully to the target at 10 ms or longer. Results within the dead zone
		// (±0.15 by default) are zeroed.
		accelerometerInputActual = Mathf.Lerp(accelerometerInputActual, Mathf.Clamp(accelerometerInput, -1, 1), 0.1f * delta);
		if(Mathf.Abs(accelerometerInputActual) < accelerometerDeadzone)
			accelerometerInputActual = 0;

		if(useMobileInput)
		{
			// If both flags of a pair are set, left wins over right and down wins over up.
			if(analogStick)
				globalAnalog = new Vector2((analogStick.left ? -1 : (analogStick.right ? 1 : 0)), (analogStick.down ? -1 : (analogStick.up ? 1 : 0)));
			// The accelerometer replaces x only when its smoothed magnitude beats the stick's. For
			// example, 0.4 with sensitivity 2 and inversion on gives -0.8.
			if(Mathf.Abs(accelerometerInputActual) > Mathf.Abs(globalAnalog.x))
				globalAnalog.x = accelerometerInputActual * flipSensitivity * (invertAccelerometer ? -1 : 1);
			if(accelButton)
				globalAccel = accelButton.pressed ? 1 : 0;
			if(brakeButton)
				globalBrake = brakeButton.pressed ? 1 : 0;
		}
		else
		{
			// The flip axis is scaled by up to 2x by the steering magnitude, e.g. flip 1 with
			// steer -0.5 gives 1.5. y is left untouched in this mode.
			globalAnalog.x = Input.GetAxis(flipAxisStatic) * (1 + Mathf.Abs(Input.GetAxis(steerAxisStatic)));
			globalAccel = Input.GetAxis(accelAxisStatic);
			globalBrake = Input.GetAxis(brakeAxisStatic);
		}
	}

	void FixedUpdate()
	{
		fixedDelta = Time.fixedDeltaTime * 100;
	}

	void OnGUI()
	{
		// Keeps physics at 100 steps per real second whatever the time scale. At 0.5, each step
		// covers 0.005 simulated seconds.
		Time.fixedDeltaTime = Time.timeScale * 0.01f;
	}
}
