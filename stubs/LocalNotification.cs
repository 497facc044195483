// Stand-in for the Android local notification plugin (LocalNotification): keeps the scheduled notifications by id (delays in seconds, as the plugin takes them) and prints each change.
using System;
using System.Collections.Generic;
using UnityEngine;

public static class LocalNotification
{
    public enum NotificationExecuteMode { Inexact = 0, Exact = 1, ExactAndAllowWhileIdle = 2 }

    public class Notification
    {
        public int Id { get; internal set; }
        public string Title { get; internal set; }
        public string Message { get; internal set; }
        public DateTime ScheduledAt { get; internal set; }
        public long Delay { get; internal set; }
        public long Repeat { get; internal set; }
        public NotificationExecuteMode ExecuteMode { get; internal set; }
    }

    static readonly Dictionary<int, Notification> scheduled = new Dictionary<int, Notification>();

    static LocalNotification() { Engine.Resetting += () => scheduled.Clear(); }

    public static IReadOnlyDictionary<int, Notification> Scheduled { get { return scheduled; } }

    static void Schedule(Notification n)
    {
        scheduled[n.Id] = n;
        Engine.Log("[notify] scheduled " + n.Id + " in " + n.Delay + " s" + (n.Repeat > 0 ? ", every " + n.Repeat + " s" : "") + ": " + n.Title + " / " + n.Message);
    }

    /// <summary>
    /// Nothing is ever posted: the notification only stays in Scheduled, and bgColor, sound,
    /// vibrate, lights and bigIcon are dropped, where the plugin shows it once the delay has
    /// passed.
    /// </summary>
    public static void SendNotification(int id, long delay, string title, string message, Color32 bgColor, bool sound = true, bool vibrate = true, bool lights = true, string bigIcon = "", NotificationExecuteMode executeMode = NotificationExecuteMode.Inexact)
    {
        Schedule(new Notification { Id = id, Title = title, Message = message, ScheduledAt = DateTime.Now, Delay = delay, ExecuteMode = executeMode });
    }

    public static void SendRepeatingNotification(int id, long delay, long timeout, string title, string message, Color32 bgColor, bool sound = true, bool vibrate = true, bool lights = true, string bigIcon = "")
    {
        Schedule(new Notification { Id = id, Title = title, Message = message, ScheduledAt = DateTime.Now, Delay = delay, Repeat = timeout });
    }

    public static void CancelNotification(int id)
    {
        if (scheduled.Remove(id)) Engine.Log("[notify] cancelled " + id);
    }
}
