// Stand-in for Unity's assets (not Unity's code): prefab files, Resources, JsonUtility (through Newtonsoft.Json).
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Runtime.CompilerServices;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using Newtonsoft.Json.Serialization;

namespace UnityEngine
{
	// A prefab file is one JSON node: name, active, layer, localPosition, localScale, components, children.
	internal static class Prefab
	{
		internal class Def { internal JObject node; internal string path, file; }
		internal static readonly Dictionary<string, GameObject> assets = new Dictionary<string, GameObject>();
		static readonly Dictionary<string, Type> types = new Dictionary<string, Type>();

		internal static GameObject Load(string path)
		{
			if (assets.TryGetValue(path, out var a)) return a;
			string file = Path.Combine(Engine.AssetsRoot, path + ".prefab");
			if (!File.Exists(file)) return null;
			var def = new Def { node = JObject.Parse(File.ReadAllText(file)), path = "", file = Path.GetFileName(path) };
			return Build(def, null, path);
		}

		// A fresh copy from the definition the original was built from.
		internal static GameObject Rebuild(GameObject src, Transform parent, bool stays, (Vector3 pos, Quaternion rot)? at)
		{
			if (src.def == null) throw new NotSupportedException("Instantiate: " + src.name + " was not loaded from a prefab");
			var go = Build(src.def, parent, null);
			if (at != null) { go.transform.position = at.Value.pos; go.transform.localRotation = at.Value.rot; }
			else if (stays) go.transform.position = go.transform.localPosition;
			if (go.activeInHierarchy) Engine.Activate(go);
			return go;
		}

		// An asset (path given) is cached before its fields are bound, so prefabs may refer to themselves.
		static GameObject Build(Def def, Transform parent, string asset)
		{
			var made = new Dictionary<string, GameObject>();
			var fields = new List<(Component, JObject)>();
			var go = Node(def.node, def.path, def.file, parent != null && parent is RectTransform, made, fields);
			go.asset = asset != null;
			if (asset != null) assets[asset] = go; else go.transform.Attach(parent);
			var ser = JsonUtility.Serializer(new Refs { made = made });
			foreach (var (c, j) in fields) Bind(c, j, ser);
			return go;
		}

		static GameObject Node(JObject n, string path, string file, bool rect, Dictionary<string, GameObject> made, List<(Component, JObject)> fields)
		{
			var comps = (n["components"] as JArray)?.OfType<JObject>().Select(j => (j, t: Find((string)j["type"]))).ToList() ?? new List<(JObject, Type)>();
			rect |= comps.Any(c => c.t == typeof(RectTransform) || c.t?.Namespace == "UnityEngine.UI" || c.t == typeof(Canvas));
			var go = new GameObject((string)n["name"] ?? (path == "" ? file : "GameObject"), rect) { asset = true };
			go.def = new Def { node = n, path = path, file = file };
			go.active = (bool?)n["active"] ?? true;
			if (n["layer"] != null) go.layer = n["layer"].Type == JTokenType.Integer ? (int)n["layer"] : LayerMask.NameToLayer((string)n["layer"]);
			if (n["localPosition"] is JArray p) go.transform.localPosition = V(p);
			if (n["localScale"] is JArray s) go.transform.localScale = V(s);
			made[path] = go;
			foreach (var (j, t) in comps)
			{
				if (t == null) { Debug.LogError($"{file}: no component type {j["type"]}"); continue; }
				fields.Add((go.AddQuiet(t), j));
			}
			foreach (var k in (n["children"] as JArray)?.OfType<JObject>() ?? Enumerable.Empty<JObject>())
			{
				var name = (string)k["name"] ?? "GameObject";
				var child = Node(k, path == "" ? name : path + "/" + name, file, rect, made, fields);
				child.asset = false;
				child.transform.Attach(go.transform);
			}
			return go;
		}

		static Vector3 V(JArray a) => new Vector3((float)a[0], (float)a[1], a.Count > 2 ? (float)a[2] : 0);

		internal static Type Find(string name)
		{
			if (name == null) return null;
			if (types.TryGetValue(name, out var t)) return t;
			try { Assembly.Load("Assembly-CSharp"); } catch (Exception) { }
			t = AppDomain.CurrentDomain.GetAssemblies().SelectMany(a => { try { return a.GetTypes(); } catch (ReflectionTypeLoadException e) { return e.Types.Where(x => x != null).ToArray(); } })
				.Where(x => typeof(Component).IsAssignableFrom(x) && (x.Name == name || x.FullName == name)).OrderBy(x => x.Assembly == typeof(Prefab).Assembly).FirstOrDefault();
			return types[name] = t;
		}

		// Field values: serialized fields by the field's type; engine components may also take their properties.
		static void Bind(Component c, JObject j, JsonSerializer ser)
		{
			foreach (var prop in j.Properties())
			{
				if (prop.Name == "type") continue;
				var f = JsonUtility.Fields(c.GetType()).FirstOrDefault(x => x.Name == prop.Name);
				var pi = f == null && (c.GetType().Assembly == typeof(Prefab).Assembly || prop.Name == "enabled") ? c.GetType().GetProperty(prop.Name) : null;
				var ft = f?.FieldType ?? pi?.PropertyType;
				if (ft == null) { Debug.LogError($"{c.GetType().Name} has no serialized field {prop.Name}"); continue; }
				var v = prop.Value.ToObject(ft, ser);
				if (f != null) f.SetValue(c, v); else pi.SetValue(c, v);
			}
		}

		// GameObject = asset path under Assets/; Component = path inside this prefab; other assets = placeholders.
		class Refs : JsonConverter
		{
			internal Dictionary<string, GameObject> made;
			public override bool CanConvert(Type t) => typeof(Object).IsAssignableFrom(t);
			public override bool CanWrite => false;
			public override void WriteJson(JsonWriter w, object v, JsonSerializer s) => throw new NotSupportedException();
			public override object ReadJson(JsonReader r, Type t, object existing, JsonSerializer s)
			{
				var path = r.Value as string;
				if (path == null) return null;
				if (t == typeof(GameObject))
				{
					var a = Load(path);
					if (a == null) Debug.LogError("Missing prefab: " + path);
					return a;
				}
				if (typeof(Component).IsAssignableFrom(t))
				{
					var c = made.TryGetValue(path, out var g) ? g.GetComponent(t) : null;
					if (c == null) Debug.LogError($"No {t.Name} at '{path}'");
					return c;
				}
				return Resources.Placeholder(t, path);
			}
		}
	}

	public class TextAsset : Object
	{
		public string text { get; internal set; }
		public override string ToString() => text;
	}
	public class Sprite : Object { }
	/// <summary>
	/// Every clip here reports a length of one second, unlike Unity, which gives the clip's real
	/// length.
	/// </summary>
	public class AudioClip : Object { public float length => 1; }

	public static class Resources
	{
		public static T Load<T>(string path) where T : Object => Load(path, typeof(T)) as T;
		public static Object Load(string path) => Load(path, typeof(Object));
		public static Object Load(string path, Type type)
		{
			// Sprites and clips always come back as fresh placeholder objects named after the
			// path, even when no such file exists. Unity returns null for a missing asset.
			if (type == typeof(Sprite) || type == typeof(AudioClip)) return Placeholder(type, path);
			string f = Path.Combine(Engine.AssetsRoot, "Resources", path);
			// Text assets are read only from .json files here, while Unity's Resources also loads
			// .txt, .bytes and other text extensions.
			if ((type == typeof(TextAsset) || type == typeof(Object)) && File.Exists(f + ".json"))
				return new TextAsset { name = Path.GetFileName(path), text = File.ReadAllText(f + ".json") };
			if (type.IsAssignableFrom(typeof(GameObject))) return Prefab.Load("Resources/" + path);
			return null;
		}
		internal static Object Placeholder(Type t, string name)
		{
			var o = (Object)Activator.CreateInstance(t, true);
			o.name = Path.GetFileName(name);
			return o;
		}
	}

	// Unity's rules: public fields and [SerializeField] private ones, no properties, delegates or statics;
	// objects made without running a constructor that takes arguments; enums as numbers.
	public static class JsonUtility
	{
		static readonly JsonSerializer plain = Serializer(null);
		public static string ToJson(object obj) => ToJson(obj, false);
		public static string ToJson(object obj, bool prettyPrint)
		{
			var w = new StringWriter();
			plain.Formatting = prettyPrint ? Formatting.Indented : Formatting.None;
			plain.Serialize(w, obj);
			return w.ToString();
		}
		public static T FromJson<T>(string json) => JToken.Parse(json).ToObject<T>(plain);


		internal static JsonSerializer Serializer(JsonConverter refs)
		{
			var s = new JsonSerializer { ContractResolver = Resolver.One, NullValueHandling = NullValueHandling.Ignore, ObjectCreationHandling = ObjectCreationHandling.Replace };
			if (refs != null) s.Converters.Add(refs);
			return s;
		}

		static readonly Dictionary<Type, FieldInfo[]> fields = new Dictionary<Type, FieldInfo[]>();
		internal static FieldInfo[] Fields(Type t)
		{
			lock (fields)
			{
				if (fields.TryGetValue(t, out var f)) return f;
				var l = new List<FieldInfo>();
				// Fields of any type pass this filter, so Newtonsoft.Json writes and reads
				// dictionaries and other types here, unlike Unity, whose serializer skips types it
				// does not support.
				for (var b = t; b != null && b != typeof(object) && b != typeof(Object); b = b.BaseType)
					l.InsertRange(0, b.GetFields(Engine.AnyInstance | BindingFlags.DeclaredOnly).Where(x =>
						(x.IsPublic || x.IsDefined(typeof(SerializeField))) && !x.IsDefined(typeof(NonSerializedAttribute)) && !x.IsInitOnly
						&& !typeof(Delegate).IsAssignableFrom(x.FieldType)));
				return fields[t] = l.ToArray();
			}
		}

		// As Unity reads it: no null strings, lists or arrays in what was read.
		static void FillNulls(object o)
		{
			foreach (var f in Fields(o.GetType()))
				if (f.GetValue(o) == null)
				{
					var t = f.FieldType;
					if (t == typeof(string)) f.SetValue(o, "");
					else if (t.IsArray) f.SetValue(o, Array.CreateInstance(t.GetElementType(), 0));
					else if (t.IsGenericType && t.GetGenericTypeDefinition() == typeof(List<>)) f.SetValue(o, Activator.CreateInstance(t));
				}
		}

		class Resolver : DefaultContractResolver
		{
			internal static readonly Resolver One = new Resolver();
			protected override List<MemberInfo> GetSerializableMembers(Type t) => Fields(t).Cast<MemberInfo>().ToList();
			protected override JsonProperty CreateProperty(MemberInfo m, MemberSerialization ms)
			{
				var p = base.CreateProperty(m, ms);
				p.Readable = p.Writable = true;
				return p;
			}
			protected override JsonObjectContract CreateObjectContract(Type t)
			{
				var c = base.CreateObjectContract(t);
				if (!t.IsValueType && !t.IsAbstract)
				{
					var ctor = t.GetConstructor(Engine.AnyInstance, Type.EmptyTypes);
					c.DefaultCreator = ctor != null ? () => ctor.Invoke(null) : () => RuntimeHelpers.GetUninitializedObject(t);
					c.DefaultCreatorNonPublic = false;
				}
				c.OnDeserializedCallbacks.Add((o, ctx) => FillNulls(o));
				return c;
			}
		}
	}
}
