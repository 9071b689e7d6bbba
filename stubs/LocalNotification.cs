// Stands in for the Android local notification plugin: scheduled notifications are kept in a list and logged.
using System.Collections.Generic;
using UnityEngine;

public static class LocalNotification
{
    public class Scheduled
    {
        public int id;
        public long delay;
        public string title, message;
    }

    public static readonly List<Scheduled> scheduled = new List<Scheduled>();

    /// <summary>
    /// Posts nothing and ignores the style arguments, where the plugin shows a device notification.
    /// </summary>
    public static void SendNotification(int id, long delay, string title, string message, Color32 bgColor, string ticker,
        bool sound, bool vibrate, bool lights, string bigIcon)
    {
        scheduled.Add(new Scheduled { id = id, delay = delay, title = title, message = message });
        Debug.Log("Notification " + id + " scheduled in " + delay + " s: " + title + " / " + message);
    }

    public static void CancelNotification(int id)
    {
        scheduled.RemoveAll(n => n.id == id);
        Debug.Log("Notification " + id + " cancelled");
    }
}
