// Stand-in for the Unity engine (an engine, not on this machine): its objects, scene loading, frame
// loop and a plain physics step, with only what the game's scripts call and what a host needs to
// drive them (Engine).
using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using UnityEngine.SceneManagement;

namespace UnityEngine
{
	public class Object
	{
		internal bool destroyed;

		public virtual string name { get; set; }

		/// <summary>Like Unity, a destroyed object tests false.</summary>
		public static implicit operator bool(Object o) => o != null && !o.destroyed;

		/// <summary>Takes the object out at once, after OnDisable, with its children.</summary>
		public static void Destroy(Object obj)
		{
			var gameObject = (GameObject)obj;
			gameObject.SetActive(false);
			foreach (GameObject g in gameObject.Tree())
			{
				g.destroyed = true;
				GameObject.all.Remove(g);
			}
		}

		public static void DontDestroyOnLoad(Object target) => ((GameObject)target).kept = true;

		public static T[] FindObjectsOfType<T>() =>
			GameObject.all.Where(g => g.activeInHierarchy).SelectMany(g => g.components).OfType<T>().ToArray();
	}

	public sealed class GameObject : Object
	{
		internal static readonly List<GameObject> all = new List<GameObject>();
		internal readonly List<Component> components = new List<Component>();
		internal bool kept;
		private bool live;

		public string tag = "Untagged";
		public Transform transform { get; }
		public bool activeSelf { get; private set; } = true;
		public bool activeInHierarchy => activeSelf && (transform.parent == null || transform.parent.gameObject.activeInHierarchy);

		/// <summary>A RectTransform among the types becomes the object's transform.</summary>
		public GameObject(string name, params Type[] types)
		{
			this.name = name;
			transform = types.Contains(typeof(RectTransform)) ? new RectTransform() : new Transform();
			transform.gameObject = this;
			components.Add(transform);
			live = !Engine.loading;
			all.Add(this);
			foreach (Type type in types.Where(t => !typeof(Transform).IsAssignableFrom(t)))
				AddComponent(type);
		}

		public static GameObject Find(string name) => all.FirstOrDefault(g => g.name == name && g.activeInHierarchy);

		public T GetComponent<T>() => components.OfType<T>().FirstOrDefault();

		public T AddComponent<T>() where T : Component => (T)AddComponent(typeof(T));

		public Component AddComponent(Type type)
		{
			var component = (Component)Activator.CreateInstance(type);
			component.gameObject = this;
			components.Add(component);
			if (live)
				Wake(component);
			return component;
		}

		public void SetActive(bool value)
		{
			activeSelf = value;
			Refresh();
		}

		/// <summary>Calls the named method, of any access, on every component that has it.</summary>
		public void SendMessage(string methodName, object value, SendMessageOptions options)
		{
			foreach (Component component in components.ToArray())
				component.Call(methodName, value);
		}

		internal IEnumerable<GameObject> Tree() =>
			new[] { this }.Concat(transform.children.ToArray().SelectMany(c => c.gameObject.Tree()));

		/// <summary>
		/// Brings the behaviours in line with activeInHierarchy: Awake once when first active, then
		/// OnEnable or OnDisable at each change; children follow.
		/// </summary>
		internal void Refresh()
		{
			if (Engine.loading || destroyed)
				return;
			if (live != activeInHierarchy)
			{
				live = !live;
				foreach (Component component in components.ToArray())
					if (live) Wake(component);
					else if (component is Behaviour { enabled: true }) component.Call("OnDisable");
			}
			foreach (Transform child in transform.children.ToArray())
				child.gameObject.Refresh();
		}

		private static void Wake(Component component)
		{
			if (!(component is Behaviour behaviour))
				return;
			if (!behaviour.awoken)
			{
				behaviour.awoken = true;
				component.Call("Awake");
			}
			if (behaviour.enabled)
				component.Call("OnEnable");
		}
	}

	public class Component : Object
	{
		public GameObject gameObject { get; internal set; }
		public Transform transform => gameObject.transform;
		public string tag => gameObject.tag;
		public override string name { get => gameObject.name; set => gameObject.name = value; }

		public T GetComponent<T>() => gameObject.GetComponent<T>();

		internal void Call(string method, object arg = null)
		{
			for (Type type = GetType(); type != null; type = type.BaseType)
			{
				MethodInfo m = type.GetMethod(method, BindingFlags.Instance | BindingFlags.Public |
					BindingFlags.NonPublic | BindingFlags.DeclaredOnly);
				if (m != null)
				{
					m.Invoke(this, BindingFlags.DoNotWrapExceptions, null,
						m.GetParameters().Length == 0 ? null : new[] { arg }, null);
					return;
				}
			}
		}
	}

	/// <summary>World position and rotation kept relative to the parent, so children follow it.</summary>
	public class Transform : Component
	{
		internal readonly List<Transform> children = new List<Transform>();
		private Vector3 localPosition;
		private Quaternion localRotation = Quaternion.identity;

		public Transform parent { get; private set; }

		public Vector3 position
		{
			get => parent == null ? localPosition : parent.position + parent.rotation * localPosition;
			set => localPosition = parent == null ? value : Quaternion.Inverse(parent.rotation) * (value - parent.position);
		}

		public Quaternion rotation
		{
			get => parent == null ? localRotation : parent.rotation * localRotation;
			set => localRotation = parent == null ? value : Quaternion.Inverse(parent.rotation) * value;
		}

		public Vector3 forward { get => rotation * Vector3.forward; set => rotation = Quaternion.LookRotation(value); }
		public Vector3 up => rotation * Vector3.up;
		public int childCount => children.Count;

		public Transform GetChild(int index) => children[index];

		/// <summary>Keeps the world position and rotation; the child goes last.</summary>
		public void SetParent(Transform p)
		{
			Vector3 oldPosition = position;
			Quaternion oldRotation = rotation;
			parent?.children.Remove(this);
			parent = p;
			p?.children.Add(this);
			position = oldPosition;
			rotation = oldRotation;
			gameObject.Refresh();
		}

		public void SetSiblingIndex(int index)
		{
			parent.children.Remove(this);
			parent.children.Insert(index, this);
		}

		public void SetAsLastSibling() => SetSiblingIndex(parent.childCount - 1);

		/// <summary>Turns about the object's own axes.</summary>
		public void Rotate(Vector3 eulers) => rotation *= Quaternion.Euler(eulers);
		public void Rotate(float xAngle, float yAngle, float zAngle) => Rotate(new Vector3(xAngle, yAngle, zAngle));
	}

	public class RectTransform : Transform
	{
		public Vector3 anchoredPosition3D;
	}

	public class Behaviour : Component
	{
		internal bool awoken;
		public bool enabled = true;
	}

	public class MonoBehaviour : Behaviour
	{
		public static void print(object message) => Console.WriteLine(message);
	}

	/// <summary>
	/// Moves by its velocity at each step; forces and torques added in that step change it by their
	/// size over the mass. No gravity of its own, and no collider: it collides as a point.
	/// </summary>
	public class Rigidbody : Component
	{
		public Vector3 velocity, angularVelocity;
		public float mass = 1, maxAngularVelocity = 7;
		public bool isKinematic;
		public RigidbodyInterpolation interpolation;
		private Vector3 force, torque;
		private Collider[] touching = new Collider[0];

		public Vector3 position => transform.position;

		/// <summary>A kinematic body takes no forces.</summary>
		public void AddForce(Vector3 f) => force += isKinematic ? Vector3.zero : f;
		public void AddTorque(Vector3 t) => torque += isKinematic ? Vector3.zero : t;

		/// <summary>OnCollisionEnter goes to the object once as it enters each collider.</summary>
		internal void Step(float dt)
		{
			velocity += force * (dt / mass);
			angularVelocity += torque * (dt / mass);
			if (angularVelocity.magnitude > maxAngularVelocity)
				angularVelocity = angularVelocity.normalized * maxAngularVelocity;
			force = torque = Vector3.zero;
			transform.position += velocity * dt;
			transform.rotation = Quaternion.Euler(angularVelocity * (dt * Mathf.Rad2Deg)) * transform.rotation;

			Collider[] inside = FindObjectsOfType<Collider>().Where(c => c.Contains(position)).ToArray();
			foreach (Collider collider in inside.Except(touching))
				gameObject.SendMessage("OnCollisionEnter", new Collision { collider = collider }, SendMessageOptions.DontRequireReceiver);
			touching = inside;
		}
	}

	public abstract class Collider : Component
	{
		internal abstract bool Contains(Vector3 point);
	}

	public class SphereCollider : Collider
	{
		public float radius = 0.5f;

		internal override bool Contains(Vector3 point) => (point - transform.position).magnitude < radius;
	}

	/// <summary>Whatever is below its terrain's surface is inside.</summary>
	public class TerrainCollider : Collider
	{
		internal override bool Contains(Vector3 point) => point.y < GetComponent<Terrain>().SampleHeight(point);
	}

	/// <summary>A flat terrain whose surface is at its object's height.</summary>
	public class Terrain : Behaviour
	{
		public static Terrain activeTerrain;

		private void OnEnable() => activeTerrain = this;

		public float SampleHeight(Vector3 worldPosition) => transform.position.y;
	}

	public class Collision
	{
		public Collider collider { get; internal set; }
	}

	public class AudioClip : Object { }

	public class AudioSource : Behaviour
	{
		public AudioClip clip;

		public void PlayOneShot(AudioClip clip) => Console.WriteLine("(sound: " + clip.name + ")");
	}

	public class TrailRenderer : Component
	{
		public bool enabled = true;
	}

	public static class Time
	{
		public static float time;
		public static float deltaTime = 0.02f;
	}

	public enum KeyCode { Space }

	public static class Input
	{
		public static bool GetKey(KeyCode key) => Engine.keysHeld.Contains(key);
	}

	public static class Application
	{
		/// <summary>The host sets the folder; it must exist.</summary>
		public static string persistentDataPath = ".";

		public static void Quit() => Engine.quit = true;
	}

	public enum RigidbodyInterpolation { None, Interpolate, Extrapolate }
	public enum SendMessageOptions { RequireReceiver, DontRequireReceiver }

	public class TooltipAttribute : Attribute { public TooltipAttribute(string tooltip) { } }
	public class HideInInspectorAttribute : Attribute { }
	[AttributeUsage(AttributeTargets.Class, AllowMultiple = true)]
	public class RequireComponent : Attribute { public RequireComponent(Type requiredComponent) { } }
	public class WaitForEndOfFrame { }

	/// <summary>What a host uses to run the stand-in engine: its scenes, the frame step and the input.</summary>
	public static class Engine
	{
		/// <summary>Builds a scene's objects; Awake and OnEnable wait until it is built.</summary>
		public static readonly Dictionary<string, Action> scenes = new Dictionary<string, Action>();
		public static readonly HashSet<KeyCode> keysHeld = new HashSet<KeyCode>();
		/// <summary>Set by Application.Quit; the host's loop ends on it.</summary>
		public static bool quit;
		internal static bool loading;
		internal static string pendingScene, activeScene = "";

		/// <summary>
		/// One frame: time moves on, FixedUpdate runs, then physics, then Update (the hands), then a
		/// pending scene load.
		/// </summary>
		public static void Step()
		{
			Time.time += Time.deltaTime;
			Send("FixedUpdate");
			foreach (Rigidbody body in Object.FindObjectsOfType<Rigidbody>())
				if (body.gameObject.activeInHierarchy && !body.isKinematic)
					body.Step(Time.deltaTime);
			Send("Update");
			if (pendingScene != null)
				Load();
		}

		/// <summary>Takes out every object and clears the clock and the input, for a new start.</summary>
		public static void Reset()
		{
			foreach (GameObject g in GameObject.all.Where(g => g.transform.parent == null).ToArray())
				Object.Destroy(g);
			keysHeld.Clear();
			Time.time = 0;
			quit = false;
			pendingScene = null;
		}

		private static void Send(string message)
		{
			foreach (Behaviour behaviour in Object.FindObjectsOfType<Behaviour>())
				if (behaviour.enabled && behaviour.gameObject.activeInHierarchy)
					behaviour.Call(message);
		}

		private static void Load()
		{
			foreach (GameObject g in GameObject.all.Where(g => g.transform.parent == null && !g.kept).ToArray())
				Object.Destroy(g);
			activeScene = pendingScene;
			pendingScene = null;
			loading = true;
			if (scenes.TryGetValue(activeScene, out Action build))
				build();
			loading = false;
			foreach (GameObject g in GameObject.all.Where(g => g.transform.parent == null).ToArray())
				g.Refresh();
		}
	}
}

namespace UnityEngine.SceneManagement
{
	public struct Scene
	{
		public string name { get; internal set; }
	}

	public static class SceneManager
	{
		/// <summary>Loads at the end of the frame, as Unity does.</summary>
		public static void LoadScene(string sceneName) => Engine.pendingScene = sceneName;

		public static Scene GetActiveScene() => new Scene { name = Engine.activeScene };
	}
}

namespace UnityEngine.UI
{
	public class Text : Behaviour
	{
		public string text;
	}
}

namespace UnityEngine.Events
{
	public class UnityEvent
	{
		private readonly List<Action> listeners = new List<Action>();

		public void AddListener(Action call) => listeners.Add(call);

		public void Invoke() => listeners.ForEach(call => call());
	}
}
