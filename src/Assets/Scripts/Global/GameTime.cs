/*
 * Static pass-through to UnityEngine.Time; setting timeScale changes it for the whole game,
 * scaling time and deltaTime but not the unscaled values.
 */
using UnityEngine;

public static class GameTime
{
	public static float time { get { return Time.time; } }
	public static float deltaTime { get { return Time.deltaTime; } }
	public static float fixedTime { get { return Time.fixedTime; } }
	public static float fixedDeltaTime { get { return Time.fixedDeltaTime; } }
	public static float timeScale
	{ 
		get { return Time.timeScale; }
		set { Time.timeScale = value; }
	}
	public static float unscaledTime { get { return Time.unscaledTime; } }
	public static float unscaledDeltaTime { get { return Time.unscaledDeltaTime; } }
}
