/*
 * Gives each MonoBehaviour subclass T one lazily found or created instance. Instance reuses the
 * cached one, otherwise searches the scene, otherwise builds a new GameObject named after the
 * type. Once any instance is destroyed or the application quits, Instance logs a warning and
 * returns null, so late callers do not create a fresh object.
 */
using System;
using UnityEngine;

public abstract class ISN_Singleton<T> : MonoBehaviour where T : MonoBehaviour
{
    protected ISN_Singleton() { }

    private static T _instance;

    [Obsolete("instance is deprecated, please use Instance instead.")]
    public static T instance { get { return Instance; } }

    private static bool applicationIsQuitting = false;

    public static T Instance
    {
        get
        {
            // This flag is only ever set to true, so after the first destroy Instance stays null
            // for the rest of the run.
            if (applicationIsQuitting)
            {
                Debug.LogWarning(
                    "[" + typeof(T) + "] is already destroyed. Returning null. Please check HasInstance first before accessing instance in destructor.");
                return null;
            }

            if (_instance == null)
            {
                // Unity's null comparison also counts a destroyed cached object as null, which
                // sends it to this search.
                _instance = FindObjectOfType(typeof(T)) as T;

                if (_instance == null)
                {
                    _instance = new GameObject().AddComponent<T>();
                    _instance.gameObject.name = _instance.GetType().Name;
                }
            }
            return _instance;
        }
    }

    public static bool HasInstance
    {
        get { return !IsDestroyed; }
    }

    /// <summary>
    /// True while nothing is cached, so HasInstance is false before the first Instance access even
    /// when an object exists in the scene.
    /// </summary>
    public static bool IsDestroyed
    {
        get
        {
            if (_instance == null)
            {
                return true;
            }

            return false;
        }
    }


    protected void OnDestroy()
    {
        _instance = null;
        applicationIsQuitting = true;
    }

    protected virtual void OnApplicationQuit()
    {
        _instance = null;
        applicationIsQuitting = true;
    }
}
