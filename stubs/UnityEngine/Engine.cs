// Stand-in for the game engine's player loop (UnityEngine): the host (the example or a test) builds
// a scene and calls Step to run one frame of simulated time: Start, Update, invokes, coroutines,
// end of frame, destroys. A script's exception is logged as an error and the frame goes on.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Reflection;

namespace UnityEngine {
	class Invocation {
		public float time;
		public MonoBehaviour owner;
		public string method;
	}

	public static class Engine {
		internal static List<GameObject> objects = new List<GameObject>();
		static List<Coroutine> routines = new List<Coroutine>();
		static List<Invocation> invokes = new List<Invocation>();
		static List<Object> doomed = new List<Object>();
		static Dictionary<string, MethodInfo> methods = new Dictionary<string, MethodInfo>();
		static bool inStep;
		static bool inEndOfFrame;

		public static int frameCount { get; private set; }

		public static void Reset() {
			objects.Clear();
			routines.Clear();
			invokes.Clear();
			doomed.Clear();
			frameCount = 0;
			Time.time = 0;
			Time.deltaTime = 0;
			Debug.lines.Clear();
			Debug.errorCount = 0;
			PlayerPrefs.values.Clear();
			Application.loadedLevelName = null;
			Random.InitState(0);
		}

		// A prefab, or a scene while it is built: out of the scene until Load.
		public static GameObject Prefab(string name) {
			GameObject go = new GameObject(name);
			go.isPrefab = true;
			return go;
		}

		// Puts a built tree into the scene, as loading a scene does: Awake and OnEnable run.
		public static void Load(GameObject root) {
			root.isPrefab = false;
			if(root.activeInHierarchy) {
				root.Changed(true);
			}
		}

		public static void Run(float seconds, float step = 1f / 30f) {
			for(float t = 0; t < seconds - 0.0001f; t += step) {
				Step(step);
			}
		}

		/// <summary>
		/// A frame here runs no FixedUpdate or LateUpdate, which Unity's player loop calls each
		/// frame; only Start, Update, invokes, coroutines and the queued destroys run.
		/// </summary>
		public static void Step(float step = 1f / 30f) {
			inStep = true;
			frameCount++;
			Time.deltaTime = step;
			Time.time += step;
			List<Component> live = new List<Component>();
			foreach(GameObject go in objects.ToArray()) {
				if(go.activeInHierarchy) {
					live.AddRange(go.components);
				}
			}
			foreach(Component c in live) {
				if(!c.started && c.isEnabled && c.gameObject.activeInHierarchy && !c.destroyed) {
					c.started = true;
					Call(c, "Start");
				}
			}
			foreach(Component c in live) {
				if(c.started && c.isEnabled && c.gameObject.activeInHierarchy && !c.destroyed) {
					Call(c, "Update");
				}
			}
			foreach(Invocation inv in invokes.ToArray()) {
				if(inv.time <= Time.time + 0.0001f && invokes.Remove(inv) && !inv.owner.destroyed) {
					Call(inv.owner, inv.method);
				}
			}
			foreach(Coroutine c in routines.ToArray()) {
				if(!c.done && !(c.wait is WaitForEndOfFrame) && Ready(c)) {
					Advance(c);
				}
			}
			inEndOfFrame = true;
			foreach(Coroutine c in routines.ToArray()) {
				if(!c.done && c.wait is WaitForEndOfFrame && c.frame <= frameCount) {
					Advance(c);
				}
			}
			inEndOfFrame = false;
			routines.RemoveAll(c => c.done);
			foreach(Object o in doomed.ToArray()) {
				Remove(o);
			}
			doomed.Clear();
			inStep = false;
		}

		static bool Ready(Coroutine c) {
			if(c.wait is Coroutine) {
				return ((Coroutine)c.wait).done;
			}
			if(c.wait is WWW) {
				return ((WWW)c.wait).isDone;
			}
			return frameCount > c.frame && Time.time >= c.until - 0.0001f;
		}

		internal static Coroutine StartCoroutine(MonoBehaviour owner, IEnumerator routine) {
			Coroutine c = new Coroutine();
			c.routine = routine;
			c.owner = owner;
			routines.Add(c);
			Advance(c);
			return c;
		}

		static void Advance(Coroutine c) {
			try {
				if(!c.routine.MoveNext()) {
					c.done = true;
					return;
				}
			} catch(Exception e) {
				c.done = true;
				Debug.LogError(e);
				return;
			}
			c.wait = c.routine.Current;
			c.frame = frameCount;
			c.until = 0;
			if(c.wait is WaitForSeconds) {
				c.until = Time.time + ((WaitForSeconds)c.wait).seconds;
			}
			if(c.wait is WaitForEndOfFrame && (!inStep || inEndOfFrame)) {
				c.frame = frameCount + 1;
			}
		}

		internal static void StopCoroutines(Component owner) {
			foreach(Coroutine c in routines) {
				if(c.owner == (object)owner) {
					c.done = true;
				}
			}
		}

		internal static void Invoke(MonoBehaviour owner, string method, float time) {
			Invocation inv = new Invocation();
			inv.time = Time.time + time;
			inv.owner = owner;
			inv.method = method;
			invokes.Add(inv);
		}

		internal static void CancelInvoke(Component owner) {
			invokes.RemoveAll(inv => inv.owner == (object)owner);
		}

		internal static void Destroy(Object obj) {
			if((object)obj != null && !doomed.Contains(obj)) {
				doomed.Add(obj);
			}
		}

		/// <summary>
		/// Destroyed objects get no OnDestroy call here, while Unity sends OnDestroy to destroyed
		/// scripts after their OnDisable.
		/// </summary>
		static void Remove(Object o) {
			if(o.destroyed) {
				return;
			}
			GameObject go = o as GameObject;
			if(go != null) {
				if(go.activeInHierarchy) {
					go.Changed(false);
				}
				if(go.transform.parent != null) {
					go.transform.parent.children.Remove(go.transform);
				}
				Kill(go);
			} else if(o is Component) {
				Component c = (Component)o;
				if(c.gameObject.activeInHierarchy) {
					c.Deactivate();
				}
				c.destroyed = true;
				c.gameObject.components.Remove(c);
				CancelInvoke(c);
			} else {
				o.destroyed = true;
			}
		}

		static void Kill(GameObject go) {
			go.destroyed = true;
			objects.Remove(go);
			foreach(Component c in go.components) {
				c.destroyed = true;
				Engine.StopCoroutines(c);
				CancelInvoke(c);
			}
			foreach(Transform child in go.transform.children) {
				Kill(child.gameObject);
			}
		}

		// Calls a message method of any access level found by name; none is not an error.
		internal static void Call(object target, string name) {
			Type type = target.GetType();
			string key = type.FullName + ":" + name;
			MethodInfo m;
			if(!methods.TryGetValue(key, out m)) {
				for(Type t = type; t != null && m == null; t = t.BaseType) {
					m = t.GetMethod(name, BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly, null, Type.EmptyTypes, null);
				}
				methods[key] = m;
			}
			if(m == null) {
				return;
			}
			try {
				object result = m.Invoke(target, null);
				if(result is IEnumerator && target is MonoBehaviour) {
					StartCoroutine((MonoBehaviour)target, (IEnumerator)result);
				}
			} catch(TargetInvocationException e) {
				Debug.LogError(e.InnerException);
			}
		}
	}
}
