/*
 * Moves discs through single engine steps and checks each stage of a throw: landing and passing
 * the turn, holing out, grabbing and releasing with the hand's motion, easing in, catching, focus
 * loss, the forces and spin of flight, and the keyboard throw. Each test first calls NewRound,
 * which resets the engine and both managers, so no state carries from one test to the next. In the
 * worked figures one step lasts 0.02 s, and released velocities, except with NoChange, come out
 * scaled by 1.1.
 */
using System.IO;
using UnityEngine;
using Valve.VR.InteractionSystem;
using Xunit;

public class DiscTests : Play
{
	[Fact]
	public void LandingSetsTheDiscOnAlongItsTravelAboveTheGroundAndPassesTheTurn()
	{
		NewRound("Ann");
		// Let go just above the ground: one step falls below it and moves 4.4 * 0.02 m on.
		DiscMechanics disc = Course.Throw(new Vector3(0, -1, 4), new Vector3(0, 0.01f, 0));
		// The disc ends at height 1 and 0.288 m along z, which is the 0.088 m of the falling step
		// plus a further 0.2 m along its travel.
		Near(new Vector3(0, 1, 0.088f + 0.2f), disc.transform.position);
		Assert.Equal(Vector3.zero, disc.GetComponent<Rigidbody>().velocity);
		Assert.False(disc.GetComponent<TrailRenderer>().enabled);
		Assert.Same(disc.transform, GameObject.Find("Discs").transform.GetChild(0));
		// With one player the turn comes straight back to Ann, so the indicator shows her second
		// throw.
		Assert.Equal("Throw 2", GameObject.Find("Indicator").transform.GetChild(2).GetChild(0).GetComponent<UnityEngine.UI.Text>().text);

		Engine.Step();
		Near(new Vector3(0, 1, 0.288f), disc.transform.position);
	}

	[Fact]
	public void HittingTheChainsFinishesTheHoleWithTheirSound()
	{
		NewRound("Ann", "Bob");
		// The chains' sound appears only as text on the console, so the console is captured before
		// the throw.
		var output = new StringWriter();
		System.Console.SetOut(output);
		DiscMechanics disc = HoleOut();
		Assert.True(disc.GetComponent<CourseMechanics>().CompletedHole());
		Assert.Contains("(sound: chains)", output.ToString());
	}

	[Fact]
	public void GrabbingHoldsTheDiscAndReleasingThrowsItWithTheHandsVelocityAndYawSpin()
	{
		NewRound("Ann");
		DiscMechanics disc = Course.ActiveDisc();
		Rigidbody body = disc.GetComponent<Rigidbody>();
		Hand hand = Course.Grab();
		Assert.Same(hand.transform, disc.transform.parent);
		Assert.True(body.isKinematic);

		hand.angularVelocity = new Vector3(3, -20, 4);
		Course.Release(hand, new Vector3(1, 2, 10));
		// The hand's (1, 2, 10) times 1.1. Of the spin, only the -20 about y reaches the disc.
		Near(new Vector3(1.1f, 2.2f, 11), body.velocity);
		Assert.False(body.isKinematic);
		Assert.Equal(new Vector3(0, -20, 0), disc.GetComponent<FlightMechanics>().GetAngularVelocity());
		Assert.Equal(1, disc.GetThrowCount());
		Assert.True(disc.GetComponent<TrailRenderer>().enabled);
	}

	[Fact]
	public void WithEaseInTheHeldDiscEasesFromWhereItWasToTheHand()
	{
		NewRound("Ann");
		DiscMechanics disc = Course.ActiveDisc();
		disc.attachEaseIn = true;
		Hand hand = Course.Grab();
		float start = disc.transform.position.z;
		// The hand jumps 1 m ahead after the grab, so the disc must close the gap over several
		// steps.
		hand.transform.position += new Vector3(0, 0, 1);
		Engine.Step();
		// One step covers between 1% and 10% of the metre, and nine steps in all cover at least
		// 95%.
		Assert.InRange(disc.transform.position.z, start + 0.01f, start + 0.1f);
		for (int i = 0; i < 8; i++)
			Engine.Step();
		Assert.InRange(disc.transform.position.z, start + 0.95f, start + 1);
	}

	/// <summary>The disc's rigidbody moves at 10, the hand reports 8 and then 3, and carries it 0.2 m in two frames.</summary>
	[Theory]
	[InlineData(ReleaseStyle.NoChange, 10)]
	[InlineData(ReleaseStyle.GetFromHand, 3 * 1.1f)]
	[InlineData(ReleaseStyle.AdvancedEstimation, 8 * 1.1f)]
	[InlineData(ReleaseStyle.ShortEstimation, 0.2f / 0.04f * 1.1f)]
	public void EachReleaseStyleTakesItsVelocityScaledButForNoChange(ReleaseStyle style, float speed)
	{
		NewRound("Ann");
		DiscMechanics disc = Course.ActiveDisc();
		disc.releaseVelocityStyle = style;
		Hand hand = Course.Grab();
		disc.GetComponent<Rigidbody>().velocity = new Vector3(0, 0, 10);
		hand.velocity = new Vector3(0, 0, 8);
		hand.transform.position += new Vector3(0, 0, 0.1f);
		Engine.Step();
		hand.transform.position += new Vector3(0, 0, 0.1f);
		// Release reports 3 as the hand's velocity. GetFromHand gives 3 × 1.1 = 3.3 and
		// AdvancedEstimation gives 8 × 1.1 = 8.8. ShortEstimation takes 0.2 m over two steps, 0.2
		// / 0.04 = 5, times 1.1 = 5.5.
		Course.Release(hand, new Vector3(0, 0, 3));
		Assert.Equal(speed, disc.GetComponent<Rigidbody>().velocity.z, 2);
	}

	[Theory]
	[InlineData(6, true)]
	[InlineData(4, false)]
	public void WithCatchingOnADiscFastEnoughIsCaughtOnHover(float speed, bool caught)
	{
		NewRound("Ann");
		DiscMechanics disc = Course.ActiveDisc();
		disc.catchingSpeedThreshold = 5;
		Hand hand = GameObject.Find("Hand").GetComponent<Hand>();
		hand.grab = GrabTypes.Grip;
		Engine.Step();

		disc.GetComponent<Rigidbody>().velocity = new Vector3(0, 0, speed);
		// The hand sits one step of travel ahead of the disc, 0.12 m at speed 6 and 0.08 m at
		// speed 4, so the two cases differ only in speed against the threshold of 5.
		hand.transform.position = disc.transform.position + new Vector3(0, 0, speed * Time.deltaTime);
		Engine.Step();
		Assert.Equal(caught, disc.transform.parent == hand.transform);
	}

	[Fact]
	public void LosingTheHandsFocusHidesTheHeldDiscUntilItIsRegained()
	{
		NewRound("Ann");
		DiscMechanics disc = Course.ActiveDisc();
		Hand hand = Course.Grab();
		hand.SetInputFocus(false);
		Assert.False(disc.gameObject.activeSelf);
		hand.SetInputFocus(true);
		Assert.True(disc.gameObject.activeSelf);
	}

	[Fact]
	public void WhileReleasedEachStepAddsTheForcesAndSpinAndARollTorqueEvery30Steps()
	{
		NewRound("Ann");
		DiscMechanics disc = Course.ActiveDisc();
		Rigidbody body = disc.GetComponent<Rigidbody>();
		Hand hand = Course.Grab();
		hand.angularVelocity = new Vector3(0, -20, 0);
		// After scaling, the release is (0, 2.2, 16.5), and the first step's forces must pull both
		// components below that.
		Course.Release(hand, new Vector3(0, 2, 15));

		Engine.Step();
		Assert.True(body.velocity.z < 16.5f && body.velocity.y < 2.2f);
		Assert.Equal(-20 * 0.999f, disc.GetComponent<FlightMechanics>().GetAngularVelocity().y, 4);
		// The disc yaws by the spin times one step, -20 × 0.02 = -0.4 rad, read back as the
		// arcsine of its forward x.
		Assert.Equal(-20 * Time.deltaTime, Mathf.Asin(disc.transform.forward.x), 2);
		Vector3 roll = body.angularVelocity;
		Assert.NotEqual(Vector3.zero, roll);
		// The roll torque came on step 1, steps 2 to 30 leave the angular velocity unchanged, and
		// step 31 adds the next torque.
		for (int i = 1; i < 30; i++)
			Engine.Step();
		Assert.Equal(roll, body.angularVelocity);
		Engine.Step();
		Assert.NotEqual(roll, body.angularVelocity);
	}

	/// <summary>The torque is 1 / yaw³ along the travel, clamped to ±0.1.</summary>
	[Theory]
	[InlineData(2, 0.1f)]
	[InlineData(-2, -0.1f)]
	[InlineData(4, 1 / 64f)]
	public void TheRollTorqueIsClamped(float yaw, float torque)
	{
		NewRound("Ann");
		DiscMechanics disc = Course.ActiveDisc();
		Rigidbody body = disc.GetComponent<Rigidbody>();
		Hand hand = Course.Grab();
		hand.angularVelocity = new Vector3(0, yaw, 0);
		Course.Release(hand, new Vector3(0, 0, 10));
		Engine.Step();
		// Compares the angular velocity along the travel with one step's torque over the mass. Yaw
		// 2 gives 1/8, clamped to 0.1, and -2 gives -0.1. Yaw 4 gives 1/64, which is inside the
		// clamp.
		Assert.Equal(torque * Time.deltaTime / body.mass, Vector3.Dot(body.angularVelocity, body.velocity.normalized), 4);
	}

	[Theory]
	[InlineData(20)]
	[InlineData(-20)]
	public void TheCurvePushesToTheSideThatTheDiscLeansTo(float roll)
	{
		NewRound("Ann");
		DiscMechanics disc = Course.ActiveDisc();
		Hand hand = Course.Grab();
		// A +20 degree roll about z tips the disc's up to x = -sin 20° ≈ -0.34, and -20 mirrors
		// it, so the sideways speed after one step must share that sign.
		disc.transform.rotation = Quaternion.Euler(0, 0, roll);
		Course.Release(hand, new Vector3(0, 0, 10));
		float lean = disc.transform.up.x;
		Engine.Step();
		Assert.Equal(System.Math.Sign(lean), System.Math.Sign(disc.GetComponent<Rigidbody>().velocity.x));
	}

	[Fact]
	public void PressingAndReleasingSpaceThrowsTheActiveDiscWithTheInitValues()
	{
		NewRound("Ann");
		DiscMechanics disc = Course.ActiveDisc();
		Rigidbody body = disc.GetComponent<Rigidbody>();
		// Holding Space alone leaves the disc still. The throw comes on the step where the key is
		// let go.
		Engine.keysHeld.Add(KeyCode.Space);
		Engine.Step();
		Assert.Equal(Vector3.zero, body.velocity);

		Engine.keysHeld.Remove(KeyCode.Space);
		Engine.Step();
		Assert.InRange(body.velocity.z, 14.9f, 15);
		Assert.True(disc.transform.forward.y > 0);
	}
}
