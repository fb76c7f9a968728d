/*
 * xUnit tests that build a car with Play.Game, run it with Play.Run (on the ground or with air:
 * true), and then check the state of the wheel scripts. They cover the visual wheel's spin,
 * steering and height, landing sounds, tire-mark meshes on the ground object, tires popped by
 * spikes and restored by FixTire, and how wheel colliders are sized and given friction.
 */
using UnityEngine;
using Xunit;

public class WheelTests {
	/// <summary>
	/// Goes from the wheel collider at the given index through its CarWheelColScript to the
	/// visualWheel's CarWheelScript, so a test can reach the drawn wheel from the physics side.
	/// </summary>
	static CarWheelScript Visual (VehicleParent car, int index) {
		return car.wheels[index].GetComponent<CarWheelColScript>().visualWheel.GetComponent<CarWheelScript>();
	}

	[Fact]
	public void TheVisualWheelSpinsSteersSitsOnTheGroundAndLandsWithASound () {
		VehicleParent car = Play.Game();
		CarWheelScript front = Visual(car, 0);
		CarWheelColScript col = car.wheels[0].GetComponent<CarWheelColScript>();
		// At rest the visual wheel sits at about -0.15 on y, and the wide collider must be at the
		// same height to three places.
		Assert.Equal(-0.15f, front.transform.localPosition.y, 2);
		Assert.Equal(front.transform.localPosition.y, col.wideCol.transform.localPosition.y, 3);

		float spin = front.transform.localEulerAngles.z;
		car.rigidbody.velocity = car.transform.forward * 5;
		car.steerInput = 1;
		front.suspensionType = 1;
		Play.Run(car, 60);
		Assert.NotEqual(spin, front.transform.localEulerAngles.z);
		Assert.True(car.wheels[0].GetComponent<WheelCollider>().steerAngle > 20);
		// The visual wheel's yaw must match the collider's steer angle, so steering shows on the
		// drawn wheel.
		Assert.Equal(car.wheels[0].GetComponent<WheelCollider>().steerAngle, front.transform.localEulerAngles.y, 2);
		// Camber comes from wheel height. For example, y = -0.2 gives (0.3 + 0.2) * 40 - 20 = 0.
		Assert.Equal((0.3f - front.transform.localPosition.y) * 40 - 20, col.camber, 3);

		// While airborne the wheel hangs below -0.25 and makes no sound; one grounded run
		// afterwards must start hitSnd.
		Play.Run(car, 55, air: true);
		Assert.False(front.hitSnd.isPlaying);
		Assert.True(front.transform.localPosition.y < -0.25f);
		Play.Run(car, 1);
		Assert.True(front.hitSnd.isPlaying);
	}

	static Transform Mark (int index) {
		return Scenes.ground.transform.GetChild(index);
	}

	static Mesh MarkMesh (int index) {
		return Mark(index).GetComponent<MeshFilter>().mesh;
	}

	[Fact]
	public void ASkiddingWheelGrowsAMarkThatEndsOnLiftOffAndFadesAway () {
		VehicleParent car = Play.Game(c => c.tireMarkTimeSet = 0);
		car.rigidbody.velocity = car.transform.right * 5;
		Play.Run(car, 12);
		// The first mark segment is one quad: 4 vertices and two triangles, with indices 2,0,1 and
		// 2,1,3.
		Assert.Equal(4, MarkMesh(0).vertices.Length);
		Assert.Equal(new[] { 2, 0, 1, 2, 1, 3 }, MarkMesh(0).triangles);
		Play.Run(car, 10);
		// Each later segment adds 2 vertices and 6 triangle indices.
		Assert.Equal(6, MarkMesh(0).vertices.Length);
		Assert.Equal(12, MarkMesh(0).triangles.Length);

		Transform mark = Mark(0);
		Play.Run(car, 2, air: true);
		Assert.True(mark.GetComponent<TireMarkScript>().done);
		Play.Run(car, 40, air: true);
		// Unity's overloaded bool on a destroyed object is false, so this checks that the finished
		// mark was removed.
		Assert.False(mark);
	}

	[Fact]
	public void ALongMarkFadesItsTailDropsOldTrianglesAndEndsOnAnotherSurface () {
		VehicleParent car = Play.Game(c => {
			c.tireMarkLengthSet = 30;
			c.tireMarkQualitySet = 1;
		});
		car.rigidbody.velocity = car.transform.right * 5;
		Play.Run(car, 25);
		// With a mark length of 30, the oldest vertex is fully faded to alpha 0.
		Assert.Equal(0, MarkMesh(0).colors[0].a);
		Play.Run(car, 20);
		// A strip with no triangles dropped has 6 * (v / 2 - 1) indices. For example, 20 vertices
		// would give 54, so fewer means old triangles were removed.
		Assert.True(MarkMesh(0).triangles.Length < 6 * (MarkMesh(0).vertices.Length / 2 - 1));

		Transform mark = Mark(0);
		BoxCollider other = new GameObject("Road").AddComponent<BoxCollider>();
		other.size = new Vector3(1000, 1, 1000);
		other.transform.position = new Vector3(0, -0.5f, 0);
		for (int i = 0; i < 3; i++) {
			// Contact with the second collider over three frames must finish the old mark and
			// start marks under the new surface.
			Scenes.Contact(car, other);
			Host.Frame();
		}
		Assert.True(mark.GetComponent<TireMarkScript>().done);
		Assert.Equal(4, other.transform.childCount);
	}

	[Fact]
	public void SpikesPopTheTireSparksFollowASkiddingRimAndFixTireRestoresIt () {
		VehicleParent car = Play.Game();
		CarWheelScript wheel = Visual(car, 3);
		CarWheelColScript col = car.wheels[3].GetComponent<CarWheelColScript>();
		// Touching ground tagged "Spikes" pops the tire within one run.
		Scenes.ground.tag = "Spikes";
		Play.Run(car, 1);
		Assert.True(wheel.popped);
		Assert.Equal(0.2f, wheel.wheelCol.radius);
		Assert.Equal(0.4f, col.grip);
		PhysicMaterial mat = col.wideCol.GetComponent<WheelEnhance>().mat;
		// The wide collider's second friction is grip * wideFric * 0.5, so a popped tire with grip
		// 0.4 scales it down.
		Assert.Equal(0.4f * col.wideFric * 0.5f, mat.dynamicFriction2, 5);
		Assert.Equal(0.4f, col.wideCol.height, 3);
		Assert.Equal(0.1f, col.wideCol.radius, 3);
		Assert.False(wheel.tire.gameObject.activeSelf);
		Assert.True(wheel.popSound.isPlaying);

		Scenes.ground.tag = "Untagged";
		car.rigidbody.velocity = car.transform.forward * 5 + car.transform.right * 5;
		Play.Run(car, 5);
		Assert.True(wheel.spark.isPlaying);
		// Sparks from the skidding rim must be parented at sparkPos.
		Play.Near(wheel.sparkPos, wheel.spark.transform.parent.position);

		wheel.FixTire();
		Assert.False(wheel.popped);
		Assert.Equal(0.35f, wheel.wheelCol.radius);
		Assert.Equal(1, col.grip);
		Assert.Equal(col.initialGrip * col.wideFric * 0.5f, mat.dynamicFriction2, 5);
		Assert.Equal(0.7f, col.wideCol.height, 3);
		Assert.True(wheel.tire.gameObject.activeSelf);
	}

	[Fact]
	public void WheelCollidersSizeTheirCapsulesCasterCambersAndWheelEnhanceGripsWhileBraking () {
		VehicleParent car = Play.Game();
		CarWheelColScript col = car.wheels[0].GetComponent<CarWheelColScript>();
		WheelEnhance wide = col.wideCol.GetComponent<WheelEnhance>();
		Assert.Equal(0.25f, col.wideCol.radius);
		Assert.Equal(0.7f, col.wideCol.height, 3);
		Assert.Equal(0.35f, col.vertCol.height, 3);
		Assert.Equal(0.1f, wide.poppedRadius, 3);
		Assert.Equal(0.4f, wide.poppedHeight, 3);
		Assert.Equal(0.2f, col.vertCol.GetComponent<WheelEnhance>().poppedHeight, 3);
		Assert.Equal(car.transform, wide.car);
		Assert.Equal(0, wide.mat.dynamicFriction);
		Assert.Equal(PhysicMaterialCombine.Minimum, wide.mat.frictionCombine);

		// Braking switches the wide material from zero friction with Minimum combine to 1.01 * 0.5
		// with Average combine.
		Input.SetAxis("Brake", 1);
		Play.Run(car, 2);
		Assert.Equal(1.01f * 0.5f, wide.mat.dynamicFriction, 3);
		Assert.Equal(PhysicMaterialCombine.Average, wide.mat.frictionCombine);

		col.caster = 10;
		car.steerInput = 1;
		car.wheels[3].GetComponent<WheelCollider>().steerAngle = 15;
		Play.Run(car, 60);
		// Camber equals caster * steerAngle * 0.01. For example, a 30 degree steer with caster 10
		// gives 3.
		Assert.Equal(10 * car.wheels[0].GetComponent<WheelCollider>().steerAngle * 0.01f, col.camber, 3);
		// Wheel 3's preset steer angle of 15 is reset to 0, so that wheel does not steer.
		Assert.Equal(0, car.wheels[3].GetComponent<WheelCollider>().steerAngle);
	}
}
