// Stand-in for the local notifications plug-in's C# class (stubs/Android): records the notifications scheduled and cancelled (stand-in-only: Sent, Pending, CancelledIds, Reset); none is shown.
using System;
using System.Collections.Generic;
using UnityEngine;

public static class LocalNotification
{
    public class Action
    {
    }

    /// <summary>Stand-in-only: one scheduled notification as it was given.</summary>
    public sealed class Notification
    {
        public int Id;
        public TimeSpan Delay;
        public string Title;
        public string Message;
        public Color32 Color;
        public bool Sound;
        public bool Vibrate;
        public bool Lights;
        public string BigIcon;
        public string SoundName;
        public string Channel;
        public Action[] Actions;
    }

    /// <summary>Stand-in-only: every notification scheduled, in order.</summary>
    public static readonly List<Notification> Sent = new List<Notification>();

    /// <summary>Stand-in-only: the notifications still scheduled, by id.</summary>
    public static readonly Dictionary<int, Notification> Pending = new Dictionary<int, Notification>();

    /// <summary>Stand-in-only: every id cancelled, in order.</summary>
    public static readonly List<int> CancelledIds = new List<int>();

    /// <summary>Schedules the notification; one already scheduled with the same id is replaced.</summary>
    public static int SendNotification(int id, TimeSpan delay, string title, string message, Color32 bgColor, bool sound = true, bool vibrate = true, bool lights = true, string bigIcon = "", string soundName = null, string channel = "default", params Action[] actions)
    {
        Notification notification = new Notification
        {
            Id = id, Delay = delay, Title = title, Message = message, Color = bgColor, Sound = sound, Vibrate = vibrate,
            Lights = lights, BigIcon = bigIcon, SoundName = soundName, Channel = channel, Actions = actions
        };
        Sent.Add(notification);
        Pending[id] = notification;
        return id;
    }

    public static void CancelNotification(int id)
    {
        CancelledIds.Add(id);
        Pending.Remove(id);
    }

    /// <summary>Stand-in-only: nothing scheduled or cancelled.</summary>
    public static void Reset()
    {
        Sent.Clear();
        Pending.Clear();
        CancelledIds.Clear();
    }
}
