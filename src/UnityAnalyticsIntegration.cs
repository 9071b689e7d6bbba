/*
 * Start only declares a local deviceIdentifier string.
 */
using Soomla.Store;
using UnityEngine;

public class UnityAnalyticsIntegration : MonoBehaviour
{
	void Start ()
    {
        string deviceIdentifier;
    }
}
