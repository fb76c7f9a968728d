/*
 * Runs a vehicle-selection screen. Start copies inspector input names, spawn pose, camera and
 * settings into both this class's statics and ControlScript's. Update mirrors frame time and Input
 * Manager axes into ControlScript each frame, reloads the scene on restart, and returns a fallen
 * vehicle to the spawn pose. OnGUI draws a time-scale slider and, until a vehicle is chosen, a
 * menu of vehicle buttons and option toggles. Picking a vehicle instantiates the matching prefab,
 * applies the shift and boost choices to its VehicleParent, then aims the camera and HUD at it and
 * hides the title.
 */
using UnityEngine;

[System.Serializable]
public class VehicleMenu : MonoBehaviour {
	[HideInInspector()]
	public static float delta;
	[HideInInspector()]
	public static float fixedDelta;
	/// <summary>
	/// Prefab picked from the menu; it stays null until a choice is made. Its being non-null is
	/// what hides the menu for the rest of the scene.
	/// </summary>
	GameObject vehicle;
	/// <summary>
	/// -1 means no choice yet. Menu buttons set it to 0..12 as an index into vehicles.
	/// </summary>
	int vehicleIndex = -1;
	GameObject newVehicle;

	/// <summary>
	/// Menu indices run up to 12, so every button works only if this holds at least 13 prefabs,
	/// ordered to match the button labels.
	/// </summary>
	public GameObject[] vehicles;
	
	[HideInInspector()]
	public static Vector3 spawnPoint;
	public Vector3 spawnPointSet = new Vector3(0,7,0);
	[HideInInspector()]
	public static Vector3 spawnRot;
	public Vector3 spawnRotation = Vector3.forward;
	
	public Transform mainCam;
	[HideInInspector()]
	public static Transform cam;

	/// <summary>
	/// Shown while the menu is drawn and hidden once a vehicle spawns.
	/// </summary>
	public GameObject title;
	
	bool automaticShift = true;
	
	/// <summary>
	/// Cycled 0..4 by a menu button and copied onto the spawned vehicle's VehicleParent.
	/// </summary>
	int boostType = 0;
	
	public bool useMetricUnits = false;
	[HideInInspector()]
	public static bool metricUnits;
	
	/// <summary>
	/// When true, boost types 2 to 4 raise the spawned vehicle's burn rate and boost power to fixed
	/// minimums.
	/// </summary>
	public bool setBoostPower = true;
	
	public Transform hud;

	public Material[] hudBoostMaterials;
	[HideInInspector()]
	public static Material[] boostMaterials;

	/// <summary>
	/// Height below which Update returns the spawned vehicle to the spawn pose.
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

	// Use this for initialization
	public void Start () {

		 // Chained assignments run right to left, so each value lands in ControlScript's static
		 // first and then in this class's, leaving both classes with the same settings.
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
	
	// Update is called once per frame
	public void Update () {
		// Also writes ControlScript.delta, but not ControlScript.frameDelta.
		delta = ControlScript.delta = Time.deltaTime * 1000;

		// Only the keyboard restart button is checked here. Time scale is reset to 1 because it
		// survives the reload, and the slider may have lowered it.
		if(Input.GetButtonDown(restartButton))
		{
			Time.timeScale = 1;
			Application.LoadLevel(Application.loadedLevel);
		}
		
		// newVehicle stays null until the menu spawns one. Once below fallLimit it is moved to the
		// static spawn pose and its velocities are cleared.
		if(newVehicle)
			if(newVehicle.transform.position.y < fallLimit)
			{
				newVehicle.rigidbody.MovePosition(spawnPoint);
				
				newVehicle.rigidbody.MoveRotation(Quaternion.LookRotation(spawnRot, Vector3.up));
				
				newVehicle.rigidbody.velocity = Vector3.zero;
				newVehicle.rigidbody.angularVelocity = Vector3.zero;
			}

		// Feeds ControlScript's shared input from the Input Manager only. x is the flip axis
		// scaled by up to 2x by steer magnitude, e.g. flip -1 with full steer gives -2.
		ControlScript.globalAnalog.x = Input.GetAxis(flipAxisStatic) * (1 + Mathf.Abs(Input.GetAxis(steerAxisStatic)));
		ControlScript.globalAccel = Input.GetAxis(accelAxisStatic);
		ControlScript.globalBrake = Input.GetAxis(brakeAxisStatic);
		// Raw steering goes straight to the vehicle's VehicleParent unless that component is
		// flagged ai, so every prefab must carry VehicleParent.
		if(newVehicle && !((VehicleParent)newVehicle.GetComponent(typeof(VehicleParent))).ai)
			((VehicleParent)newVehicle.GetComponent(typeof(VehicleParent))).steerInput = Input.GetAxis(steerAxisStatic);
	}
	
	public void FixedUpdate()
	{
		// Equals Time.timeScale because OnGUI sets fixedDeltaTime to timeScale * 0.01, e.g. 0.25
		// at quarter speed.
		fixedDelta = ControlScript.fixedDelta = Time.fixedDeltaTime * 100;
	}

	public void OnGUI()
	{
		// Each Rect takes its x and y from ViewHelper.NormalViewPos of one fraction pair, and its
		// width or height from further calls on other pairs.
		GUI.Label(new Rect(ViewHelper.NormalViewPos(new Vector2(0.02f,0.05f)).x, ViewHelper.NormalViewPos(new Vector2(0.02f,0.05f)).y, 100, 100), "Time Scale");
		// The slider's 0 to 1 range means time can only be slowed, not sped up. Setting
		// fixedDeltaTime from it right after keeps 100 physics steps per real second, e.g. 0.005 s
		// per step at scale 0.5.
		Time.timeScale = GUI.HorizontalSlider(new Rect(ViewHelper.NormalViewPos(new Vector2(0.02f,0.1f)).x, ViewHelper.NormalViewPos(new Vector2(0.02f,0.1f)).y, ViewHelper.NormalViewPos(new Vector2(0.1f,0.01f)).x, 20), Time.timeScale, 0, 1);
		Time.fixedDeltaTime = Time.timeScale * 0.01f;

			// The menu is drawn only while no prefab is chosen. OnGUI can run several times per
			// frame, but once vehicle is set later calls skip this block, so only one instance
			// spawns per scene load.
			if(!vehicle)
			{
				if(title)
					title.SetActive(true);
				
				// Buttons map to indices 0 to 12 in vehicles: two columns of six and a single
				// button in a third column. Each click only records the index; spawning happens
				// further down.
				if(GUI.Button(new Rect(ViewHelper.NormalViewPos(new Vector2(0.35f,0.3f)).x, ViewHelper.NormalViewPos(new Vector2(0.35f,0.3f)).y, ViewHelper.NormalViewPos(new Vector2(0.1f,0.04f)).x, ViewHelper.NormalViewPos(new Vector2(0.1f,0.05f)).y), "RWD Car") && !vehicle)
					vehicleIndex = 0;
				if(GUI.Button(new Rect(ViewHelper.NormalViewPos(new Vector2(0.35f,0.4f)).x, ViewHelper.NormalViewPos(new Vector2(0.35f,0.4f)).y, ViewHelper.NormalViewPos(new Vector2(0.1f,0.04f)).x, ViewHelper.NormalViewPos(new Vector2(0.1f,0.05f)).y), "FWD Car") && !vehicle)
					vehicleIndex = 1;
				if(GUI.Button(new Rect(ViewHelper.NormalViewPos(new Vector2(0.35f,0.5f)).x, ViewHelper.NormalViewPos(new Vector2(0.35f,0.5f)).y, ViewHelper.NormalViewPos(new Vector2(0.1f,0.04f)).x, ViewHelper.NormalViewPos(new Vector2(0.1f,0.05f)).y), "Bike") && !vehicle)
					vehicleIndex = 2;	
				if(GUI.Button(new Rect(ViewHelper.NormalViewPos(new Vector2(0.35f,0.6f)).x, ViewHelper.NormalViewPos(new Vector2(0.35f,0.6f)).y, ViewHelper.NormalViewPos(new Vector2(0.1f,0.04f)).x, ViewHelper.NormalViewPos(new Vector2(0.1f,0.05f)).y), "MonoWheel") && !vehicle)
					vehicleIndex = 3;
				if(GUI.Button(new Rect(ViewHelper.NormalViewPos(new Vector2(0.35f,0.7f)).x, ViewHelper.NormalViewPos(new Vector2(0.35f,0.7f)).y, ViewHelper.NormalViewPos(new Vector2(0.1f,0.04f)).x, ViewHelper.NormalViewPos(new Vector2(0.1f,0.05f)).y), "4WD Truck") && !vehicle)
					vehicleIndex = 4;
				if(GUI.Button(new Rect(ViewHelper.NormalViewPos(new Vector2(0.35f,0.8f)).x, ViewHelper.NormalViewPos(new Vector2(0.35f,0.8f)).y, ViewHelper.NormalViewPos(new Vector2(0.1f,0.04f)).x, ViewHelper.NormalViewPos(new Vector2(0.1f,0.05f)).y), "Limousine") && !vehicle)
					vehicleIndex = 5;
				
				if(GUI.Button(new Rect(ViewHelper.NormalViewPos(new Vector2(0.55f,0.3f)).x, ViewHelper.NormalViewPos(new Vector2(0.55f,0.3f)).y, ViewHelper.NormalViewPos(new Vector2(0.1f,0.04f)).x, ViewHelper.NormalViewPos(new Vector2(0.1f,0.05f)).y), "Small Car") && !vehicle)
					vehicleIndex = 6;
				if(GUI.Button(new Rect(ViewHelper.NormalViewPos(new Vector2(0.55f,0.4f)).x, ViewHelper.NormalViewPos(new Vector2(0.55f,0.4f)).y, ViewHelper.NormalViewPos(new Vector2(0.1f,0.04f)).x, ViewHelper.NormalViewPos(new Vector2(0.1f,0.05f)).y), "Monster Truck") && !vehicle)
					vehicleIndex = 7;
				if(GUI.Button(new Rect(ViewHelper.NormalViewPos(new Vector2(0.55f,0.5f)).x, ViewHelper.NormalViewPos(new Vector2(0.55f,0.5f)).y, ViewHelper.NormalViewPos(new Vector2(0.1f,0.04f)).x, ViewHelper.NormalViewPos(new Vector2(0.1f,0.05f)).y), "3 Wheeler #1") && !vehicle)
					vehicleIndex = 8;	
				if(GUI.Button(new Rect(ViewHelper.NormalViewPos(new Vector2(0.55f,0.6f)).x, ViewHelper.NormalViewPos(new Vector2(0.55f,0.6f)).y, ViewHelper.NormalViewPos(new Vector2(0.1f,0.04f)).x, ViewHelper.NormalViewPos(new Vector2(0.1f,0.05f)).y), "3 Wheeler #2") && !vehicle)
					vehicleIndex = 9;
				if(GUI.Button(new Rect(ViewHelper.NormalViewPos(new Vector2(0.55f,0.7f)).x, ViewHelper.NormalViewPos(new Vector2(0.55f,0.7f)).y, ViewHelper.NormalViewPos(new Vector2(0.1f,0.04f)).x, ViewHelper.NormalViewPos(new Vector2(0.1f,0.05f)).y), "Dragster") && !vehicle)
					vehicleIndex = 10;
				if(GUI.Button(new Rect(ViewHelper.NormalViewPos(new Vector2(0.55f,0.8f)).x, ViewHelper.NormalViewPos(new Vector2(0.55f,0.8f)).y, ViewHelper.NormalViewPos(new Vector2(0.1f,0.04f)).x, ViewHelper.NormalViewPos(new Vector2(0.1f,0.05f)).y), "Tank") && !vehicle)
					vehicleIndex = 11;

				if(GUI.Button(new Rect(ViewHelper.NormalViewPos(new Vector2(0.75f,0.3f)).x, ViewHelper.NormalViewPos(new Vector2(0.75f,0.3f)).y, ViewHelper.NormalViewPos(new Vector2(0.1f,0.04f)).x, ViewHelper.NormalViewPos(new Vector2(0.1f,0.05f)).y), "Double Bus") && !vehicle)
					vehicleIndex = 12;
				
				
				// The flag is read only when a vehicle spawns, so toggling matters only before a
				// choice is made.
				if(GUI.Button(new Rect(ViewHelper.NormalViewPos(new Vector2(0.02f,0.5f)).x, ViewHelper.NormalViewPos(new Vector2(0.02f,0.5f)).y, ViewHelper.NormalViewPos(new Vector2(0.15f, 0.04f)).x, ViewHelper.NormalViewPos(new Vector2(0.15f, 0.05f)).y), automaticShift ? "Auto Shift : On" : "Auto Shift : Off"))
					automaticShift = !automaticShift;
				
				// The prefix increment stores the new value, so the sequence runs 0, 1, 2, 3, 4
				// and then back to 0.
				if(GUI.Button(new Rect(ViewHelper.NormalViewPos(new Vector2(0.02f,0.6f)).x, ViewHelper.NormalViewPos(new Vector2(0.02f,0.6f)).y, ViewHelper.NormalViewPos(new Vector2(0.15f, 0.04f)).x, ViewHelper.NormalViewPos(new Vector2(0.15f, 0.05f)).y), "Boost Type: " + boostType))
					boostType = boostType >= 4 ? 0 : ++boostType;
				
				// The label reads High for any level other than 0. A click from 0 goes to level 1,
				// and from any other level goes to 0, e.g. from 3 straight to Low.
				if(GUI.Button(new Rect(ViewHelper.NormalViewPos(new Vector2(0.02f,0.7f)).x, ViewHelper.NormalViewPos(new Vector2(0.02f,0.7f)).y, ViewHelper.NormalViewPos(new Vector2(0.15f, 0.04f)).x, ViewHelper.NormalViewPos(new Vector2(0.15f, 0.05f)).y), (QualitySettings.GetQualityLevel() != 0) ? "Quality: High" : "Quality: Low"))
					QualitySettings.SetQualityLevel((QualitySettings.GetQualityLevel() == 0) ? 1 : 0);
				
				// Writes both statics, so ControlScript.metricUnits follows the toggle.
				if(GUI.Button(new Rect(ViewHelper.NormalViewPos(new Vector2(0.02f,0.8f)).x, ViewHelper.NormalViewPos(new Vector2(0.02f,0.8f)).y, ViewHelper.NormalViewPos(new Vector2(0.15f, 0.04f)).x, ViewHelper.NormalViewPos(new Vector2(0.15f, 0.05f)).y), !metricUnits ? "Units: Imperial" : "Units: Metric"))
					metricUnits = ControlScript.metricUnits = !metricUnits;
	
				// Spawning happens in the same OnGUI call as the click, at spawnPointSet facing
				// spawnRotation. After the boost settings, the cam's CameraScript is pointed at
				// the new vehicle, its current distance grows by the vehicle's camZoom, and its
				// Start is rerun so it works from the new target.
				if(vehicleIndex != -1)
				{
					vehicle = vehicles[vehicleIndex];
		
					newVehicle = (GameObject)Instantiate(vehicle, spawnPointSet, Quaternion.LookRotation(spawnRotation, Vector3.up));
			
					((VehicleParent)newVehicle.GetComponent(typeof(VehicleParent))).autoShift = automaticShift;
					((VehicleParent)newVehicle.GetComponent(typeof(VehicleParent))).boostType = boostType;

					// Mathf.Max only raises values. Type 2 ensures burn rate 5 and power 0.8, type
					// 3 burn rate 3, and type 4 burn rate 3 and power 2; for example, under type 4
					// a prefab boostPower of 1.5 becomes 2 while 2.5 stays. Types 0 and 1 leave
					// the prefab unchanged.
					if(setBoostPower)
					{
						if(boostType == 2)
						{
							((VehicleParent)newVehicle.GetComponent(typeof(VehicleParent))).boostBurnRate = Mathf.Max(5, ((VehicleParent)newVehicle.GetComponent(typeof(VehicleParent))).boostBurnRate);
							((VehicleParent)newVehicle.GetComponent(typeof(VehicleParent))).boostPower = Mathf.Max(0.8f, ((VehicleParent)newVehicle.GetComponent(typeof(VehicleParent))).boostPower);
						}
		
						if(boostType == 3)
							((VehicleParent)newVehicle.GetComponent(typeof(VehicleParent))).boostBurnRate = Mathf.Max(3, ((VehicleParent)newVehicle.GetComponent(typeof(VehicleParent))).boostBurnRate);
							
						if(boostType == 4)
						{
							((VehicleParent)newVehicle.GetComponent(typeof(VehicleParent))).boostBurnRate = Mathf.Max(3, ((VehicleParent)newVehicle.GetComponent(typeof(VehicleParent))).boostBurnRate);
							((VehicleParent)newVehicle.GetComponent(typeof(VehicleParent))).boostPower = Mathf.Max(2, ((VehicleParent)newVehicle.GetComponent(typeof(VehicleParent))).boostPower);
						}
					}

					((CameraScript)cam.GetComponent(typeof(CameraScript))).target = newVehicle.transform;
					((CameraScript)cam.GetComponent(typeof(CameraScript))).distance = ((CameraScript)cam.GetComponent(typeof(CameraScript))).distance + ((VehicleParent)newVehicle.GetComponent(typeof(VehicleParent))).camZoom;
					((CameraScript)cam.GetComponent(typeof(CameraScript))).Start();
			
					// The HUD is optional. When present it is shown, given the new vehicle as
					// target, and has its Start rerun so it picks up that target.
					if(hud != null)
					{
						hud.gameObject.SetActive(true);
						((HUDScript)hud.GetComponent(typeof(HUDScript))).target = newVehicle.transform;
						((HUDScript)hud.GetComponent(typeof(HUDScript))).Start();
					}
					
					// Hides the title that the menu showed, since driving begins now.
					if(title)
						title.SetActive(false);
				}
			}
	}
}
