using UnityEngine;
using Xunit;

// The engine stand-in is one process-wide loop, so tests run one at a time.
[assembly: CollectionBehavior(DisableTestParallelization = true)]

/// <summary>
/// Test helpers: the example's scenes loaded, and frames run with the host's ground contact.
/// </summary>
static class Play {
	public static ControlScript control;
	public static VehicleMenu menu;

	/// <summary>
	/// The game's scene, run until the spawned car has started and touched the ground.
	/// </summary>
	public static VehicleParent Game (System.Action<ControlScript> setup = null) {
		Host.Level(0, () => {
			control = Scenes.Game();
			setup?.Invoke(control);
		});
		Host.Load(0);
		Host.Frame();
		VehicleParent car = Car(ControlScript.cam.GetComponent<CameraScript2>().target);
		Run(car, 2);
		return car;
	}

	/// <summary>
	/// The menu scene with the RWD car clicked and spawned.
	/// </summary>
	public static VehicleParent Menu () {
		Host.Level(1, () => menu = Scenes.Menu());
		Host.Load(1);
		Host.Frame();
		GUI.Click("RWD Car");
		Host.Frame();
		VehicleParent car = Car(menu.mainCam.GetComponent<CameraScript>().target);
		Run(car, 1);
		return car;
	}

	public static VehicleParent Car (Transform target) {
		return target ? target.GetComponent<VehicleParent>() : null;
	}

	/// <summary>
	/// Runs frames with every wheel on the ground, or in the air.
	/// </summary>
	public static void Run (VehicleParent car, int frames, bool air = false) {
		for (int i = 0; i < frames; i++) {
			Scenes.Contact(car, air ? null : Scenes.ground);
			Host.Frame();
		}
	}

	public static WheelCollider Wheel (VehicleParent car, int index) {
		return car.wheels[index].GetComponent<WheelCollider>();
	}

	public static void Press (string button) {
		Input.SetButton(button, true);
		Host.Frame();
		Input.SetButton(button, false);
	}

	public static void Near (Vector3 expected, Vector3 actual) {
		Assert.True(Vector3.Distance(expected, actual) < 0.001f, "expected " + expected + " but was " + actual);
	}
}
