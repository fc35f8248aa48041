// Stand-in for PUN's PhotonNetwork and MonoBehaviourPunCallbacks, written from the calls in
// src/; not Photon's code. There is no network: the server and its rooms live in this process
// (PhotonServer). The client's state changes at once; its callbacks are queued and delivered in
// order in the next frame's update, as a server's answers would arrive.
using System.Collections.Generic;
using Photon.Realtime;
using UnityEngine;
using Hashtable = ExitGames.Client.Photon.Hashtable;

namespace Photon.Pun
{
    /// <summary>
    /// Receives the client's callbacks while enabled on an active GameObject.
    /// </summary>
    public class MonoBehaviourPunCallbacks : MonoBehaviour
    {
        public virtual void OnConnectedToMaster()
        {
        }

        public virtual void OnJoinedLobby()
        {
        }

        public virtual void OnRoomListUpdate(List<RoomInfo> roomList)
        {
        }

        public virtual void OnJoinedRoom()
        {
        }

        public virtual void OnJoinRandomFailed(short returnCode, string message)
        {
        }

        public virtual void OnPlayerPropertiesUpdate(Player targetPlayer, Hashtable changedProps)
        {
        }
    }

    /// <summary>
    /// The local client. What the client may not do in its current state is only logged.
    /// </summary>
    public static class PhotonNetwork
    {
        public static bool AutomaticallySyncScene { get; set; }

        public static ClientState NetworkClientState
        {
            get { return PhotonServer.state; }
        }

        public static bool InLobby
        {
            get { return PhotonServer.state == ClientState.JoinedLobby; }
        }

        public static Player LocalPlayer
        {
            get { return PhotonServer.localPlayer; }
        }

        /// <summary>
        /// The players of the current room by actor number, or just the local player when in no
        /// room.
        /// </summary>
        public static Player[] PlayerList
        {
            get
            {
                if (PhotonServer.localRoom == null)
                {
                    return new Player[] { PhotonServer.localPlayer };
                }
                List<Player> players = new List<Player>(PhotonServer.localRoom.Players);
                players.Sort((x, y) => x.ActorNumber.CompareTo(y.ActorNumber));
                return players.ToArray();
            }
        }

        /// <summary>
        /// Connects to the master server; then OnConnectedToMaster.
        /// </summary>
        public static bool ConnectUsingSettings()
        {
            ClientState state = PhotonServer.state;
            if (state != ClientState.PeerCreated)
            {
                Debug.Log("ConnectUsingSettings() failed. Can only connect while not connected. Current state: " + state);
                return false;
            }
            PhotonServer.state = ClientState.ConnectedToMasterServer;
            PhotonServer.Deliver(cb => cb.OnConnectedToMaster());
            return true;
        }

        /// <summary>
        /// Enters the lobby; then OnJoinedLobby, and OnRoomListUpdate with the open, visible rooms
        /// that have space.
        /// </summary>
        public static bool JoinLobby()
        {
            if (PhotonServer.state != ClientState.ConnectedToMasterServer)
            {
                Debug.Log("JoinLobby() failed. Can only join a lobby when connected to the master server and not in a room or lobby. Current state: " + PhotonServer.state);
                return false;
            }
            PhotonServer.state = ClientState.JoinedLobby;
            PhotonServer.Deliver(cb => cb.OnJoinedLobby());
            if (InLobby)
            {
                PhotonServer.DeliverRoomList(PhotonServer.ListedRooms());
            }
            return true;
        }

        /// <summary>
        /// Joins the oldest open, visible room with space; then OnJoinedRoom. With no such room:
        /// OnJoinRandomFailed(32760, "No match found").
        /// </summary>
        public static bool JoinRandomRoom()
        {
            if (!CanMatchmake("JoinRandomRoom()"))
            {
                return false;
            }
            foreach (PhotonServer.ServerRoom room in PhotonServer.rooms)
            {
                if (room.IsOpen && room.IsVisible && room.HasSpace)
                {
                    PhotonServer.JoinLocal(room);
                    return true;
                }
            }
            PhotonServer.Deliver(cb => cb.OnJoinRandomFailed(32760, "No match found"));
            return true;
        }

        /// <summary>
        /// Creates an open, visible room with the local player in it; then OnJoinedRoom. A name
        /// already taken is only logged.
        /// </summary>
        public static bool CreateRoom(string roomName, RoomOptions roomOptions = null)
        {
            if (!CanMatchmake("CreateRoom()"))
            {
                return false;
            }
            if (string.IsNullOrEmpty(roomName))
            {
                roomName = System.Guid.NewGuid().ToString();
            }
            if (PhotonServer.FindRoom(roomName) != null)
            {
                Debug.Log("CreateRoom() failed. A game with the name '" + roomName + "' already exists.");
                return false;
            }
            PhotonServer.ServerRoom room = PhotonServer.AddRoom(roomName, roomOptions != null ? roomOptions.MaxPlayers : (byte)0);
            PhotonServer.JoinLocal(room);
            return true;
        }

        /// <summary>
        /// Leaves the current room, which closes when no one is left in it. The client goes back
        /// to the master server: OnConnectedToMaster.
        /// </summary>
        public static bool LeaveRoom()
        {
            if (PhotonServer.localRoom == null)
            {
                Debug.Log("LeaveRoom() failed. The client is not in a room. Current state: " + PhotonServer.state);
                return false;
            }
            PhotonServer.RemovePlayer(PhotonServer.localRoom, PhotonServer.localPlayer);
            PhotonServer.localRoom = null;
            PhotonServer.state = ClientState.ConnectedToMasterServer;
            PhotonServer.Deliver(cb => cb.OnConnectedToMaster());
            return true;
        }

        private static bool CanMatchmake(string operation)
        {
            ClientState state = PhotonServer.state;
            if (state != ClientState.ConnectedToMasterServer && state != ClientState.JoinedLobby)
            {
                Debug.Log(operation + " failed. The client must be on the master server and not in a room. Current state: " + state);
                return false;
            }
            return true;
        }
    }

    /// <summary>
    /// The in-process game server. Besides serving PhotonNetwork, it lets the host program and
    /// tests act as a second player, and starts a test afresh with Reset.
    /// </summary>
    public static class PhotonServer
    {
        internal class ServerRoom
        {
            public string Name;
            public byte MaxPlayers;
            public bool IsOpen = true;
            public bool IsVisible = true;
            public readonly List<Player> Players = new List<Player>();
            public int LastActorNumber;

            public bool HasSpace
            {
                get { return MaxPlayers == 0 || Players.Count < MaxPlayers; }
            }

            public RoomInfo ToInfo(bool removedFromList)
            {
                return new RoomInfo(Name, Players.Count, MaxPlayers, IsOpen, IsVisible, removedFromList);
            }
        }

        /// <summary>
        /// Delivers the queued callbacks in its Update; made at the first callback and kept across
        /// scene loads.
        /// </summary>
        private class PhotonHandler : MonoBehaviour
        {
            private void Update()
            {
                Dispatch();
            }
        }

        internal static readonly List<ServerRoom> rooms = new List<ServerRoom>();
        private static readonly List<(int frame, System.Action<MonoBehaviourPunCallbacks> callback)> queue = new List<(int, System.Action<MonoBehaviourPunCallbacks>)>();
        private static PhotonHandler handler;
        internal static Player localPlayer = new Player("");
        internal static ServerRoom localRoom;
        internal static ClientState state = ClientState.PeerCreated;

        /// <summary>
        /// The name of the local player's room, or null.
        /// </summary>
        public static string LocalRoomName
        {
            get { return localRoom != null ? localRoom.Name : null; }
        }

        /// <summary>
        /// Another player creates an open, visible room and is in it. If the local player is in
        /// the lobby it gets OnRoomListUpdate with that room. Returns the other player.
        /// </summary>
        public static Player RemoteCreatesRoom(string name, byte maxPlayers, string nickName = "Remote")
        {
            if (FindRoom(name) != null)
            {
                throw new System.ArgumentException("A room named '" + name + "' already exists.");
            }
            ServerRoom room = AddRoom(name, maxPlayers);
            Player remote = new Player(nickName);
            AddPlayer(room, remote);
            if (state == ClientState.JoinedLobby)
            {
                bool listed = room.HasSpace;
                DeliverRoomList(new List<RoomInfo> { room.ToInfo(!listed) });
            }
            return remote;
        }

        /// <summary>
        /// The players of another player's room change it: it opens or closes, shows or hides, and
        /// players join or leave until it has the given number; with none left it is removed. If the
        /// local player is in the lobby it gets OnRoomListUpdate with that room.
        /// </summary>
        public static void RemoteChangesRoom(string name, int players, bool isOpen = true, bool isVisible = true)
        {
            ServerRoom room = FindRoom(name);
            room.IsOpen = isOpen;
            room.IsVisible = isVisible;
            while (room.Players.Count < players)
            {
                AddPlayer(room, new Player("Remote"));
            }
            while (room.Players.Count > players)
            {
                RemovePlayer(room, room.Players[room.Players.Count - 1]);
            }
            if (state == ClientState.JoinedLobby)
            {
                DeliverRoomList(new List<RoomInfo> { room.ToInfo(players == 0 || !room.HasSpace) });
            }
        }

        /// <summary>
        /// Another player joins the local player's room, then sets its custom properties (if any),
        /// which gives OnPlayerPropertiesUpdate. Returns that player.
        /// </summary>
        public static Player RemoteJoinsLocalRoom(string nickName, Hashtable props)
        {
            if (localRoom == null)
            {
                throw new System.InvalidOperationException("The local player is not in a room.");
            }
            if (!localRoom.IsOpen || !localRoom.HasSpace)
            {
                throw new System.InvalidOperationException("The room '" + localRoom.Name + "' is closed or full.");
            }
            Player remote = new Player(nickName);
            AddPlayer(localRoom, remote);
            if (props != null && props.Count > 0)
            {
                remote.SetCustomProperties(props);
            }
            return remote;
        }

        /// <summary>
        /// Clears every room and the connection, and makes a new local player.
        /// </summary>
        public static void Reset()
        {
            rooms.Clear();
            queue.Clear();
            localRoom = null;
            localPlayer = new Player("");
            state = ClientState.PeerCreated;
            PhotonNetwork.AutomaticallySyncScene = false;
        }

        internal static ServerRoom FindRoom(string name)
        {
            foreach (ServerRoom room in rooms)
            {
                if (room.Name == name)
                {
                    return room;
                }
            }
            return null;
        }

        internal static ServerRoom AddRoom(string name, byte maxPlayers)
        {
            ServerRoom room = new ServerRoom { Name = name, MaxPlayers = maxPlayers };
            rooms.Add(room);
            return room;
        }

        internal static void AddPlayer(ServerRoom room, Player player)
        {
            room.LastActorNumber++;
            player.ActorNumber = room.LastActorNumber;
            room.Players.Add(player);
        }

        internal static void RemovePlayer(ServerRoom room, Player player)
        {
            room.Players.Remove(player);
            player.ActorNumber = -1;
            if (room.Players.Count == 0)
            {
                rooms.Remove(room);
            }
        }

        internal static void JoinLocal(ServerRoom room)
        {
            AddPlayer(room, localPlayer);
            localRoom = room;
            state = ClientState.Joined;
            Deliver(cb => cb.OnJoinedRoom());
        }

        internal static List<RoomInfo> ListedRooms()
        {
            List<RoomInfo> list = new List<RoomInfo>();
            foreach (ServerRoom room in rooms)
            {
                if (room.IsOpen && room.IsVisible && room.HasSpace)
                {
                    list.Add(room.ToInfo(false));
                }
            }
            return list;
        }

        internal static void DeliverRoomList(List<RoomInfo> roomList)
        {
            Deliver(cb => cb.OnRoomListUpdate(new List<RoomInfo>(roomList)));
        }

        internal static void PropertiesChanged(Player player, Hashtable changedProps)
        {
            if (localRoom != null && localRoom.Players.Contains(player))
            {
                Deliver(cb => cb.OnPlayerPropertiesUpdate(player, new Hashtable(changedProps)));
            }
        }

        /// <summary>
        /// Queues a callback for the next frame.
        /// </summary>
        internal static void Deliver(System.Action<MonoBehaviourPunCallbacks> callback)
        {
            if (handler == null)
            {
                GameObject go = new GameObject("PhotonMono");
                Object.DontDestroyOnLoad(go);
                handler = go.AddComponent<PhotonHandler>();
            }
            queue.Add((Time.frameCount, callback));
        }

        /// <summary>
        /// Calls every enabled MonoBehaviourPunCallbacks on an active GameObject with each callback
        /// queued before this frame, in order.
        /// </summary>
        private static void Dispatch()
        {
            while (queue.Count > 0 && queue[0].frame < Time.frameCount)
            {
                System.Action<MonoBehaviourPunCallbacks> callback = queue[0].callback;
                queue.RemoveAt(0);
                foreach (MonoBehaviourPunCallbacks target in Object.FindObjectsOfType<MonoBehaviourPunCallbacks>())
                {
                    if (target != null && target.enabled)
                    {
                        callback(target);
                    }
                }
            }
        }
    }
}
