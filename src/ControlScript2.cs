/// <summary>
/// Sets up a driving scene and feeds it input every frame. Start copies the inspector settings
/// (input axis names, spawn pose, camera, units, tire-mark settings, HUD boost materials) into
/// static fields of both this class and ControlScript, so other scripts can read them without a
/// reference. It then finds the camera and HUD scripts and spawns the player vehicle. Each Update
/// refreshes the millisecond frame delta, handles restart and falling out of the world, and turns
/// the HUD on once the camera has a target. It also gathers steer, accelerate, brake and e-brake
/// input from touch controls or Unity's input axes into the global fields, and passes steer to the
/// vehicle when it is not AI-driven.
/// </summary>
[System.Serializable]
public class ControlScript2 : UnityEngine.MonoBehaviour {
	[System.NonSerialized]
	public static float delta;
	[System.NonSerialized]
	public static float frameDelta;
	[System.NonSerialized]
	public static float fixedDelta; 
	public bool noMenu;
	public bool noHud;
	private UnityEngine.GameObject vehicle;
	private int vehicleIndex = -1;
	private UnityEngine.GameObject newVehicle;
	private VehicleParent newVehicleScript;
	public UnityEngine.GameObject[] vehicles; 
	[System.NonSerialized]
	public static UnityEngine.Vector3 spawnPoint; 
	/// <summary>
	/// Spawn position; with the default (0, 7, 0) the vehicle starts 7 units above the origin.
	/// </summary>
	public UnityEngine.Vector3 spawnPointSet = new UnityEngine.Vector3(0, 7, 0); 
	[System.NonSerialized]
	public static UnityEngine.Vector3 spawnRot; 
	/// <summary>
	/// Direction the spawned vehicle faces, turned into a rotation with Quaternion.LookRotation and
	/// world up, so the default forward means no rotation.
	/// </summary>
	public UnityEngine.Vector3 spawnRotation = UnityEngine.Vector3.forward;
	public UnityEngine.Transform mainCam;
	[System.NonSerialized]
	public static UnityEngine.Transform cam;
	[System.NonSerialized]
	public static CameraScript2 camScript;
	public UnityEngine.GameObject title; 
	private bool automaticShift = true;
	private int boostType;
	public bool useMetricUnits;
	[System.NonSerialized]
	public static bool metricUnits;
	public bool setBoostPower = true;
	public UnityEngine.Transform hud;
	public UnityEngine.Material[] hudBoostMaterials;
	private HUDScript hudScript; 
	[System.NonSerialized]
	public static UnityEngine.Material[] boostMaterials;
	/// <summary>
	/// World height below which Update moves the vehicle back to the spawn point.
	/// </summary>
	public float fallLimit = -300;
	[System.NonSerialized]
	public static UnityEngine.Transform tireMark;
	public UnityEngine.Transform tireMarkObject;
	[System.NonSerialized]
	public static int tireMarkLength;
	public int tireMarkLengthSet = 100;
	[System.NonSerialized]
	public static int tireMarkQuality;
	public int tireMarkQualitySet = 10;
	[System.NonSerialized]
	public static int tireMarkTime; 
	public int tireMarkTimeSet = 10000;
	[System.NonSerialized]
	public static string accelAxisStatic;
	[System.NonSerialized]
	public static string gasAxisStatic;
	[System.NonSerialized]
	public static string brakeAxisStatic; 
	[System.NonSerialized]
	public static string steerAxisStatic;
	[System.NonSerialized]
	public static string flipAxisStatic;
	[System.NonSerialized]
	public static string rollAxisStatic;
	[System.NonSerialized]
	public static string boostButtonStatic;
	[System.NonSerialized]
	public static string ebrakeButtonStatic; 
	[System.NonSerialized]
	public static string upShiftButtonStatic;
	[System.NonSerialized]
	public static string downShiftButtonStatic;
	[System.NonSerialized]
	public static string camAxisXStatic;
	[System.NonSerialized]
	public static string camAxisYStatic;
	[System.NonSerialized]
	public static string changeCamModeButtonStatic;
	[System.NonSerialized]
	public static string changeCamPosButtonStatic;
	[System.NonSerialized]
	public static string lookBackButtonStatic;
	[System.NonSerialized]
	public static string resetButtonStatic;
	[System.NonSerialized]
	public static string respawnButtonStatic;
	[System.NonSerialized]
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
	public VCDPadPlaymakerUpdater steerTouch;
	public VCButtonPlaymakerUpdater accelButtonTouch;
	public VCButtonPlaymakerUpdater brakeButtonTouch;
	public VCButtonPlaymakerUpdater ebrakeButtonTouch;
	[System.NonSerialized]
	public static float globalSteer;
	[System.NonSerialized]
	public static float globalAccel;
	[System.NonSerialized]
	public static float globalBrake;
	[System.NonSerialized]
	public static bool globalEbrake;
	public bool useMobileInput;
	public virtual void Start () {
		// Each setting goes to this class's static and to the matching ControlScript static in one
		// chained assignment, so code reading either class sees the same value.
		accelAxisStatic = ControlScript.accelAxisStatic = accelAxis; 
		gasAxisStatic = ControlScript.gasAxisStatic = gasAxis;     
		brakeAxisStatic = ControlScript.brakeAxisStatic = brakeAxis; 
		steerAxisStatic = ControlScript.steerAxisStatic = steerAxis; 
		flipAxisStatic = ControlScript.flipAxisStatic = flipAxis; 
		rollAxisStatic = ControlScript.rollAxisStatic = rollAxis; 
		boostButtonStatic = ControlScript.boostButtonStatic = boostButton; 
		ebrakeButtonStatic = ControlScript.ebrakeButtonStatic = ebrakeButton; 
		upShiftButtonStatic = ControlScript.upShiftButtonStatic = upShiftButton; 
		downShiftButtonStatic = ControlScript.downShiftButtonStatic = downShiftButton; 
		camAxisXStatic = ControlScript.camAxisXStatic = camAxisX; 
		camAxisYStatic = ControlScript.camAxisYStatic = camAxisY; 
		changeCamModeButtonStatic = ControlScript.changeCamModeButtonStatic = changeCamModeButton;
		changeCamPosButtonStatic = ControlScript.changeCamPosButtonStatic = changeCamPosButton;
		lookBackButtonStatic = ControlScript.lookBackButtonStatic = lookBackButton;
		resetButtonStatic = ControlScript.resetButtonStatic = resetButton;
		respawnButtonStatic = ControlScript.respawnButtonStatic = respawnButton;
		restartButtonStatic = ControlScript.restartButtonStatic = restartButton; 
		spawnPoint = ControlScript.spawnPoint = spawnPointSet; 
		spawnRot = ControlScript.spawnRot = spawnRotation;
		cam = ControlScript.cam = mainCam;
		boostMaterials = ControlScript.boostMaterials = hudBoostMaterials;
		metricUnits = ControlScript.metricUnits = useMetricUnits;  
		tireMark = ControlScript.tireMark = tireMarkObject;
		tireMarkLength = ControlScript.tireMarkLength = tireMarkLengthSet;
		tireMarkQuality = ControlScript.tireMarkQuality = tireMarkQualitySet;
		tireMarkTime = ControlScript.tireMarkTime = tireMarkTimeSet; 
		// With noMenu the title object is hidden at once instead of waiting for a spawn.
		if (noMenu) { 
			if (title)
				title.SetActive(false);
			
		}  
		// Must run before SpawnVehicle, which sets the target on the camera script found here.
		if (cam)
			camScript = (CameraScript2)cam.GetComponent(typeof(CameraScript2));
		if (hud)
			hudScript = (HUDScript)hud.GetComponent(typeof(HUDScript));
		// -1 is Unity's default target: the platform's own rate, with no cap on desktop.
		UnityEngine.Application.targetFrameRate = -1;
		SpawnVehicle();
	}
	public virtual void Update () { 
		// Milliseconds of scaled time since the last frame; at 60 frames per second, 0.0167 s
		// becomes about 16.7.
		delta = ControlScript.delta = UnityEngine.Time.deltaTime * 1000; 
		// The same scaled milliseconds as delta, so it is zero while paused too.
		frameDelta = ControlScript.frameDelta = UnityEngine.Time.deltaTime * 1000;
		if (UnityEngine.Input.GetButtonDown (restartButton)) { 
			// Time.timeScale is global and survives a scene load, so it is set back to 1 before
			// the current level reloads.
			UnityEngine.Time.timeScale = 1; 
			UnityEngine.Application.LoadLevel(UnityEngine.Application.loadedLevel); 
			} 
		if (newVehicle)
			if (newVehicle.transform.position.y < fallLimit) {
				newVehicle.GetComponent<UnityEngine.Rigidbody>().MovePosition(spawnPoint);
				newVehicle.GetComponent<UnityEngine.Rigidbody>().MoveRotation(UnityEngine.Quaternion.LookRotation(spawnRot, UnityEngine.Vector3.up));
				newVehicle.GetComponent<UnityEngine.Rigidbody>().velocity = UnityEngine.Vector3.zero;
				newVehicle.GetComponent<UnityEngine.Rigidbody>().angularVelocity = UnityEngine.Vector3.zero;
			}
		// The HUD is turned back on only when there is no menu, the HUD is allowed, it is inactive
		// and the camera already follows something; it then takes the camera's target and is
		// re-initialised by calling Start directly.
		if (hud)
			if (noMenu)
				if (noHud == false)
					if (hud.gameObject.activeSelf == false)
						if (camScript.target) { 
							hud.gameObject.SetActive(true);
							hudScript.target = camScript.target;
							hudScript.Start();
						}
		// Each touch field is written only when its control is assigned, so a missing control
		// leaves the last value in place; steer and e-brake are stored only on this class, while
		// accelerate and brake are also mirrored to ControlScript.
		if (useMobileInput) {
			// Left wins over right when both are held, giving -1, 1 or 0.
			if (steerTouch)
				globalSteer = steerTouch.left ? -1 : steerTouch.right ? 1 : 0;
			// Accelerate gives 1; otherwise a held brake button gives -1, so the accelerate value
			// goes negative while braking.
			if (accelButtonTouch)
				globalAccel = ControlScript.globalAccel = accelButtonTouch.pressed ? 1 : brakeButtonTouch.pressed ? -1 : 0;
			if (brakeButtonTouch)
				globalBrake = ControlScript.globalBrake = brakeButtonTouch.pressed ? 1 : 0;
			if (ebrakeButtonTouch)
				globalEbrake = ebrakeButtonTouch.pressed;
		}
		else {
			// GetAxis returns a smoothed value in the range -1 to 1 for the named input axis.
			globalSteer = UnityEngine.Input.GetAxis (steerAxisStatic);
			globalAccel = ControlScript.globalAccel = UnityEngine.Input.GetAxis (accelAxisStatic);
			globalBrake = ControlScript.globalBrake = UnityEngine.Input.GetAxis (brakeAxisStatic);
			globalEbrake = UnityEngine.Input.GetButton (ebrakeButtonStatic);
		}
		// Only steering is pushed to the vehicle here, and only when it is player-driven.
		if (!newVehicleScript.ai) newVehicleScript.steerInput = globalSteer;
	}
	public virtual void FixedUpdate () { 
		// The physics step is scaled by 100, not 1000 as in Update, so the default 0.02 s step
		// gives 2.
		fixedDelta = ControlScript.fixedDelta = UnityEngine.Time.fixedDeltaTime * 100; 
	} 
	public virtual void SpawnVehicle () {
		// Every spawn resets to automatic shifting and boost type 0, then passes both to the new
		// vehicle.
		automaticShift = true;
		boostType = 0;
		// The first prefab in vehicles is the one spawned.
		vehicle = vehicles[0];
		newVehicle = (UnityEngine.GameObject)UnityEngine.Object.Instantiate(vehicle, spawnPointSet, UnityEngine.Quaternion.LookRotation(spawnRotation, UnityEngine.Vector3.up));  
		newVehicleScript = (VehicleParent)newVehicle.GetComponent(typeof(VehicleParent)); 
		newVehicleScript.autoShift = automaticShift; 
		newVehicleScript.boostType = boostType;
		// Update reads this target to decide when the HUD may be turned back on.
		camScript.target = newVehicle.transform;
		// The HUD is shown here whether or not noMenu is set.
		if (hud)
			if (noHud == false) { 
				hud.gameObject.SetActive(true); 
				hudScript.target = newVehicle.transform; 
				hudScript.Start();
			} 
		if (title)
			title.SetActive(false); 
		} 
}
