/*
 * Keeps an in-memory schedule of local notifications keyed by name, with no device notification
 * backend: RequestPermission just marks them allowed, and Init schedules two reminders.
 * PushLocalStart and PushLocalDelete add, replace or deactivate entries. Update, while the
 * component is enabled and permission is set, calls CheckActive every 5 seconds. CheckActive
 * deactivates entries due within 15 seconds and, for android id 4, may reschedule a later time
 * parked in temp_rnd_lvl_notifications. All state is static and shared across instances.
 */
using UnityEngine;
using System;
using System.Collections.Generic;

public class MyNotifications : MonoBehaviour
{
	public static bool is_init = false;
	/// <summary>
	/// Only RequestPermission sets it to 1 in this class.
	/// </summary>
	public static int is_active=-1; //-1 not init, 0 false, 1 true
	/// <summary>
	/// Entries are only flagged inactive, never removed, except when ClearAll empties the whole
	/// dictionary.
	/// </summary>
	public static Dictionary<string, MyNotif> active_notifications = new Dictionary<string, MyNotif>();
	[System.Serializable]
	public class MyNotif
	{
		public System.DateTime date_time;
		public int android_id = 0;
		public bool is_active = true;
		//
		public MyNotif (System.DateTime _date_time, int _android_id)
		{
			date_time = _date_time;
			android_id = _android_id;
		}
	}
    /// <summary>
    /// Holds a later time for android id 4 that arrived while the existing id-4 entry was still
    /// active; CheckActive consumes it.
    /// </summary>
    public static MyNotif temp_rnd_lvl_notifications = null;
	//
	void Start ()
	{
		// Disables the component at startup, so Update's periodic check runs only while it is
		// enabled again.
		this.enabled = false;
	}
	//
	public static void RequestPermission ()
	{
		// There is no notification device here: the permission is granted.
		is_active = 1;
	}
	//
	public static void Init ()
	{
		if (is_active==1)
		{
			// Schedules reminders 3 and 7 days out only if permission was granted first; otherwise
			// Init just sets is_init.
			PushLocalStart(System.DateTime.Now.AddDays(3), Translate.I.DoTranslate("NOTIF_1"), "3days", 1);
			PushLocalStart(System.DateTime.Now.AddDays(7), Translate.I.DoTranslate("NOTIF_2"), "7days", 2);
		}
		is_init = true;
	}
	//
	public static void CheckActive ()
	{
        bool is_need_recreate_rnl_lvl_push = false;
        //
        foreach(var nt in active_notifications)
		{
			TimeSpan difference = nt.Value.date_time - System.DateTime.Now;
			// Matches active entries less than 15 seconds away, including ones already past, whose
			// difference is negative. PushLocalDelete only flips is_active, so the dictionary is
			// not changed during the loop.
			if (nt.Value.is_active && difference.TotalSeconds<15)
			{
				Main.DebugLog("Delete NOTIFICATION: " + nt.Key);
				PushLocalDelete(nt.Key, nt.Value.android_id, true);
                if (nt.Value.android_id == 4 && temp_rnd_lvl_notifications != null)
                {
                    is_need_recreate_rnl_lvl_push = true;
                }
			}
		}
        //
        if (is_need_recreate_rnl_lvl_push)
        {
            Main.DebugLog("is_need_recreate_rnl_lvl_push");
            // Reschedules only if the parked time is still at least one minute ahead, and drops
            // the parked entry either way. Because the old id-4 entry is now inactive,
            // PushLocalStart replaces it instead of parking again.
            if(temp_rnd_lvl_notifications.date_time > DateTime.Now)
            {
                if ((temp_rnd_lvl_notifications.date_time - DateTime.Now).TotalMinutes >=1)
                {
                    PushLocalStart(temp_rnd_lvl_notifications.date_time, Translate.I.DoTranslate("RANDOM_LVL_RESPAWN"), "l_rnd", 4);
                }
            }
            temp_rnd_lvl_notifications = null;
        }
	}
	//
	public static void ClearAll (bool is_cancel_too)
	{
		// With false, nothing is cleared.
		if (is_cancel_too)
		{
			active_notifications.Clear();
        }
	}
	//
	public static void PushLocalDelete (string key, int android_id, bool is_deactivate)
	{
		if (is_deactivate && active_notifications.ContainsKey(key))
		{
			active_notifications[key].is_active = false;
		}
		Main.DebugLog("PushLocalDelete with key: " + key);
	}
	//
	public static void PushLocalStart (System.DateTime date_time_push, string message, string key, int android_id)
	{
		if (!active_notifications.ContainsKey(key))
		{
			active_notifications.Add(key, new MyNotif(date_time_push, android_id));
		}
		else
		{
            // For id 4, a later time than a still-active entry is parked instead of replacing it.
            // For example, an entry due in 10 minutes stays, and a new one due in 2 hours waits
            // until the first is nearly due.
            if (android_id == 4 && active_notifications[key].is_active && active_notifications[key].date_time < date_time_push)
            {
                temp_rnd_lvl_notifications = new MyNotif(date_time_push, android_id);
                Main.DebugLog("Set temp_rnd_lvl_notifications: " + date_time_push + ", android_id: " + android_id);
                return;
            }
            // In every other case, the entry is overwritten with a fresh active one.
            active_notifications[key] = new MyNotif(date_time_push, android_id);
		}
		Main.DebugLog("PushLocalStart: " + date_time_push + ", key: " + key);
	}
	//
    private float lastUpdateTime = 0;
    private float curDelay = 5.0f;
    //
	void Update ()
	{
        // Runs the check once every curDelay seconds of game time.
        if (Time.time - lastUpdateTime > curDelay)
        {
            //1. Check need delete
            if (is_active == 1)
            {
                CheckActive();
            }
            //
            lastUpdateTime = Time.time;
        }
	}
}
