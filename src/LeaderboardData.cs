using System;
using System.Collections.Generic;
using System.IO;
using System.Runtime.Serialization;
using UnityEngine;

/// <summary>
/// The saved leaderboard: every player of every finished round, best (lowest) score first. Stored
/// with DataContractSerializer, which keeps the [Serializable] Player with its private fields.
/// </summary>
[Serializable]
public class LeaderboardData
{
	public const string FILE_NAME = "leaderboard.xml";

	private List<Player> leaders = new List<Player>();

	/// <summary>
	/// Gives an empty leaderboard when none is saved.
	/// </summary>
	public static LeaderboardData Load()
	{
		string path = Path.Combine(Application.persistentDataPath, FILE_NAME);
		if (!File.Exists(path))
			return new LeaderboardData();

		using (FileStream stream = File.OpenRead(path))
			return (LeaderboardData)new DataContractSerializer(typeof(LeaderboardData)).ReadObject(stream);
	}

	public static void Save(LeaderboardData leaderboard)
	{
		using (FileStream stream = File.Create(Path.Combine(Application.persistentDataPath, FILE_NAME)))
			new DataContractSerializer(typeof(LeaderboardData)).WriteObject(stream, leaderboard);
	}

	/// <summary>
	/// Goes after every leader with the same or a better score.
	/// </summary>
	public void AddLeader(Player player)
	{
		int index = leaders.FindIndex(leader => leader.GetScore() > player.GetScore());
		leaders.Insert(index < 0 ? leaders.Count : index, player);
	}
}
