/*
 * Checks the scene controllers. For ControlScript these are spawning, fall respawn, time scale,
 * restart, and how desktop and touch input map onto its static globals. The vehicle menu is run
 * either by VehicleMenu or by BKP_ControlScript1 wired to the same references, and ControlScript1
 * and ControlScript2 are checked as well. Each test loads a numbered level through Host, whose
 * callback builds the scene and lets the test adjust the controller before its first frame. It
 * then runs frames and reads the values the controllers publish, such as
 * ControlScript.globalAccel, delta and cam.
 */
using UnityEngine;
using Xunit;

public class ControlScriptTests {
	[Fact]
	public void TheFirstUpdateSpawnsTheFirstVehicleAndTheCameraFollowsIt () {
		// Loads the Game scene directly rather than through Play.Game, so the first frame can be
		// checked on its own.
		Host.Level(0, () => Play.control = Scenes.Game());
		Host.Load(0);
		Host.Frame();
		Assert.Equal(Play.control.mainCam, ControlScript.cam);
		// The followed target is the spawned copy, not the prefab in vehicles. It sits at (0, 0.8,
		// 0) facing world forward, and ten grounded frames must register ground contact.
		Transform target = Play.control.mainCam.GetComponent<CameraScript2>().target;
		Assert.NotEqual(Play.control.vehicles[0].transform, target);
		Play.Near(new Vector3(0, 0.8f, 0), target.position);
		Play.Near(Vector3.forward, target.forward);
		VehicleParent car = target.GetComponent<VehicleParent>();
		Play.Run(car, 10);
		Assert.True(car.oneGrounded);
	}

	[Fact]
	public void AFallenVehicleReturnsToSpawnAndRestartReloadsAtFullSpeed () {
		VehicleParent car = Play.Game();
		// Far below the level, here at y -301, the controller should move the car back to spawn
		// and zero its velocity within one frame.
		car.transform.position = new Vector3(5, -301, 5);
		car.rigidbody.velocity = new Vector3(0, -20, 0);
		Host.Frame();
		Play.Near(ControlScript.spawnPoint, car.transform.position);
		Play.Near(Vector3.zero, car.rigidbody.velocity);

		// Time scale drives two derived values: fixedDeltaTime is 0.01 times the scale and
		// ControlScript.delta is 10 times it. So 0.5 gives 0.005 and 5, and ControlScript1's test
		// below shows 0.25 giving 0.0025 and 2.5.
		Time.timeScale = 0.5f;
		Host.Frame();
		Assert.Equal(0.005f, Time.fixedDeltaTime, 5);
		Assert.Equal(5, ControlScript.delta, 3);

		// Restart reloads the scene. The old controller and the car are destroyed, so they convert
		// to false as Unity objects, a new controller is assigned to Play.control by the level
		// callback, and the time scale is back at 1.
		ControlScript before = Play.control;
		Play.Press("Restart");
		Assert.Equal(1, Time.timeScale);
		Assert.False(before);
		Assert.True(Play.control);
		Assert.False(car);
	}

	[Fact]
	public void DesktopAxesFeedAccelBrakeAndTheFlipAxisWidenedBySteer () {
		Play.Game();
		// Accel and Brake pass straight through. Vertical 1 with Horizontal -0.5 should give a
		// flip axis of 1.5, half a unit past the vertical input alone.
		Input.SetAxis("Accel", 0.5f);
		Input.SetAxis("Brake", 0.25f);
		Input.SetAxis("Vertical", 1);
		Input.SetAxis("Horizontal", -0.5f);
		Host.Frame();
		Assert.Equal(0.5f, ControlScript.globalAccel);
		Assert.Equal(0.25f, ControlScript.globalBrake);
		Assert.Equal(1.5f, ControlScript.globalAnalog.x);
	}

	[Fact]
	public void MobileInputTakesTheTouchControlsAndTiltPastTheDeadzoneOverridesAWeakerStick () {
		// Mobile input is switched on in setup, before the controller's first frame. A full stick
		// to the right wins over the 0.5 tilt, and the accelerate button gives full accel with no
		// brake.
		Play.Game(c => c.useMobileInput = true);
		ControlScript control = Play.control;
		control.analogStick.right = true;
		control.accelButton.pressed = true;
		control.accelerometerInput = 0.5f;
		Host.Frame();
		Assert.Equal(1, ControlScript.globalAnalog.x);
		Assert.Equal(1, ControlScript.globalAccel);
		Assert.Equal(0, ControlScript.globalBrake);

		// With the stick released the tilt takes over. Inverted, as the scene starts, 0.5 gives
		// -1, and with inversion off it gives 1. A tilt of 0.1 gives 0, so the deadzone ends
		// somewhere between 0.1 and 0.5.
		control.analogStick.right = false;
		Host.Frame();
		Assert.Equal(-1, ControlScript.globalAnalog.x);
		control.invertAccelerometer = false;
		Host.Frame();
		Assert.Equal(1, ControlScript.globalAnalog.x);

		control.accelerometerInput = 0.1f;
		Host.Frame();
		Assert.Equal(0, ControlScript.globalAnalog.x);
	}
}

public class MenuTests {
	/// <summary>
	/// The menu controller built by Load, read by Click and the tests.
	/// </summary>
	static VehicleMenu menu;

	// The menu scene, run by VehicleMenu or by its backup, BKP_ControlScript1.
	static void Load (bool backup) {
		// For the backup run, VehicleMenu is disabled before its first frame. BKP_ControlScript1
		// is given the same vehicles, camera, spawn point, tire mark object, HUD and title, so
		// both controllers face one scene.
		Host.Level(1, () => {
			menu = Scenes.Menu();
			if (backup) {
				menu.enabled = false;
				BKP_ControlScript1 copy = menu.gameObject.AddComponent<BKP_ControlScript1>();
				copy.vehicles = menu.vehicles;
				copy.mainCam = menu.mainCam;
				copy.spawnPointSet = menu.spawnPointSet;
				copy.tireMarkObject = menu.tireMarkObject;
				copy.hud = menu.hud;
				copy.title = menu.title;
			}
		});
		Host.Load(1);
		Host.Frame();
	}

	/// <summary>
	/// Clicks each button with a frame after it, so each choice is applied before the next. It then
	/// returns the VehicleParent the menu camera follows, or null if it follows nothing.
	/// </summary>
	static VehicleParent Click (params string[] buttons) {
		foreach (string button in buttons) {
			GUI.Click(button);
			Host.Frame();
		}
		return Play.Car(menu.mainCam.GetComponent<CameraScript>().target);
	}

	[Theory]
	[InlineData(false)]
	[InlineData(true)]
	public void TheClickedVehicleSpawnsWithTheChosenOptionsAndTheCameraAndHudTakeIt (bool backup) {
		Load(backup);
		// camZoom is set on the third prefab before anything spawns; the expected camera distance
		// of 11 ties it to the bike.
		menu.vehicles[2].GetComponent<VehicleParent>().camZoom = 2;
		int quality = QualitySettings.GetQualityLevel();
		Assert.True(menu.title.activeSelf);
		// Each button is labelled with its current setting, and clicking it changes that setting.
		// Auto shift turns off, two Boost Type clicks give type 2 with burn rate 5 and power 0.8,
		// the quality level changes, and Units: Imperial switches to metric.
		VehicleParent bike = Click("Auto Shift : On", "Boost Type: 0", "Boost Type: 1", "Quality: " + (quality == 0 ? "Low" : "High"), "Units: Imperial", "Bike");
		Assert.Equal(2, bike.wheels.Length);
		Assert.False(bike.autoShift);
		Assert.Equal(2, bike.boostType);
		Assert.Equal(5, bike.boostBurnRate);
		Assert.Equal(0.8f, bike.boostPower);
		Assert.NotEqual(quality, QualitySettings.GetQualityLevel());
		Assert.Equal(11, menu.mainCam.GetComponent<CameraScript>().distance);
		// Spawning shows the HUD aimed at the bike, hides the title and hands the menu camera to
		// ControlScript.cam.
		Assert.True(menu.hud.gameObject.activeSelf);
		Assert.Equal(bike.transform, menu.hud.GetComponent<HUDScript>().target);
		Assert.False(menu.title.activeSelf);
		Assert.True(ControlScript.metricUnits);
		Assert.Equal(menu.mainCam, ControlScript.cam);

		// The Time Scale slider gives the same derived values as ControlScript: 0.5 yields
		// fixedDeltaTime 0.005 and delta 5.
		GUI.SetSlider("Time Scale", 0.5f);
		Play.Run(bike, 1);
		Assert.Equal(0.5f, Time.timeScale);
		Assert.Equal(0.005f, Time.fixedDeltaTime, 5);
		Play.Run(bike, 60);
		Assert.True(bike.oneGrounded);
		Assert.Equal(5, ControlScript.delta, 3);
		// The bike's wheel 1 is driven and wheel 0 steers. Full throttle and right steer give
		// drive torque on wheel 1 and a positive steer angle on wheel 0, and braking puts brake
		// torque on wheel 1.
		Input.SetAxis("Accel", 1);
		Input.SetAxis("Horizontal", 1);
		Play.Run(bike, 50);
		Assert.True(Play.Wheel(bike, 1).motorTorque > 0);
		Assert.True(Play.Wheel(bike, 0).steerAngle > 0);
		Input.SetAxis("Accel", 0);
		Input.SetAxis("Brake", 1);
		Play.Run(bike, 10);
		Assert.True(Play.Wheel(bike, 1).brakeTorque > 0);

		// A fall to y -400 returns the bike to the menu's spawn point. Restart then destroys the
		// menu and the bike and resets the time scale.
		bike.transform.position = new Vector3(0, -400, 0);
		Host.Frame();
		Play.Near(menu.spawnPointSet, bike.transform.position);
		VehicleMenu before = menu;
		Play.Press("Restart");
		Assert.Equal(1, Time.timeScale);
		Assert.False(before);
		Assert.False(bike);
	}

	[Theory]
	[InlineData(3, 3, 0.3f)]
	[InlineData(4, 3, 2)]
	[InlineData(5, 1, 0.3f)]
	public void BoostTypeCyclesThroughFourAndRaisesTheMinimumsOfItsType (int clicks, float burnRate, float power) {
		// Each click names the type currently shown, starting at 0, and the type wraps, so five
		// clicks come back to 0.
		Load(false);
		for (int i = 0; i < clicks; i++)
			Click("Boost Type: " + i);
		VehicleParent car = Click("RWD Car");
		// The worked rows are: type 3 ends at burn rate 3 and power 0.3, type 4 at burn rate 3 and
		// power 2, and type 0 at burn rate 1 and power 0.3.
		Assert.Equal(clicks % 5, car.boostType);
		Assert.Equal(burnRate, car.boostBurnRate);
		Assert.Equal(power, car.boostPower);
	}
}

public class ControlScript1Tests {
	static ControlScript1 control;

	[Fact]
	public void ItSpawnsTheFirstVehicleTheCameraFollowsAndItRespawnsAndRestarts () {
		// ControlScript1 runs the Game1 scene with CameraScript2 following, and it also sets
		// ControlScript.cam.
		Host.Level(2, () => control = Scenes.Game1());
		Host.Load(2);
		Host.Frame();
		VehicleParent car = Play.Car(control.mainCam.GetComponent<CameraScript2>().target);
		Assert.Equal(control.mainCam, ControlScript.cam);
		Vector3 camera = control.mainCam.position;
		// Twenty frames of full throttle from 10 m/s must keep speed above 9, put drive torque on
		// wheel 3 and carry the camera more than 1 from where it began.
		car.rigidbody.velocity = car.transform.forward * 10;
		Input.SetAxis("Accel", 1);
		Play.Run(car, 20);
		Assert.True(car.forwardSpeed > 9);
		Assert.True(Play.Wheel(car, 3).motorTorque > 0);
		Assert.True(Vector3.Distance(camera, control.mainCam.position) > 1);

		// 0.25 gives fixedDeltaTime 0.0025 and delta 2.5, the same multiples of 0.01 and 10 as
		// ControlScript.
		GUI.SetSlider("Time Scale", 0.25f);
		Host.Frame();
		Assert.Equal(0.0025f, Time.fixedDeltaTime, 5);
		car.transform.position = new Vector3(0, -400, 0);
		Host.Frame();
		Assert.Equal(2.5f, ControlScript.delta, 3);
		Play.Near(control.spawnPointSet, car.transform.position);
		ControlScript1 before = control;
		Play.Press("Restart");
		Assert.False(before);
		Assert.True(control);
		Assert.Equal(1, Time.timeScale);
	}
}

public class ControlScript2Tests {
	static ControlScript2 control;

	/// <summary>
	/// useMobileInput is set inside the level callback, before ControlScript2's first frame.
	/// </summary>
	static VehicleParent Load (bool touch) {
		Host.Level(3, () => {
			control = Scenes.Game2();
			control.useMobileInput = touch;
		});
		Host.Load(3);
		Host.Frame();
		return Play.Car(control.mainCam.GetComponent<CameraScript2>().target);
	}

	[Fact]
	public void StartSpawnsWithTheHudAndDesktopInputDrivesAndSteers () {
		VehicleParent car = Load(false);
		// The spawned car has auto shift on, the HUD is shown aimed at it, the title is hidden and
		// the unit flag is metric.
		Assert.True(car.autoShift);
		Assert.True(control.hud.gameObject.activeSelf);
		Assert.Equal(car.transform, control.hud.GetComponent<HUDScript>().target);
		Assert.False(control.title.activeSelf);
		Assert.True(ControlScript.metricUnits);

		Input.SetAxis("Accel", 1);
		Input.SetAxis("Horizontal", 1);
		Play.Run(car, 60);
		Assert.True(Play.Wheel(car, 3).motorTorque > 0);
		Assert.True(Play.Wheel(car, 0).steerAngle > 0);

		car.transform.position = new Vector3(0, -400, 0);
		Host.Frame();
		Play.Near(control.spawnPointSet, car.transform.position);
		Play.Press("Restart");
		Assert.False(car);
	}

	[Fact]
	public void TouchButtonsGiveAccelBrakeAndSteer () {
		VehicleParent car = Load(true);
		// Touch buttons feed the shared statics. Accelerate gives globalAccel 1 and steer-left a
		// steer input of -1. With brake pressed instead, globalAccel drops to -1 and globalBrake
		// rises to 1.
		control.accelButtonTouch.pressed = true;
		control.steerTouch.left = true;
		Play.Run(car, 1);
		Assert.Equal(1, ControlScript.globalAccel);
		Assert.Equal(-1, car.steerInput);
		control.accelButtonTouch.pressed = false;
		control.brakeButtonTouch.pressed = true;
		Play.Run(car, 1);
		Assert.Equal(-1, ControlScript.globalAccel);
		Assert.Equal(1, ControlScript.globalBrake);
	}
}
