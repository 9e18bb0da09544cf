/*
 * Thin wrappers over Unity input that read only the first touch (index 0), plus the back key, the
 * touch position and the accelerometer.
 */
using UnityEngine;

public static class GameInput
{
	public static bool GetKeyDownAndroidBack()
	{
		// On Android, the back button is reported as the Escape key.
		return Input.GetKeyDown(KeyCode.Escape);
	}
	
	// タッチし始めた瞬間
	public static bool GetTouchDown()
	{
		if( Input.touchCount > 0 )
		{
			// タッチしている
			Touch t = Input.GetTouch(0);
			if( t.phase == TouchPhase.Began )
			{
				// タッチした瞬間
				return true;
			}
		}
		return false;
	}
	
	// タッチ中
	public static bool GetTouchHold()
	{
		if( Input.touchCount > 0 )
		{
			// タッチしている
			Touch t = Input.GetTouch(0);
			if( t.phase == TouchPhase.Moved || t.phase == TouchPhase.Stationary )
			{
				// 移動中 or 停止中
				return true;
			}
		}
		return false;
	}
	
	// タッチし終わった瞬間
	public static bool GetTouchUp()
	{
		if( Input.touchCount > 0 )
		{
			// タッチしている
			Touch t = Input.GetTouch(0);
			if( t.phase == TouchPhase.Ended || t.phase == TouchPhase.Canceled )
			{
				// 指を離した瞬間 or キャンセル
				return true;
			}
		}
		return false;
	}

	// タッチ位置
	public static Vector3 GetTouchPosition()
	{
		if( Input.touchCount > 0 )
		{
			// タッチしている
			Touch t = Input.GetTouch(0);
			Vector2 pos = t.position;
			return new Vector3(pos.x, pos.y, 0.0f);
		}
		// With no touch, the screen origin is returned, and GetTouchWorldPosition converts that
		// point as well.
		return Vector3.zero;
	}

	// タッチした位置のワールド座標を算出
	public static Vector3 GetTouchWorldPosition(Camera cam, float dist)
	{
		Vector3 pos = GetTouchPosition();
		// z is the distance from the camera at which ScreenToWorldPoint places the point.
		pos.z = dist;
		return cam.ScreenToWorldPoint(pos);
	}
	
	public static Vector3 GetAcceleration()
	{
		return Input.acceleration;
	}
}
