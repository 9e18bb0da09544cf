/*
 * Wraps common Unity object calls: instantiation overloads, destruction helpers that skip null
 * targets, a delayed call run through GameCoroutine, get-or-add for components, and a name search
 * over a Transform tree.
 */
using System.Collections;
using UnityEngine;
using UnityEngine.Events;

/// <summary>
/// 便利関数
/// </summary>
public static class Util
{
	public static GameObject Instantiate(GameObject pref)
	{
		return Object.Instantiate(pref);
	}

	public static GameObject Instantiate(GameObject pref, Transform parent, bool worldPositionStays)
	{
		return Object.Instantiate(pref, parent, worldPositionStays);
	}

	public static GameObject Instantiate(GameObject pref, Vector3 position, Quaternion rotation, Transform parent)
	{
		return Object.Instantiate(pref, position, rotation, parent);
	}

	public static void SafeDestroyGameObject(Component comp)
	{
		if( comp != null )
		{
			// Destroys the whole GameObject the component sits on, not only the component.
			Object.Destroy(comp.gameObject);
		}
	}

	public static void SafeDestroy(GameObject obj)
	{
		if( obj != null )
		{
			Object.Destroy(obj);
		}
	}

	public static void DelaySafeDestroyGameObject(float sec, GameObject obj)
	{
		if( obj != null )
		{
			// Destroy with a delay removes the object after sec seconds, not at once.
			Object.Destroy(obj, sec);
		}
	}

	public static void DelaySafeDestroyGameObject(float sec, Component comp)
	{
		if( comp != null )
		{
			Object.Destroy(comp.gameObject, sec);
		}
	}

	// sec 秒後に実行
	public static void DelayMethod(float sec, UnityAction act)
	{
		GameCoroutine.Start(DelayMethod_(sec, act));
	}

	private static IEnumerator DelayMethod_(float sec, UnityAction act)
	{
		// WaitForSeconds runs on scaled time, so the delay stretches or stops with Time.timeScale.
		yield return new WaitForSeconds(sec);
		act();
	}

	public static T AddComponentOnce<T>(GameObject obj) where T : Component
	{
		// An existing component is returned as is, so repeated calls add no duplicate.
		T comp = obj.GetComponent<T>();
		if( comp == null )
		{
			comp = obj.AddComponent<T>();
		}
		return comp;
	}

	// 名前で探す (深さを問わない)
	public static Transform Find(Transform root, string name)
	{
		// Depth first, testing each node before its children, so root itself or the first match in
		// hierarchy order wins; null when no node has the name.
		if( root.name == name )
		{
			return root;
		}
		foreach( Transform child in root )
		{
			Transform t = Find(child, name);
			if( t != null )
			{
				return t;
			}
		}
		return null;
	}
}
