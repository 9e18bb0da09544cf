// Stand-in for Unity's object model (not Unity's code): Object, GameObject, Component, Behaviour, MonoBehaviour, Transform.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;

namespace UnityEngine
{
	public class Object
	{
		string _name = "";
		internal bool destroyed;
		public virtual string name { get => _name; set => _name = value; }

		static bool Dead(Object o) => (object)o == null || o.destroyed;
		public static bool operator ==(Object a, Object b) => Dead(a) ? Dead(b) : !Dead(b) && ReferenceEquals(a, b);
		public static bool operator !=(Object a, Object b) => !(a == b);
		public static implicit operator bool(Object o) => !Dead(o);
		public override bool Equals(object o) => o is Object u ? this == u : o == null && destroyed;
		public override int GetHashCode() => base.GetHashCode();
		public override string ToString() => $"{name} ({GetType().Name})";

		public static T Instantiate<T>(T original) where T : Object => Clone(original, null, false, null);
		public static T Instantiate<T>(T original, Transform parent) where T : Object => Clone(original, parent, false, null);
		public static T Instantiate<T>(T original, Transform parent, bool worldPositionStays) where T : Object => Clone(original, parent, worldPositionStays, null);
		public static T Instantiate<T>(T original, Vector3 position, Quaternion rotation) where T : Object => Clone(original, null, false, (position, rotation));
		public static T Instantiate<T>(T original, Vector3 position, Quaternion rotation, Transform parent) where T : Object => Clone(original, parent, false, (position, rotation));

		/// <summary>
		/// Every copy here is rebuilt from the prefab definition its source was loaded from. So
		/// objects built in code and Object types other than GameObject and Component throw, and
		/// changes made to the source at runtime are not carried over. Unity clones any object in
		/// its current state and appends (Clone) to the copy's name.
		/// </summary>
		static T Clone<T>(T original, Transform parent, bool stays, (Vector3, Quaternion)? at) where T : Object
		{
			if (Dead(original)) throw new ArgumentException("The Object you want to instantiate is null.");
			GameObject src = original as GameObject ?? (original as Component)?.gameObject;
			if (src == null) throw new NotSupportedException("Instantiate of " + original.GetType().Name);
			GameObject go = Prefab.Rebuild(src, parent, stays, at);
			if (original is GameObject) return go as T;
			return go.comps[src.comps.IndexOf((Component)(object)original)] as T;
		}

		public static void Destroy(Object obj) => Destroy(obj, 0);
		public static void Destroy(Object obj, float t)
		{
			if (Dead(obj)) return;
			if (t <= 0) Engine.endDestroy.Add(obj); else Engine.timedDestroy.Add((obj, Time.now + t));
		}
		public static void DontDestroyOnLoad(Object target)
		{
			var go = target as GameObject ?? (target as Component)?.gameObject;
			if (go) Engine.kept.Add(go.transform.root.gameObject);
		}
	}

	public sealed class GameObject : Object
	{
		internal readonly List<Component> comps = new List<Component>();
		internal Transform tr;
		internal bool active = true, asset;
		internal Prefab.Def def;
		public int layer;

		public GameObject(string name) : this(name, false) { Engine.roots.Add(this); }
		internal GameObject(string name, bool rect)
		{
			this.name = name;
			tr = rect ? new RectTransform() : new Transform();
			tr.go = this;
			comps.Add(tr);
		}

		public Transform transform => tr;
		public GameObject gameObject => this;
		public bool activeSelf => active;
		public bool activeInHierarchy => !destroyed && active && (tr.p == null ? !asset : tr.p.go.activeInHierarchy);
		internal bool ActiveChain => active && (tr.p == null || tr.p.go.ActiveChain);

		public void SetActive(bool value)
		{
			if (active == value) return;
			bool was = activeInHierarchy;
			active = value;
			Engine.Refresh(this, was);
		}

		public T AddComponent<T>() where T : Component => (T)AddComponent(typeof(T));
		public Component AddComponent(Type t)
		{
			var c = AddQuiet(t);
			if (c is MonoBehaviour && activeInHierarchy) Engine.Activate(this);
			return c;
		}
		internal Component AddQuiet(Type t)
		{
			if (typeof(Transform).IsAssignableFrom(t))
			{
				if (t == typeof(RectTransform) && !(tr is RectTransform)) tr.Become(new RectTransform());
				return tr;
			}
			foreach (RequireComponent rc in t.GetCustomAttributes(typeof(RequireComponent), true))
				if (GetComponent(rc.m_Type0) == null) AddQuiet(rc.m_Type0);
			var c = (Component)Activator.CreateInstance(t, true);
			c.go = this;
			comps.Add(c);
			return c;
		}

		public T GetComponent<T>() => (T)(object)GetComponent(typeof(T));
		public Component GetComponent(Type t) => comps.FirstOrDefault(t.IsInstanceOfType);
		public T[] GetComponents<T>() => comps.OfType<T>().ToArray();
		public T GetComponentInChildren<T>(bool includeInactive = false) => (T)(object)GetComponentInChildren(typeof(T), includeInactive);
		public Component GetComponentInChildren(Type t, bool includeInactive) => Walk(includeInactive).Select(g => g.GetComponent(t)).FirstOrDefault(c => c != null);
		public T[] GetComponentsInChildren<T>(bool includeInactive = false) => Walk(includeInactive).SelectMany(g => g.GetComponents<T>()).ToArray();
		public T GetComponentInParent<T>()
		{
			for (var t = tr; t != null; t = t.p)
				if (t.go.ActiveChain && t.go.GetComponent(typeof(T)) is Component c) return (T)(object)c;
			return default;
		}
		internal IEnumerable<GameObject> Walk(bool includeInactive)
		{
			if (!includeInactive && !ActiveChain) yield break;
			yield return this;
			foreach (var k in tr.kids.ToArray())
				foreach (var g in k.go.Walk(includeInactive)) yield return g;
		}
	}

	public class Component : Object
	{
		internal GameObject go;
		public GameObject gameObject => go;
		public Transform transform => go.tr;
		public override string name { get => go.name; set => go.name = value; }
		public T GetComponent<T>() => go.GetComponent<T>();
		public Component GetComponent(Type t) => go.GetComponent(t);
		public T[] GetComponents<T>() => go.GetComponents<T>();
		public T GetComponentInChildren<T>(bool includeInactive = false) => go.GetComponentInChildren<T>(includeInactive);
		public T[] GetComponentsInChildren<T>(bool includeInactive = false) => go.GetComponentsInChildren<T>(includeInactive);
		public T GetComponentInParent<T>() => go.GetComponentInParent<T>();
	}

	public class Behaviour : Component
	{
		internal bool en = true;
		public bool enabled
		{
			get => en;
			set
			{
				if (en == value) return;
				en = value;
				if (this is MonoBehaviour mb) Engine.EnableChanged(mb);
			}
		}
		public bool isActiveAndEnabled => en && go.activeInHierarchy;
	}

	public class Coroutine : YieldInstruction { internal bool done; }
	public class YieldInstruction { }
	public sealed class WaitForSeconds : YieldInstruction { internal float s; public WaitForSeconds(float seconds) { s = seconds; } }

	public class MonoBehaviour : Behaviour
	{
		internal bool awoken, started, onEnabled;
		public Coroutine StartCoroutine(IEnumerator routine) => Engine.StartRoutine(this, routine);
	}

	public class Transform : Component, IEnumerable
	{
		internal Transform p;
		internal List<Transform> kids = new List<Transform>();
		Vector3 lp, ls = Vector3.one;
		Quaternion lr = Quaternion.identity;

		internal void Become(Transform n)
		{
			n.go = go; n.p = p; n.kids = kids; n.lp = lp; n.ls = ls; n.lr = lr;
			foreach (var k in kids) k.p = n;
			if (p != null) p.kids[p.kids.IndexOf(this)] = n;
			go.comps[go.comps.IndexOf(this)] = n;
			go.tr = n;
			destroyed = true;
		}

		public Transform parent => p;
		public Transform root => p == null ? this : p.root;
		public int childCount => kids.Count;
		public Transform GetChild(int i) => kids[i];
		public IEnumerator GetEnumerator() => kids.ToList().GetEnumerator();
		public Vector3 localPosition { get => lp; set => lp = value; }
		public Vector3 localScale { get => ls; set => ls = value; }
		public Quaternion localRotation { get => lr; set => lr = value; }
		public Vector3 lossyScale => p == null ? ls : Vector3.Scale(p.lossyScale, ls);
		public Vector3 position
		{
			// The world position here only adds each parent's scaled local offset and ignores
			// every rotation. Unity also turns the offset by the parents' rotations, so the two
			// differ whenever a parent is rotated.
			get => p == null ? lp : p.position + Vector3.Scale(p.lossyScale, lp);
			set => lp = p == null ? value : Div(value - p.position, p.lossyScale);
		}
		static Vector3 Div(Vector3 a, Vector3 b) => new Vector3(b.x == 0 ? 0 : a.x / b.x, b.y == 0 ? 0 : a.y / b.y, b.z == 0 ? 0 : a.z / b.z);

		public void SetParent(Transform parent) => SetParent(parent, true);
		public void SetParent(Transform parent, bool worldPositionStays)
		{
			if (parent == this.p) return;
			bool was = go.activeInHierarchy;
			Vector3 wp = position, ws = lossyScale;
			Attach(parent);
			if (worldPositionStays) { position = wp; ls = p == null ? ws : Div(ws, p.lossyScale); }
			Engine.Refresh(go, was);
		}
		internal void Attach(Transform parent)
		{
			if (p != null) p.kids.Remove(this); else Engine.roots.Remove(go);
			p = parent;
			if (p != null) p.kids.Add(this); else if (!go.asset && !go.destroyed) Engine.roots.Add(go);
		}
		public void SetSiblingIndex(int i)
		{
			if (p == null) { Engine.roots.Remove(go); Engine.roots.Insert(Math.Clamp(i, 0, Engine.roots.Count), go); return; }
			p.kids.Remove(this);
			p.kids.Insert(Math.Clamp(i, 0, p.kids.Count), this);
		}
		public void SetAsLastSibling() => SetSiblingIndex(int.MaxValue);

		public Transform Find(string path)
		{
			Transform t = this;
			foreach (var part in path.Split('/'))
			{
				t = t.kids.FirstOrDefault(k => k.go.name == part);
				if (t == null) return null;
			}
			return t;
		}
	}

	public sealed class RectTransform : Transform
	{
		public Vector2 anchorMin = new Vector2(.5f, .5f), anchorMax = new Vector2(.5f, .5f), pivot = new Vector2(.5f, .5f), sizeDelta = new Vector2(100, 100);
		public Vector2 anchoredPosition
		{
			get => new Vector2(localPosition.x, localPosition.y);
			set => localPosition = new Vector3(value.x, value.y, localPosition.z);
		}
		public Vector2 offsetMin
		{
			get => anchoredPosition - Vector2.Scale(sizeDelta, pivot);
			set { var d = value - offsetMin; sizeDelta -= d; anchoredPosition += Vector2.Scale(d, Vector2.one - pivot); }
		}
		public Vector2 offsetMax
		{
			get => anchoredPosition + Vector2.Scale(sizeDelta, Vector2.one - pivot);
			set { var d = value - offsetMax; sizeDelta += d; anchoredPosition += Vector2.Scale(d, pivot); }
		}
	}

	[AttributeUsage(AttributeTargets.Field)] public sealed class SerializeField : Attribute { }
	[AttributeUsage(AttributeTargets.Class, AllowMultiple = true)]
	public sealed class RequireComponent : Attribute
	{
		public Type m_Type0;
		public RequireComponent(Type t) { m_Type0 = t; }
	}
}
