using System;
using UnityEngine;

/// <summary>
/// The start. `game` (the default) runs the game's scene: hold Accel, then Boost, then leave the
/// ground and land, printing the vehicle each simulated second; `game1` and `game2` run the same
/// with ControlScript1, resp. ControlScript2 (which also steers and prints the HUD's speed and the
/// steer angle), and press Respawn once. `menu` runs the menu scene: click the units option and
/// "Bike", hold Accel and some steer, jump with Boost held and land, printing the HUD's texts and
/// the wheels' torque and steer. `steam` enters SteamInit as a PlayMaker FSM's first state would.
/// </summary>
public static class Program {
	const float step = 0.01f;
	static Transform mainCam;
	static VehicleMenu menu;
	static HUDScript hud;

	public static void Main (string[] args) {
		Host.Level(0, () => mainCam = Scenes.Game().mainCam);
		Host.Level(1, () => menu = Scenes.Menu());
		Host.Level(2, () => mainCam = Scenes.Game1().mainCam);
		Host.Level(3, () => {
			ControlScript2 control = Scenes.Game2();
			mainCam = control.mainCam;
			hud = control.hud.GetComponent<HUDScript>();
		});
		string start = args.Length > 0 ? args[0] : "game";
		if (start == "menu")
			RunMenu();
		else if (start == "steam")
			RunSteam();
		else
			RunGame(start == "game1" ? 2 : start == "game2" ? 3 : 0);
	}

	static VehicleParent Vehicle (Transform target) {
		return target ? target.GetComponent<VehicleParent>() : null;
	}

	static void RunGame (int level) {
		Host.Load(level);
		for (int frame = 1; frame <= 800; frame++) {
			float t = frame * step;
			Input.SetAxis("Accel", t < 6 ? 1 : 0);
			Input.SetButton("Boost", t >= 2 && t < 3);
			if (level == 3)
				Input.SetAxis("Horizontal", t >= 1 && t < 3 ? 0.5f : 0);
			Input.SetButton("Respawn", level > 0 && frame == 650);
			VehicleParent car = Vehicle(mainCam.GetComponent<CameraScript2>().target);
			if (car)
				Scenes.Contact(car, t >= 4 && t < 5 ? null : Scenes.ground);
			Host.Frame(step);
			car = Vehicle(mainCam.GetComponent<CameraScript2>().target);
			if (frame % 100 == 0 && car) {
				Console.Write("t={0,4:F1}s position={1} forwardSpeed={2,6:F2} gear={3,2} drive={4,6:F2} boost={5:F3} boosting={6,-5} score={7,8:F1} motorTorque={8,7:F2}",
					t, car.transform.position, car.forwardSpeed, car.gear, car.drive, car.boost, car.boosting, car.score, car.wheels[car.wheels.Length - 1].GetComponent<WheelCollider>().motorTorque);
				if (level == 3)
					Console.Write(" speed={0,4} steerAngle={1,5:F2}", Text(hud.speedometer), car.wheels[0].GetComponent<WheelCollider>().steerAngle);
				Console.WriteLine();
			}
		}
	}

	/// <summary>
	/// The store answers unpaid, so this ends at SteamManager's ownership check, which quits.
	/// </summary>
	static void RunSteam () {
		SteamManager.SteamInit init = new SteamManager.SteamInit();
		init.Reset();
		init.OnEnter();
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
