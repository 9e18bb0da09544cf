/*
 * Registers empty enter and exit handlers with the menu transition and adds an ads button under
 * this object.
 */
using UnityEngine;
using UnityEngine.UI;

[RequireComponent(typeof(HomeMenuTransition))]
public class HomeMenuShop : MonoBehaviour
{
	public GameObject prefUIAdsButton;

	void Awake()
	{
		gameObject.GetComponent< HomeMenuTransition >().Init( OnEnter, OnExit );

		Util.Instantiate( prefUIAdsButton, this.transform, false );
	}

	void OnEnter()
	{
	}

	void OnExit()
	{
	}

	void Update ()
	{

	}
}
