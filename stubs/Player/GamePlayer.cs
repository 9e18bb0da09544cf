// Console player: plays Unity's player, the phone's touch screen and its back key over the engine stand-in.
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using System.Text;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;

public class GamePlayer
{
	public bool Ended;
	GameObject pressed, over;
	Vector2 touchPos;

	public GamePlayer(string dataDir = "savedata", string platform = "Android", string language = "English")
	{
		Engine.Reset();
		Application.persistentDataPath = dataDir;
		Application.platform = Enum.Parse<RuntimePlatform>(platform, true);
		Application.systemLanguage = Enum.Parse<SystemLanguage>(language, true);
		string canvas = "Prefabs/Common/GameCanvas";
		Engine.SceneTable = new Dictionary<string, string[]>
		{
			["Boot"] = new[] { "Prefabs/Boot/BootSingleton", "Prefabs/Boot/BootMain" },
			["Demo"] = new[] { canvas, "Prefabs/Demo/DemoMain" },
			["Title"] = new[] { canvas, "Prefabs/Title/TitleMain" },
			["Home"] = new[] { canvas, "Prefabs/Home/HomeMain" },
			["Stage"] = new[] { canvas, "Prefabs/Stage/StageMain" },
		};
		Engine.LoadScene("Boot");
	}

	public string Do(string commandLine)
	{
		var a = commandLine.Trim().Split(' ', StringSplitOptions.RemoveEmptyEntries);
		if (a.Length == 0 || a[0].StartsWith("#")) return "";
		if (Ended) return "the game has ended";
		string arg = a.Length > 1 ? string.Join(" ", a.Skip(1)) : null;
		switch (a[0])
		{
			case "wait": return Run((int)Math.Round((arg == null ? 1 : Num(arg)) * 60));
			case "show": return Show();
			case "tap": return Tap(arg);
			case "press": return Press(arg);
			case "move": return Move(arg);
			case "release": return Release();
			case "touch":
				touchPos = a.Length > 2 ? new Vector2(Num(a[1]), Num(a[2])) : new Vector2(Screen.width / 2, Screen.height / 2);
				Touch(TouchPhase.Began); Run(1);
				Touch(TouchPhase.Ended); return Run(1);
			case "slide":
				var s = Find<Slider>(a.Length > 2 ? a[1] : null);
				if (s == null) return "no slider " + (a.Length > 1 ? a[1] : "");
				return Safe(() => s.value = Num(a[2]));
			case "back": Engine.KeysDown.Add(KeyCode.Escape); return Run(1);
			case "focus":
				// Sends focus lost and then focus regained to every live behaviour in a single
				// step, with no frames between them, unlike a real app switch.
				foreach (var v in new[] { false, true }) foreach (var mb in Live<MonoBehaviour>()) Engine.Send(mb, "OnApplicationFocus", v);
				return "";
			case "quit": Ended = true; return "";
		}
		return "unknown command: " + a[0];
	}

	static float Num(string s) => float.Parse(s, CultureInfo.InvariantCulture);

	string Run(int frames)
	{
		for (int i = 0; i < frames && !Ended; i++)
		{
			if (pressed != null && Engine.Touches.Count == 0) Touch(TouchPhase.Stationary);
			Engine.Frame();
			Ended = Engine.QuitRequested;
		}
		return Ended ? "the game quit" : "";
	}

	void Touch(TouchPhase phase)
	{
		Engine.Touches.Clear();
		Engine.Touches.Add(new UnityEngine.Touch { position = touchPos, phase = phase, tapCount = 1 });
	}

	// Active objects in hierarchy order; a ScrollRect's content as the screen shows it, left to right.
	static IEnumerable<GameObject> Walk(GameObject g)
	{
		if (!g || !g.activeSelf) yield break;
		yield return g;
		var kids = g.transform.Cast<Transform>();
		if (g.GetComponentInParent<ScrollRect>()?.content == g.transform) kids = kids.OrderBy(k => k.localPosition.x);
		foreach (Transform k in kids) foreach (var x in Walk(k.gameObject)) yield return x;
	}
	static IEnumerable<T> Live<T>() => Engine.Roots.SelectMany(Walk).SelectMany(g => g.GetComponents<T>());

	// A button's handle: its UISetupObject entry's value, else its object's name.
	static string Handle(GameObject g)
	{
		for (var t = g.transform; t != null; t = t.parent)
			foreach (var u in t.GetComponents<UISetupObject>())
				foreach (var e in u.root && u.button?.list != null ? u.button.list : new List<UISetupPathValue>())
					if ((string.IsNullOrEmpty(e.path) ? u.root : u.root.Find(e.path)) == g.transform)
						return !string.IsNullOrEmpty(e.value) ? e.value : e.key ?? g.name;
		return g.name;
	}

	// Buttons with handles made unique by #k where several share one.
	static List<(Button b, string handle, string bare)> Buttons()
	{
		var l = Live<Button>().Select(b => (b, h: Handle(b.gameObject))).ToList();
		var seen = new Dictionary<string, int>();
		return l.Select(x =>
		{
			if (l.Count(y => y.h == x.h) < 2) return (x.b, x.h, x.h);
			seen[x.h] = seen.GetValueOrDefault(x.h) + 1;
			return (x.b, x.h + "#" + seen[x.h], x.h);
		}).ToList();
	}

	static string Reason(Button b)
	{
		if (!b.enabled) return "disabled";
		if (!b.interactable) return "not interactable";
		for (var t = b.transform; t != null; t = t.parent)
			foreach (var g in t.GetComponents<CanvasGroup>().Where(g => g.enabled))
			{
				if (!g.blocksRaycasts) return "a CanvasGroup above blocks raycasts";
				if (!g.interactable) return "not interactable (CanvasGroup)";
			}
		var drawn = Engine.Roots.SelectMany(Walk).ToList();
		// Only an enabled Image anchored to fill its parent counts as covering the button. In
		// Unity, any raycast-target Graphic drawn over it, of any size, would take the touch.
		if (drawn.Skip(drawn.IndexOf(b.gameObject) + Walk(b.gameObject).Count()).Any(FullScreenImage)) return "a full-screen image above covers it";
		return Live<EventSystem>().Any(e => e.enabled) ? null : "EventSystem disabled";
	}

	// An image stretched over its parent, as a window's background that takes every touch.
	static bool FullScreenImage(GameObject g) =>
		g.GetComponent<Image>() is Image i && i.enabled && g.transform is RectTransform r && r.anchorMin == Vector2.zero && r.anchorMax == Vector2.one;

	string Show()
	{
		var sb = new StringBuilder(Engine.SceneName + "\n");
		var buttons = Buttons();
		foreach (var g in Engine.Roots.SelectMany(Walk))
		{
			foreach (var t in g.GetComponents<Text>())
				if (t.enabled && !string.IsNullOrEmpty(t.text)) sb.Append("  ").Append(t.text.Replace("\r", "").Replace('\n', ' ')).Append('\n');
			foreach (var s in g.GetComponents<Slider>()) sb.Append("  <").Append(s.name).Append(' ').Append(s.value.ToString("0.##", CultureInfo.InvariantCulture)).Append(">\n");
			foreach (var x in buttons.Where(x => x.b.gameObject == g))
			{
				var r = Reason(x.b);
				sb.Append("  [").Append(x.handle).Append(']').Append(r == null ? "" : " (can't tap: " + r + ")").Append('\n');
			}
		}
		return sb.ToString();
	}

	// By exact handle ("ok#2") or by bare handle: the topmost (last drawn) that can be tapped, else the topmost.
	static Button FindButton(string name)
	{
		var l = Buttons();
		return l.FirstOrDefault(x => x.handle == name).b ?? l.LastOrDefault(x => x.bare == name && Reason(x.b) == null).b
			?? l.LastOrDefault(x => x.bare == name).b;
	}

	static T Find<T>(string name) where T : Component
	{
		var l = Live<T>().ToList();
		return l.LastOrDefault(c => Handle(c.gameObject) == name) ?? l.LastOrDefault(c => c.name == name);
	}

	// As Unity's event system: an exception in a handler is logged and play goes on.
	static string Safe(Action a)
	{
		try { a(); return ""; }
		catch (Exception e) { Debug.LogError(e); return "exception: " + e.Message; }
	}

	static void Raise(GameObject g, EventTriggerType id)
	{
		if (!g) return;
		var data = new PointerEventData(Live<EventSystem>().FirstOrDefault());
		foreach (var t in g.GetComponents<EventTrigger>()) if (t.enabled) t.Raise(id, data);
	}

	string Tap(string name)
	{
		var b = FindButton(name ?? "");
		if (b == null) return "no button " + name;
		var r = Reason(b);
		if (r != null) return $"can't tap {name}: {r}";
		return Safe(() =>
		{
			Raise(b.gameObject, EventTriggerType.PointerDown);
			Raise(b.gameObject, EventTriggerType.PointerUp);
			Raise(b.gameObject, EventTriggerType.PointerClick);
			// Unlike Unity's event system, no raycast picks the target, and PointerDown,
			// PointerUp, PointerClick and onClick all fire within one call without a frame between
			// them.
			b.onClick.Invoke();
		});
	}

	// A held touch: targets are buttons (by handle) or objects with an EventTrigger (by name).
	GameObject Target(string name) => FindButton(name ?? "")?.gameObject ?? Find<EventTrigger>(name)?.gameObject;

	Vector2 ScreenPos(GameObject g)
	{
		var cam = g.transform.root.GetComponentInChildren<Camera>() ?? Camera.main;
		return cam ? (Vector2)cam.WorldToScreenPoint(g.transform.position) : new Vector2(Screen.width / 2, Screen.height / 2);
	}

	string Press(string name)
	{
		var g = Target(name);
		if (g == null) return "no button " + name;
		var b = g.GetComponent<Button>();
		var r = b ? Reason(b) : null;
		if (r != null && r != "not interactable") return $"can't press {name}: {r}";
		pressed = over = g;
		touchPos = ScreenPos(g);
		Touch(TouchPhase.Began);
		return Safe(() => { Raise(g, EventTriggerType.PointerEnter); Raise(g, EventTriggerType.PointerDown); });
	}

	string Move(string name)
	{
		if (pressed == null) return "no touch is held";
		var g = Target(name);
		if (g == null) return "no button " + name;
		touchPos = ScreenPos(g);
		Touch(TouchPhase.Moved);
		var r = Safe(() => { Raise(over, EventTriggerType.PointerExit); over = g; Raise(g, EventTriggerType.PointerEnter); });
		return r + Run(1);
	}

	string Release()
	{
		if (pressed == null) return "no touch is held";
		Touch(TouchPhase.Ended);
		var r = Safe(() =>
		{
			Raise(pressed, EventTriggerType.PointerUp);
			if (over == pressed)
			{
				Raise(pressed, EventTriggerType.PointerClick);
				var b = pressed ? pressed.GetComponent<Button>() : null;
				if (b && Reason(b) == null) b.onClick.Invoke();
			}
			Raise(over, EventTriggerType.PointerExit);
		});
		pressed = over = null;
		return r + Run(1);
	}
}
