/// <summary>
/// Sets up a vehicle demo scene: it shares control-binding names and global settings, drives input
/// for the spawned vehicle, and runs a selection menu. Start copies each inspector value into a
/// static on this class and into the matching static on ControlScript. Other code reading either
/// class then sees the same bindings, spawn pose, camera, HUD materials, units and tire-mark
/// settings. Each frame, Update feeds axis input into ControlScript's global inputs and the spawned
/// vehicle's steering, and puts the vehicle back at the spawn point if it falls too far. OnGUI
/// draws a time-scale slider and, until a vehicle is picked, a menu. Picking a vehicle spawns its
/// prefab from vehicles, sets up its VehicleParent, and points CameraScript and HUDScript at it.
/// The field vehicle holds the chosen prefab, and once it is set the menu closes for the rest of
/// the scene; newVehicle holds the spawned instance.
/// </summary>
[System.Serializable]
public class BKP_ControlScript1 : UnityEngine.MonoBehaviour { [System.NonSerialized] public static float delta; [System.NonSerialized] public static float fixedDelta; private UnityEngine.GameObject vehicle; private int vehicleIndex = -1; private UnityEngine.GameObject newVehicle; public UnityEngine.GameObject[] vehicles; [System.NonSerialized] public static UnityEngine.Vector3 spawnPoint; public UnityEngine.Vector3 spawnPointSet = new UnityEngine.Vector3(0, 7, 0); [System.NonSerialized] public static UnityEngine.Vector3 spawnRot; public UnityEngine.Vector3 spawnRotation = UnityEngine.Vector3.forward; public UnityEngine.Transform mainCam; [System.NonSerialized] public static UnityEngine.Transform cam; public UnityEngine.GameObject title; private bool automaticShift = true; private int boostType = 0; public bool useMetricUnits = false; [System.NonSerialized] public static bool metricUnits; public bool setBoostPower = true; public UnityEngine.Transform hud; public UnityEngine.Material[] hudBoostMaterials; [System.NonSerialized] public static UnityEngine.Material[] boostMaterials; public float fallLimit = -300; [System.NonSerialized] public static UnityEngine.Transform tireMark; public UnityEngine.Transform tireMarkObject; [System.NonSerialized] public static int tireMarkLength; public int tireMarkLengthSet = 100; [System.NonSerialized] public static int tireMarkQuality; public int tireMarkQualitySet = 10; [System.NonSerialized] public static int tireMarkTime; public int tireMarkTimeSet = 10000; [System.NonSerialized] public static string accelAxisStatic; [System.NonSerialized] public static string gasAxisStatic; [System.NonSerialized] public static string brakeAxisStatic; [System.NonSerialized] public static string steerAxisStatic; [System.NonSerialized] public static string flipAxisStatic; [System.NonSerialized] public static string rollAxisStatic; [System.NonSerialized] public static string boostButtonStatic; [System.NonSerialized] public static string ebrakeButtonStatic; [System.NonSerialized] public static string upShiftButtonStatic; [System.NonSerialized] public static string downShiftButtonStatic; [System.NonSerialized] public static string camAxisXStatic; [System.NonSerialized] public static string camAxisYStatic; [System.NonSerialized] public static string changeCamModeButtonStatic; [System.NonSerialized] public static string changeCamPosButtonStatic; [System.NonSerialized] public static string lookBackButtonStatic; [System.NonSerialized] public static string resetButtonStatic; [System.NonSerialized] public static string respawnButtonStatic; [System.NonSerialized] public static string restartButtonStatic; public string accelAxis = "Accel"; public string gasAxis = "Gas"; public string brakeAxis = "Brake"; public string steerAxis = "Horizontal"; public string flipAxis = "Vertical"; public string rollAxis = "Roll"; public string boostButton = "Boost"; public string ebrakeButton = "EBrake"; public string upShiftButton = "UpShift"; public string downShiftButton = "DownShift"; public string camAxisX = "CameraX"; public string camAxisY = "CameraY"; public string changeCamModeButton = "Camera Mode"; public string changeCamPosButton = "Camera Pos"; public string lookBackButton = "Fire2"; public string resetButton = "Reset"; public string respawnButton = "Respawn"; public string restartButton = "Restart";
    
    /// <summary>
    /// Each chained assignment works right to left: the ControlScript static gets the inspector
    /// value first, then this class's static gets the same value. This keeps both classes in step.
    /// </summary>
    public void Start () {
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
    // Update's fall reset uses these statics. OnGUI spawns from the instance fields spawnPointSet
    // and spawnRotation instead, so they match only because they are copied here.
    spawnPoint = ControlScript.spawnPoint = spawnPointSet;
    spawnRot = ControlScript.spawnRot = spawnRotation;
    cam = ControlScript.cam = mainCam;
    boostMaterials = ControlScript.boostMaterials = hudBoostMaterials;
    metricUnits = ControlScript.metricUnits = useMetricUnits;
    tireMark = ControlScript.tireMark = tireMarkObject;
    tireMarkLength = ControlScript.tireMarkLength = tireMarkLengthSet;
    tireMarkQuality = ControlScript.tireMarkQuality = tireMarkQualitySet;
    tireMarkTime = ControlScript.tireMarkTime = tireMarkTimeSet; }
    
    public void Update () {
     // The frame time is stored in milliseconds. For example, a frame of 0.016 s gives delta = 16.
     delta = ControlScript.delta = UnityEngine.Time.deltaTime*1000;
     // The time scale is reset to 1 before the reload because the slider below may have slowed or
     // paused time, and Time.timeScale is global and not restored by loading a scene. The reload
     // also clears vehicle, so the menu shows again.
     if (UnityEngine.Input.GetButtonDown(restartButton)){
       UnityEngine.Time.timeScale = 1;
       UnityEngine.Application.LoadLevel(UnityEngine.Application.loadedLevel);
     }
     // A Unity object tests false when it is null or destroyed, so nothing here runs before a
     // vehicle has spawned.
     if (newVehicle) {
       // This is written as "not at or above" the limit, so it fires when the height drops below
       // fallLimit (default -300). It also fires when the height is NaN.
       if (!(newVehicle.transform.position.y >= fallLimit)) {
         // The body is moved to the spawn pose, and both velocities are then cleared. Without
         // clearing them, the vehicle would keep the speed it had while falling and could drop
         // straight out again.
         newVehicle.rigidbody.MovePosition(spawnPoint);
         newVehicle.rigidbody.MoveRotation(UnityEngine.Quaternion.LookRotation(spawnRot, UnityEngine.Vector3.up));
         newVehicle.rigidbody.velocity = UnityEngine.Vector3.zero;
         newVehicle.rigidbody.angularVelocity = UnityEngine.Vector3.zero; }
     }
     // The flip axis is scaled up by how hard the player steers. For example, flip 0.5 with steer
     // -1 gives 0.5 * 2 = 1.0, and with steer 0 it stays 0.5. With both axes in [-1, 1], the
     // result lies in [-2, 2].
     ControlScript.globalAnalog.x = UnityEngine.Input.GetAxis(flipAxisStatic)*(1+UnityEngine.Mathf.Abs(UnityEngine.Input.GetAxis(steerAxisStatic)));
     ControlScript.globalAccel = UnityEngine.Input.GetAxis(accelAxisStatic);
     ControlScript.globalBrake = UnityEngine.Input.GetAxis(brakeAxisStatic);
     // Steering is written only when the vehicle is not AI-driven. The spawned prefab must carry a
     // VehicleParent, or the cast yields null and reading ai throws.
     if (newVehicle && !((VehicleParent)newVehicle.GetComponent(typeof(VehicleParent))).ai) ((VehicleParent)newVehicle.GetComponent(typeof(VehicleParent))).steerInput = UnityEngine.Input.GetAxis(steerAxisStatic); }
    
    /// <summary>
    /// The fixed step is scaled by 100. Since OnGUI sets fixedDeltaTime to timeScale * 0.01, this
    /// value ends up equal to the time scale. For example, timeScale 0.5 gives 0.005 * 100 = 0.5.
    /// </summary>
    public void FixedUpdate () { fixedDelta = ControlScript.fixedDelta = UnityEngine.Time.fixedDeltaTime*100; }
    
    /// <summary>
    /// Unity may call OnGUI several times per frame, once for each GUI event. GUI.Button returns
    /// true only during the event that completes the click, so each choice below takes effect once.
    /// </summary>
    public void OnGUI () {
     // Screen positions and sizes come from ViewHelper.NormalViewPos, which is given fractional
     // Vector2 values. Rect x and y come from one call, and width and height from the x or y of
     // another.
     UnityEngine.GUI.Label(new UnityEngine.Rect(ViewHelper.NormalViewPos(new UnityEngine.Vector2(0.02f, 0.05f)).x, ViewHelper.NormalViewPos(new UnityEngine.Vector2(0.02f, 0.05f)).y, 100, 100), "Time Scale");
     // The slider runs from 0 to 1, so time can be slowed or paused but never sped up.
     UnityEngine.Time.timeScale = UnityEngine.GUI.HorizontalSlider(new UnityEngine.Rect(ViewHelper.NormalViewPos(new UnityEngine.Vector2(0.02f, 0.1f)).x, ViewHelper.NormalViewPos(new UnityEngine.Vector2(0.02f, 0.1f)).y, ViewHelper.NormalViewPos(new UnityEngine.Vector2(0.1f, 0.01f)).x, 20), UnityEngine.Time.timeScale, 0, 1);
     // fixedDeltaTime is measured in scaled time. Tying it to the time scale keeps fixed steps
     // 0.01 s apart in real time. For example, at timeScale 0.5 each 0.005 s step of game time
     // takes 0.01 real seconds, so slow motion keeps smooth physics.
     UnityEngine.Time.fixedDeltaTime = UnityEngine.Time.timeScale*0.01f;
     // The menu appears only while no prefab has been chosen. Nothing shown clears vehicle again
     // except the scene reload on restart.
     if (!vehicle) {
       if (title) { title.SetActive(true); }
       // Each vehicle button stores its position in the vehicles array: 0–5 in the first column,
       // 6–11 in the second and 12 in the third. The array must therefore hold at least 13 prefabs
       // in this label order, or the lookup below goes out of range.
       if ((UnityEngine.GUI.Button(new UnityEngine.Rect(ViewHelper.NormalViewPos(new UnityEngine.Vector2(0.35f, 0.3f)).x, ViewHelper.NormalViewPos(new UnityEngine.Vector2(0.35f, 0.3f)).y, ViewHelper.NormalViewPos(new UnityEngine.Vector2(0.1f, 0.04f)).x, ViewHelper.NormalViewPos(new UnityEngine.Vector2(0.1f, 0.05f)).y), "RWD Car")) && (!vehicle)) { vehicleIndex = 0; }
       if ((UnityEngine.GUI.Button(new UnityEngine.Rect(ViewHelper.NormalViewPos(new UnityEngine.Vector2(0.35f, 0.4f)).x, ViewHelper.NormalViewPos(new UnityEngine.Vector2(0.35f, 0.4f)).y, ViewHelper.NormalViewPos(new UnityEngine.Vector2(0.1f, 0.04f)).x, ViewHelper.NormalViewPos(new UnityEngine.Vector2(0.1f, 0.05f)).y), "FWD Car")) && (!vehicle)) { vehicleIndex = 1; }
       if ((UnityEngine.GUI.Button(new UnityEngine.Rect(ViewHelper.NormalViewPos(new UnityEngine.Vector2(0.35f, 0.5f)).x, ViewHelper.NormalViewPos(new UnityEngine.Vector2(0.35f, 0.5f)).y, ViewHelper.NormalViewPos(new UnityEngine.Vector2(0.1f, 0.04f)).x, ViewHelper.NormalViewPos(new UnityEngine.Vector2(0.1f, 0.05f)).y), "Bike")) && (!vehicle)) { vehicleIndex = 2; }
       if ((UnityEngine.GUI.Button(new UnityEngine.Rect(ViewHelper.NormalViewPos(new UnityEngine.Vector2(0.35f, 0.6f)).x, ViewHelper.NormalViewPos(new UnityEngine.Vector2(0.35f, 0.6f)).y, ViewHelper.NormalViewPos(new UnityEngine.Vector2(0.1f, 0.04f)).x, ViewHelper.NormalViewPos(new UnityEngine.Vector2(0.1f, 0.05f)).y), "MonoWheel")) && (!vehicle)) { vehicleIndex = 3; }
       if ((UnityEngine.GUI.Button(new UnityEngine.Rect(ViewHelper.NormalViewPos(new UnityEngine.Vector2(0.35f, 0.7f)).x, ViewHelper.NormalViewPos(new UnityEngine.Vector2(0.35f, 0.7f)).y, ViewHelper.NormalViewPos(new UnityEngine.Vector2(0.1f, 0.04f)).x, ViewHelper.NormalViewPos(new UnityEngine.Vector2(0.1f, 0.05f)).y), "4WD Truck")) && (!vehicle)) { vehicleIndex = 4; }
       if ((UnityEngine.GUI.Button(new UnityEngine.Rect(ViewHelper.NormalViewPos(new UnityEngine.Vector2(0.35f, 0.8f)).x, ViewHelper.NormalViewPos(new UnityEngine.Vector2(0.35f, 0.8f)).y, ViewHelper.NormalViewPos(new UnityEngine.Vector2(0.1f, 0.04f)).x, ViewHelper.NormalViewPos(new UnityEngine.Vector2(0.1f, 0.05f)).y), "Limousine")) && (!vehicle)) { vehicleIndex = 5; }
       if ((UnityEngine.GUI.Button(new UnityEngine.Rect(ViewHelper.NormalViewPos(new UnityEngine.Vector2(0.55f, 0.3f)).x, ViewHelper.NormalViewPos(new UnityEngine.Vector2(0.55f, 0.3f)).y, ViewHelper.NormalViewPos(new UnityEngine.Vector2(0.1f, 0.04f)).x, ViewHelper.NormalViewPos(new UnityEngine.Vector2(0.1f, 0.05f)).y), "Small Car")) && (!vehicle)) { vehicleIndex = 6; }
       if ((UnityEngine.GUI.Button(new UnityEngine.Rect(ViewHelper.NormalViewPos(new UnityEngine.Vector2(0.55f, 0.4f)).x, ViewHelper.NormalViewPos(new UnityEngine.Vector2(0.55f, 0.4f)).y, ViewHelper.NormalViewPos(new UnityEngine.Vector2(0.1f, 0.04f)).x, ViewHelper.NormalViewPos(new UnityEngine.Vector2(0.1f, 0.05f)).y), "Monster Truck")) && (!vehicle)) { vehicleIndex = 7; }
       if ((UnityEngine.GUI.Button(new UnityEngine.Rect(ViewHelper.NormalViewPos(new UnityEngine.Vector2(0.55f, 0.5f)).x, ViewHelper.NormalViewPos(new UnityEngine.Vector2(0.55f, 0.5f)).y, ViewHelper.NormalViewPos(new UnityEngine.Vector2(0.1f, 0.04f)).x, ViewHelper.NormalViewPos(new UnityEngine.Vector2(0.1f, 0.05f)).y), "3 Wheeler #1")) && (!vehicle)) { vehicleIndex = 8; }
       if ((UnityEngine.GUI.Button(new UnityEngine.Rect(ViewHelper.NormalViewPos(new UnityEngine.Vector2(0.55f, 0.6f)).x, ViewHelper.NormalViewPos(new UnityEngine.Vector2(0.55f, 0.6f)).y, ViewHelper.NormalViewPos(new UnityEngine.Vector2(0.1f, 0.04f)).x, ViewHelper.NormalViewPos(new UnityEngine.Vector2(0.1f, 0.05f)).y), "3 Wheeler #2")) && (!vehicle)) { vehicleIndex = 9; }
       if ((UnityEngine.GUI.Button(new UnityEngine.Rect(ViewHelper.NormalViewPos(new UnityEngine.Vector2(0.55f, 0.7f)).x, ViewHelper.NormalViewPos(new UnityEngine.Vector2(0.55f, 0.7f)).y, ViewHelper.NormalViewPos(new UnityEngine.Vector2(0.1f, 0.04f)).x, ViewHelper.NormalViewPos(new UnityEngine.Vector2(0.1f, 0.05f)).y), "Dragster")) && (!vehicle)) { vehicleIndex = 10; }
       if ((UnityEngine.GUI.Button(new UnityEngine.Rect(ViewHelper.NormalViewPos(new UnityEngine.Vector2(0.55f, 0.8f)).x, ViewHelper.NormalViewPos(new UnityEngine.Vector2(0.55f, 0.8f)).y, ViewHelper.NormalViewPos(new UnityEngine.Vector2(0.1f, 0.04f)).x, ViewHelper.NormalViewPos(new UnityEngine.Vector2(0.1f, 0.05f)).y), "Tank")) && (!vehicle)) { vehicleIndex = 11; }
       if ((UnityEngine.GUI.Button(new UnityEngine.Rect(ViewHelper.NormalViewPos(new UnityEngine.Vector2(0.75f, 0.3f)).x, ViewHelper.NormalViewPos(new UnityEngine.Vector2(0.75f, 0.3f)).y, ViewHelper.NormalViewPos(new UnityEngine.Vector2(0.1f, 0.04f)).x, ViewHelper.NormalViewPos(new UnityEngine.Vector2(0.1f, 0.05f)).y), "Double Bus")) && (!vehicle)) { vehicleIndex = 12; }
       // The shift choice only takes effect on the next spawn, where it is copied into the
       // vehicle's autoShift.
       if (UnityEngine.GUI.Button(new UnityEngine.Rect(ViewHelper.NormalViewPos(new UnityEngine.Vector2(0.02f, 0.5f)).x, ViewHelper.NormalViewPos(new UnityEngine.Vector2(0.02f, 0.5f)).y, ViewHelper.NormalViewPos(new UnityEngine.Vector2(0.15f, 0.04f)).x, ViewHelper.NormalViewPos(new UnityEngine.Vector2(0.15f, 0.05f)).y), !(automaticShift) ? "Auto Shift : Off" : "Auto Shift : On")) { automaticShift = !(automaticShift); }
       // The boost type cycles 0, 1, 2, 3, 4 and back to 0.
       if (UnityEngine.GUI.Button(new UnityEngine.Rect(ViewHelper.NormalViewPos(new UnityEngine.Vector2(0.02f, 0.6f)).x, ViewHelper.NormalViewPos(new UnityEngine.Vector2(0.02f, 0.6f)).y, ViewHelper.NormalViewPos(new UnityEngine.Vector2(0.15f, 0.04f)).x, ViewHelper.NormalViewPos(new UnityEngine.Vector2(0.15f, 0.05f)).y), "Boost Type: " + boostType.ToString())) { boostType = (boostType >= 4) ? 0 : boostType + 1; }
       // Any quality level other than 0 is labelled High, and a click drops it to 0. Level 0 is
       // labelled Low, and a click raises it to 1. For example, level 3 shows High and becomes 0
       // when clicked.
       if (UnityEngine.GUI.Button(new UnityEngine.Rect(ViewHelper.NormalViewPos(new UnityEngine.Vector2(0.02f, 0.7f)).x, ViewHelper.NormalViewPos(new UnityEngine.Vector2(0.02f, 0.7f)).y, ViewHelper.NormalViewPos(new UnityEngine.Vector2(0.15f, 0.04f)).x, ViewHelper.NormalViewPos(new UnityEngine.Vector2(0.15f, 0.05f)).y), (UnityEngine.QualitySettings.GetQualityLevel() != 0) ? "Quality: High" : "Quality: Low")) { UnityEngine.QualitySettings.SetQualityLevel((UnityEngine.QualitySettings.GetQualityLevel() != 0) ? 0 : 1); }
       // The units setting flips this class's static and ControlScript's static together. The
       // inspector field useMetricUnits is not changed.
       if (UnityEngine.GUI.Button(new UnityEngine.Rect(ViewHelper.NormalViewPos(new UnityEngine.Vector2(0.02f, 0.8f)).x, ViewHelper.NormalViewPos(new UnityEngine.Vector2(0.02f, 0.8f)).y, ViewHelper.NormalViewPos(new UnityEngine.Vector2(0.15f, 0.04f)).x, ViewHelper.NormalViewPos(new UnityEngine.Vector2(0.15f, 0.05f)).y), !(metricUnits) ? "Units: Imperial" : "Units: Metric")) { metricUnits = ControlScript.metricUnits = !(metricUnits); }
       // Spawning happens in the same OnGUI call as the click. vehicleIndex is not reset, but
       // assigning vehicle closes this block, so only one instance is created per scene.
       if (vehicleIndex != -1) {
         vehicle = vehicles[vehicleIndex];
         // The vehicle spawns at spawnPointSet (default (0, 7, 0)). It faces along spawnRotation
         // (default forward), with world up kept as up.
         newVehicle = (UnityEngine.GameObject)UnityEngine.Object.Instantiate(vehicle, spawnPointSet, UnityEngine.Quaternion.LookRotation(spawnRotation, UnityEngine.Vector3.up));
         ((VehicleParent)newVehicle.GetComponent(typeof(VehicleParent))).autoShift = automaticShift;
         ((VehicleParent)newVehicle.GetComponent(typeof(VehicleParent))).boostType = boostType;
         // Boost values are only ever raised through Max, never lowered, and types 0 and 1 leave
         // them untouched. For example, with type 2 a prefab burn rate of 2 becomes 5, while a
         // boost power of 1.2 stays 1.2 because it is already above 0.8.
         if (setBoostPower) {
           if (boostType == 2) {
             ((VehicleParent)newVehicle.GetComponent(typeof(VehicleParent))).boostBurnRate = UnityEngine.Mathf.Max(5, ((VehicleParent)newVehicle.GetComponent(typeof(VehicleParent))).boostBurnRate);
             ((VehicleParent)newVehicle.GetComponent(typeof(VehicleParent))).boostPower = UnityEngine.Mathf.Max(0.8f, ((VehicleParent)newVehicle.GetComponent(typeof(VehicleParent))).boostPower);}
           if (boostType == 3) { ((VehicleParent)newVehicle.GetComponent(typeof(VehicleParent))).boostBurnRate = UnityEngine.Mathf.Max(3, ((VehicleParent)newVehicle.GetComponent(typeof(VehicleParent))).boostBurnRate); }
           if (boostType == 4) {
             ((VehicleParent)newVehicle.GetComponent(typeof(VehicleParent))).boostBurnRate = UnityEngine.Mathf.Max(3, ((VehicleParent)newVehicle.GetComponent(typeof(VehicleParent))).boostBurnRate);
             ((VehicleParent)newVehicle.GetComponent(typeof(VehicleParent))).boostPower = UnityEngine.Mathf.Max(2, ((VehicleParent)newVehicle.GetComponent(typeof(VehicleParent))).boostPower); }
         }
         ((CameraScript)cam.GetComponent(typeof(CameraScript))).target = newVehicle.transform;
         ((CameraScript)cam.GetComponent(typeof(CameraScript))).distance = ((CameraScript)cam.GetComponent(typeof(CameraScript))).distance + ((VehicleParent)newVehicle.GetComponent(typeof(VehicleParent))).camZoom;
         ((CameraScript)cam.GetComponent(typeof(CameraScript))).Start();
         // The camera above is required: cam must carry CameraScript. Its distance grows by the
         // vehicle's camZoom, and its Start is run again once the new target is set. The HUD, by
         // contrast, is optional. When it is present, it is switched on, aimed at the vehicle and
         // restarted in the same way.
         if (hud) {
           hud.gameObject.SetActive(true);
           ((HUDScript)hud.GetComponent(typeof(HUDScript))).target = newVehicle.transform;
           ((HUDScript)hud.GetComponent(typeof(HUDScript))).Start();
         }
         // The title stays hidden from here on, because the branch that shows it runs only while
         // no vehicle is chosen.
         if (title) { title.SetActive(false); }
       }
     }}}
