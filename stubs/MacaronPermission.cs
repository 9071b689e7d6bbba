// Stands in for the Android runtime permission plugin: the dialog answers as the device setting `granted` says.
using System;
using System.Collections.Generic;
using UnityEngine;

public static class MacaronPermission
{
    public enum AndroidPermission { WRITE_EXTERNAL_STORAGE }

    public static bool granted = true;
    static readonly HashSet<AndroidPermission> permitted = new HashSet<AndroidPermission>();

    public static void RequestPremission(AndroidPermission permission, Action allow, Action deny)
    {
        Debug.Log("Permission dialog " + permission + ": " + (granted ? "allowed" : "denied"));
        if (granted)
        {
            permitted.Add(permission);
            allow();
        }
        else deny();
    }

    // The app's settings page: on return the permissions are as the device setting says, and the app hears DetailSettingCallback.
    public static void RequestDetailSettings()
    {
        Debug.Log("App settings page opened");
        if (granted) permitted.UnionWith((AndroidPermission[])Enum.GetValues(typeof(AndroidPermission)));
        else permitted.Clear();
        foreach (GameObject go in Engine.AllObjects)
            go.SendMessage("DetailSettingCallback", null, SendMessageOptions.DontRequireReceiver);
    }

    public static bool IsPermitted(AndroidPermission permission) { return permitted.Contains(permission); }
}
