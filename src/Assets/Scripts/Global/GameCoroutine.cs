/*
 * Lets static code start a coroutine: Start hands the enumerator to StartCoroutine on the
 * singleton instance.
 */
using System.Collections;
using System.Collections.Generic;

public class GameCoroutine : Singleton<UnityEngine.MonoBehaviour>
{
    protected override void Awake_()
    {
        DontDestroyOnLoad();
    }

    public static void Start(IEnumerator act)
    {
        Singleton<UnityEngine.MonoBehaviour>.GetInstance().StartCoroutine(act);
    }
}
