/*
 * Main is the singleton set in Awake, plus static helpers shared by the scripts. Logging goes
 * through Debug, and the secure prefs go straight to PlayerPrefs integers, where a key never set
 * reads 0. A purchase analytics event is only logged.
 */
using UnityEngine;

public class Main : MonoBehaviour
{
	public static Main I;
	public GameObject[] cars;
	//
	void Awake ()
	{
		I = this;
	}
	//
	public static void DebugLog (string message)
	{
		Debug.Log(message);
	}
	//
	public static void DebugLogError (string message)
	{
		Debug.LogError(message);
	}
	//
	public static void SET_SecurePlayersPrefs (string key, int value)
	{
		PlayerPrefs.SetInt(key, value);
	}
	//
	public static int GET_SecurePlayersPrefs (string key)
	{
		return PlayerPrefs.GetInt(key, 0);
	}
	//
	// Analytics is an outside service: the event is logged.
	public static void AnalyticsBusinessEvent (string iso, decimal price, string item, string signature, string receipt)
	{
		DebugLog("AnalyticsBusinessEvent: " + item + ", " + price + " " + iso);
	}
}
