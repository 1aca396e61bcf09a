// Stands in for UnityEngine's object model: Object, GameObject, Component, Behaviour, MonoBehaviour, attributes.
using System;
using System.Collections;
using System.Collections.Generic;

namespace UnityEngine
{
	public class Object
	{
		internal bool destroyed;
		string _name;
		public virtual string name { get { return _name; } set { _name = value; } }

		static bool IsNull(Object o) { return (object)o == null || o.destroyed; }
		public static bool operator ==(Object x, Object y) { bool a = IsNull(x), b = IsNull(y); return a || b ? a && b : ReferenceEquals(x, y); }
		public static bool operator !=(Object x, Object y) { return !(x == y); }
		public override bool Equals(object other) { return other is Object o ? this == o : other == null && IsNull(this); }
		public override int GetHashCode() { return base.GetHashCode(); }
		public override string ToString() { return name + " (" + GetType().FullName + ")"; }

		public static void Destroy(Object obj) { Destroy(obj, 0f); }
		public static void Destroy(Object obj, float t) { if ((object)obj != null) ConsoleEngine.destroyQueue.Add((obj, Time.timeAsDouble + t)); }
		public static void DestroyImmediate(Object obj) { ConsoleEngine.DestroyNow(obj); }
		public static void DontDestroyOnLoad(Object target)
		{
			GameObject go = target as GameObject ?? (target as Component)?.gameObject;
			if (go != null) go.transform.root.gameObject.dontDestroy = true;
		}
		public static T Instantiate<T>(T original, Transform parent) where T : Object { return (T)Cloner.Clone(original, parent, false, default, default); }
		public static T Instantiate<T>(T original, Vector3 position, Quaternion rotation, Transform parent) where T : Object { return (T)Cloner.Clone(original, parent, true, position, rotation); }
		public static T FindObjectOfType<T>() where T : Object
		{
			foreach (GameObject go in ConsoleEngine.all)
				if (go.activeInHierarchy)
				{
					if (go is T g) return g;
					foreach (Component c in go.components) if (c is T t) return t;
				}
			return null;
		}
	}

	public sealed class GameObject : Object
	{
		internal readonly List<Component> components = new List<Component>();
		internal Transform _transform;
		internal bool activeSelfFlag = true, dontDestroy, asset;
		public string tag { get; set; } = "Untagged";

		public GameObject(string name, params Type[] components)
		{
			this.name = name;
			// Every GameObject gets a RectTransform here, where Unity gives plain objects a
			// Transform.
			_transform = new RectTransform();
			_transform.go = this;
			this.components.Add(_transform);
			ConsoleEngine.all.Add(this);
			foreach (Type t in components) AddComponent(t);
		}

		public Transform transform { get { return _transform; } }
		public GameObject gameObject { get { return this; } }
		public bool activeSelf { get { return activeSelfFlag; } }
		public bool activeInHierarchy { get { return !destroyed && !asset && activeSelfFlag && (_transform._parent == null || _transform._parent.go.activeInHierarchy); } }

		public void SetActive(bool value)
		{
			if (activeSelfFlag == value || destroyed) return;
			bool was = activeInHierarchy;
			activeSelfFlag = value;
			if (ConsoleEngine.building) return;
			if (value && activeInHierarchy) ConsoleEngine.Activate(this);
			else if (!value && was) ConsoleEngine.Deactivate(this);
		}

		public T AddComponent<T>() where T : Component { return (T)AddComponent(typeof(T)); }
		public Component AddComponent(Type type)
		{
			if (typeof(Transform).IsAssignableFrom(type)) return _transform;
			foreach (RequireComponent r in type.GetCustomAttributes(typeof(RequireComponent), true))
				if (GetComponent(r.m_Type0) == null) AddComponent(r.m_Type0);
			Component c = (Component)Activator.CreateInstance(type, true);
			Attach(c);
			if (!ConsoleEngine.building && c is MonoBehaviour mb && activeInHierarchy) ConsoleEngine.ActivateOne(mb);
			return c;
		}
		internal void Attach(Component c)
		{
			c.go = this;
			components.Add(c);
			ConsoleEngine.Register(c);
		}

		public static GameObject FindGameObjectWithTag(string tag)
		{
			// A tag that is not defined gives null here, unlike Unity, which throws a
			// UnityException.
			foreach (GameObject go in ConsoleEngine.all) if (go.tag == tag && go.activeInHierarchy) return go;
			return null;
		}

		public Component GetComponent(Type type) { foreach (Component c in components) if (type.IsInstanceOfType(c)) return c; return null; }
		public T GetComponent<T>() { foreach (Component c in components) if (c is T t) return t; return default(T); }
		public T GetComponentInChildren<T>() { return GetComponentInChildren<T>(false); }
		public T GetComponentInChildren<T>(bool includeInactive)
		{
			var l = new List<T>();
			Collect(this, includeInactive, l, true);
			return l.Count > 0 ? l[0] : default(T);
		}
		public T[] GetComponentsInChildren<T>() { return GetComponentsInChildren<T>(false); }
		public T[] GetComponentsInChildren<T>(bool includeInactive) { var l = new List<T>(); Collect(this, includeInactive, l, false); return l.ToArray(); }
		public void GetComponentsInChildren<T>(bool includeInactive, List<T> result) { result.Clear(); Collect(this, includeInactive, result, false); }
		public T GetComponentInParent<T>()
		{
			for (Transform t = _transform; t != null; t = t._parent) { T c = t.go.GetComponent<T>(); if (c != null) return c; }
			return default(T);
		}

		internal bool ActiveChain() { return activeSelfFlag && (_transform._parent == null || _transform._parent.go.ActiveChain()); }
		static bool Collect<T>(GameObject go, bool inactive, List<T> l, bool first)
		{
			if (!inactive && !go.ActiveChain()) return false;
			foreach (Component c in go.components) if (c is T t) { l.Add(t); if (first) return true; }
			foreach (Transform ch in go._transform.children) if (Collect(ch.go, inactive, l, first) && first) return true;
			return false;
		}
	}

	public class Component : Object
	{
		internal GameObject go;
		public override string name { get { return go.name; } set { go.name = value; } }
		public Transform transform { get { return go._transform; } }
		public GameObject gameObject { get { return go; } }
		public Component GetComponent(Type type) { return go.GetComponent(type); }
		public T GetComponent<T>() { return go.GetComponent<T>(); }
		public T GetComponentInChildren<T>() { return go.GetComponentInChildren<T>(); }
		public T[] GetComponentsInChildren<T>() { return go.GetComponentsInChildren<T>(); }
		public void GetComponentsInChildren<T>(bool includeInactive, List<T> result) { go.GetComponentsInChildren(includeInactive, result); }
		public T GetComponentInParent<T>() { return go.GetComponentInParent<T>(); }
	}

	public class Behaviour : Component
	{
		internal bool enabledFlag = true;
		public bool enabled
		{
			get { return enabledFlag; }
			set
			{
				if (enabledFlag == value) return;
				enabledFlag = value;
				if (this is MonoBehaviour mb && mb.awoken && !destroyed && go.activeInHierarchy && !ConsoleEngine.building)
				{
					if (value && !mb.enableSent) { mb.enableSent = true; ConsoleEngine.Send(mb, "OnEnable"); }
					else if (!value && mb.enableSent) { mb.enableSent = false; ConsoleEngine.Send(mb, "OnDisable"); }
				}
			}
		}
		public bool isActiveAndEnabled { get { return enabledFlag && !destroyed && go.activeInHierarchy; } }
	}

	public class MonoBehaviour : Behaviour
	{
		internal bool awoken, started, enableSent;
		internal readonly List<Coroutine> routines = new List<Coroutine>();

		public Coroutine StartCoroutine(IEnumerator routine)
		{
			if (destroyed || !go.activeInHierarchy)
			{
				ConsoleEngine.Print("Error: Coroutine couldn't be started because the the game object '" + go.name + "' is inactive!");
				return null;
			}
			return Coroutine.Start(this, routine);
		}
		public void StopCoroutine(Coroutine routine) { if (routine != null) routine.Stop(); }
		/// <summary>
		/// Empty body: the coroutines keep running, unlike Unity, which stops those started under
		/// that method name.
		/// </summary>
		public void StopCoroutine(string methodName) { }
		public void StopAllCoroutines() { foreach (Coroutine c in routines.ToArray()) c.Stop(); }
	}

	[AttributeUsage(AttributeTargets.Field)] public sealed class SerializeField : Attribute { }
	[AttributeUsage(AttributeTargets.Field)] public sealed class HideInInspector : Attribute { }
	/// <summary>
	/// Min and max are dropped, where Unity keeps them as fields.
	/// </summary>
	[AttributeUsage(AttributeTargets.Field)] public sealed class RangeAttribute : Attribute { public RangeAttribute(float min, float max) { } }
	[AttributeUsage(AttributeTargets.Field, AllowMultiple = true)] public class HeaderAttribute : Attribute { public HeaderAttribute(string header) { } }
	[AttributeUsage(AttributeTargets.Class, AllowMultiple = true)] public sealed class RequireComponent : Attribute { public Type m_Type0; public RequireComponent(Type requiredComponent) { m_Type0 = requiredComponent; } }

	public class UnityException : Exception { }
}
