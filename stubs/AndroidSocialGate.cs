// Stands in for the Android native share plugin: the share intent is logged.
using UnityEngine;

public static class AndroidSocialGate
{
    public static void StartShareIntent(string caption, string message, Texture2D texture, string packageNamePattern = "")
    {
        Debug.Log("Share intent (" + packageNamePattern + "): " + caption + " | " + message + " | image "
            + (texture == null ? "none" : texture.width + "x" + texture.height));
    }
}
