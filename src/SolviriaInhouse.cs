/*
 * Exposes one scene object's sprite, ready flag and link string through a static instance that is
 * cleared when the object is destroyed.
 */
using UnityEngine;

public class SolviriaInhouse : MonoBehaviour
{
	public static SolviriaInhouse instance;
	
	public Sprite inhouseSprite;
	[HideInInspector]	public bool isReady;

	[HideInInspector]	public string inhouseURL = "https://pass.auone.jp/app/detail?app_id=YOUR_APP_ID";

	void Awake ()
	{
		instance = this;
	}

	public void DestroySolviriaInhouseObject()
	{
	}

	public void OnDestroy ()
	{
		instance = null;
	}
}
