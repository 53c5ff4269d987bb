/*
 * Reacts to a thrown disc's collisions. Landing on terrain stops its flight, settles the disc
 * slightly ahead of its landing point and above the ground, and passes the turn on. Hitting the
 * chains marks the hole complete, records the disc's throw count and passes the turn on.
 * CourseManager reads CompletedHole to skip finished discs.
 */
using UnityEngine;

public class CourseMechanics : MonoBehaviour
{

	public GameObject spawn;
	private DiscMechanics discMechanics;
	private FlightMechanics flight;
	private Rigidbody rigidbody;
	protected int throws;
	private bool complete;
	public int player;

	private void Awake() 
	{
		complete = false;
		rigidbody = GetComponent<Rigidbody>();
		flight = GetComponent<FlightMechanics>();
		discMechanics = GetComponent<DiscMechanics>();
		transform.position = spawn.transform.position;
	}

    void OnCollisionEnter(Collision collision)
    {
        // Reparenting at sibling index player - 1 keeps CourseManager's GetChild(player - 1)
        // pointing at this disc after it has been held.
        transform.SetParent(GameObject.Find("Discs").transform);
        transform.SetSiblingIndex(player - 1);

		Collider collided = collision.collider;

		AudioSource source = collided.GetComponent<AudioSource>();

		if (source) 
		{
			source.PlayOneShot(source.clip);
		}
		print ("Disc " + player + " collided with " + collision.collider.name);
			
        if (collided.tag == "Terrain")
        {
            flight.ReleaseDisc(false);

            Vector3 flatVelocity = rigidbody.velocity;
            flatVelocity.y = 0;
            flatVelocity = flatVelocity.normalized * 0.2f;
            Vector3 newPosition = transform.position + flatVelocity;
            // Moves the disc 0.2 m along its horizontal travel direction and 1 m above the
            // terrain. Its motion and rotation are cleared so it rests upright for the next throw.
            newPosition.y = Terrain.activeTerrain.SampleHeight(newPosition) + 1;
            transform.position = newPosition;
            rigidbody.velocity = Vector3.zero;
            rigidbody.angularVelocity = Vector3.zero;
            transform.rotation = Quaternion.Euler(Vector3.zero);

            CourseManager.manager.NextPlayer(player);
        }
        if (collided.tag == "Chains")
        {
            complete = true;

			CourseManager.manager.UpdateThrows(player, discMechanics.GetThrowCount());
            CourseManager.manager.NextPlayer(player);
        }
    }

    public bool CompletedHole() {
        return complete;
    }


}
