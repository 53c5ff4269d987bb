/*
 * Plays rounds of two or three players and checks the surviving managers, whose turn it is, where
 * the rig and indicator stand, how throws become scores less par, and what the endgame menu shows
 * and saves. In PlayHole the first player holes out at once and the second lands before holing
 * out, so a hole costs them 1 throw and 1 plus the landings.
 */
using System.Linq;
using UnityEngine;
using UnityEngine.SceneManagement;
using UnityEngine.UI;
using Xunit;

public class RoundTests : Play
{
	[Fact]
	public void PlayersAreOneBasedAndOneManagerSurvivesSceneLoads()
	{
		NewRound("Ann", "Bob");
		GameManager players = GameManager.manager;
		// Slots 0 and 3 lie outside the two players, so these names are not kept and Ann and Bob
		// stay in slots 1 and 2.
		players.SetPlayerName(0, "Zed");
		players.SetPlayerName(3, "Cy");
		Assert.Equal(new[] { "", "Ann", "Bob", "" }, new[] { 0, 1, 2, 3 }.Select(players.GetPlayerName));

		// After Main Menu loads, exactly one GameManager exists, and it is the same object.
		Course.Load("Main Menu");
		Assert.Same(players, Assert.Single(Object.FindObjectsOfType<GameManager>()));
	}

	[Fact]
	public void HoleOneStartsWithTheFirstDiscOutAndTheIndicatorUnderIt()
	{
		NewRound("Ann", "Bob");
		DiscMechanics disc = Course.ActiveDisc();
		Assert.Equal(1, disc.GetComponent<CourseMechanics>().player);
		Assert.Equal(new Vector3(0, 1, 0), disc.transform.position);

		Transform indicator = GameObject.Find("Indicator").transform;
		Near(new Vector3(0, 0.3f, 0), indicator.position);
		Assert.Equal("30m", indicator.GetChild(1).GetChild(0).GetComponent<Text>().text);
		Assert.Equal("Throw 1", indicator.GetChild(2).GetChild(0).GetComponent<Text>().text);
	}

	[Fact]
	public void AfterEachThrowTheNextPlayerThrowsWithTheRigBehindTheDisc()
	{
		NewRound("Ann", "Bob");
		Land();
		// Ann has thrown, so Bob's disc is active. After Bob throws, the turn returns to Ann.
		Assert.Equal(2, Course.ActiveDisc().GetComponent<CourseMechanics>().player);
		Land();

		DiscMechanics disc = Course.ActiveDisc();
		Assert.Equal(1, disc.GetComponent<CourseMechanics>().player);
		// The rig stands 0.5 m past the disc on the side away from the cage, measured flat, with y
		// set to 0.
		Vector3 away = disc.transform.position - GameObject.Find("Cage").transform.position;
		away.y = 0;
		Vector3 expected = disc.transform.position + away.normalized * 0.5f;
		expected.y = 0;
		Near(expected, GameObject.Find("Player").transform.position);
		Assert.Equal("Throw 2", GameObject.Find("Indicator").transform.GetChild(2).GetChild(0).GetComponent<Text>().text);
	}

	[Fact]
	public void TheTurnSkipsPlayersWhoHoledOut()
	{
		NewRound("Ann", "Bob", "Cy");
		HoleOut();
		// Ann has holed out, so after Bob and Cy land the turn skips her and goes back to Bob.
		Land();
		Land();
		Assert.Equal(2, Course.ActiveDisc().GetComponent<CourseMechanics>().player);
	}

	[Fact]
	public void EachHoleLoadsTheNextWithTheSameManagerUntilTheEndgameMenu()
	{
		NewRound("Ann", "Bob");
		CourseManager manager = CourseManager.manager;
		for (int hole = 1; hole <= CourseManager.HOLE_COUNT; hole++)
		{
			Assert.Equal("Hole" + hole, SceneManager.GetActiveScene().name);
			Assert.Null(GameObject.Find("EndgameMenu"));
			PlayHole();
		}

		Assert.Same(manager, CourseManager.manager);
		Assert.NotNull(GameObject.Find("EndgameMenu"));
	}

	[Fact]
	public void HolingOutRecordsTheThrowsAndAddsThemLessPar()
	{
		NewRound("Ann", "Bob");
		Land();
		Land();
		HoleOut();
		// Ann's landing and hole-out make 2 throws, and 2 - 4 = -2. Bob has not finished, so his
		// score is still 0.
		Assert.Equal(2, CourseManager.manager.GetThrowCount(1, 1));
		Assert.Equal(2 - 4, CourseManager.manager.GetScore(1));
		Assert.Equal(0, CourseManager.manager.GetScore(2));
	}

	[Fact]
	public void TheLowestScoreWinsAndATieGoesToTheEarlierPlayer()
	{
		NewRound("Ann", "Bob", "Cy");
		// Bob and Cy tie at 3, below Ann's 5, and Bob, the earlier player, wins.
		CourseManager.manager.UpdateThrows(1, 5);
		CourseManager.manager.UpdateThrows(2, 3);
		CourseManager.manager.UpdateThrows(3, 3);
		Assert.Equal("Bob", CourseManager.manager.GetWinningPlayer());
	}

	[Fact]
	public void TheEndgameMenuShowsTheWinnerAndTheScoreboardAndSavesTheRound()
	{
		NewRound("Ann", "Bob");
		for (int hole = 1; hole <= CourseManager.HOLE_COUNT; hole++)
			PlayHole(hole == 3 ? 2 : 1);

		Transform menu = GameObject.Find("EndgameMenu").transform;
		Assert.Equal("Ann Wins!", menu.GetChild(0).GetComponent<Text>().text);
		Transform table = menu.GetChild(menu.childCount - 1);
		Assert.Equal(new[] { "Par 4 6 7 3 ", "Ann 1 1 1 1 -16", "Bob 2 2 3 2 -11" }, Enumerable.Range(0, table.childCount)
			.Select(table.GetChild).Where(row => row.gameObject.activeSelf)
			.Select(row => string.Join(" ", Enumerable.Range(0, row.childCount).Select(i => row.GetChild(i).GetComponent<Text>().text))));
		// The menu's third child sits at -450 plus 100 for each of the two players.
		Assert.Equal(-450 + 2 * 100, menu.GetChild(2).GetComponent<RectTransform>().anchoredPosition3D.y);
		Near(GameObject.Find("Player").transform.position + new Vector3(0, 1.5f, 3), menu.position);
		Assert.Equal(new[] { "Ann", "Bob" }, SavedNames());

		menu.GetComponent<EndgameMenu>().PlayAgain();
		Engine.Step();
		Assert.Equal("Hole1", SceneManager.GetActiveScene().name);
		Assert.Equal(1, CourseManager.manager.GetCurrentHole());
		Assert.Equal(0, CourseManager.manager.GetScore(1));
	}

	[Fact]
	public void TheLeaderboardLoadsEmptyWhenNoneIsSavedAndKeepsTheBestScoreFirst()
	{
		// NewRound is not called here, so the test points the save folder at a fresh empty one,
		// which Load reads as an empty leaderboard.
		Application.persistentDataPath = System.IO.Directory.CreateTempSubdirectory().FullName;
		LeaderboardData leaderboard = LeaderboardData.Load();
		foreach ((string name, int score) in new[] { ("Ann", 3), ("Bob", -2), ("Cy", 3) })
		{
			var player = new Player(name);
			player.SetScore(score);
			leaderboard.AddLeader(player);
		}
		LeaderboardData.Save(leaderboard);

		leaderboard = LeaderboardData.Load();
		leaderboard.AddLeader(new Player("Di"));
		LeaderboardData.Save(leaderboard);
		// Bob's -2 leads. Di, added with no score set, falls between Bob and Ann, and Ann and Cy,
		// tied at 3, keep the order they were added in.
		Assert.Equal(new[] { "Bob", "Di", "Ann", "Cy" }, SavedNames());
	}
}
