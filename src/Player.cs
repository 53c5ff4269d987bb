/*
 * Holds one player's per-hole throw counts and running score relative to par. Hole arguments are
 * 1-based, so hole 1 maps to index 0 of an array sized to the course's hole count.
 */
using System;

[Serializable]
public class Player
{
	private string name;
	private int[] throws;

	private int score;

	public Player(string name)
	{
		this.name = name;
		throws = new int[CourseManager.HOLE_COUNT];
		score = 0;
	}

	public string GetName()
	{
		return name;
	}

	public int[] GetThrows()
	{
		return throws;
	}

	public int GetScore()
	{
		return score;
	}

	public int GetThrowsOnHole(int hole)
	{
		return throws[hole - 1];
	}

	public void SetThrows(int hole, int count)
	{
		throws[hole - 1] = count;
	}

	public void SetScore(int score)
	{
		this.score = score;
	}

	public void SetName(string name)
	{
		this.name = name;
	}

	public void AddToScore(int val)
	{
		score += val;
	}
}
