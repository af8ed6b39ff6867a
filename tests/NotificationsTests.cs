/*
 * Checks the static MyNotifications scheduler: permission-gated reminder setup, replacement of a
 * notification under the same key, the side slot that holds a later random-level notification,
 * expiry in CheckActive, and ClearAll. Because the class is static, the constructor cancels every
 * notification and resets is_active, is_init and the side slot before each test. Scene's
 * constructor has already built a fresh scene by then.
 */
using System;
using Xunit;
using N = MyNotifications;

public class NotificationsTests : Scene
{
	public NotificationsTests ()
	{
		N.ClearAll(true);
		N.is_active = -1;
		N.is_init = false;
		N.temp_rnd_lvl_notifications = null;
	}

	/// <summary>
	/// Passes when the notification under key falls due within the last minute before the given
	/// offset; for example, 20 minutes scheduled and read a few milliseconds later lands between 19
	/// and 20.
	/// </summary>
	static void Due (string key, double minutes) { Assert.InRange((N.active_notifications[key].date_time - DateTime.Now).TotalMinutes, minutes - 1, minutes); }

	[Fact]
	public void InitSchedulesTheRemindersOnlyAfterPermission ()
	{
		N.Init();
		Assert.True(N.is_init);
		Assert.Empty(N.active_notifications);

		// Without permission Init marks itself initialised but schedules nothing; after permission
		// it adds the three-day and seven-day reminders, the latter under Android id 2.
		N.RequestPermission();
		N.Init();
		Due("3days", 3 * 24 * 60);
		Due("7days", 7 * 24 * 60);
		Assert.Equal(2, N.active_notifications["7days"].android_id);
	}

	[Fact]
	public void PushReplacesAKey_KeepsALaterRandomLevelAside_DeleteDeactivates ()
	{
		N.PushLocalStart(DateTime.Now.AddMinutes(10), "", "k", 3);
		N.PushLocalStart(DateTime.Now.AddMinutes(20), "", "k", 3);
		Due("k", 20);

		// For the random-level key the earlier time wins, and the later one is kept aside in
		// temp_rnd_lvl_notifications instead of replacing it.
		N.PushLocalStart(DateTime.Now.AddMinutes(5), "", "l_rnd", 4);
		N.PushLocalStart(DateTime.Now.AddMinutes(30), "", "l_rnd", 4);
		Due("l_rnd", 5);
		Assert.NotNull(N.temp_rnd_lvl_notifications);

		N.PushLocalDelete("k", 3, true);
		Assert.False(N.active_notifications["k"].is_active);
	}

	[Fact]
	public void CheckActiveExpiresDueOnes_AndReschedulesTheRandomLevelKeptAside ()
	{
		N.PushLocalStart(DateTime.Now.AddHours(1), "", "later", 1);
		N.PushLocalStart(DateTime.Now.AddSeconds(5), "", "l_rnd", 4);
		N.PushLocalStart(DateTime.Now.AddMinutes(3), "", "l_rnd", 4);
		// After CheckActive the random-level entry is due in three minutes and the side slot is
		// empty, so the kept-aside time has moved into the key.
		N.CheckActive();
		Assert.True(N.active_notifications["later"].is_active);
		Assert.True(N.active_notifications["l_rnd"].is_active);
		Due("l_rnd", 3);
		Assert.Null(N.temp_rnd_lvl_notifications);

		N.PushLocalStart(DateTime.Now.AddSeconds(5), "", "l_rnd", 4);
		// When a kept-aside entry is set directly, CheckActive must leave the random-level key
		// inactive.
		N.temp_rnd_lvl_notifications = new N.MyNotif(DateTime.Now.AddSeconds(30), 4);
		N.CheckActive();
		Assert.False(N.active_notifications["l_rnd"].is_active);
	}

	[Fact]
	public void ClearAllRemovesOnlyWhenCancelling ()
	{
		N.PushLocalStart(DateTime.Now.AddHours(1), "", "k", 1);
		// ClearAll(false) keeps the entry in the dictionary; only true removes it.
		N.ClearAll(false);
		Assert.Single(N.active_notifications);
		N.ClearAll(true);
		Assert.Empty(N.active_notifications);
	}
}
