/*
 * Persistent holder for the player count and names chosen before a round. The first instance
 * survives scene loads, and later copies destroy themselves.
 */
using UnityEngine;

public class GameManager : MonoBehaviour
{
	public static GameManager manager;
	public const int MAX_PLAYERS = 4;

	private int numPlayers = 1;
	private string[] playerNames = new string[1];

	public void Awake() 
	{		
		if (manager == null)
		{
			DontDestroyOnLoad(gameObject);
			manager = this;
		}
		else if (manager != this)
		{
			Destroy(gameObject);
		}
	}

	public void SetNumPlayers(int players)
	{
		numPlayers = players;
		// Resizing discards any earlier names.
		playerNames = new string[numPlayers];
	}

	public void SetPlayerName(int playerNum, string name)
	{		
		// Player numbers are 1-based. Out-of-range numbers are ignored here and get an empty
		// string from GetPlayerName.
		if (playerNum < 1 || playerNum > numPlayers)
		{
			return;
		}

		playerNames[playerNum - 1] = name;
	}

	public int GetNumPlayers()
	{
		return numPlayers;
	}

	public string GetPlayerName(int playerNum)
	{
		if (playerNum < 1 || playerNum > numPlayers)
		{
			return string.Empty;
		}
		
		return playerNames[playerNum - 1];
	}

}
