// Stand-in for Unity's player loop, which Unity runs and the scripts never call: the scene's
// objects, one frame at a time, a 2D physics step of boxes, and level loading through the host.
using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;

namespace UnityEngine
{
	public static class Engine
	{
		public static readonly List<GameObject> objects = new List<GameObject>();
		public static Action<string> builder;
		public static string level, pending;
		internal static readonly List<GameObject> destroyed = new List<GameObject>();
		static HashSet<(GameObject, GameObject)> touching = new HashSet<(GameObject, GameObject)>();

		// Drops the scene's objects and has the host build the level of that name.
		public static void Load(string name)
		{
			objects.Clear();
			touching.Clear();
			pending = null;
			level = name;
			builder(name);
		}

		public static void Frame()
		{
			foreach(var b in Behaviours().Where(b => !b.awoken))
			{
				b.awoken = true;
				Call(b, "Awake");
			}
			foreach(var b in Behaviours().Where(b => !b.started))
			{
				b.started = true;
				Call(b, "Start");
			}
			foreach(var b in Behaviours())
				Call(b, "FixedUpdate");
			Physics();
			foreach(var b in Behaviours())
				Call(b, "Update");

			objects.RemoveAll(o => destroyed.Any(d => Under(o, d)));
			destroyed.Clear();
			if(pending != null)
				Load(pending);
			Input.anyKeyDown = false;
		}

		// The object itself or one of its children.
		static bool Under(GameObject o, GameObject d) =>
			o == d || o.transform.parent is Transform p && Under(p.gameObject, d);

		static List<MonoBehaviour> Behaviours() =>
			objects.Where(o => o.activeInHierarchy).SelectMany(o => o.components.OfType<MonoBehaviour>()).ToList();

		// Unity calls these private methods by name.
		static void Call(MonoBehaviour b, string method, params object[] args) =>
			b.GetType().GetMethod(method, BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic)?.Invoke(b, args);

		// Each body moves by velocity times deltaTime, unless that would make its box overlap a solid
		// box that it did not overlap before; the two are then in contact for this step.
		static void Physics()
		{
			var now = new HashSet<(GameObject, GameObject)>();
			foreach(var o in objects.Where(o => o.activeInHierarchy && o.GetComponent<Rigidbody2D>() != null).ToList())
			{
				var v = o.GetComponent<Rigidbody2D>().velocity;
				var box = o.GetComponent<BoxCollider2D>();
				Vector3 from = o.transform.position, to = from + new Vector3(v.x, v.y, 0) * Time.deltaTime;
				var hit = box == null || box.isTrigger ? null : objects.FirstOrDefault(x => x != o && x.activeInHierarchy
					&& x.GetComponent<BoxCollider2D>() is { isTrigger: false } other && Overlap(box, to, other) && !Overlap(box, from, other));
				if(hit == null)
					o.transform.position = to;
				else
					now.Add(objects.IndexOf(o) < objects.IndexOf(hit) ? (o, hit) : (hit, o));
			}
			foreach(var (a, b) in now)
			{
				string method = touching.Contains((a, b)) ? "OnCollisionStay2D" : "OnCollisionEnter2D";
				Send(a, b, method);
				Send(b, a, method);
			}
			touching = now;
		}

		static bool Overlap(BoxCollider2D box, Vector3 at, BoxCollider2D other)
		{
			Vector3 p = other.transform.position;
			return Math.Abs(at.x - p.x) * 2 < box.size.x + other.size.x && Math.Abs(at.y - p.y) * 2 < box.size.y + other.size.y;
		}

		static void Send(GameObject to, GameObject from, string method)
		{
			var col = new Collision2D { gameObject = from, collider = from.GetComponent<BoxCollider2D>() };
			foreach(var b in to.components.OfType<MonoBehaviour>().ToList())
				Call(b, method, col);
		}
	}
}
