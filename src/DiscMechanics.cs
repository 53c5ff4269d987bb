/*
 * Lets a VR hand grab and throw a disc, then hands the flight to FlightMechanics. Grabbing stops
 * the flight simulation, turns off rigidbody interpolation and starts velocity estimation. Letting
 * go restarts the simulation and the trail and gives the rigidbody the release velocity. It passes
 * only the yaw part of the release spin to FlightMechanics, zeroes the rigidbody's own spin and
 * counts the throw. Hover and attach callbacks come from the SteamVR interaction system's Hand,
 * and CourseManager and CourseMechanics read the throw count.
 */
using System.Collections;
using Valve.VR;
using Valve.VR.InteractionSystem;
using UnityEngine;
using UnityEngine.Events;

[RequireComponent(typeof(Interactable))]
[RequireComponent(typeof(Rigidbody))]
[RequireComponent(typeof(VelocityEstimator))]
public class DiscMechanics : MonoBehaviour
{

	[EnumFlags]
	[Tooltip( "The flags used to attach this object to the hand." )]
	public Hand.AttachmentFlags attachmentFlags = Hand.AttachmentFlags.DetachFromOtherHand | Hand.AttachmentFlags.ParentToHand | Hand.AttachmentFlags.TurnOnKinematic;

	[Tooltip( "How fast must this object be moving to attach due to a trigger hold instead of a trigger press? (-1 to disable)" )]
	public float catchingSpeedThreshold = -1;

	public ReleaseStyle releaseVelocityStyle = ReleaseStyle.GetFromHand;

	[Tooltip( "The time offset used when releasing the object with the RawFromHand option" )]
	public float releaseVelocityTimeOffset = -0.011f;
	/// <summary>
	/// Multiplies the release velocity for every style except NoChange; for example, 10 m/s from
	/// the hand becomes 11 m/s.
	/// </summary>
	public float scaleReleaseVelocity = 1.1f;

	[Tooltip( "When detaching the object, should it return to its original parent?" )]
	public bool restoreOriginalParent = false;
	
	/// <summary>
	/// Seconds over which an eased attach blends the disc from its grab pose to the hand's
	/// attachment point.
	/// </summary>
	public float snapAttachEaseInTime = 0.15f;

    protected int currentPlayer = 1;
    [Tooltip("The local point which acts as a positional and rotational offset to use while held")]
    public Transform attachmentOffset;

    public AnimationCurve snapAttachEaseInCurve = AnimationCurve.EaseInOut( 0.0f, 0.0f, 1.0f, 1.0f );

    private int number;
    private Vector3 releasePosition;
    private FlightMechanics flight;
    private TrailRenderer trail;
    /// <summary>
    /// Incremented once per release and read as the throw count for scoring and the indicator
    /// label.
    /// </summary>
    private int throws;

    public bool attachEaseIn = false;
	protected VelocityEstimator velocityEstimator;

	public UnityEvent onPickUp;
	public UnityEvent onDetachFromHand;

	public bool snapAttachEaseInCompleted = false;

	[HideInInspector]
	public Interactable interactable;

	protected bool attached = false;
	protected float attachTime;
	protected Vector3 attachPosition;
	protected Quaternion attachRotation;
	protected Transform attachEaseInTransform;
	protected RigidbodyInterpolation hadInterpolation = RigidbodyInterpolation.None;
	protected Rigidbody rigidbody;

	#region MonoBehaviour

	/// <summary>
	/// Easing in and snapping would both place the disc on grab, so snapping is dropped when easing
	/// in. The rigidbody's spin cap is raised to 50 rad/s.
	/// </summary>
	protected virtual void Awake()
	{
		velocityEstimator = GetComponent<VelocityEstimator>();

		interactable = GetComponent<Interactable>();
        trail = GetComponent<TrailRenderer>();
        flight = GetComponent<FlightMechanics>();
        releasePosition = Vector3.zero;

		//prevent snapping on first attach
		if ( attachEaseIn )
			attachmentFlags &= ~Hand.AttachmentFlags.SnapOnAttach;

		rigidbody = GetComponent<Rigidbody>();
		rigidbody.maxAngularVelocity = 50.0f;

		if( attachmentOffset != null ) {
            interactable.handFollowTransform = attachmentOffset;
        }
	}

    private void OnCollisionEnter(Collision collision)
    {
        // The trail shows only while the disc is airborne: release turns it on and any collision
        // turns it off.
        trail.enabled = false;
    }

    public int GetThrowCount()
    {
        return throws;
    }

    public Vector3 GetReleasePosition()
    {
        return releasePosition;
    }


    //-------------------------------------------------
    protected virtual void OnHandHoverBegin( Hand hand )
    {
		bool showGrabHint = false;

		if ( !attached )
		{
			// See if we're attempting to interact
			if ( catchingSpeedThreshold != -1 )
			{
				// Catching is skipped when the threshold is -1. Otherwise the threshold scales
				// with the tracking origin's size, and a disc moving at or above that speed
				// attaches as soon as the hand is in a grabbing pose.
				float catchingThreshold = catchingSpeedThreshold * SteamVR_Utils.GetLossyScale( Valve.VR.InteractionSystem.Player.instance.trackingOriginTransform );
				GrabTypes bestGrabType = hand.GetBestGrabbingType();

				if ( bestGrabType != GrabTypes.None )
				{
					if ( rigidbody.velocity.magnitude >= catchingThreshold )
					{
						hand.AttachObject( gameObject, bestGrabType, attachmentFlags );
						showGrabHint = false;
					}
				}
			}
		}

		if ( showGrabHint )
		{
			hand.ShowGrabHint();
		}
    }


    //-------------------------------------------------
    protected virtual void OnHandHoverEnd( Hand hand )
    {
        hand.HideGrabHint();
    }
    

    //-------------------------------------------------
	// Called every Update() while a Hand is hovering over this object
    //-------------------------------------------------
	protected virtual void HandHoverUpdate( Hand hand )
    {
		GrabTypes startingGrabType = hand.GetGrabStarting();
		
		if ( startingGrabType != GrabTypes.None )
		{
            // Attaching here triggers OnAttachedToHand, with attachmentOffset as the held pose.
            hand.AttachObject(gameObject, startingGrabType, attachmentFlags, attachmentOffset);
            hand.HideGrabHint();
		}
	}

	protected virtual void OnAttachedToHand( Hand hand )
	{
        

		// Interpolation is saved and turned off while the disc is held, then restored on detach.
		hadInterpolation = rigidbody.interpolation;
        // Stops FlightMechanics from applying forces while the disc is in the hand.
        flight.ReleaseDisc(false);

		attached = true;

		onPickUp.Invoke();

		hand.HoverLock( null );

		rigidbody.interpolation = RigidbodyInterpolation.None;

		velocityEstimator.BeginEstimatingVelocity();

		// This start time and pose are the blend origin for HandAttachedUpdate's ease-in.
		attachTime = Time.time;
		attachPosition = transform.position;
		attachRotation = transform.rotation;

		if ( attachEaseIn )
		{
			attachEaseInTransform = hand.objectAttachmentPoint;
		}

		snapAttachEaseInCompleted = false;
	}

	protected virtual void OnDetachedFromHand( Hand hand )
	{
        
        

		attached = false;
		flight.ReleaseDisc(true);
        trail.enabled = true;

        onDetachFromHand.Invoke();

		hand.HoverUnlock( null );

		rigidbody.interpolation = hadInterpolation;

		Vector3 velocity;
		Vector3 angularVelocity;

		GetReleaseVelocities( hand, out velocity, out angularVelocity );

        // Only the spin about the vertical axis drives FlightMechanics' yaw. The rigidbody itself
        // is released without spin, so FlightMechanics alone turns the disc.
        angularVelocity.x = 0;
        angularVelocity.z = 0;
        flight.SetAngularVelocity(angularVelocity);

        rigidbody.velocity = velocity;
        rigidbody.angularVelocity = Vector3.zero;

		// Records where the throw started, which GetReleasePosition returns.
		releasePosition = rigidbody.position;

        throws++;
	}
	

	//-------------------------------------------------
	public virtual void GetReleaseVelocities( Hand hand, out Vector3 velocity, out Vector3 angularVelocity )
	{
		// Every style fills both out values. NoChange and any unlisted value keep the rigidbody's
		// current motion.
		switch ( releaseVelocityStyle)
		{
			case ReleaseStyle.ShortEstimation:
				velocityEstimator.FinishEstimatingVelocity();
				velocity = velocityEstimator.GetVelocityEstimate();
				angularVelocity = velocityEstimator.GetAngularVelocityEstimate();
				break;
			case ReleaseStyle.AdvancedEstimation:
				hand.GetEstimatedPeakVelocities( out velocity, out angularVelocity );
				break;
			case ReleaseStyle.GetFromHand:
				velocity = hand.GetTrackedObjectVelocity( releaseVelocityTimeOffset );
				angularVelocity = hand.GetTrackedObjectAngularVelocity( releaseVelocityTimeOffset );
				break;
			default:
			case ReleaseStyle.NoChange:
				velocity = rigidbody.velocity;
				angularVelocity = rigidbody.angularVelocity;
				break;
		}

		if ( releaseVelocityStyle != ReleaseStyle.NoChange )
			velocity *= scaleReleaseVelocity;
	}


	//-------------------------------------------------
	protected virtual void HandAttachedUpdate( Hand hand )
	{
		//ease in snap
		if ( attachEaseIn )
		{ 
			// t runs from 0 to 1 over snapAttachEaseInTime: with 0.15 s, 0.075 s after attach
			// gives 0.5 before the curve reshapes it. Once t reaches 1, the message is sent a
			// single time, guarded by snapAttachEaseInCompleted.
			float t = Util.RemapNumberClamped( Time.time, attachTime, attachTime + snapAttachEaseInTime, 0.0f, 1.0f );
			if ( t < 1.0f )
			{
				t = snapAttachEaseInCurve.Evaluate( t );
				transform.position = Vector3.Lerp( attachPosition, attachEaseInTransform.position, t );
				transform.rotation = Quaternion.Lerp( attachRotation, attachEaseInTransform.rotation, t );
			}
			else if ( !snapAttachEaseInCompleted )
			{
				gameObject.SendMessage( "OnThrowableAttachEaseInCompleted", hand, SendMessageOptions.DontRequireReceiver );
				snapAttachEaseInCompleted = true;
			}
		}

		// Ending the grab detaches the disc, which calls OnDetachedFromHand and throws it.
		if ( hand.IsGrabEnding( this.gameObject ) )
		{
			hand.DetachObject( gameObject, restoreOriginalParent );
		}
	}



	//-------------------------------------------------
	protected virtual IEnumerator LateDetach( Hand hand )
	{
		// Waiting for the end of the frame defers the detach until that frame's updates and
		// rendering are done.
		yield return new WaitForEndOfFrame();

		hand.DetachObject( this.gameObject, restoreOriginalParent );
	}


	//-------------------------------------------------
	protected virtual void OnHandFocusAcquired( Hand hand )
	{
		gameObject.SetActive( true );
		velocityEstimator.BeginEstimatingVelocity();
	}


	//-------------------------------------------------
	protected virtual void OnHandFocusLost( Hand hand )
	{
		// Losing hand focus hides the disc and stops estimating; regaining focus reverses both.
		gameObject.SetActive( false );
		velocityEstimator.FinishEstimatingVelocity();
	}
    #endregion

}
