// Stand-in for the Unity engine's player loop: what the host (the example, the tests) does in the
// engine's place. Simulated time in steps of 0.02 s, never real sleeping.
using System;
using System.Collections;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Reflection;

namespace UnityEngine
{
	public static class Engine
	{
		public const float step = 0.02f;
		public static TextWriter Out = Console.Out;
		public static double time { get { return frame * (double)step; } }

		internal static readonly List<GameObject> objects = new List<GameObject>();
		internal static string pendingLevel;
		static int frame;
		static bool loading;
		static readonly List<MonoBehaviour> toAwake = new List<MonoBehaviour>();
		static readonly Dictionary<string, GameObject> prefabs = new Dictionary<string, GameObject>();
		static readonly Dictionary<string, Action> scenes = new Dictionary<string, Action>();
		static readonly List<Routine> routines = new List<Routine>();
		static readonly List<KeyValuePair<Object, double>> destroys = new List<KeyValuePair<Object, double>>();
		static HashSet<Tuple<Collider, Collider>> touching = new HashSet<Tuple<Collider, Collider>>();
		static readonly Dictionary<Tuple<Type, string>, MethodInfo> methods = new Dictionary<Tuple<Type, string>, MethodInfo>();

		class Routine
		{
			public MonoBehaviour owner;
			public IEnumerator body;
			public double wake;
		}

		public static void Print(string line) { Out.WriteLine(line); }

		// Empties the scene and the saved preferences and sets the clock to 0.
		public static void Reset()
		{
			PlayerPrefs.DeleteAll();
			Clear();
			frame = 0;
		}

		// Takes the object and its children out of the scene as a prefab under the path.
		public static void Register(string path, GameObject prefab)
		{
			foreach (GameObject g in Tree(prefab)) objects.Remove(g);
			prefabs[path] = prefab;
		}

		public static void RegisterScene(string name, Action build) { scenes[name] = build; }

		// An unregistered path gets a blank object named after its last part.
		internal static GameObject Prefab(string path)
		{
			if (!prefabs.ContainsKey(path)) Register(path, new GameObject(path.Substring(path.LastIndexOf('/') + 1)));
			return prefabs[path];
		}

		// Empties the scene and builds the one registered under the name; Awake runs once all of
		// it is made.
		public static void Load(string name)
		{
			Clear();
			Application.loadedLevelName = name;
			Print("level " + name);
			Action build;
			// Here an unknown name leaves an empty scene under that name. Unity instead logs an
			// error and keeps the current scene.
			if (!scenes.TryGetValue(name, out build)) return;
			loading = true;
			build();
			loading = false;
			foreach (MonoBehaviour b in toAwake.ToList()) Send(b, "Awake");
			toAwake.Clear();
		}

		static void Clear()
		{
			foreach (GameObject g in objects) g.destroyed = true;
			objects.Clear();
			routines.Clear();
			destroys.Clear();
			touching.Clear();
			pendingLevel = null;
		}

		// One frame with the touches and key that the host gives.
		public static void Step(KeyCode key, params Touch[] touches)
		{
			frame++;
			Input.frameTouches = touches;
			Input.frameKey = key;
			foreach (MonoBehaviour b in Behaviours().Where(b => !b.started))
			{
				b.started = true;
				IEnumerator routine = Send(b, "Start") as IEnumerator;
				if (routine != null) Run(b, routine);
			}
			// Here FixedUpdate runs exactly once each frame, just before Update, with the same
			// 0.02 s. Unity runs it zero or more times a frame on its own fixed clock.
			foreach (MonoBehaviour b in Behaviours()) if (Live(b)) Send(b, "FixedUpdate");
			Simulate();
			foreach (MonoBehaviour b in Behaviours()) if (Live(b)) Send(b, "Update");
			foreach (Routine r in routines.ToList())
			{
				if (!r.owner || !r.owner.gameObject.activeInHierarchy) routines.Remove(r);
				else if (time >= r.wake - 1e-6 && !Advance(r)) routines.Remove(r);
			}
			foreach (Animation a in Found<Animation>()) a.Advance(step);
			foreach (KeyValuePair<Object, double> d in destroys.ToList())
			{
				if (d.Value > time + 1e-6) continue;
				destroys.Remove(d);
				Remove(d.Key);
			}
			if (pendingLevel != null) Load(pendingLevel);
		}

		static bool Live(MonoBehaviour b) { return b.started && b && b.enabled && b.gameObject.activeInHierarchy; }

		// Rigidbodies, particles and trigger messages.
		static void Simulate()
		{
			foreach (Rigidbody rb in Found<Rigidbody>())
			{
				rb.velocity += Physics.gravity * step;
				rb.transform.position += rb.velocity * step;
			}
			foreach (ParticleSystem ps in Found<ParticleSystem>().Where(p => p.isPlaying))
			{
				for (ps.due += ps.emissionRate * step; ps.due >= 1; ps.due--)
				{
					RaycastHit hit;
					if (Physics.Cast(new Ray(ps.transform.position, ps.transform.forward), out hit, ParticleSystem.reach, ~0, ps.transform.root))
						SendAll(ps.gameObject, "OnParticleCollision", hit.collider.gameObject);
				}
			}
			List<Collider> colliders = Colliders().ToList();
			HashSet<Tuple<Collider, Collider>> now = new HashSet<Tuple<Collider, Collider>>();
			// Here any overlapping pair with a trigger gets OnTriggerEnter, and no Rigidbody is
			// needed. Unity sends it only when one of the two has a Rigidbody or
			// CharacterController. No OnTriggerStay or OnTriggerExit is sent here.
			for (int i = 0; i < colliders.Count; i++)
				for (int j = i + 1; j < colliders.Count; j++)
					if ((colliders[i].isTrigger || colliders[j].isTrigger) && Physics.Overlap(colliders[i], colliders[j]))
						now.Add(Tuple.Create(colliders[i], colliders[j]));
			List<Tuple<Collider, Collider>> entered = now.Where(p => !touching.Contains(p)).ToList();
			touching = now;
			foreach (Tuple<Collider, Collider> p in entered)
			{
				SendAll(p.Item1.gameObject, "OnTriggerEnter", p.Item2);
				SendAll(p.Item2.gameObject, "OnTriggerEnter", p.Item1);
			}
		}

		internal static IEnumerable<GameObject> Active() { return objects.Where(g => g.activeInHierarchy).ToList(); }

		// The components of the kind on active objects.
		static List<T> Found<T>() { return Active().SelectMany(g => g.components).OfType<T>().ToList(); }

		internal static IEnumerable<Collider> Colliders() { return Found<Collider>().Where(c => c.enabled); }

		static List<MonoBehaviour> Behaviours() { return Found<MonoBehaviour>().Where(b => b.enabled).ToList(); }

		static IEnumerable<GameObject> Tree(GameObject g)
		{
			return new[] { g }.Concat(g.transform.children.SelectMany(t => Tree(t.gameObject)));
		}

		// Messages are found by name, public or not.
		static object Send(Component c, string name, params object[] args)
		{
			Tuple<Type, string> key = Tuple.Create(c.GetType(), name);
			MethodInfo m;
			if (!methods.TryGetValue(key, out m))
				methods[key] = m = c.GetType().GetMethod(name, BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic);
			return m == null ? null : m.Invoke(c, args);
		}

		// Trigger and particle messages reach disabled behaviours too.
		static void SendAll(GameObject g, string name, object arg)
		{
			foreach (MonoBehaviour b in g.components.OfType<MonoBehaviour>().ToList()) if (b) Send(b, name, arg);
		}

		internal static void Awake(Component c)
		{
			MonoBehaviour b = c as MonoBehaviour;
			if (b == null) return;
			if (loading) toAwake.Add(b);
			else Send(b, "Awake");
		}

		// Runs at once up to the first yield.
		internal static void Run(MonoBehaviour owner, IEnumerator body)
		{
			Routine r = new Routine { owner = owner, body = body };
			if (Advance(r)) routines.Add(r);
		}

		static bool Advance(Routine r)
		{
			if (!r.body.MoveNext()) return false;
			WaitForSeconds wait = r.body.Current as WaitForSeconds;
			r.wake = time + (wait != null ? wait.seconds : step / 2);
			return true;
		}

		// Copies the object, its children and their components, then calls Awake.
		internal static GameObject Clone(GameObject original)
		{
			List<Component> made = new List<Component>();
			GameObject copy = Copy(original, null, made);
			copy.name = original.name + "(Clone)";
			foreach (Component c in made) Awake(c);
			return copy;
		}

		static GameObject Copy(GameObject original, Transform parent, List<Component> made)
		{
			GameObject g = new GameObject(original.name) { tag = original.tag, layer = original.layer };
			g.SetActive(original.activeSelf);
			g.transform.SetParent(parent);
			g.transform.localPosition = original.transform.localPosition;
			g.transform.localRotation = original.transform.localRotation;
			foreach (Component c in original.components.Where(c => !(c is Transform)))
			{
				// Fields are copied as they are, so a field that points at an object inside the
				// original still points there in the clone. Unity redirects such references to the
				// matching cloned object.
				Component k = c.Copy();
				k.gameObject = g;
				g.components.Add(k);
				made.Add(k);
			}
			foreach (Transform t in original.transform.children) Copy(t.gameObject, g.transform, made);
			return g;
		}

		internal static void Destroy(Object obj, float t)
		{
			destroys.Add(new KeyValuePair<Object, double>(obj, time + t));
		}

		static void Remove(Object obj)
		{
			GameObject g = obj as GameObject;
			Component c = obj as Component;
			if (g != null)
			{
				g.transform.SetParent(null);
				foreach (GameObject o in Tree(g).ToList())
				{
					o.destroyed = true;
					objects.Remove(o);
				}
			}
			else if (c != null)
			{
				c.destroyed = true;
				c.gameObject.components.Remove(c);
			}
		}
	}
}
