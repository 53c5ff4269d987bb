// Stand-in for the SteamVR plugin and its Interaction System, with the VR hand (a device): the
// host sets what the device reports (the hand's place, grab, velocities and focus, the actions'
// states) and the hand does the rest, with only what the game's scripts call.
using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;

namespace Valve.VR
{
	public enum SteamVR_Input_Sources { Any, LeftHand, RightHand }

	public class SteamVR_Action_In { }

	public class SteamVR_Action_Boolean : SteamVR_Action_In
	{
		private readonly HashSet<SteamVR_Input_Sources> held = new HashSet<SteamVR_Input_Sources>();
		private readonly List<(Action<SteamVR_Action_In>, SteamVR_Input_Sources)> listeners =
			new List<(Action<SteamVR_Action_In>, SteamVR_Input_Sources)>();

		public void AddOnChangeListener(Action<SteamVR_Action_In> functionToCall, SteamVR_Input_Sources inputSource) =>
			listeners.Add((functionToCall, inputSource));

		public void RemoveOnChangeListener(Action<SteamVR_Action_In> functionToStopCalling, SteamVR_Input_Sources inputSource) =>
			listeners.Remove((functionToStopCalling, inputSource));

		/// <summary>True when the source's last change was a press.</summary>
		public bool GetStateDown(SteamVR_Input_Sources inputSource) => held.Contains(inputSource);

		/// <summary>The device: a change of the source's state calls that source's listeners.</summary>
		public void SetState(SteamVR_Input_Sources inputSource, bool state)
		{
			if (state ? !held.Add(inputSource) : !held.Remove(inputSource))
				return;
			foreach (var (listener, source) in listeners.ToArray())
				if (source == inputSource)
					listener(this);
		}
	}

	public static class SteamVR_Utils
	{
		/// <summary>The stand-in's transforms carry no scale.</summary>
		public static float GetLossyScale(Transform t) => 1;
	}
}

namespace Valve.VR.InteractionSystem
{
	public enum GrabTypes { None, Trigger, Pinch, Grip }
	public enum ReleaseStyle { NoChange, GetFromHand, ShortEstimation, AdvancedEstimation }

	public class EnumFlagsAttribute : Attribute { }

	public class Interactable : MonoBehaviour
	{
		public Transform handFollowTransform;
	}

	/// <summary>The rig.</summary>
	public class Player : MonoBehaviour
	{
		public static Player instance;
		public Transform trackingOriginTransform;

		private void Awake()
		{
			instance = this;
			trackingOriginTransform = transform;
		}
	}

	public static class Util
	{
		public static float RemapNumberClamped(float num, float low1, float high1, float low2, float high2) =>
			Math.Clamp(low2 + (num - low1) * (high2 - low2) / (high1 - low1), Math.Min(low2, high2), Math.Max(low2, high2));
	}

	/// <summary>Estimates from its object's movement between Begin and Finish.</summary>
	public class VelocityEstimator : MonoBehaviour
	{
		private float startTime;
		private Vector3 startPosition, velocity, angularVelocity;
		private Quaternion startRotation;

		public void BeginEstimatingVelocity()
		{
			startTime = Time.time;
			startPosition = transform.position;
			startRotation = transform.rotation;
		}

		public void FinishEstimatingVelocity()
		{
			float elapsed = Math.Max(Time.time - startTime, 1e-6f);
			velocity = (transform.position - startPosition) * (1 / elapsed);
			Quaternion turn = transform.rotation * Quaternion.Inverse(startRotation);
			float sign = turn.w < 0 ? -1 : 1;
			float angle = 2 * (float)Math.Acos(Math.Min(Math.Abs(turn.w), 1));
			angularVelocity = new Vector3(turn.x, turn.y, turn.z).normalized * (sign * angle / elapsed);
		}

		public Vector3 GetVelocityEstimate() => velocity;
		public Vector3 GetAngularVelocityEstimate() => angularVelocity;
	}

	/// <summary>
	/// The VR hand. At each of its updates it hovers the nearest active Interactable within
	/// hoverSphereRadius (unless hover-locked) and sends it OnHandHoverBegin, HandHoverUpdate and
	/// OnHandHoverEnd, and sends what it holds HandAttachedUpdate.
	/// </summary>
	public class Hand : MonoBehaviour
	{
		[Flags]
		public enum AttachmentFlags { SnapOnAttach = 1, DetachFromOtherHand = 2, ParentToHand = 4, TurnOnKinematic = 8 }

		public SteamVR_Input_Sources handType = SteamVR_Input_Sources.RightHand;
		public Transform objectAttachmentPoint;
		public float hoverSphereRadius = 0.1f;
		public bool grabHintShown;

		/// <summary>What the device reports: the grab held, and the tracked velocities.</summary>
		public GrabTypes grab;
		public Vector3 velocity, angularVelocity;

		private GrabTypes lastGrab, attachedGrab;
		private GameObject hovering, attached;
		private Transform originalParent;
		private bool hoverLocked, wasKinematic;
		private Vector3 peakVelocity, peakAngularVelocity;

		private void Awake()
		{
			if (objectAttachmentPoint == null)
				objectAttachmentPoint = transform;
		}

		private void Update()
		{
			if (!hoverLocked)
			{
				GameObject nearest = FindObjectsOfType<Interactable>()
					.Where(i => (i.transform.position - transform.position).magnitude <= hoverSphereRadius)
					.OrderBy(i => (i.transform.position - transform.position).magnitude)
					.FirstOrDefault()?.gameObject;
				if (nearest != hovering)
				{
					if (hovering)
						hovering.SendMessage("OnHandHoverEnd", this, SendMessageOptions.DontRequireReceiver);
					hovering = nearest;
					hovering?.SendMessage("OnHandHoverBegin", this, SendMessageOptions.DontRequireReceiver);
				}
			}
			if (velocity.magnitude > peakVelocity.magnitude)
				peakVelocity = velocity;
			if (angularVelocity.magnitude > peakAngularVelocity.magnitude)
				peakAngularVelocity = angularVelocity;
			if (hovering)
				hovering.SendMessage("HandHoverUpdate", this, SendMessageOptions.DontRequireReceiver);
			if (attached)
				attached.SendMessage("HandAttachedUpdate", this, SendMessageOptions.DontRequireReceiver);
			lastGrab = grab;
		}

		/// <summary>The device: losing or regaining the input focus tells what the hand holds.</summary>
		public void SetInputFocus(bool focus)
		{
			if (attached)
				attached.SendMessage(focus ? "OnHandFocusAcquired" : "OnHandFocusLost", this, SendMessageOptions.DontRequireReceiver);
		}

		public GrabTypes GetGrabStarting() => lastGrab == GrabTypes.None ? grab : GrabTypes.None;
		public GrabTypes GetBestGrabbingType() => grab;
		public bool IsGrabEnding(GameObject obj) => obj == attached && grab != attachedGrab;

		public void AttachObject(GameObject objectToAttach, GrabTypes grabType, AttachmentFlags flags, Transform attachmentOffset = null)
		{
			attached = objectToAttach;
			attachedGrab = grabType;
			originalParent = objectToAttach.transform.parent;
			peakVelocity = peakAngularVelocity = Vector3.zero;
			Rigidbody body = objectToAttach.GetComponent<Rigidbody>();
			wasKinematic = body.isKinematic;
			if (flags.HasFlag(AttachmentFlags.TurnOnKinematic))
				body.isKinematic = true;
			if (flags.HasFlag(AttachmentFlags.ParentToHand))
				objectToAttach.transform.SetParent(transform);
			objectToAttach.SendMessage("OnAttachedToHand", this, SendMessageOptions.DontRequireReceiver);
		}

		/// <summary>Gives back the old parent or, when told not to, none.</summary>
		public void DetachObject(GameObject objectToDetach, bool restoreOriginalParent = true)
		{
			if (objectToDetach != attached)
				return;
			attached = null;
			objectToDetach.transform.SetParent(restoreOriginalParent ? originalParent : null);
			objectToDetach.GetComponent<Rigidbody>().isKinematic = wasKinematic;
			objectToDetach.SendMessage("OnDetachedFromHand", this, SendMessageOptions.DontRequireReceiver);
		}

		public Vector3 GetTrackedObjectVelocity(float timeOffset = 0) => velocity;
		public Vector3 GetTrackedObjectAngularVelocity(float timeOffset = 0) => angularVelocity;

		/// <summary>The highest velocities that the device reported since the last attach.</summary>
		public void GetEstimatedPeakVelocities(out Vector3 velocity, out Vector3 angularVelocity)
		{
			velocity = peakVelocity;
			angularVelocity = peakAngularVelocity;
		}

		public void HoverLock(Interactable interactable) => hoverLocked = true;
		public void HoverUnlock(Interactable interactable) => hoverLocked = false;
		public void ShowGrabHint() => grabHintShown = true;
		public void HideGrabHint() => grabHintShown = false;
	}
}
