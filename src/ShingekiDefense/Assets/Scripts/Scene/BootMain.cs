using UnityEngine;

public class BootMain : MonoBehaviour {
	/// <summary>
	/// -1 is SleepTimeout.NeverSleep, so the screen never dims. These settings are applied before
	/// the Demo scene load starts.
	/// </summary>
	private void Start () {
		// Scene transition process becomes inactive while the application is in the background, so correction
		// There is no problem if the standby limit is abolished, but when the process operates in the background, the screen cannot be operated due to limiting waiting, so waiting settings are changed here.
		Screen.sleepTimeout = -1;

		// FRAME 60
		Application.targetFrameRate = 60;

		// Fade-in settings ( at game startup )
		GameFader.OutSimple( 0.0f );

		// Transition to demo scene first
		GameSceneManager.LoadScene(GameSceneManager.GameSceneType.Demo);
	}
}
