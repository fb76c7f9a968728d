using UnityEngine;

/// <summary>
/// The host's builders: the game's scenes and prefabs in code, as a Unity scene would hold them.
/// Art is blank: clips, meshes and materials are empty placeholders.
/// </summary>
public static class Scenes {
	public static BoxCollider ground;

	static GameObject Part (string name, Transform parent, Vector3 localPosition) {
		GameObject go = new GameObject(name);
		go.transform.parent = parent;
		go.transform.localPosition = localPosition;
		return go;
	}

	static AudioSource Sound (GameObject go) {
		AudioSource source = go.AddComponent<AudioSource>();
		source.clip = new AudioClip();
		return source;
	}

	/// <summary>
	/// A vehicle prefab: a body with VehicleParent, its sounds, particles and shadow, and for each
	/// wheel a visual wheel with CarWheelScript and a WheelCollider with CarWheelColScript and two
	/// capsules carrying WheelEnhance. Front wheels steer; the others drive and take the e-brake.
	/// </summary>
	public static GameObject Car (int wheelCount, string name = "Car") {
		GameObject car = new GameObject(name);
		car.AddComponent<Rigidbody>().mass = 10;
		BoxCollider shell = car.AddComponent<BoxCollider>();
		shell.size = new Vector3(1.6f, 0.6f, 3.6f);
		VehicleParent vehicle = car.AddComponent<VehicleParent>();
		vehicle.maxFlipSpeed = 10;
		vehicle.engine = Sound(car);
		vehicle.boostSnd = Sound(car);
		vehicle.boostStartSource = Sound(car);
		vehicle.boostStartSnd = new AudioClip();
		vehicle.boostEndSnd = new AudioClip();
		vehicle.reverseSnd = Sound(car);
		vehicle.hitSource = Sound(car);
		vehicle.hits = new[] { new AudioClip() };
		vehicle.crashSnd = Sound(car);
		vehicle.clickSource = Sound(car);
		vehicle.clickSnds = new[] { new AudioClip() };
		vehicle.spinWhoosh = Sound(car);
		vehicle.sparks = Part("Sparks", Part("Sparks Pivot", car.transform, Vector3.zero).transform, Vector3.zero).AddComponent<ParticleSystem>();
		vehicle.boostFlames = new[] { Part("Boost Flame", car.transform, new Vector3(0, 0, -1.8f)).AddComponent<ParticleSystem>() };
		vehicle.shadow = Part("Shadow", car.transform, new Vector3(0, 1, 0)).AddComponent<Projector>();
		vehicle.frictionColliders = new Collider[] { shell };
		vehicle.undertrayColliders = new Collider[0];

		Vector3[] spots = wheelCount == 1 ? new[] { new Vector3(0, -0.3f, 0) }
			: wheelCount == 2 ? new[] { new Vector3(0, -0.3f, 1.2f), new Vector3(0, -0.3f, -1.2f) }
			: wheelCount == 3 ? new[] { new Vector3(0, -0.3f, 1.3f), new Vector3(-0.8f, -0.3f, -1.3f), new Vector3(0.8f, -0.3f, -1.3f) }
			: new[] { new Vector3(-0.8f, -0.3f, 1.3f), new Vector3(0.8f, -0.3f, 1.3f), new Vector3(-0.8f, -0.3f, -1.3f), new Vector3(0.8f, -0.3f, -1.3f) };
		int steeredCount = wheelCount == 4 ? 2 : wheelCount == 1 ? 0 : 1;
		// Visual wheels come first, so each CarWheelScript starts before the CarWheelColScript that
		// reads its carScript.
		CarWheelScript[] visuals = new CarWheelScript[wheelCount];
		for (int i = 0; i < wheelCount; i++) {
			GameObject visual = Part("Wheel " + i, Part("Wheel Pivot " + i, car.transform, spots[i]).transform, Vector3.zero);
			CarWheelScript wheel = visuals[i] = visual.AddComponent<CarWheelScript>();
			wheel.car = car.transform;
			wheel.screech = Sound(visual);
			wheel.tire = Part("Tire", visual.transform, Vector3.zero).transform;
			wheel.popSound = Sound(visual);
			wheel.hitSnd = Sound(visual);
			wheel.tireSnd = new[] { new AudioClip() };
			wheel.rimSnd = new AudioClip();
			wheel.rimScrape = new AudioClip();
			GameObject sparkHolder = Part("Spark Holder", visual.transform, Vector3.zero);
			sparkHolder.AddComponent<SparkScript>();
			wheel.spark = Part("Spark", sparkHolder.transform, Vector3.zero).AddComponent<ParticleSystem>();
		}
		vehicle.wheels = new Transform[wheelCount];
		for (int i = 0; i < wheelCount; i++) {
			GameObject col = Part("Wheel Collider " + i, car.transform, spots[i]);
			WheelCollider wheelCol = visuals[i].wheelCol = col.AddComponent<WheelCollider>();
			wheelCol.radius = 0.35f;
			wheelCol.suspensionDistance = 0.3f;
			CarWheelColScript colScript = col.AddComponent<CarWheelColScript>();
			colScript.visualWheel = visuals[i].transform;
			colScript.steered = i < steeredCount;
			colScript.driven = colScript.ebrake = i >= steeredCount;
			colScript.poppedRadius = 0.2f;
			colScript.width = 0.25f;
			colScript.rimWidth = 0.1f;
			colScript.wideCol = Part("Wide", col.transform, Vector3.zero).AddComponent<CapsuleCollider>();
			colScript.wideCol.gameObject.AddComponent<WheelEnhance>();
			colScript.vertCol = Part("Vert", col.transform, Vector3.zero).AddComponent<CapsuleCollider>();
			colScript.vertCol.gameObject.AddComponent<WheelEnhance>();
			vehicle.wheels[i] = col.transform;
		}
		return Host.Prefab(car);
	}

	public static Transform TireMark () {
		GameObject mark = new GameObject("Tire Mark");
		mark.AddComponent<MeshFilter>();
		mark.AddComponent<MeshRenderer>();
		mark.AddComponent<TireMarkScript>().rimMaterial = new Material(mark.renderer.material);
		return Host.Prefab(mark).transform;
	}

	public static BoxCollider Ground () {
		ground = new GameObject("Ground").AddComponent<BoxCollider>();
		ground.size = new Vector3(1000, 1, 1000);
		ground.transform.position = new Vector3(0, -0.5f, 0);
		return ground;
	}

	/// <summary>
	/// The main camera carries both follow scripts: VehicleParent reads the CameraScript of
	/// ControlScript.cam.
	/// </summary>
	public static Transform MainCamera () {
		GameObject cam = new GameObject("Main Camera");
		cam.transform.position = new Vector3(0, 3, -8);
		cam.AddComponent<Camera>();
		cam.AddComponent<CameraScript2>();
		cam.AddComponent<CameraScript>();
		return cam.transform;
	}

	static Transform Meter (string name, Transform hud) {
		GameObject meter = Part(name, hud, Vector3.zero);
		meter.AddComponent<MeshFilter>();
		meter.AddComponent<MeshRenderer>();
		return meter.transform;
	}

	static Transform Text (string name, Transform hud) {
		GameObject text = Part(name, hud, Vector3.zero);
		text.AddComponent<TextMesh>();
		return text.transform;
	}

	/// <summary>
	/// The HUD, inactive until a controller hands it a vehicle.
	/// </summary>
	public static HUDScript Hud () {
		GameObject go = new GameObject("HUD");
		HUDScript hud = go.AddComponent<HUDScript>();
		hud.cam = Part("HUD Camera", go.transform, Vector3.zero).AddComponent<Camera>();
		hud.meters = Meter("Meters", go.transform);
		hud.boostMeter = Meter("Boost Meter", go.transform);
		hud.tempBoostMeter = Meter("Temp Boost Meter", go.transform);
		hud.rpmMeter = Meter("Rpm Meter", go.transform);
		hud.meterShade = Meter("Meter Shade", go.transform);
		hud.meterBack = Meter("Meter Back", go.transform);
		hud.speedometer = Text("Speed", go.transform);
		hud.stuntScore = Text("Stunt Score", go.transform);
		hud.stuntScoreSmall = Text("Stunt Score Small", go.transform);
		hud.totalScore = Text("Total Score", go.transform);
		hud.tempScore = Text("Temp Score", go.transform);
		hud.gear = Text("Gear", go.transform);
		hud.chainNumber = Text("Chain", go.transform);
		hud.comboostMeter = new Mesh();
		hud.comboostMeterBack = new Mesh();
		hud.comboostMeterShade = Part("Comboost Shade", go.transform, Vector3.zero);
		hud.comboostMeterShade.SetActive(false);
		hud.comboostText = Part("Comboost Text", go.transform, Vector3.zero);
		hud.comboostText.SetActive(false);
		hud.boostColors = new[] { Color.white, Color.red, Color.green, Color.yellow, Color.magenta };
		go.SetActive(false);
		return hud;
	}

	/// <summary>
	/// Level 0, the game's scene: ground, camera, touch buttons and a ControlScript that spawns a
	/// four-wheel car.
	/// </summary>
	public static ControlScript Game () {
		Ground();
		GameObject touch = new GameObject("Touch Controls");
		ControlScript control = new GameObject("Control").AddComponent<ControlScript>();
		control.vehicles = new[] { Car(4) };
		control.mainCam = MainCamera();
		control.spawnPointSet = new Vector3(0, 0.8f, 0);
		control.tireMarkObject = TireMark();
		control.analogStick = touch.AddComponent<VCDPadPlaymakerUpdater>();
		control.accelButton = touch.AddComponent<VCButtonPlaymakerUpdater>();
		control.brakeButton = touch.AddComponent<VCButtonPlaymakerUpdater>();
		control.reset = touch.AddComponent<VCButtonPlaymakerUpdater>();
		return control;
	}

	/// <summary>
	/// Level 2, the game's scene run by ControlScript1: ground, camera and a four-wheel car.
	/// </summary>
	public static ControlScript1 Game1 () {
		Ground();
		ControlScript1 control = new GameObject("Control").AddComponent<ControlScript1>();
		control.vehicles = new[] { Car(4) };
		control.mainCam = MainCamera();
		control.spawnPointSet = new Vector3(0, 0.8f, 0);
		control.tireMarkObject = TireMark();
		return control;
	}

	/// <summary>
	/// Level 3, the game's scene run by ControlScript2: ground, camera, a four-wheel car, its touch
	/// controls, the HUD and a title that noMenu hides.
	/// </summary>
	public static ControlScript2 Game2 () {
		Ground();
		GameObject touch = new GameObject("Touch Controls");
		ControlScript2 control = new GameObject("Control").AddComponent<ControlScript2>();
		control.vehicles = new[] { Car(4) };
		control.mainCam = MainCamera();
		control.spawnPointSet = new Vector3(0, 0.8f, 0);
		control.tireMarkObject = TireMark();
		control.hud = Hud().transform;
		control.title = new GameObject("Title");
		control.noMenu = true;
		control.useMetricUnits = true;
		control.steerTouch = touch.AddComponent<VCDPadPlaymakerUpdater>();
		control.accelButtonTouch = touch.AddComponent<VCButtonPlaymakerUpdater>();
		control.brakeButtonTouch = touch.AddComponent<VCButtonPlaymakerUpdater>();
		control.ebrakeButtonTouch = touch.AddComponent<VCButtonPlaymakerUpdater>();
		return control;
	}

	public static readonly string[] menuVehicles = { "RWD Car", "FWD Car", "Bike", "MonoWheel", "4WD Truck", "Limousine", "Small Car", "Monster Truck", "3 Wheeler #1", "3 Wheeler #2", "Dragster", "Tank", "Double Bus" };

	/// <summary>
	/// Level 1, the menu scene: ground, camera, HUD, title and a VehicleMenu offering 13 vehicles
	/// whose wheel counts fit their names.
	/// </summary>
	public static VehicleMenu Menu () {
		Ground();
		VehicleMenu menu = new GameObject("Menu").AddComponent<VehicleMenu>();
		menu.vehicles = new GameObject[menuVehicles.Length];
		for (int i = 0; i < menuVehicles.Length; i++) {
			string name = menuVehicles[i];
			menu.vehicles[i] = Car(name == "Bike" ? 2 : name == "MonoWheel" ? 1 : name.StartsWith("3 Wheeler") ? 3 : 4, name);
		}
		menu.mainCam = MainCamera();
		menu.spawnPointSet = new Vector3(0, 0.8f, 0);
		menu.tireMarkObject = TireMark();
		menu.hud = Hud().transform;
		menu.title = new GameObject("Title");
		return menu;
	}

	/// <summary>
	/// The host's physics for the wheels: each touches the ground under it (null: all in the air),
	/// with the sideways slip and rpm that its motion over the ground gives; a grounded body stops
	/// sinking, pitching and rolling, and one sunk below the surface is lifted until its lowest
	/// wheel rests on it.
	/// </summary>
	public static void Contact (VehicleParent car, Collider surface) {
		float lowest = float.MaxValue;
		foreach (Transform w in car.wheels) {
			WheelCollider wheel = w.GetComponent<WheelCollider>();
			lowest = Mathf.Min(lowest, w.position.y - wheel.radius);
			if (surface == null) {
				wheel.ground = null;
				continue;
			}
			Vector3 point = new Vector3(w.position.x, surface.bounds.max.y, w.position.z);
			Vector3 velocity = car.rigidbody.GetPointVelocity(point);
			wheel.ground = new WheelHit { collider = surface, point = point, normal = Vector3.up, sidewaysSlip = Vector3.Dot(velocity, w.right) };
			wheel.rpm = Vector3.Dot(velocity, w.forward) / (2 * Mathf.PI * wheel.radius) * 60;
		}
		if (surface != null) {
			Rigidbody body = car.rigidbody;
			body.velocity = new Vector3(body.velocity.x, Mathf.Max(0, body.velocity.y), body.velocity.z);
			body.angularVelocity = car.transform.up * Vector3.Dot(body.angularVelocity, car.transform.up);
			if (lowest < surface.bounds.max.y)
				car.transform.position += Vector3.up * (surface.bounds.max.y - lowest);
		}
	}
}
