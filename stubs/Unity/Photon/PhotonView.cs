// Stand-in for Photon.Pun's PhotonView, RPCs and callback base classes (PUN 2). RPCs run the [PunRPC]
// methods of the components on the PhotonViews with the same ViewID in this process, for targets
// that include this client; the other players of a room are not in this process.
using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using ExitGames.Client.Photon;
using Photon.Realtime;
using UnityEngine;

namespace Photon.Pun
{
    [AttributeUsage(AttributeTargets.Method)]
    public class PunRPC : Attribute { }

    public enum RpcTarget { All, Others, MasterClient, AllBuffered, OthersBuffered, AllViaServer, AllBufferedViaServer }

    public class PhotonView : MonoBehaviour
    {
        /// <summary>Set by the scene; a view left at 0 gets the next free scene id when it wakes.</summary>
        public int ViewID { get; set; }

        void Awake()
        {
            if (ViewID == 0) ViewID = PhotonStandIn.views.Where(v => v != null).Select(v => v.ViewID).DefaultIfEmpty(0).Max() + 1;
            PhotonStandIn.views.Add(this);
        }

        void OnDestroy() => PhotonStandIn.views.Remove(this);

        public void RPC(string methodName, RpcTarget target, params object[] parameters)
        {
            if (!CanSend(methodName)) return;
            if (target == RpcTarget.AllViaServer || target == RpcTarget.AllBufferedViaServer)
                PhotonStandIn.Post(() => Execute(methodName, parameters));   // comes back from the server
            else if (target == RpcTarget.All || target == RpcTarget.AllBuffered || target == RpcTarget.MasterClient && PhotonNetwork.IsMasterClient)
                Execute(methodName, parameters);
        }

        public void RPC(string methodName, Player targetPlayer, params object[] parameters)
        {
            if (!CanSend(methodName)) return;
            if (targetPlayer.ActorNumber == PhotonNetwork.LocalPlayer.ActorNumber) Execute(methodName, parameters);
        }

        bool CanSend(string methodName)
        {
            if (PhotonNetwork.InRoom) return true;
            Debug.LogWarning("RPCs can only be sent in rooms. Call of \"" + methodName + "\" gets executed locally only, if at all.");
            return false;
        }

        internal void Execute(string methodName, object[] args)
        {
            args = args ?? new object[0];
            bool found = false;
            foreach (var view in PhotonStandIn.views.Where(v => v != null && v.ViewID == ViewID).ToList())
                foreach (var mb in view.GetComponents<MonoBehaviour>())
                {
                    var method = mb.GetType().GetMethods(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic)
                        .FirstOrDefault(m => m.Name == methodName && m.IsDefined(typeof(PunRPC), true) && Fits(m.GetParameters(), args));
                    if (method == null) continue;
                    found = true;
                    try { method.Invoke(mb, args); }
                    catch (TargetInvocationException ex) { Debug.LogException(ex.InnerException ?? ex); }
                }
            if (!found)
                Debug.LogError("RPC method '" + methodName + "' with " + args.Length + " argument(s) not found on object with PhotonView " + ViewID + ". Implement as non-static. Apply [PunRPC].");
        }

        static bool Fits(ParameterInfo[] ps, object[] args)
        {
            if (ps.Length != args.Length) return false;
            for (int i = 0; i < ps.Length; i++)
                if (args[i] == null ? ps[i].ParameterType.IsValueType : !ps[i].ParameterType.IsInstanceOfType(args[i])) return false;
            return true;
        }
    }

    public class MonoBehaviourPun : MonoBehaviour
    {
        PhotonView pvCache;
        public PhotonView photonView { get { if (pvCache == null) pvCache = GetComponent<PhotonView>(); return pvCache; } }
    }

    /// <summary>Receives the PUN callbacks while enabled.</summary>
    public class MonoBehaviourPunCallbacks : MonoBehaviourPun
    {
        public virtual void OnEnable() { if (!PhotonStandIn.targets.Contains(this)) PhotonStandIn.targets.Add(this); }
        public virtual void OnDisable() => PhotonStandIn.targets.Remove(this);

        public virtual void OnConnected() { }
        public virtual void OnConnectedToMaster() { }
        public virtual void OnDisconnected(DisconnectCause cause) { }
        public virtual void OnJoinedLobby() { }
        public virtual void OnRoomListUpdate(List<RoomInfo> roomList) { }
        public virtual void OnCreatedRoom() { }
        public virtual void OnCreateRoomFailed(short returnCode, string message) { }
        public virtual void OnJoinedRoom() { }
        public virtual void OnJoinRoomFailed(short returnCode, string message) { }
        public virtual void OnLeftRoom() { }
        public virtual void OnPlayerEnteredRoom(Player newPlayer) { }
        public virtual void OnPlayerLeftRoom(Player otherPlayer) { }
        public virtual void OnRoomPropertiesUpdate(Hashtable propertiesThatChanged) { }
        public virtual void OnPlayerPropertiesUpdate(Player targetPlayer, Hashtable changedProps) { }
    }
}
