// Stand-in for the Unity engine's scripting types: only the members that the game's scripts, the
// example and the tests call. Nothing is drawn or heard; what is asked is recorded to be read back.
using System;
using System.Collections.Generic;
using System.Linq;

namespace UnityEngine
{
	public class Object
	{
		public string name;

		// The object goes at the end of the frame, with its children.
		public static void Destroy(Object obj)
		{
			// Only a GameObject is queued; Unity also destroys a component passed here, which this
			// stub ignores.
			if(obj is GameObject g)
				Engine.destroyed.Add(g);
		}
	}

	public class GameObject : Object
	{
		public string tag = "Untagged";
		public bool activeSelf = true;
		public readonly Transform transform;
		internal readonly List<Component> components = new List<Component>();

		public GameObject(string name)
		{
			this.name = name;
			transform = AddComponent<Transform>();
			Engine.objects.Add(this);
		}

		public bool activeInHierarchy => activeSelf && (transform.parent == null || transform.parent.gameObject.activeInHierarchy);

		public void SetActive(bool value) => activeSelf = value;

		public T AddComponent<T>() where T : Component, new()
		{
			var c = new T { gameObject = this };
			components.Add(c);
			return c;
		}

		public T GetComponent<T>() where T : class => components.OfType<T>().FirstOrDefault();

		// The object itself first, then its children.
		public T GetComponentInChildren<T>() where T : class =>
			GetComponent<T>() ?? Engine.objects.Where(o => o.transform.parent == transform)
				.Select(o => o.GetComponentInChildren<T>()).FirstOrDefault(c => c != null);
	}

	public class Component : Object
	{
		public GameObject gameObject;
		public Transform transform => gameObject.transform;
		public string tag => gameObject.tag;
		public T GetComponent<T>() where T : class => gameObject.GetComponent<T>();
	}

	public class MonoBehaviour : Component
	{
		internal bool awoken, started;
	}

	public class Transform : Component
	{
		public Vector3 position;
		public Vector3 localScale = new Vector3(1, 1, 1);
		public Transform parent;
		/// <summary>
		/// Always the world x axis; Unity's turns with the object's rotation.
		/// </summary>
		public Vector3 right => new Vector3(1, 0, 0);
	}

	public record struct Vector2(float x, float y)
	{
		public static Vector2 zero => new Vector2(0, 0);
		public float magnitude => MathF.Sqrt(x * x + y * y);
		public static implicit operator Vector2(Vector3 v) => new Vector2(v.x, v.y);
	}

	public record struct Vector3(float x, float y, float z)
	{
		public static Vector3 operator +(Vector3 a, Vector3 b) => new Vector3(a.x + b.x, a.y + b.y, a.z + b.z);
		public static Vector3 operator *(Vector3 a, float d) => new Vector3(a.x * d, a.y * d, a.z * d);
		public static Vector3 operator -(Vector3 a) => a * -1;
	}

	public record struct Color(float r, float g, float b, float a)
	{
		public static Color green => new Color(0, 1, 0, 1);
		public static Color yellow => new Color(1, 1, 0, 1);
		public static Color red => new Color(1, 0, 0, 1);
	}

	public class Rigidbody2D : Component
	{
		public Vector2 velocity;
	}

	public class BoxCollider2D : Component
	{
		public bool isTrigger;
		public Vector2 size = new Vector2(1, 1);
	}

	public class Collision2D
	{
		public GameObject gameObject;
		public BoxCollider2D collider;
	}

	public class Animator : Component
	{
		readonly Dictionary<string, bool> bools = new Dictionary<string, bool>();
		public void SetBool(string name, bool value) => bools[name] = value;
		public bool GetBool(string name) => bools.TryGetValue(name, out var value) && value;
	}

	public class AudioSource : Component
	{
		public int plays;
		public void Play() => plays++;
	}

	public class ParticleSystem : Component
	{
		public int emitted;
		public void Emit(int count) => emitted += count;
	}

	public static class Random
	{
		static readonly System.Random rng = new System.Random();
		public static int Range(int min, int max) => rng.Next(min, max);
	}

	public static class Time
	{
		/// <summary>
		/// Fixed at 0.02 s per frame; Unity measures the real frame time.
		/// </summary>
		public static float deltaTime = 0.02f;
	}

	public static class Input
	{
		public static bool anyKeyDown;
	}

	// Kept in memory for the life of the process.
	public static class PlayerPrefs
	{
		static readonly Dictionary<string, int> ints = new Dictionary<string, int>();
		public static int GetInt(string key) => ints.TryGetValue(key, out var value) ? value : 0;
		public static void SetInt(string key, int value) => ints[key] = value;
	}

	public static class Debug
	{
		public static void Log(object message) => Console.WriteLine(message);
	}

	public static class Application
	{
		public static void LoadLevel(string name) => Engine.pending = name;
		public static void OpenURL(string url) => Console.WriteLine("OpenURL " + url);
	}
}
