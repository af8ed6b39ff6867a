// Stand-in for UNET (UnityEngine.Networking), part of the Unity engine host: in-process, no
// sockets. The Remote* calls play the peer on the other end of the LAN.
using System.Collections.Generic;
using System.Linq;

namespace UnityEngine.Networking
{
	public class NetworkConnection
	{
		public int connectionId, hostId;
		public bool isConnected;
		public NetworkConnection (int connectionId, int hostId) { this.connectionId = connectionId; this.hostId = hostId; }
		public override string ToString () { return "hostId: " + hostId + " connectionId: " + connectionId; }
	}

	public class NetworkClient
	{
		public NetworkConnection connection;
	}

	public class NetworkMessage
	{
		public short msgType;
		public NetworkConnection conn;
	}

	public static class MsgType
	{
		public const short Scene = 39;
	}

	public delegate void NetworkMessageDelegate (NetworkMessage netMsg);

	public static class NetworkServer
	{
		internal static readonly Dictionary<short, NetworkMessageDelegate> handlers = new Dictionary<short, NetworkMessageDelegate>();
		public static bool active { get; internal set; }
		public static void RegisterHandler (short msgType, NetworkMessageDelegate handler) { handlers[msgType] = handler; }
	}

	public class NetworkBehaviour : MonoBehaviour
	{
		public bool isLocalPlayer { get; internal set; }
		public bool isServer { get; internal set; }
	}

	public class NetworkManager : MonoBehaviour
	{
		public NetworkClient client;
		public string networkAddress = "localhost";
		public int networkPort = 7777;
		public GameObject playerPrefab;
		readonly List<GameObject> players = new List<GameObject>();
		int last_connection_id;

		// The server starts with its own client connected (host id -1).
		public NetworkClient StartHost ()
		{
			NetworkServer.active = true;
			OnStartServer();
			client = new NetworkClient { connection = new NetworkConnection(0, -1) };
			OnServerConnect(client.connection);
			client.connection.isConnected = true;
			OnClientConnect(client.connection);
			return client;
		}

		// The client connects to networkAddress:networkPort until the remote host accepts it.
		public NetworkClient StartClient ()
		{
			client = new NetworkClient { connection = new NetworkConnection(1, 0) };
			Debug.Log("Connecting to " + networkAddress + ":" + networkPort);
			return client;
		}

		public void StopClient () { client = null; }

		public void StopHost ()
		{
			NetworkServer.active = false;
			NetworkServer.handlers.Clear();
			foreach (GameObject player in players)
				Destroy(player);
			players.Clear();
			StopClient();
		}

		public bool IsClientConnected () { return client != null && client.connection.isConnected; }

		public void ServerChangeScene (string newSceneName) { SceneManagement.SceneManager.LoadScene(newSceneName); }

		public virtual void OnStartServer () { }
		public virtual void OnServerConnect (NetworkConnection conn) { }
		public virtual void OnServerDisconnect (NetworkConnection conn) { }
		public virtual void OnClientDisconnect (NetworkConnection conn) { }

		// The connection's player object is made from playerPrefab; the host's own one is its local player.
		public virtual void OnServerAddPlayer (NetworkConnection conn, short playerControllerId)
		{
			GameObject player = Instantiate(playerPrefab);
			foreach (NetworkBehaviour nb in player.components.OfType<NetworkBehaviour>())
			{
				nb.isServer = true;
				nb.isLocalPlayer = conn.hostId == -1;
			}
			players.Add(player);
			player.SetActive(true);
		}

		// The client asks the server for its player.
		public virtual void OnClientConnect (NetworkConnection conn)
		{
			if (NetworkServer.active)
				OnServerAddPlayer(conn, 0);
		}

		// A remote client joins this host and asks for its player.
		public NetworkConnection RemoteClientJoins ()
		{
			NetworkConnection conn = new NetworkConnection(++last_connection_id, 0) { isConnected = true };
			OnServerConnect(conn);
			OnServerAddPlayer(conn, 0);
			return conn;
		}

		// A remote client sends this host a message.
		public void RemoteClientSends (NetworkConnection conn, short msgType)
		{
			NetworkServer.handlers[msgType](new NetworkMessage { msgType = msgType, conn = conn });
		}

		// The remote host accepts this client's connection.
		public void RemoteHostAccepts ()
		{
			client.connection.isConnected = true;
			OnClientConnect(client.connection);
		}
	}
}
