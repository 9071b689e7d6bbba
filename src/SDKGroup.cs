/*
 * Keeps one SDKGroup across scene loads: the first to wake is kept, and later copies destroy their
 * game object.
 */
using UnityEngine;

public class SDKGroup : MonoBehaviour
{
	public static SDKGroup instance;
	// Use this for initialization
	void Awake ()
    {
        if (instance == null)
        {
            instance = this;
            DontDestroyOnLoad(gameObject);
        }
        
        else
        {
            DestroyObject(gameObject);
        }
	}
}
