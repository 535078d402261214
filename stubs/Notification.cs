// Stand-in for the phone's local notifications: keeps what is scheduled (what the phone would show
// and when) and logs each request with "[notify] ". Nothing is shown.
using System;
using System.Collections.Generic;
using UnityEngine;

public class Notification : Singleton<Notification>
{
    public class Entry
    {
        public string title;
        public string body;
        public DateTime when;
        public int id;
    }

    public List<Entry> Scheduled { get; } = new List<Entry>();

    void Awake()
    {
        InitInstance();
    }

    public void RequestForLocalNotify()
    {
        Debug.Log("[notify] permission to notify requested");
    }

    public void ClearNotification()
    {
        Scheduled.Clear();
        Debug.Log("[notify] cleared");
    }

    public void BuildLocalNotification(string title, string subtitle, string body, int delayMs, int id)
    {
        Entry entry = new Entry();
        entry.title = title;
        entry.body = body;
        entry.when = DateTime.Now.AddMilliseconds(delayMs);
        entry.id = id;
        Scheduled.RemoveAll(e => e.id == id);
        Scheduled.Add(entry);
        Debug.Log("[notify] #" + id + " at " + entry.when.ToString("yyyy-MM-dd HH:mm:ss") + ": " + title + " - " + body);
    }
}
