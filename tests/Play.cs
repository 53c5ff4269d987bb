using System.IO;
using System.Linq;
using System.Text.RegularExpressions;
using UnityEngine;
using Valve.VR;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

/// <summary>Each test starts a new round on the example's scenes, with its own save folder.</summary>
public abstract class Play
{
	protected static void NewRound(params string[] names)
	{
		Engine.Reset();
		Course.Trigger.SetState(SteamVR_Input_Sources.RightHand, false);
		GameManager.manager = null;
		CourseManager.manager = null;
		Application.persistentDataPath = Directory.CreateTempSubdirectory().FullName;
		Course.Start(names);
	}

	/// <summary>Lets the disc go inside the chains.</summary>
	protected static DiscMechanics HoleOut() => Course.Throw(new Vector3(0.1f, 0, 0), GameObject.Find("Chains").transform.position);

	protected static DiscMechanics Land() => Course.Throw(new Vector3(0, 0, 5));

	/// <summary>The first player holes out at once; the second lands, then holes out.</summary>
	protected static void PlayHole(int landings = 1)
	{
		HoleOut();
		for (int i = 0; i < landings; i++)
			Land();
		HoleOut();
	}

	protected static string[] SavedNames() =>
		Regex.Matches(File.ReadAllText(Path.Combine(Application.persistentDataPath, LeaderboardData.FILE_NAME)), "<name>(.*?)</name>")
			.Select(m => m.Groups[1].Value).ToArray();

	protected static void Near(Vector3 expected, Vector3 actual) =>
		Assert.True((expected - actual).magnitude < 1e-3f, $"({expected.x}, {expected.y}, {expected.z}) != ({actual.x}, {actual.y}, {actual.z})");
}
