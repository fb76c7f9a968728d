/*
 * Drives a vehicle demo scene by copying inspector settings into its own statics and the matching
 * statics of ControlScript, so other scripts can read them without a reference. Each frame it
 * publishes the frame time and handles the restart button. It spawns the first vehicle prefab when
 * none exists and returns that vehicle to the spawn point after it falls. It also writes flip,
 * accelerate and brake input into ControlScript's globals, while OnGUI offers a time-scale slider
 * that also retunes the physics step.
 */
using UnityEngine;

[System.Serializable]
public class ControlScript1 : MonoBehaviour
{
	/// <summary>
	/// Frame time in milliseconds, set in Update; 0.016 seconds gives 16.
	/// </summary>
	[System.NonSerialized]
	public static float delta;
	[System.NonSerialized]
	public static float frameDelta;
	/// <summary>
	/// Set in FixedUpdate as fixedDeltaTime times 100; because OnGUI makes fixedDeltaTime equal
	/// timeScale times 0.01, this ends up equal to the time scale, for example 0.5 at half speed.
	/// </summary>
	[System.NonSerialized]
	public static float fixedDelta;
	public GameObject vehicle;
	private int vehicleIndex = -1;
	private GameObject newVehicle;
	/// <summary>
	/// Only the first element is ever spawned, so the array needs at least one prefab or Update
	/// throws.
	/// </summary>
	public GameObject[] vehicles;
	[System.NonSerialized]
	public static Vector3 spawnPoint;
	public Vector3 spawnPointSet = new Vector3(0.0f, 7.0f, 0.0f);
	[System.NonSerialized]
	public static Vector3 spawnRot;
	public Vector3 spawnRotation = Vector3.forward;
	public Transform mainCam;
	[System.NonSerialized]
	public static Transform cam;
	public GameObject title;
	private bool automaticShift = true;
	private int boostType;
	public bool useMetricUnits;
	[System.NonSerialized]
	public static bool metricUnits;
	public bool setBoostPower = true;
	public Transform hud;
	public Material[] hudBoostMaterials;
	[System.NonSerialized]
	public static Material[] boostMaterials;
	/// <summary>
	/// A spawned vehicle whose height drops below this is put back at the spawn point.
	/// </summary>
	public float fallLimit = -300f;
	[System.NonSerialized]
	public static Transform tireMark;
	public Transform tireMarkObject;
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
	/// <summary>
	/// These names go straight to Input.GetAxis and Input.GetButtonDown, so each must match an
	/// Input Manager entry.
	/// </summary>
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
	/// <summary>
	/// Start runs before the first Update, so cam, spawnPoint and the axis names are set before
	/// Update reads them.
	/// </summary>
	public virtual void Start ()
	{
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
	}
	
	public virtual void Update ()
	{
		delta = ControlScript.delta = Time.deltaTime * 1000;
		// The same scaled milliseconds as delta.
		frameDelta = ControlScript.frameDelta = Time.deltaTime * 1000;
		// Restores normal speed before reloading, since timeScale survives level loads and the
		// slider may have left it low.
		if (Input.GetButtonDown(restartButton))
		{
			Time.timeScale = 1f;
			Application.LoadLevel(Application.loadedLevel);
		}
		if (newVehicle)
		{
			// Written as a negated comparison, so a NaN height also counts as fallen.
			if (!(newVehicle.transform.position.y >= fallLimit))
			{
				// Velocities are cleared as well, so the car does not keep its falling speed after
				// the move.
				newVehicle.rigidbody.MovePosition(spawnPoint);
				newVehicle.rigidbody.MoveRotation(Quaternion.LookRotation(spawnRot, Vector3.up));
				newVehicle.rigidbody.velocity = Vector3.zero;
				newVehicle.rigidbody.angularVelocity = Vector3.zero;
			}
		}
		else
		{
			// Runs on the first frame and again whenever the vehicle has been destroyed; the
			// camera's CameraScript2 is pointed at each new instance.
			newVehicle = (GameObject)GameObject.Instantiate(vehicles[0], spawnPointSet, Quaternion.LookRotation(spawnRotation, Vector3.up));
			(cam.GetComponent(typeof(CameraScript2)) as CameraScript2).target = newVehicle.transform;
		}
		// Steering strength amplifies flip input: flip 0.5 with steer -1 gives 0.5 * 2 = 1.0, and
		// full deflection on both reaches 2.
		ControlScript.globalAnalog.x = Input.GetAxis(flipAxisStatic) * (1 + Mathf.Abs(Input.GetAxis(steerAxisStatic)));
		ControlScript.globalAccel = Input.GetAxis(accelAxisStatic);
		ControlScript.globalBrake = Input.GetAxis(brakeAxisStatic);
	}
	
	public virtual void FixedUpdate ()
	{
		// Scaled by 100, not by 1000 as delta is.
		fixedDelta = ControlScript.fixedDelta = Time.fixedDeltaTime * 100;
	}
	
	public virtual void OnGUI ()
	{
		// Positions are fractions of the screen: the label sits at 2% across and 5% down.
		GUI.Label(new Rect(ViewHelper.NormalViewPos(new Vector2(0.02f, 0.05f)).x, ViewHelper.NormalViewPos(new Vector2(0.02f, 0.05f)).y, 100, 100), "Time Scale");
		// The slider is 10% of the screen wide and sets timeScale between 0 and 1 on every GUI
		// pass.
		Time.timeScale = GUI.HorizontalSlider(new Rect(ViewHelper.NormalViewPos(new Vector2(0.02f, 0.1f)).x, ViewHelper.NormalViewPos(new Vector2(0.02f, 0.1f)).y, ViewHelper.NormalViewPos(new Vector2(0.1f, 0.01f)).x, 20), Time.timeScale, 0f, 1f);
		// Keeping fixedDeltaTime proportional to timeScale holds physics at 100 steps per real
		// second; at 0.5 the step becomes 0.005 game seconds.
		Time.fixedDeltaTime = Time.timeScale * 0.01f;
	}
	
	public virtual void Main ()
	{
	}
}
