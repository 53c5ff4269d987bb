/*
 * Pause menu toggled by a SteamVR trigger press on one hand. Opening shows the menu panel and
 * laser pointer 1.5 m ahead of the camera's level gaze and hides the scene's other root objects;
 * closing reverses that. Its buttons quit, return to the main menu after clearing the course
 * manager, or replay the current hole.
 */
using UnityEngine;
using UnityEngine.SceneManagement;

using Valve.VR;
using Valve.VR.InteractionSystem;

public class CourseMenu : MonoBehaviour
{

    public GameObject laserPointer;
    public SteamVR_Action_Boolean triggerAction;
    public GameObject hand;
    private Hand hand_s;
    private bool open;

    void OnEnable()
    {
        print("Enabled");
        open = false;
        hand_s = hand.GetComponent<Hand>();
        // The listener is bound to this hand's type, and OnDisable removes it with the same
        // arguments.
        triggerAction.AddOnChangeListener(OnActionChange, hand_s.handType);
    }

    void OnDisable()
    {
        print("Disabled");
        // Remove all the listeners when this object is disabled to cleanup
        triggerAction.RemoveOnChangeListener(OnActionChange, hand_s.handType);
    }

    void OnActionChange(SteamVR_Action_In actionIn)
    {
        // The change event also fires on release, but only the press toggles the menu.
        if (triggerAction.GetStateDown(hand_s.handType))
        {
            if (open)
                CloseMenu();
            else
                OpenMenu();
        }
    }

    private void OpenMenu()
    {
        print("Menu Opened");
        open = true;
        transform.GetChild(0).gameObject.SetActive(true);
        laserPointer.SetActive(true);

        MoveMenuToPlayer();
        SetSiblingsActive(false);
    }

	private void CloseMenu()
	{
        print("Menu Closed");
        open = false;
        laserPointer.SetActive(false);
		transform.GetChild(0).gameObject.SetActive(false);

        SetSiblingsActive(true);
    }

    public void QuitGame()
    {
        Application.Quit();
    }

    public void MainMenu()
    {
		CourseManager.manager.Clear();
		SceneManager.LoadScene("Main Menu");
    }

    public void Replay()
    {
        // RestartHole steps the hole count back, so the reloaded scene's CourseManager copy calls
        // NewHole and lands on the same hole.
        CourseManager.manager.RestartHole();
        SceneManager.LoadScene(SceneManager.GetActiveScene().name);
    }

    public void Resume()
    {
        CloseMenu();
    }

    void SetSiblingsActive(bool active)
    {
        Transform parent = transform.parent;
        int siblings = parent.childCount;

        // Disable all siblings except EventSystem, XR rig, and submenu
        for (int i = 3; i < siblings; i++)
        {
            GameObject obj = parent.GetChild(i).gameObject;
            obj.SetActive(active);
        }
    }

    void MoveMenuToPlayer()
    {
        Transform vrCamera = GameObject.Find("VRCamera").transform;

		Vector3 playerForward = vrCamera.forward;
		playerForward.y = 0;// Ignore y direction so that when player looks upward, the menu does not pop up in front
		playerForward.Normalize();

		transform.position = vrCamera.position + (playerForward * 1.5f);
		transform.forward = playerForward;
    }
}
