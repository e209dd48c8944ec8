// Stand-in for Unity's engine: GameObject, Component, Behaviour (components, activity).
using System;
using System.Collections.Generic;
using System.Linq;

namespace UnityEngine
{
	/// <summary>
	/// Game objects keep a component list that starts with their own Transform. Parent links
	/// through that Transform decide activeInHierarchy. SetActive walks the subtree with Activate
	/// only when the effective activity flips. Component lookups skip destroyed components, and the
	/// in-children and in-parent searches skip inactive objects. Components and Behaviours forward
	/// their lookups to the owning GameObject.
	/// </summary>
	public sealed class GameObject : Object
	{
		internal readonly List<Component> _components = new List<Component>();
		internal bool _activeSelf = true, _isAsset, _dontDestroyOnLoad;
		readonly Transform _transform;
		public GameObject() : this("New Game Object") { }
		public GameObject(string name) : this(name, true) { }
		internal GameObject(string name, bool register)
		{
			this.name = name;
			_transform = new Transform(); _transform._go = this; _components.Add(_transform);
			if (register) EngineLoop.Register(this);
		}
		public Transform transform { get { return _transform; } }
		public GameObject gameObject { get { return this; } }
		/// <summary>Legacy shortcut (Unity 4).</summary>
		public Renderer renderer { get { return GetComponent<Renderer>(); } }
		/// <summary>
		/// Any int is stored here, whereas Unity rejects layers outside 0 to 31 with an error.
		/// </summary>
		public int layer { get; set; }
		public bool activeSelf { get { return _activeSelf; } }
		public bool activeInHierarchy { get { return _activeSelf && !_destroyed && (_transform._parent == null || _transform._parent._go.activeInHierarchy); } }

		public void SetActive(bool value)
		{
			if (_activeSelf == value) return;
			bool was = activeInHierarchy; _activeSelf = value;
			if (was != activeInHierarchy) Activate(!was);
		}

		// Runs Awake/OnEnable (or OnDisable) through the subtree whose activity changed.
		internal void Activate(bool active, bool destroying = false)
		{
			if (_isAsset) return;
			foreach (var c in _components.ToArray())
			{
				if (c._destroyed || c._go != this || (!destroying && activeInHierarchy != active)) continue;
				if (c is MonoBehaviour mb) { if (active) mb.OnBecameActive(); else mb.OnBecameInactive(); }
			}
			foreach (var ch in _transform._children.ToArray())
				if (ch._go._activeSelf && !ch._go._destroyed && ch._parent == _transform) ch._go.Activate(active, destroying);
		}

		public T AddComponent<T>() where T : Component { return (T)AddComponent(typeof(T)); }
		public Component AddComponent(Type type)
		{
			if (type == typeof(Transform)) return _transform;
			var c = (Component)Activator.CreateInstance(type, true);
			c._go = this; _components.Add(c);
			if (c is MonoBehaviour mb) { EngineLoop.RegisterBehaviour(mb); if (!_isAsset && activeInHierarchy) mb.OnBecameActive(); }
			return c;
		}

		public T GetComponent<T>() { return (T)(object)GetComponent(typeof(T)); }
		public Component GetComponent(Type type) { foreach (var c in _components) if (!c._destroyed && type.IsInstanceOfType(c)) return c; return null; }
		public T[] GetComponents<T>() { return GetComponents(typeof(T)).Cast<T>().ToArray(); }
		public Component[] GetComponents(Type type) { return _components.Where(c => !c._destroyed && type.IsInstanceOfType(c)).ToArray(); }
		public T GetComponentInChildren<T>() { return (T)(object)GetComponentInChildren(typeof(T), false); }
		public Component GetComponentInChildren(Type type, bool includeInactive)
		{
			if (!includeInactive && !activeInHierarchy) return null;
			var c = GetComponent(type); if (c != null) return c;
			foreach (var ch in _transform._children) { c = ch._go.GetComponentInChildren(type, includeInactive); if (c != null) return c; }
			return null;
		}
		public T[] GetComponentsInChildren<T>() { return GetComponentsInChildren<T>(false); }
		public T[] GetComponentsInChildren<T>(bool includeInactive) { return GetComponentsInChildren(typeof(T), includeInactive).Cast<T>().ToArray(); }
		public Component[] GetComponentsInChildren(Type type, bool includeInactive) { var l = new List<Component>(); Collect(type, includeInactive, l); return l.ToArray(); }
		void Collect(Type type, bool includeInactive, List<Component> l)
		{
			if (!includeInactive && !activeInHierarchy) return;
			l.AddRange(GetComponents(type));
			foreach (var ch in _transform._children) ch._go.Collect(type, includeInactive, l);
		}
		public T GetComponentInParent<T>() { return (T)(object)GetComponentInParent(typeof(T)); }
		public Component GetComponentInParent(Type type)
		{
			for (var t = _transform; t != null; t = t._parent) if (t._go.activeInHierarchy) { var c = t._go.GetComponent(type); if (c != null) return c; }
			return null;
		}

	}

	public class Component : Object
	{
		internal GameObject _go;
		public GameObject gameObject { get { return _go; } }
		public Transform transform { get { return _go?.transform; } }
		public override string name { get { return _go != null ? _go.name : base.name; } set { if (_go != null) _go.name = value; else base.name = value; } }
		// Legacy shortcut properties (Unity 4).
		public Camera camera { get { return _go.GetComponent<Camera>(); } }
		public AudioSource audio { get { return _go.GetComponent<AudioSource>(); } }

		public T GetComponent<T>() { return _go.GetComponent<T>(); }
		public Component GetComponent(Type type) { return _go.GetComponent(type); }
		public T[] GetComponents<T>() { return _go.GetComponents<T>(); }
		public T GetComponentInChildren<T>() { return _go.GetComponentInChildren<T>(); }
		public T[] GetComponentsInChildren<T>() { return _go.GetComponentsInChildren<T>(); }
		public T[] GetComponentsInChildren<T>(bool includeInactive) { return _go.GetComponentsInChildren<T>(includeInactive); }
		public T GetComponentInParent<T>() { return _go.GetComponentInParent<T>(); }
	}

	public class Behaviour : Component
	{
		internal bool _enabled = true;
		public bool enabled
		{
			get { return _enabled; }
			set { if (_enabled == value) return; _enabled = value; OnEnabledChanged(); }
		}
		public bool isActiveAndEnabled { get { return _enabled && _go != null && _go.activeInHierarchy; } }
		internal virtual void OnEnabledChanged() { }
	}
}
