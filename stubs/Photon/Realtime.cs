// Stand-in for Photon Realtime's ClientState, Player, RoomInfo and RoomOptions, written from the
// calls in src/; not Photon's code.
using Photon.Pun;
using Hashtable = ExitGames.Client.Photon.Hashtable;

namespace Photon.Realtime
{
    /// <summary>
    /// Where the client is in its connection to the game server.
    /// </summary>
    public enum ClientState
    {
        PeerCreated,
        ConnectedToMasterServer,
        JoinedLobby,
        Joined
    }

    /// <summary>
    /// A player: the local one, or another one in the same room.
    /// </summary>
    public class Player
    {
        private readonly Hashtable customProperties = new Hashtable();

        internal Player(string nickName)
        {
            NickName = nickName;
            ActorNumber = -1;
        }

        public string NickName { get; set; }

        /// <summary>The player's number in its room, counted from 1; -1 when in no room.</summary>
        public int ActorNumber { get; internal set; }

        public Hashtable CustomProperties
        {
            get { return customProperties; }
        }

        /// <summary>
        /// Merges the given properties into CustomProperties (a null value removes its key). In a
        /// room that the local player is in, every callback target then gets
        /// OnPlayerPropertiesUpdate with this player and the given properties.
        /// </summary>
        public bool SetCustomProperties(Hashtable propertiesToSet)
        {
            if (propertiesToSet == null || propertiesToSet.Count == 0)
            {
                return false;
            }
            foreach (var pair in propertiesToSet)
            {
                if (pair.Value == null)
                {
                    customProperties.Remove(pair.Key);
                }
                else
                {
                    customProperties[pair.Key] = pair.Value;
                }
            }
            PhotonServer.PropertiesChanged(this, new Hashtable(propertiesToSet));
            return true;
        }
    }

    /// <summary>
    /// What the lobby tells about a room.
    /// </summary>
    public class RoomInfo
    {
        internal RoomInfo(string name, int playerCount, byte maxPlayers, bool isOpen, bool isVisible, bool removedFromList)
        {
            Name = name;
            PlayerCount = playerCount;
            MaxPlayers = maxPlayers;
            IsOpen = isOpen;
            IsVisible = isVisible;
            RemovedFromList = removedFromList;
        }

        public string Name { get; private set; }
        public int PlayerCount { get; private set; }

        /// <summary>The most players the room takes; 0 means no limit.</summary>
        public byte MaxPlayers { get; private set; }

        public bool IsOpen { get; private set; }
        public bool IsVisible { get; private set; }

        /// <summary>True when this entry tells that the room left the lobby's list.</summary>
        public bool RemovedFromList { get; private set; }
    }

    /// <summary>
    /// Settings for a new room.
    /// </summary>
    public class RoomOptions
    {
        /// <summary>The most players the room takes; 0 means no limit.</summary>
        public byte MaxPlayers;
    }
}
