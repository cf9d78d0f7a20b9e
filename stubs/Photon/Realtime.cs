// Stand-in for Photon Realtime: the rooms, players and settings of the in-process Photon server (PhotonNetwork.cs).
using System.Collections.Generic;
using ExitGames.Client.Photon;

namespace Photon.Realtime
{
    public enum DisconnectCause { None, DisconnectByClientLogic, DisconnectByServerLogic, ServerTimeout, ClientTimeout }

    public class AppSettings { public string AppIdChat = ""; }

    public class RoomOptions { public byte MaxPlayers; public bool IsVisible = true, IsOpen = true; }

    public class Room
    {
        internal readonly List<Player> Players = new List<Player>();
        internal int Next = 1;
        public string Name { get; }
        public byte MaxPlayers { get; }
        public bool IsOpen { get; set; }
        public bool IsVisible { get; set; }
        public int PlayerCount => Players.Count;
        internal bool HasSpace => MaxPlayers == 0 || PlayerCount < MaxPlayers;
        internal Room(string name, RoomOptions o) { Name = name; MaxPlayers = o.MaxPlayers; IsOpen = o.IsOpen; IsVisible = o.IsVisible; }
    }

    public class Player
    {
        public string NickName { get; set; }
        public int ActorNumber { get; internal set; } = -1;
        public bool IsLocal { get; }
        public Hashtable CustomProperties { get; } = new Hashtable();
        internal Player(string nickName, bool isLocal) { NickName = nickName; IsLocal = isLocal; }

        /// <summary>
        /// Unlike Photon, values are only copied into this player's table and true returns at once,
        /// with no server round trip or update to other players.
        /// </summary>
        public bool SetCustomProperties(Hashtable properties)
        {
            foreach (var e in properties) CustomProperties[e.Key] = e.Value;
            return true;
        }
    }
}
