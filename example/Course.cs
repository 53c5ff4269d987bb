using System;
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.UI;
using Valve.VR;
using Valve.VR.InteractionSystem;

/// <summary>
/// Unity's part: builds the scenes that the scene files would hold, and plays a turn as a player
/// would, through the hand.
/// </summary>
public static class Course
{
	/// <summary>The controller's trigger, shared by every scene like SteamVR's action.</summary>
	public static readonly SteamVR_Action_Boolean Trigger = new SteamVR_Action_Boolean();

	/// <summary>Each hole's tee and basket on flat ground.</summary>
	private static readonly Vector3[] Tees = { new Vector3(0, 1, 0), new Vector3(5, 1, 0), new Vector3(0, 1, 10), new Vector3(-5, 1, 0) };
	private static readonly Vector3[] Baskets = { new Vector3(0, 0, 30), new Vector3(-15, 0, 60), new Vector3(20, 0, 85), new Vector3(-5, 0, 20) };

	/// <summary>Registers the scenes, loads the main menu and sets the players, then loads Hole1.</summary>
	public static void Start(params string[] names)
	{
		Engine.scenes["Main Menu"] = () => new GameObject("GameManager", typeof(GameManager));
		for (int hole = 1; hole <= CourseManager.HOLE_COUNT; hole++)
		{
			int index = hole - 1;
			Engine.scenes["Hole" + hole] = () => BuildHole(Tees[index], Baskets[index]);
		}

		Load("Main Menu");
		GameManager.manager.SetNumPlayers(names.Length);
		for (int i = 0; i < names.Length; i++)
			GameManager.manager.SetPlayerName(i + 1, names[i]);
		Load("Hole1");
	}

	public static void Load(string scene)
	{
		UnityEngine.SceneManagement.SceneManager.LoadScene(scene);
		Engine.Step();
	}

	/// <summary>
	/// Throws the active disc: grabs it, carries it to from (where given) and lets it go with the
	/// velocity that the device reports; then frames step until the disc's contact, which passes
	/// the turn.
	/// </summary>
	public static DiscMechanics Throw(Vector3 velocity, Vector3? from = null)
	{
		DiscMechanics disc = ActiveDisc();
		Hand hand = Grab();
		hand.transform.position = from ?? hand.transform.position;
		Release(hand, velocity);
		for (int i = 0; i < 3000 && disc.GetComponent<TrailRenderer>().enabled; i++)
			Engine.Step();
		return disc;
	}

	/// <summary>The hand hovers the active disc for a frame, then grabs it.</summary>
	public static Hand Grab()
	{
		Hand hand = GameObject.Find("Hand").GetComponent<Hand>();
		hand.transform.position = ActiveDisc().transform.position;
		Engine.Step();
		hand.grab = GrabTypes.Grip;
		Engine.Step();
		return hand;
	}

	public static void Release(Hand hand, Vector3 velocity)
	{
		hand.velocity = velocity;
		hand.grab = GrabTypes.None;
		Engine.Step();
	}

	public static DiscMechanics ActiveDisc()
	{
		Transform discs = GameObject.Find("Discs").transform;
		for (int i = 0; ; i++)
			if (discs.GetChild(i).gameObject.activeSelf)
				return discs.GetChild(i).GetComponent<DiscMechanics>();
	}

	/// <summary>The first three children of the scene stay when the pause menu opens.</summary>
	private static void BuildHole(Vector3 tee, Vector3 basket)
	{
		Transform scene = new GameObject("Scene").transform;
		Child(scene, "EventSystem");
		GameObject rig = Child(scene, "Player", typeof(Valve.VR.InteractionSystem.Player));
		rig.transform.position = new Vector3(tee.x, 0, tee.z - 0.5f);
		Child(rig.transform, "VRCamera").transform.position = rig.transform.position + Vector3.up * 1.7f;
		GameObject hand = Child(rig.transform, "Hand", typeof(Hand));
		GameObject menuLaser = Child(hand.transform, "LaserPointer");
		GameObject endLaser = Child(hand.transform, "EndgameLaserPointer");
		menuLaser.SetActive(false);
		endLaser.SetActive(false);

		CourseMenu courseMenu = Child(scene, "CourseMenu", typeof(CourseMenu)).GetComponent<CourseMenu>();
		Child(courseMenu.transform, "Panel").SetActive(false);
		courseMenu.laserPointer = menuLaser;
		courseMenu.hand = hand;
		courseMenu.triggerAction = Trigger;

		GameObject terrain = Child(scene, "Terrain", typeof(Terrain), typeof(TerrainCollider));
		terrain.tag = "Terrain";
		GameObject spawn = Child(scene, "Tee");
		spawn.transform.position = tee;
		GameObject cage = Child(scene, "Cage");
		cage.transform.position = basket;
		GameObject chains = Child(cage.transform, "Chains", typeof(SphereCollider), typeof(AudioSource));
		chains.tag = "Chains";
		chains.transform.position = basket + Vector3.up * 1.3f;
		chains.GetComponent<SphereCollider>().radius = 0.3f;
		chains.GetComponent<AudioSource>().clip = new AudioClip { name = "chains" };

		GameObject discs = Child(scene, "Discs");
		for (int player = 1; player <= GameManager.MAX_PLAYERS; player++)
		{
			GameObject disc = Child(discs.transform, "Disc" + player, typeof(Rigidbody), typeof(Interactable),
				typeof(VelocityEstimator), typeof(TrailRenderer), typeof(DiscMechanics), typeof(FlightMechanics), typeof(CourseMechanics));
			disc.SetActive(false);
			disc.GetComponent<Rigidbody>().mass = 0.175f;
			disc.GetComponent<TrailRenderer>().enabled = false;
			disc.GetComponent<DiscMechanics>().onPickUp = new UnityEvent();
			disc.GetComponent<DiscMechanics>().onDetachFromHand = new UnityEvent();
			FlightMechanics flight = disc.GetComponent<FlightMechanics>();
			flight.initVelocity = 15;
			flight.initPitch = -5;
			flight.initYawVelocity = -20;
			disc.GetComponent<CourseMechanics>().spawn = spawn;
			disc.GetComponent<CourseMechanics>().player = player;
		}

		GameObject indicator = Child(scene, "Indicator");
		for (int i = 0; i < 3; i++)
			Child(Child(indicator.transform, "Part" + i).transform, "Text", typeof(Text));

		GameObject scoreboard = new GameObject("Scoreboard", typeof(ScoreboardManager));
		Child(scoreboard.transform, "Title", typeof(Text)).GetComponent<Text>().text = "Scoreboard";
		GameObject table = Child(scoreboard.transform, "Table", typeof(RectTransform));
		for (int row = 0; row <= GameManager.MAX_PLAYERS; row++)
		{
			GameObject cells = Child(table.transform, "Row" + row);
			for (int column = 0; column <= CourseManager.HOLE_COUNT + 1; column++)
				Child(cells.transform, "Cell" + column, typeof(Text)).GetComponent<Text>().text = "";
		}
		table.transform.GetChild(0).GetChild(0).GetComponent<Text>().text = "Par";

		// Not under the scene's parent, so that closing the pause menu leaves it hidden.
		GameObject endgame = new GameObject("EndgameMenu", typeof(RectTransform));
		endgame.SetActive(false);
		Child(endgame.transform, "Winner", typeof(Text));
		Child(endgame.transform, "Placeholder", typeof(RectTransform)).GetComponent<RectTransform>().anchoredPosition3D = new Vector3(0, 50, 0);
		Child(endgame.transform, "Buttons", typeof(RectTransform)).GetComponent<RectTransform>().anchoredPosition3D = new Vector3(0, -450, 0);
		EndgameMenu endgameMenu = endgame.AddComponent<EndgameMenu>();
		endgameMenu.laserPointer = endLaser;
		endgameMenu.scoreboard = scoreboard;

		CourseManager course = Child(scene, "CourseManager", typeof(CourseManager)).GetComponent<CourseManager>();
		course.discs = discs;
		course.endgameMenu = endgame;
		course.indicator = indicator;
	}

	private static GameObject Child(Transform parent, string name, params Type[] components)
	{
		var child = new GameObject(name, components);
		child.transform.SetParent(parent);
		return child;
	}
}
