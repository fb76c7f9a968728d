using System;
using UnityEngine;

/// <summary>
/// The start. `game` (the default) runs the game's scene: hold Accel, then Boost, then leave the
/// ground and land, printing the vehicle each simulated second. `menu` runs the menu scene: click
/// the units option and "Bike", hold Accel and some steer, jump with Boost held and land, printing
/// the HUD's texts and the wheels' torque and steer.
/// </summary>
public static class Program {
	const float step = 0.01f;
	static ControlScript control;
	static VehicleMenu menu;

	public static void Main (string[] args) {
		Host.Level(0, () => control = Scenes.Game());
		Host.Level(1, () => menu = Scenes.Menu());
		if (args.Length > 0 && args[0] == "menu")
			RunMenu();
		else
			RunGame();
	}

	static VehicleParent Vehicle (Transform target) {
		return target ? target.GetComponent<VehicleParent>() : null;
	}

	static void RunGame () {
		Host.Load(0);
		for (int frame = 1; frame <= 800; frame++) {
			float t = frame * step;
			Input.SetAxis("Accel", t < 6 ? 1 : 0);
			Input.SetButton("Boost", t >= 2 && t < 3);
			VehicleParent car = Vehicle(control.mainCam.GetComponent<CameraScript2>().target);
			if (car)
				Scenes.Contact(car, t >= 4 && t < 5 ? null : Scenes.ground);
			Host.Frame(step);
			car = Vehicle(control.mainCam.GetComponent<CameraScript2>().target);
			if (frame % 100 == 0 && car)
				Console.WriteLine("t={0,4:F1}s position={1} forwardSpeed={2,6:F2} gear={3,2} drive={4,6:F2} boost={5:F3} boosting={6,-5} score={7,8:F1} motorTorque={8,7:F2}",
					t, car.transform.position, car.forwardSpeed, car.gear, car.drive, car.boost, car.boosting, car.score, car.wheels[car.wheels.Length - 1].GetComponent<WheelCollider>().motorTorque);
		}
	}

	static string Text (Transform t) {
		return t.GetComponent<TextMesh>().text;
	}

	static void RunMenu () {
		Host.Load(1);
		Host.Frame(step);
		GUI.Click("Units: Imperial");
		GUI.Click("Bike");
		HUDScript hud = menu.hud.GetComponent<HUDScript>();
		for (int frame = 1; frame <= 600; frame++) {
			float t = frame * step;
			Input.SetAxis("Accel", t < 2 ? 1 : 0);
			Input.SetAxis("Horizontal", t < 2 ? 0.5f : 0);
			Input.SetButton("Boost", t >= 2.2f && t < 3.5f);
			VehicleParent car = Vehicle(menu.mainCam.GetComponent<CameraScript>().target);
			if (car)
				Scenes.Contact(car, t >= 2 && t < 4 ? null : Scenes.ground);
			Host.Frame(step);
			if (frame % 100 == 0)
				Console.WriteLine("t={0,4:F1}s speed={1,4} gear={2} stunt=\"{3}\" {4} {5} boosting={6} motorTorque={7,6:F2} steerAngle={8,5:F2}",
					t, Text(hud.speedometer), Text(hud.gear), Text(hud.stuntScore), Text(hud.totalScore), Text(hud.tempScore), car.boosting,
					car.wheels[car.wheels.Length - 1].GetComponent<WheelCollider>().motorTorque, car.wheels[0].GetComponent<WheelCollider>().steerAngle);
		}
	}
}
