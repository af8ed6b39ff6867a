/*
 * Extends Unity's legacy networking manager (UNet) so players can host or join a two-player
 * session, and updates the menu's create, connect and disconnect buttons every frame to match the
 * connection state. It also sends a UDP datagram "ip|id" about once per second from a fixed local
 * port to a broadcast address. Once StartReceivingIP has been called, it listens for such
 * datagrams, so a peer's IP can be picked up and used as the client's target address. The random
 * id in each datagram lets a receiver ignore its own broadcasts. SendData relies on the sender
 * socket created in Start.
 */
using UnityEngine;
using UnityEngine.Networking;
using UnityEngine.SceneManagement;
using System.Net.Sockets;
using System.Net;
using System.Text;

public class MyNetworkManager : NetworkManager
{
    /// <summary>
    /// Singleton reference set in Awake; each instance that wakes overwrites it.
    /// </summary>
    public static MyNetworkManager I;
    /// <summary>
    /// udp_sender is created in Start; udp_receiver stays null until StartReceivingIP, which
    /// creates it at most once.
    /// </summary>
    private UdpClient udp_sender = null, udp_receiver = null;
    private float update_timer = 0f;
    /// <summary>
    /// rnd_id tags this instance's broadcasts; opponent_rnd_id holds the last different tag
    /// received.
    /// </summary>
    private int rnd_id = 0, opponent_rnd_id = 0;
    /// <summary>
    /// The sender binds the local port and sends to the remote port, and the receiver listens on
    /// the remote port, so two copies talk to each other on 19784.
    /// </summary>
    private int udp_localPort = 47777, udp_remotePort = 19784;
    /// <summary>
    /// Stays empty until a peer's broadcast is parsed; MyStartClient overrides networkAddress only
    /// when it is non-empty.
    /// </summary>
    private string opponent_ip = string.Empty;
    /// <summary>
    /// Read only once, in Start, so changing it later does not redirect the sender socket.
    /// </summary>
    public string broadcast_address = IPAddress.Broadcast.ToString();
    //
    void Awake ()
    {
        I = this;
    }
    //
    public bool NoConnections ()
    {
        // The manager counts as idle when there is no client, no client connection, or a
        // connection id of -1.
        return (client == null || client.connection == null || client.connection.connectionId==-1);
    }
    //
    public void MyStartHost ()
    {
        // Refuses to start when a client is already connected or a server is running; a refusal is
        // only logged.
        if (!IsClientConnected() && !NetworkServer.active)
        {
            if (NoConnections())
            {
                StartHost();
            }
            else
            {
                Debug.LogError("Connectios already exists!");
            }
        }
        else
        {
            Debug.LogError("IsClientConnected");
        }
    }
    //
    public void MyStartClient()
    {
        if (!IsClientConnected() && !NetworkServer.active)
        {
            if (NoConnections())
            {
                // With no peer discovered, the networkAddress already set on the manager is used.
                if (opponent_ip != string.Empty)
                    networkAddress = opponent_ip;
                StartClient();
            }
            else
            {
                Debug.LogError("Connectios already exists!");
            }
        }
        else
        {
            Debug.LogError("IsClientConnected");
        }
    }
    //
    public void MyDisconnect ()
    {
        // A client that exists but is neither connected nor hosting, such as one still connecting,
        // is stopped with StopClient; an active server or connected client goes through StopHost.
        if (!NetworkServer.active && !IsClientConnected() && !NoConnections())
        {
            StopClient();
        }
        if (NetworkServer.active || IsClientConnected())
        {
            StopHost();
        }
    }
    //
    public override void OnServerAddPlayer(NetworkConnection conn, short playerControllerId)
    {
        Debug.Log(playerControllerId + " = " + conn);
        if (conn.hostId == -1) // -1 - is local client!
            Debug.Log("it is local client.");
        else Debug.Log("it is real player.");
        // The base implementation creates and adds the player object for this connection.
        base.OnServerAddPlayer(conn, playerControllerId);
    }
    //
    public override void OnServerConnect(NetworkConnection conn)
    {
        Debug.Log("OnServerConnect");
        base.OnServerConnect(conn);
    }
    //
    public override void OnStartServer()
    {
        Debug.Log("OnStartServer");
        // Registers a server handler for scene messages; the handler only logs.
        NetworkServer.RegisterHandler(MsgType.Scene, this.OnSceneLoad);
        base.OnStartServer();
    }
    //
    public override void OnServerDisconnect(NetworkConnection conn)
    {
        Debug.Log("OnServerDisconnect");
        base.OnServerDisconnect(conn);
    }
    //
    public override void OnClientConnect(NetworkConnection conn)
    {
        // Clears the static player list on every new client connection, so entries from an earlier
        // session don't count toward StartLoadLevel's two-player check.
        MyNetworkCarController.all_players.Clear();
        Debug.Log("OnClientConnect");
        base.OnClientConnect(conn);
    }
    //
    public override void OnClientDisconnect(NetworkConnection conn)
    {
        Debug.Log("OnClientDisconnect");
        base.OnClientDisconnect(conn);
    }
    //
    public void OnSceneLoad (NetworkMessage netMsg)
    {
        Debug.Log("OnScene Load");
    }
    //
    void Update ()
    {
        UpdateGUI();
        // Adds up frame time and resets it to zero once it passes one second, dropping the
        // overshoot. For example, at 60 fps about 61 frames pass between broadcasts.
        update_timer += Time.deltaTime;
        if (update_timer > 1f)
        {
            update_timer = 0f;
            SendData();
        }
    }
    //
    void UpdateGUI()
    {
        // Create and Connect are shown only when fully idle; any live or pending connection shows
        // Disconnect instead.
        if (!IsClientConnected() && !NetworkServer.active)
        {
            if (NoConnections())
            {
                Menu.I.multiplayer_create_butt.SetActive(true);
                Menu.I.multiplayer_connect_butt.SetActive(true);
                Menu.I.multiplayer_disconnect_but.SetActive(false);
            }
            else
            {
                Menu.I.multiplayer_create_butt.SetActive(false);
                Menu.I.multiplayer_connect_butt.SetActive(false);
                Menu.I.multiplayer_disconnect_but.SetActive(true);
            }
        }
        else
        {
            Menu.I.multiplayer_create_butt.SetActive(false);
            Menu.I.multiplayer_connect_butt.SetActive(false);
            Menu.I.multiplayer_disconnect_but.SetActive(true);
        }
    }
    //
    public void ShowSelectLevelScreen (short available_levels)
    {
        // Swaps the first multiplayer panel for the level-selection panel.
        Menu.I.multiplayer_screen_1.SetActive(false);
        Menu.I.multiplayer_screen_levels.SetActive(true);
    }
    //
    public void StartLoadLevel (short lvl_id)
    {
        // Needs at least two registered players. Only the player object that is both local and the
        // server calls LoadLevel, so only the host starts the level change.
        if (MyNetworkCarController.all_players.Count < 2)
            return;
        foreach(MyNetworkCarController go in MyNetworkCarController.all_players)
        {
            if (go != null && go.isLocalPlayer && go.isServer)
            {
                go.LoadLevel(lvl_id);
            }
        }
    }
    //-------------------------------------------------------------------------------------broadcast
    void Start ()
    {
        // Random.Range with int bounds excludes the maximum, giving an id from 1000000000 to
        // 2147483646; it is never 0, which ReceiveData treats as a parse failure.
        rnd_id = Random.Range(1000000000, System.Int32.MaxValue);
        Debug.Log("Start: " + Network.player.ipAddress + "|" + rnd_id);

        // Binds the fixed local port; Connect sets the default destination, so Send needs no
        // endpoint.
        udp_sender = new UdpClient(udp_localPort, AddressFamily.InterNetwork);
        IPEndPoint RemoteIpEndPoint = new IPEndPoint(IPAddress.Parse(broadcast_address), udp_remotePort);
        udp_sender.Connect(RemoteIpEndPoint);
    }
    //
    private void SendData ()
    {
        // The payload is the local address, a pipe, then the id in ASCII, e.g. "<ip>|1234567890".
        string text = Network.player.ipAddress + "|" + rnd_id;
        if (text!=string.Empty)
            udp_sender.Send(Encoding.ASCII.GetBytes(text), text.Length);
    }
    //
    public void StartReceivingIP ()
    {
        try
        {
            // The null guard keeps a single receiver across repeated calls. A bind failure, such
            // as the port being in use, is logged and leaves udp_receiver null, so a later call
            // can try again.
            if (udp_receiver == null)
            {
                udp_receiver = new UdpClient(udp_remotePort);
                udp_receiver.BeginReceive(ReceiveData, null);
            }
        }
        catch (SocketException e)
        {
            Debug.Log(e.Message);
        }
    }
    //
    void ReceiveData(System.IAsyncResult result)
    {
        // EndReceive overwrites this with the sender's actual endpoint.
        IPEndPoint RemoteIpEndPoint = new IPEndPoint(IPAddress.Any, udp_remotePort);
        byte[] receivedBytes;
        if (udp_receiver != null)
        {
            receivedBytes = udp_receiver.EndReceive(result, ref RemoteIpEndPoint);            
        }
        else return;
        // Re-arms the receive before parsing, so the next datagram is awaited even if this one is
        // malformed; this callback runs outside Unity's main thread.
        udp_receiver.BeginReceive(ReceiveData, null);

        string receivedText = Encoding.ASCII.GetString(receivedBytes);
        Debug.Log("ReceiveData: " + receivedText + " = " + RemoteIpEndPoint.Address.ToString());

        int id = 0;
        string ip = string.Empty;
        // Exactly two fields are required; anything else leaves id at 0. For example,
        // "<ip>|1234567890" yields both values, while "abc|x" fails TryParse and logs the zero-id
        // error.
        if (receivedText.Contains("|"))
        {
            var parts = receivedText.Split('|');
            if (parts.Length==2)
            {
                ip = parts[0];
                int.TryParse(parts[1], out id);
            }
        }

        if (id!=0)
        {
            // A matching id is this instance's own broadcast echoed back. Otherwise the payload's
            // ip, not the packet's source address, becomes the opponent address.
            if (id != rnd_id)
            {
                opponent_ip = ip;
                opponent_rnd_id = id;
            }
            else Debug.Log("It is mine!");
        }
        else Debug.LogError("RandomIdentifier = 0!");
    }
}
