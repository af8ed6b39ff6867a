using System;
using System.IO;
using UnityEngine;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

// A new scene for each test with what every scene of the game holds (Main, BridgePHP, the sound,
// the menu), and what the scripts log during the test.
public class Scene
{
	static StringWriter log;
	public Menu menu;
	public AudioSource sound;

	public Scene ()
	{
		Engine.Reset();
		CaptureLog();
		Add<Main>().cars = new[] { new GameObject(), new GameObject(), new GameObject() };
		Add<BridgePHP>();
		sound = Add<AudioSource>();
		sound.gameObject.AddComponent<SoundScript>();
		menu = BuildMenu();
	}

	public static string Log { get { return log.ToString(); } }

	public static void CaptureLog ()
	{
		log = new StringWriter();
		Console.SetOut(log);
	}

	public static T Add<T> () where T : Component, new() { return new GameObject(typeof(T).Name).AddComponent<T>(); }

	public static Menu BuildMenu ()
	{
		Menu menu = Add<Menu>();
		menu.multiplayer_create_butt = new GameObject();
		menu.multiplayer_connect_butt = new GameObject();
		menu.multiplayer_disconnect_but = new GameObject();
		menu.multiplayer_screen_1 = new GameObject();
		menu.multiplayer_screen_levels = new GameObject();
		menu.achievements = new Achievement[0];
		menu.donate_items = new DonateItem[0];
		return menu;
	}

	public static void Frames (int count, float deltaTime)
	{
		for (int i = 0; i < count; i++)
			Engine.Frame(deltaTime);
	}
}
