/*
 * Drives the Game scene's car and checks VehicleParent's rules frame by frame. These cover
 * throttle and brake torques on the wheel colliders, the emergency brake, automatic and manual
 * gears, boost types, air control and drag, what counts as a crash, water, scoring, and the shadow
 * and sounds. Play.Run decides each frame whether the wheels touch the ground, so the air cases
 * need no terrain. CrashTests also supplies the collision and wall builders used by the boost
 * test.
 */
using UnityEngine;
using Xunit;

public class DriveTests {
	/// <summary>
	/// Wheel 3's torques are expected to be the car's figures times this ratio, about 1.257.
	/// </summary>
	const float radiusScale = 0.44f / 0.35f;

	[Fact]
	public void ThrottleDrivesTheDrivenWheelsAndInputAgainstTheRollBrakes () {
		VehicleParent car = Play.Game();
		Input.SetAxis("Accel", 1);
		Play.Run(car, 3);
		// Full throttle gives drive 55, so wheel 3 gets about 69.14 torque, while wheel 0 gets no
		// drive.
		Assert.Equal(55, car.drive);
		Assert.Equal(55 * radiusScale, Play.Wheel(car, 3).motorTorque, 3);
		Assert.Equal(0, Play.Wheel(car, 0).motorTorque);

		// Rolling forward at 5 with the throttle reversed counts as braking. Wheel 3 gets no drive
		// torque, and its brake torque is 70 plus 5 times the ratio, about 76.29.
		car.rigidbody.velocity = car.transform.forward * 5;
		Input.SetAxis("Accel", -1);
		Play.Run(car, 2);
		Assert.Equal(0, Play.Wheel(car, 3).motorTorque);
		Assert.Equal(70 + 5 * radiusScale, Play.Wheel(car, 3).brakeTorque, 3);
	}

	[Fact]
	public void TheEBrakeBrakesItsWheelsHoldsAfterReleaseAndLocksThemInTheAir () {
		VehicleParent car = Play.Game();
		car.rigidbody.velocity = car.transform.forward * 5;
		Input.SetAxis("Brake", 1);
		Play.Run(car, 2);
		// The emergency brake acts on wheel 3 but not wheel 0, with 75 times the ratio, about
		// 94.29.
		Assert.Equal(75 * radiusScale, Play.Wheel(car, 3).brakeTorque, 3);
		Assert.Equal(0, Play.Wheel(car, 0).brakeTorque);

		// After release the brake is held through 20 frames and gone by 35.
		Input.SetAxis("Brake", 0);
		Play.Run(car, 20);
		Assert.Equal(75 * radiusScale, Play.Wheel(car, 3).brakeTorque, 3);
		Play.Run(car, 15);
		Assert.Equal(0, Play.Wheel(car, 3).brakeTorque);

		// In the air the emergency brake locks the wheel with a flat 10000, not scaled by the
		// ratio.
		Input.SetAxis("Brake", 1);
		Play.Run(car, 2, air: true);
		Assert.Equal(10000, Play.Wheel(car, 3).brakeTorque);
	}
}

public class GearTests {
	[Fact]
	public void AutomaticGearsShiftUpPastEachPointAfterTheDelayAndBackDown () {
		VehicleParent car = Play.Game();
		// At 13 m/s gear 1 is reached within 15 frames, and gear 2 only after 10 more, the shift
		// delay. Slowing to 5 brings it back to 1 within 25 frames.
		car.rigidbody.velocity = car.transform.forward * 13;
		Play.Run(car, 15);
		Assert.Equal(1, car.gear);
		Play.Run(car, 10);
		Assert.Equal(2, car.gear);
		car.rigidbody.velocity = car.transform.forward * 5;
		Play.Run(car, 25);
		Assert.Equal(1, car.gear);
	}

	[Fact]
	public void ReverseAndManualShiftsSkipNeutral () {
		VehicleParent car = Play.Game();
		// Rolling slightly backward with the throttle reversed selects reverse.
		car.rigidbody.velocity = car.transform.forward * -0.5f;
		Input.SetAxis("Accel", -1);
		Play.Run(car, 25);
		Assert.Equal(-1, car.gear);

		// In manual mode each shift press is followed by 22 frames for the shift to complete. One
		// UpShift from reverse lands in gear 1, skipping neutral.
		car.autoShift = false;
		Input.SetAxis("Accel", 0);
		car.rigidbody.velocity = Vector3.zero;
		Play.Press("UpShift");
		Play.Run(car, 22);
		Assert.Equal(1, car.gear);
		Play.Press("UpShift");
		Play.Run(car, 22);
		Assert.Equal(2, car.gear);
		Play.Press("DownShift");
		Play.Run(car, 22);
		Assert.Equal(1, car.gear);
	}
}

public class BoostTests {
	/// <summary>
	/// Sets the boost type on the prefab in setup so the spawned copy has it, then holds throttle
	/// and boost for one frame.
	/// </summary>
	static VehicleParent Boosting (int type) {
		VehicleParent car = Play.Game(c => c.vehicles[0].GetComponent<VehicleParent>().boostType = type);
		Input.SetAxis("Accel", 1);
		Input.SetButton("Boost", true);
		Play.Run(car, 1);
		return car;
	}

	[Fact]
	public void APressWithFuelKicksBurnsAndLightsTheFlamesAndReleaseStopsIt () {
		// Type 0 with fuel starts boosting and its start sound at once. Ten frames push speed past
		// 12, burn fuel and light the flames.
		VehicleParent car = Boosting(0);
		Assert.True(car.boosting);
		Assert.True(car.boostStartSource.isPlaying);
		Play.Run(car, 10);
		Assert.True(car.forwardSpeed > 12);
		Assert.True(car.boost < 0.99f);
		Assert.True(car.boostFlames[0].isPlaying);

		// boostPower is raised to 1 before release to show that stopping puts it back to 0.3. The
		// flames go out one frame after boosting stops.
		car.boostPower = 1;
		Input.SetButton("Boost", false);
		Play.Run(car, 1);
		Assert.False(car.boosting);
		Assert.Equal(0.3f, car.boostPower);
		Play.Run(car, 1);
		Assert.False(car.boostFlames[0].isPlaying);
	}

	[Fact]
	public void TypeOneChainsAnEmptyTankIntoAFullOneFromTricks () {
		VehicleParent car = Boosting(1);
		Assert.Equal(1, car.boostChain);
		// With an almost empty tank and a full trick reserve, one frame refills the tank to 1,
		// raises the chain from 1 to 2 and adds 200 to the score.
		car.tempBoost = 1;
		car.boost = 0.0005f;
		float score = car.score;
		Play.Run(car, 1);
		Assert.Equal(1, car.boost);
		Assert.Equal(2, car.boostChain);
		Assert.Equal(score + 200, car.score);
	}

	[Fact]
	public void TypeFourRunsFromOnePressAndPushesConstantly () {
		VehicleParent car = Boosting(4);
		// Type 4 keeps boosting with the button released, and speed keeps rising; a crash in the
		// air ends it.
		Input.SetButton("Boost", false);
		Play.Run(car, 2);
		float speed = car.forwardSpeed;
		Play.Run(car, 5);
		Assert.True(car.boosting);
		Assert.True(car.forwardSpeed > speed);

		Play.Run(car, 2, air: true);
		car.OnCollisionEnter(CrashTests.Hit(car, car.GetComponent<BoxCollider>(), CrashTests.Wall(), new Vector3(0, 0, -10)));
		Play.Run(car, 1, air: true);
		Assert.True(car.crashing);
		Assert.False(car.boosting);
	}

	[Fact]
	public void TypeThreeFillsFromDriftsAndLosesItWhenTheyEnd () {
		// Type 3 starts empty. A drift builds tempBoost, and 60 frames of straight driving
		// afterwards leave none.
		VehicleParent car = Play.Game(c => c.vehicles[0].GetComponent<VehicleParent>().boostType = 3);
		Assert.Equal(0, car.boost);
		car.rigidbody.velocity = car.transform.forward * 10 + car.transform.right * 5;
		Play.Run(car, 20);
		Assert.True(car.tempBoost > 0);
		car.rigidbody.velocity = car.transform.forward * 10;
		Play.Run(car, 60);
		Assert.Equal(0, car.tempBoost);
	}
}

public class AirTests {
	[Fact]
	public void TheFlipAxisPitchesInTheAirFlipsAreCountedAndGravityPulls () {
		VehicleParent car = Play.Game();
		// Holding the flip axis for 120 airborne frames spins the car past 5 on angVel.x and
		// counts at least one flip, while gravity builds a fall faster than 3 m/s.
		Input.SetAxis("Vertical", 1);
		Play.Run(car, 120, air: true);
		Assert.True(car.angVel.x > 5);
		Assert.True(car.flips >= 1);
		Assert.True(car.rigidbody.velocity.y < -3);
	}

	[Fact]
	public void CalmFlightTakesAngularDragThree () {
		VehicleParent car = Play.Game();
		// Angular drag is 0.05 on the ground and 3 after five calm frames in the air.
		Assert.Equal(0.05f, car.rigidbody.angularDrag);
		Play.Run(car, 5, air: true);
		Assert.Equal(3, car.rigidbody.angularDrag);
	}
}

public class CrashTests {
	/// <summary>
	/// Builds a collision between the given collider of the car and the other. It has one contact
	/// 1.8 ahead of the car, with its normal pointing back along the car.
	/// </summary>
	internal static Collision Hit (VehicleParent car, Collider ours, Collider other, Vector3 relativeVelocity) {
		return new Collision {
			relativeVelocity = relativeVelocity,
			contacts = new[] { new ContactPoint { thisCollider = ours, otherCollider = other, point = car.transform.position + car.transform.forward * 1.8f, normal = -car.transform.forward } }
		};
	}

	/// <summary>
	/// A plain box collider with the given tag.
	/// </summary>
	internal static BoxCollider Wall (string tag = "Untagged") {
		BoxCollider wall = new GameObject("Wall").AddComponent<BoxCollider>();
		wall.tag = tag;
		return wall;
	}

	[Fact]
	public void AHeadOnBodyHitInTheAirCrashesAndResetAndRespawnRecover () {
		VehicleParent car = Play.Game();
		// The car gets two airborne frames first, since the same hit on the ground does not crash.
		// After the head-on hit the car should be handed to ai with the ignition off, so the held
		// throttle gives no accel input.
		Play.Run(car, 2, air: true);
		car.OnCollisionEnter(Hit(car, car.GetComponent<BoxCollider>(), Wall(), new Vector3(0, 0, -10)));
		Assert.True(car.crashing);
		Input.SetAxis("Accel", 1);
		Play.Run(car, 2);
		Assert.True(car.ai);
		Assert.False(car.ignition);
		Assert.Equal(0, car.accelInput);

		// Reset should stand the car upright, clear the crash and bring x back to 0. Respawn
		// instead returns it to the spawn point at rest.
		car.transform.rotation = Quaternion.Euler(0, 0, 90);
		car.transform.position = new Vector3(3, 0.8f, 5);
		Play.Press("Reset");
		Assert.False(car.crashing);
		Play.Near(Vector3.up, car.transform.up);
		Assert.Equal(0, car.transform.position.x, 3);

		car.transform.position = new Vector3(3, 0.8f, 5);
		car.rigidbody.velocity = Vector3.one;
		Play.Press("Respawn");
		Play.Near(ControlScript.spawnPoint, car.transform.position);
		Play.Near(Vector3.zero, car.rigidbody.velocity);
	}

	[Fact]
	public void CollisionsCrashOnlyByTheirRules () {
		VehicleParent car = Play.Game();
		Collider body = car.GetComponent<BoxCollider>();
		Collider enhanced = Play.Wheel(car, 0).GetComponent<CarWheelColScript>().wideCol;
		// On the ground a body hit at 10 does not crash. In the air a wheel hit or a Spikes wall
		// at 10 does not either, and a hit on the wheel's wide collider crashes at 15 but not at
		// 5.
		car.OnCollisionEnter(Hit(car, body, Wall(), new Vector3(0, 0, -10)));
		Assert.False(car.crashing);

		Play.Run(car, 2, air: true);
		car.OnCollisionEnter(Hit(car, Play.Wheel(car, 0), Wall(), new Vector3(0, 0, -10)));
		car.OnCollisionEnter(Hit(car, body, Wall("Spikes"), new Vector3(0, 0, -10)));
		car.OnCollisionEnter(Hit(car, enhanced, Wall(), new Vector3(0, 0, -5)));
		Assert.False(car.crashing);
		car.OnCollisionEnter(Hit(car, enhanced, Wall(), new Vector3(0, 0, -15)));
		Assert.True(car.crashing);

		car = Play.Game();
		Play.Run(car, 2, air: true);
		// Body contact that stays while airborne crashes even at zero relative speed.
		car.OnCollisionStay(Hit(car, body, Wall(), Vector3.zero));
		Assert.True(car.crashing);

		car = Play.Game();
		// Falling at 12 m/s onto the ground crashes within a frame and plays the crash sound. With
		// crashSnd null, the crash still happens.
		car.rigidbody.velocity = new Vector3(0, -12, 0);
		Host.Frame();
		Assert.True(car.crashing);
		Assert.True(car.crashSnd.isPlaying);

		car = Play.Game(c => c.vehicles[0].GetComponent<VehicleParent>().crashSnd = null);
		car.rigidbody.velocity = new Vector3(0, -12, 0);
		Host.Frame();
		Assert.True(car.crashing);
	}
}

public class WaterTests {
	[Fact]
	public void WaterSinksTheVehicleCutsTheEngineAndWaterScriptPushesAndLifts () {
		VehicleParent car = Play.Game();
		GameObject water = new GameObject("Water");
		// Layer 4 is Unity's built-in Water layer.
		water.layer = 4;
		BoxCollider zone = water.AddComponent<BoxCollider>();
		WaterScript script = water.AddComponent<WaterScript>();
		script.flow = new Vector3(1, 0, 0);
		car.OnTriggerEnter(zone);
		Assert.True(car.inWater);
		// In water, density reaches 1.1 within 100 frames while the engine runs. After 420 more
		// frames the ignition cuts out and no torque reaches wheel 3.
		Input.SetAxis("Accel", 1);
		Play.Run(car, 100);
		Assert.Equal(1.1f, car.density, 3);
		Assert.True(car.ignition);
		Play.Run(car, 420);
		Assert.False(car.ignition);
		Assert.Equal(0, Play.Wheel(car, 3).motorTorque);

		car.rigidbody.velocity = Vector3.zero;
		// WaterScript pushes a stopped body along its flow and upward.
		script.OnTriggerStay(car.GetComponent<BoxCollider>());
		Assert.True(car.rigidbody.velocity.x > 0);
		Assert.True(car.rigidbody.velocity.y > 0);

		// After leaving, 30 frames clear inWater and bring density below 1.5.
		car.OnTriggerExit(zone);
		Play.Run(car, 30);
		Assert.False(car.inWater);
		Assert.True(car.density < 1.5f);
	}
}

public class ScoreTests {
	[Fact]
	public void AirScoreIsBankedTimesTheChainOnLandingAndDriftsScoreAndFillBoost () {
		VehicleParent car = Play.Game();
		car.boost = 0.5f;
		car.rigidbody.velocity = car.transform.forward * 10;
		// In the air the stunt score builds with distance but is not banked, and one grounded
		// frame still leaves it pending.
		Play.Run(car, 100, air: true);
		Assert.True(car.tempScore > 0);
		Assert.True(car.airDistance > 5);
		Assert.Equal(0, car.score);
		Play.Run(car, 1);
		float air = car.tempScore;
		float boost = car.boost;
		// The chain set before the second grounded frame multiplies the banked amount. The score
		// becomes twice the pending score, boost rises, and the pending score clears.
		car.boostChain = 2;
		Play.Run(car, 1);
		Assert.Equal(air * 2, car.score, 2);
		Assert.True(car.boost > boost);
		Assert.Equal(0, car.tempScore);

		float score = car.score;
		boost = car.boost;
		// A drift adds to the score and to boost while it lasts.
		car.rigidbody.velocity = car.transform.forward * 10 + car.transform.right * 5;
		Play.Run(car, 20);
		Assert.True(car.drifting);
		Assert.True(car.driftDist > 0);
		Assert.True(car.score > score);
		Assert.True(car.boost > boost);
	}
}

public class ShadowAndSoundTests {
	[Fact]
	public void TheShadowIsGroundedOrCastByRayAndSoundsFollowTheEngine () {
		VehicleParent car = Play.Game();
		// The shadow's rest position is kept to check it returns there. In the air the shadow
		// points straight down with x at 0, it turns off at height 20, and two grounded frames put
		// it back.
		Vector3 rest = car.shadow.transform.localPosition;
		Assert.True(car.shadow.enabled);
		Play.Run(car, 15, air: true);
		Assert.True(car.shadow.enabled);
		Play.Near(-Vector3.up, car.shadow.transform.forward);
		Assert.Equal(0, car.shadow.transform.position.x, 3);
		car.transform.position = new Vector3(0, 20, 0);
		Play.Run(car, 1, air: true);
		Assert.False(car.shadow.enabled);
		Play.Run(car, 2);
		Play.Near(rest, car.shadow.transform.localPosition);

		// Rolling at 5 plays the click and engine sounds. SetDoppler sets the doppler level on the
		// engine and on the wheel's screech.
		car.rigidbody.velocity = car.transform.forward * 5;
		Play.Run(car, 2);
		Assert.True(car.clickSource.isPlaying);
		Assert.True(car.engine.isPlaying);
		car.SetDoppler(0.7f);
		Assert.Equal(0.7f, car.engine.dopplerLevel);
		Assert.Equal(0.7f, car.wheels[0].GetComponent<CarWheelColScript>().visualWheel.GetComponent<CarWheelScript>().screech.dopplerLevel);
	}
}
