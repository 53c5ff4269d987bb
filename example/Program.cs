// The start: plays a round of the game on the stand-ins of stubs/, with Unity's part done by Course.
using System;
using System.IO;
using System.Linq;
using UnityEngine;
using UnityEngine.UI;

public static class Program
{
	public static void Main(string[] args)
	{
		if (args.Length < 1 || args.Length > GameManager.MAX_PLAYERS)
		{
			Console.WriteLine("Usage: dotnet run --project example -- NAME [NAME ...] (one to four players)");
			return;
		}

		Application.persistentDataPath = Directory.CreateDirectory(Path.Combine(
			Environment.GetFolderPath(Environment.SpecialFolder.LocalApplicationData, Environment.SpecialFolderOption.Create), "DiscGolf")).FullName;
		Course.Start(args);

		while (!Engine.quit)
		{
			GameObject endgame = GameObject.Find("EndgameMenu");
			if (endgame != null)
			{
				Console.WriteLine(endgame.transform.GetChild(0).GetComponent<Text>().text);
				Transform table = endgame.transform.GetChild(endgame.transform.childCount - 1);
				for (int row = 0; row < table.childCount; row++)
					if (table.GetChild(row).gameObject.activeSelf)
						Console.WriteLine(string.Join(" | ", Enumerable.Range(0, table.GetChild(row).childCount)
							.Select(cell => table.GetChild(row).GetChild(cell).GetComponent<Text>().text.PadRight(4))));
				Console.WriteLine("Leaderboard saved to " + Path.Combine(Application.persistentDataPath, LeaderboardData.FILE_NAME));
				endgame.GetComponent<EndgameMenu>().QuitGame();
				continue;
			}

			int hole = CourseManager.manager.GetCurrentHole();
			DiscMechanics disc = Course.ActiveDisc();
			string name = GameManager.manager.GetPlayerName(disc.GetComponent<CourseMechanics>().player);
			Vector3 toBasket = ToBasket(disc);
			float distance = toBasket.magnitude;
			Course.Throw(Aim(toBasket, disc.GetComponent<CourseMechanics>().player));
			string rest = disc.GetComponent<CourseMechanics>().CompletedHole() ? "holed out"
				: $"rests {ToBasket(disc).magnitude:0.0} m from the basket";
			Console.WriteLine($"Hole {hole}, {name}, throw {disc.GetThrowCount()} from {distance:0.0} m: {rest}");
		}
	}

	/// <summary>
	/// A throw at the basket, harder the farther it is; within 6 m, a putt lofted into the chains.
	/// Each player's arm differs.
	/// </summary>
	private static Vector3 Aim(Vector3 toBasket, int player)
	{
		float distance = toBasket.magnitude;
		float speed = distance > 6 ? distance / 4 + 3 : distance / 2 + 3;
		return toBasket.normalized * (speed * (0.9f + 0.07f * player)) + Vector3.up * (distance > 6 ? 0.5f : 1);
	}

	/// <summary>From the disc to the basket, along the ground.</summary>
	private static Vector3 ToBasket(DiscMechanics disc)
	{
		Vector3 toBasket = GameObject.Find("Cage").transform.position - disc.transform.position;
		toBasket.y = 0;
		return toBasket;
	}
}
