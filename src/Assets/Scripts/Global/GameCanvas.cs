/*
 * Singleton that exposes the UI canvas, its camera and the event system through static properties,
 * and on wake instantiates the common UI manager prefab under the canvas.
 */
using UnityEngine;

public class GameCanvas : Singleton<GameCanvas>
{
	[SerializeField] private Canvas m_Canvas;
	[SerializeField] private Camera m_CanvasCamera;
	[SerializeField] private UnityEngine.EventSystems.EventSystem m_EventSystem;
	[SerializeField] private GameObject m_PrefCommonUIManager;
	
	public static Canvas			canvas	{ get { return Singleton<GameCanvas>.GetInstance().m_Canvas; } }
	public static Camera			canvasCamera	{ get { return Singleton<GameCanvas>.GetInstance().m_CanvasCamera; } }
	public static UnityEngine.EventSystems.EventSystem			eventSystem	{ get { return Singleton<GameCanvas>.GetInstance().m_EventSystem; } }
	
	protected override void Awake_()
	{
		Util.Instantiate(m_PrefCommonUIManager, m_Canvas.transform, false);
	}
}
