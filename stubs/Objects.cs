// Stand-in for the Unity engine: objects, the hierarchy, components, Instantiate and Destroy.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;

namespace UnityEngine
{
	[AttributeUsage(AttributeTargets.Field)]
	public sealed class SerializeField : Attribute
	{
	}

	public class Object
	{
		private		string		_name;
		internal	bool		destroyed;

		public virtual string	name { get { return _name; } set { _name = value; } }

		static bool		Dead(Object o) { return ReferenceEquals(o, null) || o.destroyed; }

		public static bool operator ==(Object a, Object b) { return Dead(a) ? Dead(b) : ReferenceEquals(a, b); }
		public static bool operator !=(Object a, Object b) { return !(a == b); }
		public static implicit operator bool(Object o) { return !Dead(o); }
		public override bool	Equals(object o) { return ReferenceEquals(this, o); }
		public override int		GetHashCode() { return base.GetHashCode(); }
		public override string	ToString() { return name; }

		public static Object	FindObjectOfType(Type type)
		{
			return GameObject.Live().SelectMany(g => g.components).FirstOrDefault(type.IsInstanceOfType);
		}

		public static T[]	FindObjectsOfType<T>()
		{
			return GameObject.Live().SelectMany(g => g.components).OfType<T>().ToArray();
		}

		/// <summary>Removes an object with its children, sending OnDestroy to their scripts in the scene; a destroyed object equals null.</summary>
		public static void	Destroy(Object o)
		{
			if (!o)
				return;
			o.destroyed = true;
			var c = o as Component;
			if (c != null)
			{
				c.gameObject.components.Remove(c);
				return;
			}
			var g = (GameObject)o;
			if (!g.transform.root.gameObject.prefab)
				foreach (var s in g.components.OfType<MonoBehaviour>().ToArray())
					Engine.Send(s, "OnDestroy");
			foreach (var child in g.transform.children.ToArray())
				Destroy(child.gameObject);
			foreach (var comp in g.components)
				comp.destroyed = true;
			g.transform.SetParent(null);
			GameObject.all.Remove(g);
		}

		/// <summary>A deep copy of the original's hierarchy; references inside it point at the copies.</summary>
		public static T		Instantiate<T>(T original) where T : Object
		{
			var go = original as GameObject ?? ((Component)(Object)original).gameObject;
			var map = new Dictionary<Object, Object>();
			var copy = Copy(go, null, map);
			copy.name = go.name + "(Clone)";
			foreach (var pair in map.Where(p => p.Key is Component && !(p.Key is Transform)))
				for (var t = pair.Key.GetType(); t != typeof(MonoBehaviour) && t != typeof(Component); t = t.BaseType)
					foreach (var f in t.GetFields(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
						if (!f.IsDefined(typeof(NonSerializedAttribute), false) && !typeof(Delegate).IsAssignableFrom(f.FieldType))
							f.SetValue(pair.Value, CopyValue(f.GetValue(pair.Key), map));
			return (T)map[original];
		}

		public static T		Instantiate<T>(T original, Vector3 position, Quaternion rotation) where T : Object
		{
			var copy = Instantiate(original);
			var t = (copy as GameObject ?? ((Component)(Object)copy).gameObject).transform;
			t.position = position;
			t.rotation = rotation;
			return copy;
		}

		static GameObject	Copy(GameObject go, Transform parent, Dictionary<Object, Object> map)
		{
			var copy = new GameObject(go.name, go.transform is RectTransform ? new[] { typeof(RectTransform) } : new Type[0]);
			map[go] = copy;
			map[go.transform] = copy.transform;
			copy.SetActive(go.activeSelf);
			copy.transform.SetParent(parent);
			copy.transform.localPosition = go.transform.localPosition;
			copy.transform.localScale = go.transform.localScale;
			copy.transform.rotation = go.transform.rotation;
			foreach (var c in go.components.Where(c => !(c is Transform)))
				map[c] = copy.AddComponent(c.GetType());
			foreach (var child in go.transform.children)
				Copy(child.gameObject, copy.transform, map);
			return copy;
		}

		static object	CopyValue(object v, Dictionary<Object, Object> map)
		{
			Object copy;
			if (v is Object)
				return map.TryGetValue((Object)v, out copy) ? copy : v;
			if (v is Events.UnityEvent)
				return Activator.CreateInstance(v.GetType());
			var array = v as Array;
			if (array != null)
			{
				array = (Array)array.Clone();
				for (int i = 0; i < array.Length; i++)
					array.SetValue(CopyValue(array.GetValue(i), map), i);
				return array;
			}
			var list = v as IList;
			if (list == null || !v.GetType().IsGenericType)
				return v;
			var newList = (IList)Activator.CreateInstance(v.GetType());
			foreach (var item in list)
				newList.Add(CopyValue(item, map));
			return newList;
		}
	}

	public sealed class GameObject : Object
	{
		internal static List<GameObject>	all = new List<GameObject>();

		internal	List<Component>		components = new List<Component>();
		internal	bool				prefab;
		private		bool				_active = true;

		public		Transform			transform { get; private set; }
		public		bool				activeSelf { get { return _active; } }
		public		bool				activeInHierarchy { get { return _active && (transform.parent == null || transform.parent.gameObject.activeInHierarchy); } }

		public GameObject(string name, params Type[] components)
		{
			this.name = name;
			transform = (Transform)Attach(components.Contains(typeof(RectTransform)) ? new RectTransform() : new Transform());
			all.Add(this);
			foreach (var type in components.Where(t => t != typeof(RectTransform)))
				AddComponent(type);
		}

		/// <summary>Objects of the running scene: not destroyed, not in a prefab, active.</summary>
		internal static IEnumerable<GameObject>	Live()
		{
			return all.Where(g => !g.transform.root.gameObject.prefab && g.activeInHierarchy).ToList();
		}

		Component	Attach(Component c)
		{
			c.gameObject = this;
			components.Add(c);
			return c;
		}

		public Component	AddComponent(Type type) { return Attach((Component)Activator.CreateInstance(type, true)); }
		public T			AddComponent<T>() where T : Component { return (T)AddComponent(typeof(T)); }
		public T			GetComponent<T>() { return components.OfType<T>().FirstOrDefault(); }
		public void			SetActive(bool value) { _active = value; }

		public static GameObject	Find(string name)
		{
			return Live().FirstOrDefault(g => g.name == name);
		}
	}

	public class Component : Object
	{
		public		GameObject		gameObject { get; internal set; }
		public		Transform		transform { get { return gameObject.transform; } }
		public override string		name { get { return gameObject.name; } set { gameObject.name = value; } }

		public T		GetComponent<T>() { return gameObject.GetComponent<T>(); }

		public T[]		GetComponentsInChildren<T>()
		{
			var found = new List<T>();
			if (gameObject.activeInHierarchy)
			{
				found.AddRange(gameObject.components.OfType<T>());
				foreach (var child in transform.children)
					found.AddRange(child.GetComponentsInChildren<T>());
			}
			return found.ToArray();
		}
	}

	public enum Space
	{
		World,
		Self
	}

	/// <summary>Plain: positions add up from the parents; rotation and scale do not change them.</summary>
	public class Transform : Component
	{
		private		Transform			_parent;
		internal	List<Transform>		children = new List<Transform>();

		public		Vector3			localPosition { get; set; }
		public		Vector3			localScale { get; set; } = Vector3.one;
		public		Quaternion		rotation { get; set; }
		public		int				childCount { get { return children.Count; } }
		public		Transform		root { get { return _parent == null ? this : _parent.root; } }
		public		Transform		parent { get { return _parent; } set { SetParent(value); } }

		public Vector3	position
		{
			get { return _parent == null ? localPosition : _parent.position + localPosition; }
			set { localPosition = _parent == null ? value : value - _parent.position; }
		}

		/// <summary>Keeps the world position.</summary>
		public void		SetParent(Transform newParent)
		{
			var world = position;
			if (_parent != null)
				_parent.children.Remove(this);
			_parent = newParent;
			if (newParent != null)
				newParent.children.Add(this);
			position = world;
		}

		public Transform	GetChild(int index) { return children[index]; }

		public void		Translate(Vector3 translation, Space relativeTo = Space.Self)
		{
			localPosition += translation;
		}

		public Transform	FindChild(string path)
		{
			var found = this;
			foreach (var part in path.Split('/'))
			{
				found = found.children.FirstOrDefault(c => c.name == part);
				if (found == null)
					return null;
			}
			return found;
		}
	}

	public class RectTransform : Transform
	{
	}

	public class YieldInstruction
	{
	}

	public class WaitForSeconds : YieldInstruction
	{
		internal	float	seconds;

		public WaitForSeconds(float seconds) { this.seconds = seconds; }
	}

	public sealed class Coroutine : YieldInstruction
	{
		private		IEnumerator		_routine;
		private		float			_wakeAt;
		private		int				_lastFrame = -1;
		internal	bool			done;

		internal Coroutine(IEnumerator routine) { _routine = routine; }

		/// <summary>Runs to the next yield once its wait is over, at most once a frame.</summary>
		internal void	Resume()
		{
			if (done || _lastFrame == Engine.frame || Time.time < _wakeAt)
				return;
			_lastFrame = Engine.frame;
			try
			{
				done = !_routine.MoveNext();
			}
			catch (Exception e)
			{
				done = true;
				Debug.Log(e);
			}
			var wait = done ? null : _routine.Current as WaitForSeconds;
			_wakeAt = Time.time + (wait != null ? wait.seconds : 0);
		}
	}

	public class MonoBehaviour : Component
	{
		internal	bool				awoken, started;
		internal	List<Coroutine>		routines = new List<Coroutine>();

		public Coroutine	StartCoroutine(IEnumerator routine)
		{
			var coroutine = new Coroutine(routine);
			routines.Add(coroutine);
			coroutine.Resume();
			return coroutine;
		}
	}
}
