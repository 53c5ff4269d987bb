/*
 * Opens the course menu with the right-hand trigger, then checks where the menu appears, what it
 * hides and what each of its buttons does to the round and the scene.
 */
using UnityEngine;
using UnityEngine.SceneManagement;
using Valve.VR;
using Xunit;

public class MenuTests : Play
{
	/// <summary>
	/// Takes the first CourseMenu found.
	/// </summary>
	private static CourseMenu Menu() => Object.FindObjectsOfType<CourseMenu>()[0];

	private static void Trigger(bool pressed) => Course.Trigger.SetState(SteamVR_Input_Sources.RightHand, pressed);

	[Fact]
	public void ATriggerPressOpensOrClosesTheMenuInFrontOfTheCameraAndHidesTheSceneBehindTheFirstThree()
	{
		NewRound("Ann");
		CourseMenu menu = Menu();
		Trigger(true);
		Assert.True(menu.transform.GetChild(0).gameObject.activeSelf);
		Assert.True(menu.laserPointer.activeSelf);
		Near(GameObject.Find("VRCamera").transform.position + new Vector3(0, 0, 1.5f), menu.transform.position);
		Assert.Null(GameObject.Find("Discs"));
		Assert.NotNull(GameObject.Find("Player"));

		// Letting go of the trigger leaves the menu as it is. Only a press toggles it.
		Trigger(false);
		Assert.True(menu.transform.GetChild(0).gameObject.activeSelf);
		Trigger(true);
		Assert.False(menu.transform.GetChild(0).gameObject.activeSelf);
		Assert.False(menu.laserPointer.activeSelf);
		Assert.NotNull(GameObject.Find("Discs"));
	}

	[Fact]
	public void ResumeClosesTheMenuQuitQuitsAndMainMenuEndsTheRound()
	{
		NewRound("Ann");
		Trigger(true);
		Menu().Resume();
		Assert.NotNull(GameObject.Find("Discs"));

		Menu().QuitGame();
		Assert.True(Engine.quit);

		Menu().MainMenu();
		// The Main Menu scene is active only after a step.
		Engine.Step();
		Assert.Equal("Main Menu", SceneManager.GetActiveScene().name);
		Assert.Null(CourseManager.manager);
	}

	[Fact]
	public void ReplayRestartsTheHoleAndItsThrowsCountOnce()
	{
		NewRound("Ann", "Bob");
		HoleOut();
		Menu().Replay();
		Engine.Step();
		Assert.Equal("Hole1", SceneManager.GetActiveScene().name);
		Assert.Equal(1, CourseManager.manager.GetCurrentHole());
		Assert.Equal(0, CourseManager.manager.GetScore(1));

		PlayHole();
		Assert.Equal("Hole2", SceneManager.GetActiveScene().name);
		// After Replay, Ann's single throw on hole 1 counts once: 1 throw, and 1 - 4 = -3 against
		// par 4.
		Assert.Equal(1, CourseManager.manager.GetThrowCount(1, 1));
		Assert.Equal(1 - 4, CourseManager.manager.GetScore(1));
	}
}
