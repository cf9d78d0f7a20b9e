// Stand-in for Photon PUN: an in-process Photon server and client, written from the game's calls.
using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using ExitGames.Client.Photon;
using Photon.Realtime;
using UnityEngine;
using static Photon.Pun.PhotonServer;

namespace Photon.Pun
{
    public enum RpcTarget { All, Others }

    [AttributeUsage(AttributeTargets.Method)]
    public class PunRPCAttribute : Attribute { }

    /// <summary>
    /// Carries no fields here; PUN's PhotonMessageInfo gives the Sender and the sent time.
    /// </summary>
    public struct PhotonMessageInfo { }

    public interface IPunObservable { void OnPhotonSerializeView(PhotonStream stream, PhotonMessageInfo info); }

    public class PhotonStream
    {
        readonly Queue<object> queue = new Queue<object>();
        public bool IsWriting { get; set; }
        public PhotonStream(bool isWriting) { IsWriting = isWriting; }
        public void SendNext(object obj) => queue.Enqueue(obj);
        public object ReceiveNext() => queue.Dequeue();
    }

    public class ServerSettings { public AppSettings AppSettings = new AppSettings(); }

    public class MonoBehaviourPunCallbacks : MonoBehaviour
    {
        public PhotonView photonView => GetComponent<PhotonView>();
        public virtual void OnConnectedToMaster() { }
        public virtual void OnJoinedLobby() { }
        public virtual void OnDisconnected(DisconnectCause cause) { }
        public virtual void OnJoinRandomFailed(short returnCode, string message) { }
        public virtual void OnJoinedRoom() { }
        public virtual void OnLeftRoom() { }
        public virtual void OnPlayerEnteredRoom(Player newPlayer) { }
        public virtual void OnPlayerLeftRoom(Player otherPlayer) { }
        public virtual void OnJoinRoomFailed(short returnCode, string message) { }
        public virtual void OnCreateRoomFailed(short returnCode, string message) { }
    }

    public class PhotonView : MonoBehaviour
    {
        // All runs here at once and also goes to the others, as PUN does.
        public void RPC(string methodName, RpcTarget target, params object[] parameters)
        {
            // Nothing reaches another client: the call is only recorded as text in SentToOthers,
            // where PUN sends it to the other players in the room.
            SentToOthers.Add(methodName + "(" + string.Join(", ", parameters) + ")");
            if (target != RpcTarget.All) return;
            foreach (var c in gameObject.GetComponents<MonoBehaviour>())
            {
                var m = c.GetType().GetMethod(methodName, BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic);
                // A name with no [PunRPC] method on the object is skipped silently here, where PUN
                // logs an error.
                if (m != null && m.IsDefined(typeof(PunRPCAttribute))) m.Invoke(c, parameters);
            }
        }
    }

    public static class PhotonNetwork
    {
        public static ServerSettings PhotonServerSettings = new ServerSettings();
        public static bool IsConnected => State != ClientState.Off;
        public static bool IsConnectedAndReady => State == ClientState.Master || State == ClientState.InRoom;
        public static Player LocalPlayer => Local;
        public static string NickName { get => Local.NickName; set => Local.NickName = value; }
        public static Room CurrentRoom => InRoom;
        public static Player[] PlayerList => InRoom == null ? new Player[0] : InRoom.Players.ToArray();
        /// <summary>
        /// Counts only this client and the devices added through OpponentJoins, where PUN reports
        /// the app's player total from the master server's statistics.
        /// </summary>
        public static int CountOfPlayers => (IsConnected ? 1 : 0) + Devices.Count;

        public static bool ConnectUsingSettings()
        {
            if (IsConnected) return false;
            State = ClientState.Busy;
            Engine.Later(() => { State = ClientState.Master; Fire(c => c.OnConnectedToMaster()); });
            return true;
        }

        public static bool CreateRoom(string roomName, RoomOptions roomOptions)
        {
            if (!OnMaster("CreateRoom")) return false;
            Engine.Later(() =>
            {
                if (roomName != null && Rooms.ContainsKey(roomName))
                {
                    State = ClientState.Master;
                    Fire(c => c.OnCreateRoomFailed(32766, "A game with the specified id already exist."));
                    return;
                }
                var r = new Room(roomName ?? Guid.NewGuid().ToString("N"), roomOptions ?? new RoomOptions());
                Rooms[r.Name] = r;
                Enter(r);
            });
            return true;
        }

        public static bool JoinRandomRoom()
        {
            if (!OnMaster("JoinRandomRoom")) return false;
            Engine.Later(() =>
            {
                var r = Rooms.Values.FirstOrDefault(x => x.IsOpen && x.IsVisible && x.HasSpace);
                if (r != null) { Enter(r); return; }
                State = ClientState.Master;
                Fire(c => c.OnJoinRandomFailed(32760, "No match found"));
            });
            return true;
        }

        public static bool JoinRoom(string roomName)
        {
            if (string.IsNullOrEmpty(roomName)) { Debug.LogError("JoinRoom failed. A roomname is required."); return false; }
            if (!OnMaster("JoinRoom")) return false;
            Engine.Later(() =>
            {
                Rooms.TryGetValue(roomName, out var r);
                if (r != null && r.IsOpen && r.HasSpace) { Enter(r); return; }
                State = ClientState.Master;
                if (r == null) Fire(c => c.OnJoinRoomFailed(32758, "Game does not exist"));
                else Fire(c => c.OnJoinRoomFailed(32765, "Game full or closed"));
            });
            return true;
        }

        public static bool LeaveRoom()
        {
            if (State != ClientState.InRoom) { Debug.Log("LeaveRoom failed: not in a room."); return false; }
            State = ClientState.Busy;
            Engine.Later(() =>
            {
                Remove(InRoom, Local);
                InRoom = null;
                Fire(c => c.OnLeftRoom());
                Engine.Later(() => { State = ClientState.Master; Fire(c => c.OnConnectedToMaster()); });
            });
            return true;
        }
    }

    public static class PhotonServer
    {
        internal enum ClientState { Off, Busy, Master, InRoom }
        internal static ClientState State;
        internal static Player Local = new Player("", true);
        internal static Room InRoom;
        internal static readonly Dictionary<string, Room> Rooms = new Dictionary<string, Room>();
        internal static readonly List<Player> Devices = new List<Player>();
        public static List<string> SentToOthers = new List<string>();

        public static void Reset()
        {
            State = ClientState.Off;
            Local = new Player("", true);
            InRoom = null;
            Rooms.Clear();
            Devices.Clear();
            SentToOthers.Clear();
            PhotonNetwork.PhotonServerSettings.AppSettings.AppIdChat = "";
        }

        public static Player OpponentJoins(string nickName, Hashtable properties)
        {
            if (State != ClientState.InRoom || !InRoom.IsOpen || !InRoom.HasSpace) { Debug.LogError("OpponentJoins failed: the local client is not in an open room with space."); return null; }
            var p = new Player(nickName, false) { ActorNumber = InRoom.Next++ };
            if (properties != null) p.SetCustomProperties(properties);
            InRoom.Players.Add(p);
            Devices.Add(p);
            Engine.Later(() => Fire(c => c.OnPlayerEnteredRoom(p)));
            return p;
        }

        public static void OpponentLeaves()
        {
            if (Devices.Count == 0) { Debug.LogError("OpponentLeaves failed: no second device."); return; }
            var p = Devices[^1];
            var r = Rooms.Values.First(x => x.Players.Contains(p));
            Devices.Remove(p);
            Remove(r, p);
            if (r == InRoom) Engine.Later(() => Fire(c => c.OnPlayerLeftRoom(p)));
        }

        internal static bool OnMaster(string call)
        {
            if (State == ClientState.Master) { State = ClientState.Busy; return true; }
            Debug.LogError(call + " failed. Client is " + State + ", not on the master server.");
            return false;
        }

        internal static void Enter(Room r)
        {
            Local.ActorNumber = r.Next++;
            r.Players.Add(Local);
            InRoom = r;
            State = ClientState.InRoom;
            Fire(c => c.OnJoinedRoom());
        }

        internal static void Remove(Room r, Player p)
        {
            r.Players.Remove(p);
            if (r.PlayerCount == 0) Rooms.Remove(r.Name);
        }

        internal static void Fire(Action<MonoBehaviourPunCallbacks> callback)
        {
            foreach (var c in UnityEngine.Object.FindObjectsOfType<MonoBehaviourPunCallbacks>()) callback(c);
        }
    }
}
