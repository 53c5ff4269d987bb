/*
 * Shown when the last hole finishes. On enabling, it fills the scoreboard and places itself 3 m
 * ahead of and 1.5 m above the player along the level gaze. It then moves the scoreboard panel
 * into itself, shifts the buttons to fit the player count, announces the lowest scorer and adds
 * every player to the saved leaderboard. Its buttons clear the course manager before loading a
 * scene, so the next hole scene starts a fresh round.
 */
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.SceneManagement;

using Valve.VR;
using Valve.VR.InteractionSystem;

public class EndgameMenu : MonoBehaviour {

    public GameObject laserPointer;
    public GameObject scoreboard;

    void OnEnable()
    {
        laserPointer.SetActive(true);
        // Populate must run before MoveScoreboard, which takes the scoreboard's panel away from
        // it.
        scoreboard.GetComponent<ScoreboardManager>().Populate();
        MoveMenu();
        MoveScoreboard();
        AdjustButtonsPosition();

        string winner = CourseManager.manager.GetWinningPlayer();
        Text text = transform.GetChild(0).GetComponent<Text>();
        text.text = winner + " Wins!";

        var leaderboard = LeaderboardData.Load();

		for (int i = 0; i < GameManager.manager.GetNumPlayers(); i++)
		{
            var player = CourseManager.manager.GetPlayer(i);
            leaderboard.AddLeader(player);
		}

        LeaderboardData.Save(leaderboard);
    }

    public void PlayAgain()
    {
        CourseManager.manager.Clear();
        SceneManager.LoadScene("Hole1");
    }

    public void ReturnToMenu()
    {
        CourseManager.manager.Clear();
        SceneManager.LoadScene("Main Menu");
    }

    public void QuitGame()
    {
        Application.Quit();
    }

    private Vector3 CalculateForward()
    {
        Transform vrCamera = GameObject.Find("VRCamera").transform;
        Vector3 playerForward = vrCamera.forward;
        playerForward.y = 0; // Ignore y direction so that when player looks upward, the menu does not pop up in front
        playerForward.Normalize();
        return playerForward;
    }

    void MoveMenu()
    {
        Vector3 playerForward = CalculateForward();

        GameObject player = GameObject.Find("Player");
        transform.forward = playerForward;
        Vector3 newPosition = player.transform.position;
        newPosition += playerForward * 3;
        newPosition.y += 1.5f;
        transform.position = newPosition;
    }

    void MoveScoreboard()
    {
        GameObject scoreboardUI = scoreboard.transform.GetChild(1).gameObject; // look in editor for better understanding

        // teleports scoreboard to be a child of Endgame
        scoreboardUI.transform.SetParent(transform);
        scoreboardUI.transform.SetAsLastSibling();
        // The scoreboard panel takes the anchored position and rotation of this menu's child at
        // index 1.
        scoreboardUI.GetComponent<RectTransform>().anchoredPosition3D = transform.GetChild(1).GetComponent<RectTransform>().anchoredPosition3D;
        scoreboardUI.transform.rotation = transform.GetChild(1).rotation;
    }

    void AdjustButtonsPosition()
    {
        GameObject buttons = transform.GetChild(2).gameObject; // look in editor for better understanding

        // adjust height according to number of unused rows in scoreboard
        int unusedRows = GameManager.MAX_PLAYERS - GameObject.Find("GameManager").GetComponent<GameManager>().GetNumPlayers();
        // Fewer players leave empty rows, so the buttons move up 100 per row. With 4 allowed and 2
        // playing, 2 unused rows raise them by 200.
        int heightOffset = unusedRows * 100; // each row is 100 in height

        Vector3 buttonPosition = buttons.GetComponent<RectTransform>().anchoredPosition3D;
        buttonPosition.y += heightOffset;

        buttons.GetComponent<RectTransform>().anchoredPosition3D = buttonPosition;
    }
}
