/*
 * Checks the two camera rigs and the HUD against a car driven by Play's helpers. CameraScript
 * follows the menu car and responds to its mode and position buttons, a crash and an occluding
 * trigger. CameraScript2 follows the Game scene's car in the air and on the ground. HUDScript
 * shows speed, gear, score, meters and stunt text, and its tests read the TextMesh strings and
 * material cutoffs it writes each frame.
 */
using UnityEngine;
using Xunit;

public class CameraTests {

	[Fact]
	public void TheRigFollowsTheCarAndTheButtonsChangeModeAndPosition () {
		// Play.Menu leaves the RWD car spawned with the menu's CameraScript rig following it.
		// After 100 grounded frames at 10 forward, the camera should have passed z 0 and stayed
		// within 15 of the car.
		VehicleParent car = Play.Menu();
		Transform cam = Play.menu.mainCam;
		CameraScript rig = cam.GetComponent<CameraScript>();
		car.rigidbody.velocity = car.transform.forward * 10;
		Play.Run(car, 100);
		Assert.True(cam.position.z > 0);
		Assert.True(Vector3.Distance(cam.position, car.transform.position) < 15);

		// Play.Press holds the button for a single frame, which is enough for the rig to switch
		// mode. With boosting set, one frame is expected to widen the field of view past 60.
		Play.Press("Camera Mode");
		Assert.True(rig.mode);
		car.boosting = true;
		Play.Run(car, 1);
		Assert.True(cam.GetComponent<Camera>().fieldOfView > 60);

		// Both camera offsets are set before the position button, so the rig has distinct points
		// to take. The first press should select position 1, pull the near clip plane in to 0.01
		// and put the camera's local position at camForward. Holding Fire2 then moves it to
		// camBack.
		car.camForward = new Vector3(0, 1, 0.5f);
		car.camBack = new Vector3(0, 1, -0.5f);
		Play.Press("Camera Pos");
		Assert.Equal(1, rig.pos);
		Assert.Equal(0.01f, cam.GetComponent<Camera>().nearClipPlane);
		Play.Run(car, 1);
		Play.Near(car.camForward, cam.localPosition);
		Input.SetButton("Fire2", true);
		Play.Run(car, 2);
		Play.Near(car.camBack, cam.localPosition);
	}

	[Fact]
	public void ACrashZoomsInAndAnOccludingTriggerPullsTheCameraIn () {
		VehicleParent car = Play.Menu();
		CameraScript rig = Play.menu.mainCam.GetComponent<CameraScript>();
		// The starting distance is kept so the crash can be measured against it: one frame with
		// crashing set and the hit sound playing should bring it in by exactly 1.
		float distance = rig.distance;
		car.crashing = true;
		car.hitSource.Play();
		Play.Run(car, 1);
		Assert.Equal(distance - 1, rig.distance, 3);

		Transform cam = Play.menu.mainCam;
		// A box halfway between camera and car is handed to the camera as a trigger it stays
		// inside. Afterwards the camera must sit closer to the car than that box.
		Vector3 between = (cam.position + car.transform.position) * 0.5f;
		BoxCollider wall = new GameObject("Wall").AddComponent<BoxCollider>();
		wall.transform.position = between;
		cam.gameObject.SendMessage("OnTriggerStay", wall);
		Assert.True(Vector3.Distance(cam.position, car.transform.position) < Vector3.Distance(between, car.transform.position));
	}

	[Fact]
	public void CameraScript2EasesToTheOffsetAndZoomsOutInTheAir () {
		// After 100 grounded frames at 20 forward, CameraScript2 should rest within 3 of the car's
		// position plus its offset. Then 100 airborne frames should pull it more than 20 percent
		// past the offset's length and leave it looking downward.
		VehicleParent car = Play.Game();
		Transform cam = Play.control.mainCam;
		CameraScript2 follow = cam.GetComponent<CameraScript2>();
		car.rigidbody.velocity = car.transform.forward * 20;
		Play.Run(car, 100);
		float grounded = Vector3.Distance(cam.position, car.transform.position + follow.offset);
		Assert.True(grounded < 3);
		Play.Run(car, 100, air: true);
		Assert.True(Vector3.Distance(cam.position, car.transform.position) > follow.offset.magnitude * 1.2f);
		Assert.True(cam.forward.y < 0);
	}
}

public class HudTests {
	/// <summary>
	/// Reads the string a HUD element's TextMesh shows.
	/// </summary>
	static string Text (Transform t) {
		return t.GetComponent<TextMesh>().text;
	}

	[Fact]
	public void TheHudShowsSpeedInTheChosenUnitsGearScoreAndTheSizeSlider () {
		VehicleParent car = Play.Menu();
		HUDScript hud = Play.menu.hud.GetComponent<HUDScript>();
		// 10 m/s is about 22.4 mph, shown rounded as 22. Gear 1, a zero chain and a zero score are
		// the expected starting readouts.
		car.rigidbody.velocity = car.transform.forward * 10;
		Play.Run(car, 2);
		Assert.Equal("22", Text(hud.speedometer));
		Assert.Equal("1", Text(hud.gear));
		Assert.Equal("x0", Text(hud.chainNumber));
		Assert.Equal("Score: 0", Text(hud.totalScore));

		// The unit flag is static, and Start is run again so the HUD picks it up: 10 m/s times 3.6
		// gives 36 km/h. The score is formatted with "n0", so it gets the current culture's
		// thousands separators.
		ControlScript.metricUnits = true;
		hud.Start();
		car.score = 1234;
		Play.Run(car, 1);
		Assert.Equal("36", Text(hud.speedometer));
		Assert.Equal("Score: " + 1234.ToString("n0"), Text(hud.totalScore));

		car.rigidbody.velocity = Vector3.zero;
		// Gear 0 is shown as N and gear -1 as R.
		car.gear = 0;
		Play.Run(car, 1);
		Assert.Equal("N", Text(hud.gear));
		car.gear = -1;
		Play.Run(car, 1);
		Assert.Equal("R", Text(hud.gear));

		// With half a tank the boost meter's cutoff must be above 0, and the RPM meter's cutoff is
		// expected to be 0.5.
		car.boost = 0.5f;
		Play.Run(car, 1);
		Assert.True(hud.boostMeter.renderer.material.GetFloat("_Cutoff") > 0);
		Assert.Equal(0.5f, hud.rpmMeter.renderer.material.GetFloat("_Cutoff"), 3);

		// The HUD Size slider sets the HUD camera's orthographic size directly.
		GUI.SetSlider("HUD Size", 4);
		Play.Run(car, 1);
		Assert.Equal(4, hud.cam.orthographicSize);
	}

	[Fact]
	public void StuntTextShowsDriftsJumpsAndCrashes () {
		VehicleParent car = Play.Menu();
		HUDScript hud = Play.menu.hud.GetComponent<HUDScript>();
		// Sideways speed of 5 next to 10 forward counts as a drift within 20 frames.
		car.rigidbody.velocity = car.transform.forward * 10 + car.transform.right * 5;
		Play.Run(car, 20);
		Assert.StartsWith("Drift: ", Text(hud.stuntScore));
		Assert.EndsWith(" yds", Text(hud.stuntScore));

		// Straightening out ends the drift over 60 grounded frames. Then 30 airborne frames switch
		// the text to a jump and build a stunt score above 1, and setting crashing in mid-air
		// replaces the text with Crashed.
		car.rigidbody.velocity = car.transform.forward * 10;
		Play.Run(car, 60);
		Play.Run(car, 30, air: true);
		Assert.StartsWith("Jump: ", Text(hud.stuntScore));
		Assert.True(car.tempScore > 1);
		Assert.NotEqual("Stunt: 0", Text(hud.tempScore));
		car.crashing = true;
		Play.Run(car, 1, air: true);
		Assert.Equal("Crashed", Text(hud.stuntScore));
	}
}
