// Stand-in for Unity's engine: Object (Unity null semantics, Destroy, Instantiate, Find), ScriptableObject and the script attributes.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;

namespace UnityEngine
{
	public class Object
	{
		static int _nextId;
		internal int _id = --_nextId;
		internal bool _destroyed;
		string _name = "";
		public virtual string name { get { return _name; } set { _name = value; } }

		static bool IsNull(Object o) { return ReferenceEquals(o, null) || o._destroyed; }
		public static bool operator ==(Object a, Object b) { bool an = IsNull(a), bn = IsNull(b); return an || bn ? an && bn : ReferenceEquals(a, b); }
		public static bool operator !=(Object a, Object b) { return !(a == b); }
		public static implicit operator bool(Object o) { return !IsNull(o); }
		public override bool Equals(object o) { return o is Object u ? this == u : o == null && IsNull(this); }
		public override int GetHashCode() { return _id; }
		public override string ToString() { return name + " (" + GetType().FullName + ")"; }

		public static void Destroy(Object obj) { Destroy(obj, 0f); }
		public static void Destroy(Object obj, float t) { if (!IsNull(obj)) EngineLoop.ScheduleDestroy(obj, t); }
		public static void DestroyImmediate(Object obj) { if (!IsNull(obj)) EngineLoop.DestroyNow(obj); }
		public static void DontDestroyOnLoad(Object target)
		{
			var go = target as GameObject ?? (target as Component)?.gameObject;
			if (go != null) go.transform.root.gameObject._dontDestroyOnLoad = true;
		}

		public static Object FindObjectOfType(Type type) { return FindObjectsOfType(type).FirstOrDefault(); }
		public static Object[] FindObjectsOfType(Type type)
		{
			var r = new List<Object>();
			foreach (var go in EngineLoop.AllGameObjects)
			{
				if (!go.activeInHierarchy) continue;
				if (type.IsInstanceOfType(go)) r.Add(go);
				foreach (var c in go._components) if (!c._destroyed && type.IsInstanceOfType(c)) r.Add(c);
			}
			foreach (var so in EngineLoop._scriptables) if (!so._destroyed && type.IsInstanceOfType(so)) r.Add(so);
			return r.ToArray();
		}

		public static Object Instantiate(Object original) { return Instantiate(original, null, false, null, null); }
		public static Object Instantiate(Object original, Vector3 position, Quaternion rotation) { return Instantiate(original, null, false, position, rotation); }
		public static T Instantiate<T>(T original) where T : Object { return (T)Instantiate(original, null, false, null, null); }

		static Object Instantiate(Object original, Transform parent, bool worldSpace, Vector3? pos, Quaternion? rot)
		{
			if (IsNull(original)) throw new ArgumentException("The Object you want to instantiate is null.");
			GameObject srcGo = original as GameObject ?? (original as Component)?.gameObject;
			if (srcGo == null)
			{
				// Objects that are neither a GameObject nor a Component are cloned shallowly in
				// this stub, so arrays, lists and nested serializable classes stay shared with the
				// original. Unity copies their serialized data into the clone.
				var copy = (Object)original.MemberwiseClone(); copy._id = --_nextId; copy.name = original.name + "(Clone)";
				copy.OnInstantiated();
				return copy;
			}
			var map = new Dictionary<object, object>(ReferenceEqualityComparer.Instance);
			var root = CloneGameObjects(srcGo, map);
			root.name = srcGo.name + "(Clone)";
			foreach (var kv in map.ToArray()) if (kv.Key is Component sc && !(sc is Transform)) CopyFields(sc, (Component)kv.Value, map);
			var rt = root.transform;
			if (parent != null) rt.SetParentQuiet(parent, worldSpace);
			if (pos.HasValue) rt.position = pos.Value;
			if (rot.HasValue) rt.rotation = rot.Value;
			foreach (var kv in map) if (kv.Value is GameObject g) EngineLoop.Register(g);
			if (root.activeInHierarchy) root.Activate(true);
			return (Object)map[original];
		}

		static GameObject CloneGameObjects(GameObject src, Dictionary<object, object> map)
		{
			var go = new GameObject(src.name, false);
			map[src] = go; map[src.transform] = go.transform;
			go.layer = src.layer; go._activeSelf = src._activeSelf;
			var st = src.transform; var t = go.transform;
			t._localPosition = st._localPosition; t._localRotation = st._localRotation; t._localScale = st._localScale;
			foreach (var c in src._components)
			{
				if (c is Transform || c._destroyed) continue;
				var nc = (Component)Activator.CreateInstance(c.GetType(), true);
				nc._go = go; go._components.Add(nc); map[c] = nc;
				if (nc is MonoBehaviour nmb) EngineLoop.RegisterBehaviour(nmb);
				if (c is Behaviour b) ((Behaviour)nc)._enabled = b._enabled;
			}
			foreach (var ch in st._children) { var cc = CloneGameObjects(ch.gameObject, map); cc.transform.SetParentQuiet(t, false); }
			return go;
		}

		static readonly Dictionary<Type, FieldInfo[]> _fieldCache = new Dictionary<Type, FieldInfo[]>();
		internal static FieldInfo[] UserFields(Type type)
		{
			lock (_fieldCache)
			{
				if (_fieldCache.TryGetValue(type, out var fs)) return fs;
				var l = new List<FieldInfo>();
				for (var t = type; t != null && t != typeof(MonoBehaviour) && t != typeof(Behaviour) && t != typeof(Component) && t != typeof(Object) && t != typeof(ScriptableObject) && t != typeof(object); t = t.BaseType)
					l.AddRange(t.GetFields(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly));
				return _fieldCache[type] = l.ToArray();
			}
		}
		// A [Serializable] class of the game or a library (not the runtime's own types), which Unity copies by value.
		static bool IsSerializableClass(Type t) { var ns = t.Namespace ?? ""; return !t.IsValueType && t.IsDefined(typeof(SerializableAttribute), false) && !typeof(Delegate).IsAssignableFrom(t) && ns != "System" && !ns.StartsWith("System."); }
		static bool IsSerialized(FieldInfo f) { return !Attribute.IsDefined(f, typeof(NonSerializedAttribute)) && (f.IsPublic || f.IsDefined(typeof(SerializeField), true)); }

		// Unity copies the serialized fields; non-serialized ones keep what the constructor made, unless it made nothing.
		static void CopyFields(object src, object dst, Dictionary<object, object> map)
		{
			foreach (var f in UserFields(src.GetType()))
			{
				if (f.IsInitOnly) continue;
				var v = f.GetValue(src);
				if (v == null) { f.SetValue(dst, null); continue; }
				if (!f.FieldType.IsValueType && !(v is string) && !(v is Object) && f.GetValue(dst) != null)
				{
					var t = v.GetType();
					bool serialized = IsSerialized(f) && (v is Array || (t.IsGenericType && t.GetGenericTypeDefinition() == typeof(List<>)) || IsSerializableClass(t));
					if (!serialized) continue;
				}
				f.SetValue(dst, CopyValue(v, map));
			}
		}

		static object CopyValue(object v, Dictionary<object, object> map)
		{
			if (v == null || v is string || v.GetType().IsPrimitive || v.GetType().IsEnum) return v;
			if (v is Object o) return map.TryGetValue(o, out var m) ? m : o;
			if (map.TryGetValue(v, out var done)) return done;
			var t = v.GetType();
			if (v is Array a && !t.GetElementType().IsPrimitive)
			{
				var na = Array.CreateInstance(t.GetElementType(), a.Length); map[v] = na;
				for (int i = 0; i < a.Length; i++) na.SetValue(CopyValue(a.GetValue(i), map), i);
				return na;
			}
			if (v is Array pa) return pa.Clone();
			if (t.IsGenericType && t.GetGenericTypeDefinition() == typeof(List<>))
			{
				var nl = (IList)Activator.CreateInstance(t); map[v] = nl;
				foreach (var e in (IList)v) nl.Add(CopyValue(e, map));
				return nl;
			}
			if (IsSerializableClass(t))
			{
				var c = MemberwiseCopy(v); map[v] = c;
				foreach (var f in t.GetFields(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic))
					if (!f.IsInitOnly) f.SetValue(c, CopyValue(f.GetValue(v), map));
				return c;
			}
			return v;
		}
		static readonly MethodInfo _mwc = typeof(object).GetMethod("MemberwiseClone", BindingFlags.Instance | BindingFlags.NonPublic);
		static object MemberwiseCopy(object o) { return _mwc.Invoke(o, null); }
		internal virtual void OnInstantiated() { }
	}

	public class ScriptableObject : Object
	{
		public ScriptableObject() { }
		public static T CreateInstance<T>() where T : ScriptableObject { return (T)CreateInstance(typeof(T)); }
		public static ScriptableObject CreateInstance(Type type)
		{
			var so = (ScriptableObject)Activator.CreateInstance(type, true);
			so.OnInstantiated();
			return so;
		}
		internal override void OnInstantiated()
		{
			_destroyed = false; EngineLoop._scriptables.Add(this);
			EngineLoop.Call(this, "Awake"); EngineLoop.Call(this, "OnEnable");
		}
	}

	[AttributeUsage(AttributeTargets.Field)] public sealed class SerializeField : Attribute { }
	[AttributeUsage(AttributeTargets.Field)] public sealed class HideInInspector : Attribute { }
	[AttributeUsage(AttributeTargets.Class)] public sealed class ExecuteInEditMode : Attribute { }
}
