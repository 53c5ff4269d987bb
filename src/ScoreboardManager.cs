using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// Sits on the scoreboard. Its child 1 is the table: row 0 holds each hole's par in cells 1 to
/// HOLE_COUNT, and row N holds player N's name, throws on each hole and score. Every cell has a
/// Text.
/// </summary>
public class ScoreboardManager : MonoBehaviour
{

	/// <summary>
	/// Rows of player slots past GetNumPlayers are hidden; EndgameMenu raises its buttons for them.
	/// </summary>
	public void Populate()
	{
		Transform table = transform.GetChild(1);
		int numPlayers = GameManager.manager.GetNumPlayers();

		for (int hole = 1; hole <= CourseManager.HOLE_COUNT; hole++)
			SetCell(table, 0, hole, CourseManager.manager.GetPar(hole).ToString());

		for (int player = 1; player <= GameManager.MAX_PLAYERS; player++)
		{
			table.GetChild(player).gameObject.SetActive(player <= numPlayers);
			if (player > numPlayers)
				continue;

			SetCell(table, player, 0, GameManager.manager.GetPlayerName(player));
			for (int hole = 1; hole <= CourseManager.HOLE_COUNT; hole++)
				SetCell(table, player, hole, CourseManager.manager.GetThrowCount(hole, player).ToString());
			SetCell(table, player, CourseManager.HOLE_COUNT + 1, CourseManager.manager.GetScore(player).ToString());
		}
	}

	private void SetCell(Transform table, int row, int column, string text)
	{
		table.GetChild(row).GetChild(column).GetComponent<Text>().text = text;
	}
}
