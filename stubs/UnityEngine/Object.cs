// Stand-in for the game engine (UnityEngine): objects, game objects, components and behaviours.
// Not the engine: only what the game's scripts call, with the engine's rules for activation,
// messages and destruction.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Reflection;

namespace UnityEngine {
	public class Object {
		[NonSerialized] internal bool destroyed;
		[NonSerialized] string _name;

		public virtual string name { get { return _name; } set { _name = value; } }

		public static void Destroy(Object obj) {
			Engine.Destroy(obj);
		}

		// Deep copy of a prefab's tree: components with their serialized fields, references that
		// point inside the prefab remapped to the copy.
		public static GameObject Instantiate(GameObject original) {
			Dictionary<Object, Object> map = new Dictionary<Object, Object>();
			GameObject copy = CopyTree(original, null, map);
			foreach(KeyValuePair<Object, Object> pair in map) {
				if(pair.Key is Component && !(pair.Key is Transform)) {
					CopyFields(pair.Key, pair.Value, map);
				}
			}
			// The root keeps the original's name here, while Unity's Instantiate appends "(Clone)"
			// to the root's name.
			copy.isPrefab = false;
			if(copy.activeInHierarchy) {
				copy.Changed(true);
			}
			return copy;
		}

		static GameObject CopyTree(GameObject source, Transform parent, Dictionary<Object, Object> map) {
			GameObject go = new GameObject(source.name);
			go.isPrefab = true;
			go.active = source.activeSelf;
			map[source] = go;
			map[source.transform] = go.transform;
			go.transform.localPosition = source.transform.localPosition;
			go.transform.localRotation = source.transform.localRotation;
			go.transform.localScale = source.transform.localScale;
			if(parent != null) {
				go.transform.parent = parent;
				go.isPrefab = false;
			}
			foreach(Component c in source.components) {
				Component nc = (Component)Activator.CreateInstance(c.GetType(), true);
				nc.gameObject = go;
				go.components.Add(nc);
				map[c] = nc;
			}
			foreach(Transform child in source.transform.children) {
				CopyTree(child.gameObject, go.transform, map);
			}
			return go;
		}

		static void CopyFields(object source, object target, Dictionary<Object, Object> map) {
			for(Type t = source.GetType(); t != null && t != typeof(object); t = t.BaseType) {
				bool own = t.Assembly == typeof(Object).Assembly;
				foreach(FieldInfo f in t.GetFields(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly)) {
					// Non-public fields of types from this assembly are copied with no
					// SerializeField check, while Unity copies a private field only when it
					// carries SerializeField.
					if(f.IsNotSerialized || typeof(Delegate).IsAssignableFrom(f.FieldType) || (!own && !f.IsPublic)) {
						continue;
					}
					f.SetValue(target, CopyValue(f.GetValue(source), map));
				}
			}
		}

		static object CopyValue(object value, Dictionary<Object, Object> map) {
			if(value is Object) {
				Object mapped;
				return map.TryGetValue((Object)value, out mapped) ? mapped : value;
			}
			Array array = value as Array;
			if(array != null) {
				Array copy = (Array)array.Clone();
				for(int i = 0; i < copy.Length; i++) {
					copy.SetValue(CopyValue(array.GetValue(i), map), i);
				}
				return copy;
			}
			// A List<T> value takes this path and comes out empty, since its fields are private to
			// the runtime library, while Unity copies a serialized List's items.
			if(value != null && value.GetType().IsClass && value.GetType().IsSerializable && !(value is string)) {
				object copy = Activator.CreateInstance(value.GetType(), true);
				CopyFields(value, copy, map);
				return copy;
			}
			return value;
		}

		public static bool operator ==(Object a, Object b) {
			bool a_null = (object)a == null || a.destroyed;
			bool b_null = (object)b == null || b.destroyed;
			if(a_null || b_null) {
				return a_null && b_null;
			}
			return ReferenceEquals(a, b);
		}

		public static bool operator !=(Object a, Object b) {
			return !(a == b);
		}

		public static implicit operator bool(Object o) {
			return o != null;
		}
	}

	public class GameObject : Object {
		[NonSerialized] internal List<Component> components = new List<Component>();
		[NonSerialized] internal bool isPrefab;
		[NonSerialized] internal bool active = true;
		[NonSerialized] Transform _transform;

		public GameObject(string name) {
			this.name = name;
			_transform = new Transform();
			_transform.gameObject = this;
			Engine.objects.Add(this);
		}

		public Transform transform { get { return _transform; } }
		public GameObject gameObject { get { return this; } }
		public bool activeSelf { get { return active; } }

		public bool activeInHierarchy {
			get {
				if(destroyed || !active) {
					return false;
				}
				return _transform.parent == null ? !isPrefab : _transform.parent.gameObject.activeInHierarchy;
			}
		}

		public void SetActive(bool value) {
			if(value == active) {
				return;
			}
			bool was = activeInHierarchy;
			active = value;
			if(was != activeInHierarchy) {
				Changed(!was);
			}
		}

		// Runs Awake/OnEnable or OnDisable down the part of the tree whose activity changed.
		internal void Changed(bool now) {
			foreach(Component c in components.ToArray()) {
				if(now) {
					c.Activate();
				} else {
					c.Deactivate();
				}
			}
			foreach(Transform child in _transform.children.ToArray()) {
				if(child.gameObject.active) {
					child.gameObject.Changed(now);
				}
			}
		}

		public T GetComponent<T>() where T : class {
			if(_transform is T) {
				return _transform as T;
			}
			foreach(Component c in components) {
				if(c is T && !c.destroyed) {
					return c as T;
				}
			}
			return null;
		}

		/// <summary>
		/// The Transform is never in the result, as it is kept out of components, while Unity's
		/// GetComponents also returns it when it matches T.
		/// </summary>
		public T[] GetComponents<T>() where T : class {
			List<T> found = new List<T>();
			foreach(Component c in components) {
				if(c is T && !c.destroyed) {
					found.Add(c as T);
				}
			}
			return found.ToArray();
		}

		public T AddComponent<T>() where T : Component, new() {
			T c = new T();
			c.gameObject = this;
			components.Add(c);
			if(activeInHierarchy) {
				c.Activate();
			}
			return c;
		}

		// Calls the method of that name, of any access level, on every component; no receiver is
		// not an error.
		public void SendMessage(string methodName) {
			if(!activeInHierarchy) {
				return;
			}
			// Unity's SendMessage by default logs an error when no component has the method; this
			// stub stays silent.
			foreach(Component c in components.ToArray()) {
				Engine.Call(c, methodName);
			}
		}

		public static GameObject Find(string name) {
			foreach(GameObject go in Engine.objects) {
				if(go.name == name && go.activeInHierarchy) {
					return go;
				}
			}
			return null;
		}
	}

	public class Component : Object {
		[NonSerialized] GameObject _gameObject;
		[NonSerialized] internal bool awakened;
		[NonSerialized] internal bool started;

		public GameObject gameObject { get { return _gameObject; } internal set { _gameObject = value; } }
		public Transform transform { get { return _gameObject.transform; } }
		public override string name { get { return _gameObject.name; } set { _gameObject.name = value; } }

		public T GetComponent<T>() where T : class {
			return _gameObject.GetComponent<T>();
		}

		internal bool isEnabled { get { return !(this is Behaviour) || ((Behaviour)this).enabled; } }

		internal void Activate() {
			if(!awakened) {
				awakened = true;
				Engine.Call(this, "Awake");
				if(destroyed || !_gameObject.activeInHierarchy) {
					return;
				}
			}
			if(isEnabled) {
				Engine.Call(this, "OnEnable");
			}
		}

		internal void Deactivate() {
			if(awakened && isEnabled) {
				Engine.Call(this, "OnDisable");
			}
			Engine.StopCoroutines(this);
		}
	}

	public class Transform : Component {
		public Vector3 localPosition;
		public Vector3 localScale = Vector3.one;
		public Quaternion localRotation = new Quaternion(0, 0, 0, 1);
		[NonSerialized] Transform _parent;
		[NonSerialized] internal List<Transform> children = new List<Transform>();

		// No hierarchy maths: world and local values are the same.
		public Quaternion rotation { get { return localRotation; } set { localRotation = value; } }
		public int childCount { get { return children.Count; } }

		public Transform GetChild(int index) {
			return children[index];
		}

		/// <summary>
		/// Only direct children are matched by exact name, while Unity's Transform.Find also takes
		/// a path such as "a/b".
		/// </summary>
		public Transform Find(string name) {
			foreach(Transform child in children) {
				if(child.name == name) {
					return child;
				}
			}
			return null;
		}

		public Transform parent {
			get { return _parent; }
			set {
				bool was = gameObject.activeInHierarchy;
				if(_parent != null) {
					_parent.children.Remove(this);
				}
				_parent = value;
				if(value != null) {
					value.children.Add(this);
				}
				if(was != gameObject.activeInHierarchy) {
					gameObject.Changed(!was);
				}
			}
		}
	}

	public class Behaviour : Component {
		bool m_Enabled = true;

		public bool enabled {
			get { return m_Enabled; }
			set {
				if(m_Enabled == value) {
					return;
				}
				m_Enabled = value;
				if(awakened && gameObject.activeInHierarchy) {
					Engine.Call(this, value ? "OnEnable" : "OnDisable");
				}
			}
		}
	}

	public class MonoBehaviour : Behaviour {
		public Coroutine StartCoroutine(IEnumerator routine) {
			return Engine.StartCoroutine(this, routine);
		}

		public void Invoke(string methodName, float time) {
			Engine.Invoke(this, methodName, time);
		}

		public void CancelInvoke() {
			Engine.CancelInvoke(this);
		}
	}

	public class YieldInstruction {
	}

	public sealed class WaitForEndOfFrame : YieldInstruction {
	}

	public sealed class WaitForSeconds : YieldInstruction {
		internal float seconds;

		public WaitForSeconds(float seconds) {
			this.seconds = seconds;
		}
	}

	public sealed class Coroutine : YieldInstruction {
		internal IEnumerator routine;
		internal MonoBehaviour owner;
		internal bool done;
		internal object wait;
		internal int frame;
		internal float until;
	}

	[AttributeUsage(AttributeTargets.Field)]
	public class HideInInspector : Attribute {
	}
}
