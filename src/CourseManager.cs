/*
 * Keeps one round's state alive across hole scenes. A single persistent instance holds each
 * player's throws and score against fixed pars. Each hole scene brings its own copy, which hands
 * its disc, menu and indicator references to the surviving instance and is then destroyed. Discs
 * report landings and finished holes through NextPlayer and UpdateThrows. NextPlayer either picks
 * the next unfinished disc, moves the player object beside it and updates the indicator, or, once
 * every disc is done, loads the next hole scene or shows the end menu. Menus call RestartHole or
 * Clear before loading a scene, so the next copy's Awake resumes or resets the round.
 */
using UnityEngine;
using UnityEngine.SceneManagement;
using UnityEngine.UI;

public class CourseManager : MonoBehaviour
{

	public static CourseManager manager;
	/// <summary>
	/// Must equal holePars' length. Player sizes its throws array from it, and NextPlayer shows the
	/// end menu once currentHole reaches it.
	/// </summary>
	public const int HOLE_COUNT = 4;

	private Player[] players;
	private int[] holePars = { 4, 6, 7, 3 };

    public GameObject discs;
    public GameObject endgameMenu;
    public GameObject indicator;

    /// <summary>
    /// One-based hole number that starts at zero; NewHole raises it to 1 on the first scene, so
    /// arrays are indexed with currentHole - 1.
    /// </summary>
    private int currentHole;



	private void Awake() 
	{
        // DontDestroyOnLoad keeps only root objects, so the manager is detached from any scene
        // parent first.
        transform.SetParent(null);

		if (manager == null)
		{
			DontDestroyOnLoad(gameObject);
			manager = this;

			Init();
		}
		else if (manager != this)
		{
            // A later hole scene's copy carries that scene's objects. The persistent manager
            // adopts them and starts the hole, and then the copy removes itself.
            manager.discs = discs;
            manager.endgameMenu = endgameMenu;
            manager.indicator = indicator;

            manager.NewHole();
			Destroy(gameObject);
		}
	}

	/// <summary>
	/// Clearing the static lets the next scene's copy become manager and run Init, which resets
	/// scores for a new round. The old manager is destroyed, since no scene load removes it.
	/// </summary>
	public void Clear() {
		manager = null;
		Destroy(gameObject);
	}

    public void NewHole()
    {
        currentHole++;

        // The disc at child index 0, player 1, throws first on every hole.
        GameObject nextDisc = discs.transform.GetChild(0).gameObject;
        nextDisc.SetActive(true);

        SetIndicator(nextDisc);
    }

    public void NextPlayer(int player)
    {
        // Child index player - 1 holds that player's disc, a layout that CourseMechanics restores
        // on every collision.
        discs.transform.GetChild(player - 1).gameObject.SetActive(false);

        GameObject nextDisc = GetNextDisc(player);

        if (nextDisc == null)
        {
            if (currentHole == HOLE_COUNT)
            {
                endgameMenu.SetActive(true);
            }
            else
            {
                SceneManager.LoadScene("Hole" + (currentHole + 1));
            }
        }
        else
		{
            nextDisc.SetActive(true);

            GameObject playerObj = GameObject.Find("Player");
            playerObj.transform.position = GetNewPlayerPosition(nextDisc.transform.position);

            SetIndicator(nextDisc);
		}
    }

	/// <summary>
	/// Takes back what the current hole scored and steps the hole count back, so that the reloaded
	/// scene's NewHole starts the same hole again.
	/// </summary>
	public void RestartHole()
	{
		foreach (Player player in players)
		{
			// Undoes UpdateThrows, which added throws minus par. With par 4 and 6 throws it added
			// 2, so this adds 4 - 6 = -2. A player with zero recorded throws had nothing added and
			// gets nothing taken back.
			if (player.GetThrowsOnHole(currentHole) > 0)
				player.AddToScore(holePars[currentHole - 1] - player.GetThrowsOnHole(currentHole));
			player.SetThrows(currentHole, 0);
		}

		currentHole--;
	}

	public void UpdateThrows(int player, int throws)
	{
		int holePar = holePars[currentHole - 1];

		players[player - 1].SetThrows(currentHole, throws);
		// Score is the running total of strokes relative to par; for example, 3 throws on a par-4
		// hole adds -1.
		players[player - 1].AddToScore(throws - holePar);
	}

	private GameObject GetNextDisc(int currPlayer)
    {
        int totalPlayers = GameManager.manager.GetNumPlayers();

        for (int i = 0; i < totalPlayers; i++)
        {
            // Starts with the disc after the current one and wraps around. With 3 players and
            // player 2 calling, indices 2, 0 and then 1 are checked, so the current player is
            // checked last. Returns null once every disc has completed the hole.
            GameObject disc = discs.transform.GetChild((currPlayer + i) % totalPlayers).gameObject;
            if (!disc.GetComponent<CourseMechanics>().CompletedHole())
                return disc;
        }

        return null;
    }

	private Vector3 GetNewPlayerPosition(Vector3 discPosition)
	{
		Vector3 cagePosition = GameObject.Find("Cage").transform.position;
		cagePosition.y = 0;
		discPosition.y = 0;

		// Both points are flattened first so the offset is horizontal. The player stands 0.5 m
		// beyond the disc on the side away from the cage, at the sampled terrain height.
		var dir = (discPosition - cagePosition).normalized;
		dir *= 0.5f;

		Vector3 newPosition = discPosition + dir;
        newPosition.y = Terrain.activeTerrain.SampleHeight(newPosition);

        return newPosition;
	}

    private void SetIndicator(GameObject disc)
    {
        // The indicator sits 0.7 below the disc and faces the cage horizontally. The distance
        // label is truncated to whole meters (12.9 becomes 12m), and the throw label shows the
        // next throw, one more than the throws already made.
        Vector3 indicatorPos = disc.transform.position;
        indicatorPos.y -= .7f;
        indicator.transform.position = indicatorPos;

        Vector3 discToCage = GameObject.Find("Cage").transform.position - indicatorPos;
        discToCage.y = 0;
        indicator.transform.forward = discToCage;

        int metersRemaining = (int)Vector3.Magnitude(discToCage);
        GameObject metersObj = indicator.transform.GetChild(1).GetChild(0).gameObject;
        metersObj.GetComponent<Text>().text = metersRemaining + "m";

        int currThrow = disc.GetComponent<DiscMechanics>().GetThrowCount();
        GameObject throwObj = indicator.transform.GetChild(2).GetChild(0).gameObject;
        throwObj.GetComponent<Text>().text = "Throw " + (currThrow + 1);
    }

	public int GetThrowCount(int hole, int player)
	{
		return players[player - 1].GetThrowsOnHole(hole);
	}

	public int GetScore(int player)
	{
		return players[player - 1].GetScore();
	}

	public int GetPar(int hole)
	{
		return holePars[hole - 1];
	}

	public Player GetPlayer(int index)
	{
		return players[index];
	}

	public string GetWinningPlayer()
	{
		int minIndex = 0;

		for (int i = 1; i < players.Length; i++)
		{
			// Strict less-than keeps the earlier player on a tie. The lowest score wins because
			// scores are relative to par.
			if (players[i].GetScore() < players[minIndex].GetScore())
				minIndex = i;
		}

		return GameManager.manager.GetPlayerName(minIndex + 1);
	}

    public int GetCurrentHole()
    {
        return currentHole;
    }

	private void Init()
	{
		// Relies on GameManager.manager already holding the player count and the names set before
		// the first hole.
		int numPlayers = GameManager.manager.GetNumPlayers();
		players = new Player[numPlayers];

		for (int i = 0; i < numPlayers; i++)
		{
			string name = GameManager.manager.GetPlayerName(i + 1);
			players[i] = new Player(name);
		}

		NewHole();
	}
}
