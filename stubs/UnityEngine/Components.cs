// Stand-in for Unity's built-in components (not Unity's code): Camera, Animator, renderers, audio, 2D physics, Canvas.
using System;
using System.Collections.Generic;
using System.Linq;

namespace UnityEngine
{
	// Orthographic camera over a 1280x720 screen.
	public class Camera : Behaviour
	{
		public float orthographicSize = 5;
		public float aspect => (float)Screen.width / Screen.height;
		/// <summary>
		/// Returns the first enabled Camera in any root, whatever its tag; Unity's Camera.main
		/// returns the first enabled camera tagged MainCamera.
		/// </summary>
		public static Camera main => Engine.roots.SelectMany(r => r.Walk(false)).Select(g => g.GetComponent<Camera>()).FirstOrDefault(c => c != null && c.enabled);
		float W => 2 * orthographicSize * aspect;
		float H => 2 * orthographicSize;
		/// <summary>
		/// Always orthographic and ignores the camera's rotation, unlike Unity's projection.
		/// </summary>
		public Vector3 WorldToViewportPoint(Vector3 p) { var c = transform.position; return new Vector3((p.x - c.x) / W + .5f, (p.y - c.y) / H + .5f, p.z - c.z); }
		public Vector3 ViewportToWorldPoint(Vector3 v) { var c = transform.position; return new Vector3(c.x + (v.x - .5f) * W, c.y + (v.y - .5f) * H, c.z + v.z); }
		public Vector3 ScreenToWorldPoint(Vector3 s) => ViewportToWorldPoint(new Vector3(s.x / Screen.width, s.y / Screen.height, s.z));
		public Vector3 WorldToScreenPoint(Vector3 p) { var v = WorldToViewportPoint(p); return new Vector3(v.x * Screen.width, v.y * Screen.height, v.z); }
	}

	// No clips: a state "plays" for 0.5 s after each Play or SetTrigger.
	public class Animator : Behaviour
	{
		double t0 = Time.now;
		string state = "";
		readonly Dictionary<string, float> values = new Dictionary<string, float>();
		public void Play(string stateName, int layer = -1, float normalizedTime = 0) { state = stateName; t0 = Time.now - normalizedTime * .5; }
		public void SetTrigger(string name) { state = name; t0 = Time.now; }
		public void SetFloat(string name, float value) => values[name] = value;
		public AnimatorStateInfo GetCurrentAnimatorStateInfo(int layer) => new AnimatorStateInfo { normalizedTime = (float)((Time.now - t0) / .5) };
	}
	public struct AnimatorStateInfo { public float normalizedTime; }

	public class Renderer : Behaviour
	{
		public Vector2 size = Vector2.one;
		public Bounds bounds { get { var s = transform.lossyScale; return new Bounds(transform.position, new Vector3(Math.Abs(s.x * size.x), Math.Abs(s.y * size.y), 0)); } }
	}
	public class SpriteRenderer : Renderer
	{
		public Color color = Color.white;
		public Sprite sprite;
	}

	// Nothing is heard; a clip "plays" for its length (1 s) unless it loops.
	public class AudioSource : Behaviour
	{
		public AudioClip clip;
		public float volume = 1;
		public bool loop;
		double end = -1;
		public bool isPlaying => end >= 0 && (loop || Time.unow < end);
		public void Play() => end = Time.unow + (clip ? clip.length : 0);
		public void Stop() => end = -1;
		/// <summary>
		/// Does nothing here, whereas Unity plays the clip.
		/// </summary>
		public void PlayOneShot(AudioClip c, float volumeScale = 1) { }
	}

	public struct LayerMask
	{
		static readonly string[] names = { "Default", "TransparentFX", "Ignore Raycast", null, "Water", "UI", null, null, "PlayerDamage", "EnemyDamage", "PlayerAttack", "EnemyAttack", "Player", "Enemy" };
		public static int NameToLayer(string name) => Array.IndexOf(names, name);
	}

	public class Collider2D : Behaviour
	{
		public Vector2 offset;
		internal virtual Vector2 Size => Vector2.zero;
		public Bounds bounds
		{
			get
			{
				var s = transform.lossyScale;
				var c = transform.position + new Vector3(offset.x * s.x, offset.y * s.y);
				return new Bounds(new Vector3(c.x, c.y), new Vector3(Math.Abs(Size.x * s.x), Math.Abs(Size.y * s.y)));
			}
		}
	}
	public class BoxCollider2D : Collider2D
	{
		public Vector2 size = Vector2.one;
		internal override Vector2 Size => size;
	}

	// Overlap queries over the enabled colliders of active objects, on the layers of the mask.
	public static class Physics2D
	{
		static IEnumerable<Collider2D> All(int mask) => Engine.roots.ToArray().SelectMany(r => r.Walk(false)).Where(g => (mask & 1 << g.layer) != 0)
			.SelectMany(g => g.GetComponents<Collider2D>()).Where(c => c.enabled);
		public static Collider2D[] OverlapAreaAll(Vector2 a, Vector2 b, int layerMask = -1)
		{
			float x0 = Math.Min(a.x, b.x), x1 = Math.Max(a.x, b.x), y0 = Math.Min(a.y, b.y), y1 = Math.Max(a.y, b.y);
			return All(layerMask).Where(c => { var bo = c.bounds; return bo.min.x <= x1 && bo.max.x >= x0 && bo.min.y <= y1 && bo.max.y >= y0; }).ToArray();
		}
		public static Collider2D[] OverlapPointAll(Vector2 p, int layerMask = -1) => OverlapAreaAll(p, p, layerMask);
		/// <summary>
		/// The angle is ignored and colliders are compared as axis-aligned bounds; Unity rotates
		/// the query box by angle.
		/// </summary>
		public static Collider2D[] OverlapBoxAll(Vector2 point, Vector2 size, float angle, int layerMask = -1) => OverlapAreaAll(point - size * .5f, point + size * .5f, layerMask);
	}

	public class Rigidbody2D : Component
	{
		public bool simulated = true;
	}

	public class Canvas : Behaviour { }
	public class CanvasGroup : Behaviour
	{
		public bool blocksRaycasts = true, interactable = true;
	}
}
