/*
 * Exercises the multiplayer manager through its menu buttons, host and client start, remote joins,
 * UDP announcements and level loading. NetworkScene builds one scene with a menu and an inactive
 * manager object, points the manager at loopback with a car-controller player prefab, then
 * activates it and runs one frame. xUnit hands that single fixture to every NetworkTests instance,
 * and each test constructor only restarts log capture, so assertions read only the log written
 * since that test began. The manager's connection state carries over from test to test, which is
 * why each test leaves it disconnected.
 */
using System.Net.Sockets;
using System.Text;
using System.Threading;
using UnityEngine;
using UnityEngine.Networking;
using Xunit;

// The manager opens its UDP ports at Start and keeps them: one manager serves every test here.
public class NetworkScene
{
	public Menu menu;
	public MyNetworkManager net;

	public NetworkScene ()
	{
		Engine.Reset();
		Scene.Add<Main>();
		menu = Scene.BuildMenu();
		GameObject manager = new GameObject();
		// The object stays inactive while its fields are filled, so the manager component does not
		// wake before broadcast_address and playerPrefab are set.
		manager.SetActive(false);
		net = manager.AddComponent<MyNetworkManager>();
		net.broadcast_address = "127.0.0.1";
		net.playerPrefab = new GameObject();
		net.playerPrefab.SetActive(false);
		net.playerPrefab.AddComponent<MyNetworkCarController>();
		manager.SetActive(true);
		// One frame lets the manager start up with the settings above.
		Engine.Frame(0.1f);
	}
}

public class NetworkTests : IClassFixture<NetworkScene>
{
	readonly Menu menu;
	readonly MyNetworkManager net;

	public NetworkTests (NetworkScene scene)
	{
		// The scene is shared, but the capture is new for each test, so Log holds only this test's
		// output.
		Scene.CaptureLog();
		menu = scene.menu;
		net = scene.net;
	}

	/// <summary>
	/// Runs one frame so the menu can refresh, then checks the buttons agree: create and connect
	/// share one visibility and disconnect shows the opposite. Returns true when only disconnect is
	/// visible, meaning a session is running.
	/// </summary>
	bool OnlyDisconnectShows ()
	{
		Scene.Frames(1, 0.1f);
		bool create = menu.multiplayer_create_butt.activeSelf, connect = menu.multiplayer_connect_butt.activeSelf;
		Assert.Equal(create, connect);
		Assert.NotEqual(create, menu.multiplayer_disconnect_but.activeSelf);
		return !create;
	}

	static void WaitForLog (string text)
	{
		// Polls up to 100 times at 50 ms, about five seconds, because UDP messages arrive on
		// another thread; the final Contains fails the test if the text never appears.
		for (int i = 0; i < 100 && !Scene.Log.Contains(text); i++)
			Thread.Sleep(50);
		Assert.Contains(text, Scene.Log);
	}

	[Fact]
	public void CreateJoinAndLeaveSwitchTheButtons_StartingTwiceIsRefused ()
	{
		Assert.False(OnlyDisconnectShows());
		net.MyStartHost();
		Assert.True(OnlyDisconnectShows());
		// Starting a client while hosting must be refused with the logged error.
		net.MyStartClient();
		Assert.Contains("Error: IsClientConnected", Scene.Log);
		net.MyDisconnect();
		Assert.False(OnlyDisconnectShows());

		net.MyStartClient();
		Assert.True(OnlyDisconnectShows());
		// Hosting while a client session exists is refused as well; the expected text matches the
		// manager's log message exactly as written.
		net.MyStartHost();
		Assert.Contains("Connectios already exists!", Scene.Log);
		// RemoteHostAccepts plays the server completing the client's connection; the buttons must
		// stay in the connected state afterwards.
		net.RemoteHostAccepts();
		Assert.True(OnlyDisconnectShows());
		net.MyDisconnect();
		Assert.False(OnlyDisconnectShows());
	}

	[Fact]
	public void ServerRegistersSceneLoadAndLogsPlayers_ClientConnectClearsPlayers ()
	{
		net.MyStartHost();
		Assert.Contains("it is local client.", Scene.Log);
		NetworkConnection remote = net.RemoteClientJoins();
		Assert.Contains("it is real player.", Scene.Log);
		net.RemoteClientSends(remote, MsgType.Scene);
		Assert.Contains("OnScene Load", Scene.Log);
		net.MyDisconnect();

		// A stale null entry shows that connecting as a client empties all_players.
		MyNetworkCarController.all_players.Add(null);
		net.MyStartClient();
		net.RemoteHostAccepts();
		Assert.Empty(MyNetworkCarController.all_players);
		net.MyDisconnect();
	}

	[Fact]
	public void AnnouncementsFindTheOpponent_WhomTheClientThenJoins ()
	{
		// Twelve frames at 0.1 s give the receiver time to hear the manager's own announcement and
		// log it as its own.
		net.StartReceivingIP();
		Scene.Frames(12, 0.1f);
		WaitForLog("It is mine!");

		using (UdpClient other = new UdpClient())
		{
			// A message without the separator and a well-formed address|port message go to the
			// port the receiver listens on; the first must be logged with a zero identifier, and
			// the second is taken as the opponent.
			foreach (string text in new[] { "no id", "127.0.0.1|12345" })
				other.Send(Encoding.ASCII.GetBytes(text), text.Length, "127.0.0.1", 19784);
		}
		WaitForLog("RandomIdentifier = 0!");
		WaitForLog("127.0.0.1|12345");
		// Gives the receiving thread a moment to store the address before the client starts from
		// it.
		Thread.Sleep(100);
		net.MyStartClient();
		// The client must connect to the announced address.
		Assert.Equal("127.0.0.1", net.networkAddress);
		net.MyDisconnect();
	}

	[Fact]
	public void LevelScreenShows_AndTheHostLoadsTheLevelOnceTwoPlayersAreIn ()
	{
		// The level screen replaces the first multiplayer screen.
		net.ShowSelectLevelScreen(5);
		Assert.False(menu.multiplayer_screen_1.activeSelf);
		Assert.True(menu.multiplayer_screen_levels.activeSelf);

		net.MyStartHost();
		Scene.Frames(1, 0.1f);
		// With only the host connected, loading is refused; after a remote client joins and a
		// frame passes, the same call loads Level_3.
		net.StartLoadLevel(3);
		Assert.DoesNotContain("LoadLevel", Scene.Log);
		net.RemoteClientJoins();
		Scene.Frames(1, 0.1f);
		net.StartLoadLevel(3);
		Assert.Contains("LoadScene: Level_3", Scene.Log);
		net.MyDisconnect();
		// Disconnecting also clears the player list.
		Assert.Empty(MyNetworkCarController.all_players);
	}
}
