/*
 * At Awake, creates each prefab listed in prefSingleton, in array order.
 */
using UnityEngine;

public class BootSingleton : MonoBehaviour {
	/// <summary>
	/// Singleton prefab
	/// </summary>
	public GameObject[] prefSingleton;

	void Awake () {
		int length = prefSingleton.Length;
		for( int i=0; i<length; ++i ){
			Util.Instantiate( prefSingleton[ i ] );
		}
	}
}
