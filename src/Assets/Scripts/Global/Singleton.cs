/*
 * Keeps a static instance per closed type T, set in Awake, then calls Awake_, the hook subclasses
 * override in place of Awake.
 */
using UnityEngine;

/// <summary>
/// シングルトン (最後に Awake したものがインスタンスになる)
/// </summary>
public class Singleton<T> : MonoBehaviour where T : MonoBehaviour
{
	private static T instance;

	public static T GetInstance()
	{
		return instance;
	}

	protected void Awake()
	{
		instance = this as T;
		Awake_();
	}

	protected virtual void Awake_()
	{
	}

	// シーンをまたいで残す
	protected void DontDestroyOnLoad()
	{
		Object.DontDestroyOnLoad(gameObject);
	}
}
