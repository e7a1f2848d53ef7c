// Stand-in for PUN classic's PhotonNetwork: connection, lobby and rooms run in this process (nothing is dialled), the local player, view IDs, network Instantiate/Destroy and local RPC delivery.
using System;
using System.Collections.Generic;
using System.Reflection;
using ExitGames.Client.Photon;
using UnityEngine;
using UnityEngine.SceneManagement;

public enum ConnectionState { Disconnected, Connecting, Connected, Disconnecting, InitializingApplication }

public enum ClientState { PeerCreated, ConnectedToMaster, JoinedLobby, Joined, Disconnected }

public static partial class PhotonNetwork
{
    public const int MAX_VIEW_IDS = 1000;

    // Everything a run changes; a new engine run (StandIn.Engine.Reset) starts from a fresh one.
    sealed class State
    {
        public bool offline, insideLobby, instantiateInRoomOnly = true;
        public ClientState detailed = ClientState.PeerCreated;
        public Room room;
        public int roomCount;
        public readonly PhotonPlayer local = new PhotonPlayer(true, -1, "");
        public string gameVersion = "";
        public readonly Dictionary<int, PhotonView> views = new Dictionary<int, PhotonView>();
        public readonly HashSet<int> reserved = new HashSet<int>();
        public readonly List<GameObject> instantiated = new List<GameObject>();
        public readonly Dictionary<int, object[]> instantiationData = new Dictionary<int, object[]>();
        public readonly List<StandIn.PhotonRoom.Rpc> sent = new List<StandIn.PhotonRoom.Rpc>();
        public int lastSubId, lastSceneSubId;
        public int versionPUNModo;
        public string versionPUNInicio = "1.9";
    }

    static State state;
    static State S => state ??= new State();

    static PhotonNetwork() { StandIn.Engine.ResetDone += () => state = null; }

    // ---- connection ----
    public static bool offlineMode
    {
        get => S.offline;
        set
        {
            var s = S;
            if (value == s.offline) return;
            if (value && connected) { Debug.LogError("Can't start OFFLINE mode while connected!"); return; }
            if (!value && s.room != null) LeftRoomCleanup();
            s.offline = value;
            s.detailed = value ? ClientState.ConnectedToMaster : ClientState.PeerCreated;
            s.local.ID = value ? 1 : -1;
            if (value) SendMonoMessage("OnConnectedToMaster");
        }
    }

    public static bool connected => S.offline || S.detailed == ClientState.ConnectedToMaster || S.detailed == ClientState.JoinedLobby || S.detailed == ClientState.Joined;
    public static ConnectionState connectionState => connected ? ConnectionState.Connected : ConnectionState.Disconnected;
    public static ClientState connectionStateDetailed => S.offline ? (S.room != null ? ClientState.Joined : ClientState.ConnectedToMaster) : S.detailed;
    public static bool insideLobby => S.insideLobby;
    public static string gameVersion { get => S.gameVersion; set => S.gameVersion = value; }
    public static bool InstantiateInRoomOnly { get => S.instantiateInRoomOnly; set => S.instantiateInRoomOnly = value; }
    public static double time => Time.realtimeSinceStartupAsDouble;
    internal static int ServerTimestamp => (int)(time * 1000.0);

    public static bool ConnectUsingSettings(string gameVersion) => Connect(gameVersion, "ConnectUsingSettings");

    // The address is never dialled: the master server is this process.
    public static bool ConnectToMaster(string masterServerAddress, int port, string appID, string gameVersion) => Connect(gameVersion, "ConnectToMaster");

    static bool Connect(string version, string caller)
    {
        if (connected)
        {
            Debug.LogWarning(caller + "() failed. Can only connect while in state 'Disconnected'. Current state: " + connectionStateDetailed);
            return false;
        }
        var s = S;
        s.gameVersion = version;
        s.detailed = ClientState.ConnectedToMaster;
        SendMonoMessage("OnConnectedToPhoton");
        SendMonoMessage("OnConnectedToMaster");
        return true;
    }

    public static void Disconnect()
    {
        var s = S;
        if (!connected) return;
        if (s.room != null) LeftRoomCleanup();
        s.offline = false;
        s.insideLobby = false;
        s.local.ID = -1;
        s.detailed = ClientState.Disconnected;
        SendMonoMessage("OnDisconnectedFromPhoton");
    }

    // ---- lobby ----
    public static bool JoinLobby()
    {
        var s = S;
        if (s.offline || s.detailed != ClientState.ConnectedToMaster)
        {
            Debug.LogError("JoinLobby() failed. Can only join a lobby when connected to the master server. Current state: " + connectionStateDetailed);
            return false;
        }
        s.insideLobby = true;
        s.detailed = ClientState.JoinedLobby;
        SendMonoMessage("OnJoinedLobby");
        return true;
    }

    public static bool LeaveLobby()
    {
        var s = S;
        if (!s.insideLobby) return false;
        s.insideLobby = false;
        s.detailed = ClientState.ConnectedToMaster;
        SendMonoMessage("OnLeftLobby");
        return true;
    }

    // ---- rooms ----
    public static Room room => S.room;
    public static bool inRoom => connectionStateDetailed == ClientState.Joined;
    public static bool isMasterClient => S.offline || (S.room != null && S.room.masterClientId == S.local.ID);
    public static PhotonPlayer masterClient => S.offline ? S.local : S.room != null ? FindPlayer(S.room.masterClientId) : null;
    public static PhotonPlayer player => S.local;
    public static PhotonPlayer[] playerList => S.room != null && !S.offline ? S.room.players.ToArray() : new[] { S.local };
    public static PhotonPlayer[] otherPlayers => S.room != null ? S.room.players.FindAll(p => !p.IsLocal).ToArray() : new PhotonPlayer[0];
    public static string playerName { get => S.local.NickName; set => S.local.NickName = value; }

    internal static PhotonPlayer FindPlayer(int id) => S.local.ID == id ? S.local : S.room?.players.Find(p => p.ID == id);

    public static bool CreateRoom(string roomName) => CreateRoom(roomName, null, null);

    public static bool CreateRoom(string roomName, RoomOptions roomOptions, TypedLobby typedLobby)
    {
        if (!CanMatchmake("CreateRoom")) return false;
        EnterRoom(roomName, roomOptions, true);
        return true;
    }

    // No other client runs rooms, so the only room that could be joined is one this client is already in.
    public static bool JoinRoom(string roomName)
    {
        if (!CanMatchmake("JoinRoom")) return false;
        if (S.offline) { EnterRoom(roomName, null, true); return true; }
        SendMonoMessage("OnPhotonJoinRoomFailed", new object[] { (short)32758, "Game does not exist" });
        return true;
    }

    public static bool JoinOrCreateRoom(string roomName, RoomOptions roomOptions, TypedLobby typedLobby)
    {
        if (!CanMatchmake("JoinOrCreateRoom")) return false;
        EnterRoom(roomName, roomOptions, true);
        return true;
    }

    public static bool JoinRandomRoom()
    {
        if (!CanMatchmake("JoinRandomRoom")) return false;
        if (S.offline) { EnterRoom("offline room", null, true); return true; }
        SendMonoMessage("OnPhotonRandomJoinFailed", new object[] { (short)32760, "No match found" });
        return true;
    }

    static bool CanMatchmake(string operation)
    {
        var s = S;
        if (s.offline && s.room != null) { Debug.LogError(operation + " failed. In offline mode you still have to leave a room to enter another."); return false; }
        if (!s.offline && s.detailed != ClientState.ConnectedToMaster && s.detailed != ClientState.JoinedLobby)
        {
            Debug.LogError(operation + " failed. Client is not on Master Server or not yet ready to call operations. Wait for callback: OnJoinedLobby or OnConnectedToMaster.");
            return false;
        }
        return true;
    }

    static void EnterRoom(string roomName, RoomOptions options, bool created)
    {
        var s = S;
        if (string.IsNullOrEmpty(roomName)) roomName = s.offline ? "offline room" : "room " + (++s.roomCount);
        s.local.ID = 1;
        s.room = new Room(roomName, options) { masterClientId = 1 };
        s.room.players.Add(s.local);
        s.insideLobby = false;
        if (!s.offline) s.detailed = ClientState.Joined;
        foreach (var view in ViewsSnapshot()) if (view.ownerId == 0) view.currentMasterID = 1;
        if (created) SendMonoMessage("OnCreatedRoom");
        SendMonoMessage("OnJoinedRoom");
    }

    public static bool LeaveRoom(bool becomeInactive = true)
    {
        if (!LeaveRoomCore()) return false;
        if (!S.offline) SendMonoMessage("OnConnectedToMaster");
        return true;
    }

    static bool LeaveRoomCore()
    {
        if (S.room == null)
        {
            Debug.LogWarning("PhotonNetwork.LeaveRoom() called, while not in a room or while connection is not ready. State: " + connectionStateDetailed);
            return false;
        }
        LeftRoomCleanup();
        SendMonoMessage("OnLeftRoom");
        return true;
    }

    // Leaving a room ends it (nobody else is in it): its network-instantiated objects go and the local player loses its actor number.
    static void LeftRoomCleanup()
    {
        var s = S;
        foreach (var go in s.instantiated.ToArray())
        {
            if (go == null) continue;
            foreach (var view in go.GetComponentsInChildren<PhotonView>(true)) UnregisterView(view);
            UnityEngine.Object.Destroy(go);
        }
        s.instantiated.Clear();
        s.instantiationData.Clear();
        s.lastSubId = 0;
        s.room = null;
        s.local.ID = s.offline ? 1 : -1;
        if (!s.offline && s.detailed == ClientState.Joined) s.detailed = ClientState.ConnectedToMaster;
    }

    public static bool SetMasterClient(PhotonPlayer masterClientPlayer)
    {
        var s = S;
        if (s.room == null || s.offline || !isMasterClient || masterClientPlayer == null || FindPlayer(masterClientPlayer.ID) == null)
        {
            Debug.Log("Can not SetMasterClient().");
            return false;
        }
        s.room.masterClientId = masterClientPlayer.ID;
        return true;
    }

    // ---- scenes and the send queue ----
    public static AsyncOperation LoadLevelAsync(string levelName) => SceneManager.LoadSceneAsync(levelName, LoadSceneMode.Single);

    // Messages are delivered when they are sent, so nothing is ever waiting in the queue.
    public static void SendOutgoingCommands() { }

    // ---- network objects ----
    public static GameObject Instantiate(string prefabName, Vector3 position, Quaternion rotation, byte group) => Instantiate(prefabName, position, rotation, group, null);

    public static GameObject Instantiate(string prefabName, Vector3 position, Quaternion rotation, byte group, object[] data) => DoInstantiate("Instantiate", prefabName, position, rotation, data, false);

    public static GameObject InstantiateSceneObject(string prefabName, Vector3 position, Quaternion rotation, byte group, object[] data) => DoInstantiate("InstantiateSceneObject", prefabName, position, rotation, data, true);

    static GameObject DoInstantiate(string operation, string prefabName, Vector3 position, Quaternion rotation, object[] data, bool sceneObject)
    {
        var s = S;
        if (!connected || (s.instantiateInRoomOnly && !inRoom))
        {
            Debug.LogError("Failed to " + operation + " prefab: " + prefabName + ". Client should be in a room. Current connectionStateDetailed: " + connectionStateDetailed);
            return null;
        }
        if (sceneObject && !isMasterClient)
        {
            Debug.LogError("Failed to InstantiateSceneObject prefab: " + prefabName + ". Client is not the MasterClient in this room.");
            return null;
        }
        var prefab = Resources.Load<GameObject>(prefabName);
        if (prefab == null)
        {
            Debug.LogError("Failed to " + operation + " prefab: " + prefabName + ". Verify the Prefab is in a Resources folder (and not in a subfolder)");
            return null;
        }
        // The stand-in's blank placeholder of an art prefab lacks the PhotonView that every network prefab has.
        if (prefab.GetComponent<PhotonView>() == null) prefab.AddComponent<PhotonView>();

        var prefabViews = prefab.GetComponentsInChildren<PhotonView>(true);
        int owner = sceneObject ? 0 : s.local.ID;
        var ids = new int[prefabViews.Length];
        for (int i = 0; i < ids.Length; i++)
        {
            ids[i] = AllocateViewID(owner);
            if (ids[i] == 0)
            {
                for (int j = 0; j < i; j++) s.reserved.Remove(ids[j]);
                Debug.LogError("Failed to " + operation + " prefab: " + prefabName + ". No ViewIDs are free to use. Max is: " + MAX_VIEW_IDS);
                return null;
            }
        }

        // Stamp the prefab's views so the clone (and its Awake) carries the network identity, then clear the prefab again.
        GameObject go;
        try
        {
            s.instantiationData[ids[0]] = data;
            for (int i = 0; i < prefabViews.Length; i++) prefabViews[i].SetNetworkIdentity(ids[i], ids[0]);
            go = (GameObject)UnityEngine.Object.Instantiate(prefab, position, rotation);
        }
        finally
        {
            foreach (var view in prefabViews) view.SetNetworkIdentity(0, 0);
        }
        var views = go.GetComponentsInChildren<PhotonView>(true);
        foreach (var view in views) RegisterView(view);
        s.instantiated.Add(go);
        go.SendMessage("OnPhotonInstantiate", new PhotonMessageInfo(s.local, ServerTimestamp, views.Length > 0 ? views[0] : null), SendMessageOptions.DontRequireReceiver);
        return go;
    }

    public static void Destroy(PhotonView targetView)
    {
        if (targetView == null) { Debug.LogError("Destroy(targetPhotonView) failed, cause targetPhotonView is null."); return; }
        Destroy(targetView.gameObject);
    }

    public static void Destroy(GameObject targetGo)
    {
        if (targetGo == null) { Debug.LogError("Failed to 'network-remove' GameObject because it's null."); return; }
        var views = targetGo.GetComponentsInChildren<PhotonView>(true);
        if (views.Length == 0) { Debug.LogError("Failed to 'network-remove' GameObject because has no PhotonView components: " + targetGo); return; }
        var first = views[0];
        if (inRoom && !first.isMine)
        {
            Debug.LogError("Failed to 'network-remove' GameObject. Client is neither owner nor masterClient taking over for owner who left: " + first);
            return;
        }
        if (first.instantiationId < 1)
        {
            Debug.LogError("Failed to 'network-remove' GameObject because it is missing a valid InstantiationId on view: " + first + ". Not Destroying GameObject or PhotonViews!");
            return;
        }
        foreach (var view in views) UnregisterView(view);
        S.instantiated.Remove(targetGo);
        S.instantiationData.Remove(first.instantiationId);
        UnityEngine.Object.Destroy(targetGo);
    }

    // ---- view IDs ----
    // A free ID of the owner's block (ownerId * MAX_VIEW_IDS + 1 .. 999), or 0 when the block is full.
    internal static int AllocateViewID(int ownerId)
    {
        var s = S;
        int last = ownerId == 0 ? s.lastSceneSubId : s.lastSubId;
        for (int k = 1; k < MAX_VIEW_IDS; k++)
        {
            int sub = (last + k) % MAX_VIEW_IDS;
            if (sub == 0) continue;
            int id = ownerId * MAX_VIEW_IDS + sub;
            if (s.views.ContainsKey(id) || s.reserved.Contains(id)) continue;
            if (ownerId == 0) s.lastSceneSubId = sub; else s.lastSubId = sub;
            s.reserved.Add(id);
            return id;
        }
        return 0;
    }

    // The data given to Instantiate, kept for the views of that instantiation (PUN's views fetch it by instantiation ID).
    internal static object[] FetchInstantiationData(int instantiationId) =>
        instantiationId > 0 && S.instantiationData.TryGetValue(instantiationId, out var data) ? data : null;

    internal static void RegisterView(PhotonView view)
    {
        int id = view.viewID;
        if (id == 0) return;
        var s = S;
        if (s.views.TryGetValue(id, out var known) && !ReferenceEquals(known, view))
        {
            if (known != null) Debug.LogError("PhotonView ID duplicate found: " + id + ". New: " + view + " old: " + known + ". Maybe one wasn't destroyed on scene load?! Check for 'DontDestroyOnLoad'. Destroying old entry, adding new.");
        }
        s.views[id] = view;
        s.reserved.Add(id);
        if (view.ownerId == 0) view.currentMasterID = masterClient?.ID ?? -1;
    }

    internal static void UnregisterView(PhotonView view)
    {
        var s = S;
        int id = view.viewID;
        if (s.views.TryGetValue(id, out var known) && ReferenceEquals(known, view))
        {
            s.views.Remove(id);
            s.reserved.Remove(id);
        }
    }

    internal static PhotonView FindView(int viewID)
    {
        var s = S;
        if (s.views.TryGetValue(viewID, out var view))
        {
            if (view != null) return view;
            s.views.Remove(viewID);
            s.reserved.Remove(viewID);
        }
        foreach (var candidate in UnityEngine.Object.FindObjectsOfType<PhotonView>())
            if (candidate.viewID == viewID) return candidate;
        return null;
    }

    static List<PhotonView> ViewsSnapshot()
    {
        var list = new List<PhotonView>();
        foreach (var view in S.views.Values) if (view != null) list.Add(view);
        return list;
    }

    // ---- RPCs ----
    static readonly Dictionary<(Type, string), MethodInfo[]> rpcMethods = new Dictionary<(Type, string), MethodInfo[]>();

    internal static void RPC(PhotonView view, string methodName, PhotonTargets target, PhotonPlayer targetPlayer, bool toPlayer, object[] parameters)
    {
        if (!connected) { Debug.LogError("Cannot send messages when not connected. Either connect to Photon OR use offline mode!"); return; }
        if (toPlayer && targetPlayer == null) { Debug.LogError("RPC can't be sent to target PhotonPlayer being null! Did not send \"" + methodName + "\" call."); return; }
        var s = S;
        if (s.room == null) Debug.LogWarning("RPCs can only be sent in rooms. Call of \"" + methodName + "\" gets executed locally only, if at all.");
        if (view.viewID < 1) Debug.LogError("Illegal view ID:" + view.viewID + " method: " + methodName + " GO:" + view.gameObject.name);

        // Online, the arguments travel in their byte form (an unsendable value fails here, as in PUN); offline they are handed over as they are.
        object[] args = parameters ?? new object[0];
        if (!s.offline) args = Protocol.RoundTrip(args);

        bool local = toPlayer ? targetPlayer.ID == s.local.ID
            : target == PhotonTargets.All || target == PhotonTargets.AllBuffered || target == PhotonTargets.AllViaServer
              || target == PhotonTargets.AllBufferedViaServer || (target == PhotonTargets.MasterClient && isMasterClient);
        if (local) ExecuteRpc(view, methodName, args, new PhotonMessageInfo(s.local, ServerTimestamp, view));
        if (s.room != null) foreach (var p in otherPlayers)
            if (toPlayer ? targetPlayer.ID == p.ID : target != PhotonTargets.MasterClient || p.IsMasterClient) s.sent.Add(new StandIn.PhotonRoom.Rpc(p, view.viewID, methodName, args));
    }

    // Calls every [PunRPC] method of that name on the view's MonoBehaviours whose parameters take the arguments (plus an optional trailing PhotonMessageInfo).
    static void ExecuteRpc(PhotonView view, string methodName, object[] args, PhotonMessageInfo info)
    {
        if (view == null) return;
        int receivers = 0;
        foreach (var mb in view.GetComponents<UnityEngine.MonoBehaviour>())
        {
            if (mb == null) continue;
            foreach (var method in RpcMethods(mb.GetType(), methodName))
            {
                var ps = method.GetParameters();
                object[] callArgs;
                if (ps.Length == args.Length && Matches(ps, args)) callArgs = Convert(ps, args, null);
                else if (ps.Length == args.Length + 1 && ps[ps.Length - 1].ParameterType == typeof(PhotonMessageInfo) && Matches(ps, args)) callArgs = Convert(ps, args, info);
                else continue;
                receivers++;
                StandIn.Engine.Call(mb, method, callArgs);
            }
        }
        if (receivers == 0)
            Debug.LogError("PhotonView with ID " + view.viewID + " has no method \"" + methodName + "\" marked with the [PunRPC](C#) or @PunRPC(JS) property! Args: " + ArgTypes(args));
    }

    static MethodInfo[] RpcMethods(Type type, string name)
    {
        if (rpcMethods.TryGetValue((type, name), out var found)) return found;
        var list = new List<MethodInfo>();
        var overridden = new HashSet<MethodInfo>();
        const BindingFlags flags = BindingFlags.DeclaredOnly | BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic;
        for (var t = type; t != null && t != typeof(UnityEngine.MonoBehaviour); t = t.BaseType)
            foreach (var m in t.GetMethods(flags))
            {
                if (m.Name != name || m.IsGenericMethodDefinition || !m.IsDefined(typeof(PunRPC), true)) continue;
                var root = m.GetBaseDefinition();
                if (overridden.Add(root)) list.Add(m);
            }
        return rpcMethods[(type, name)] = list.ToArray();
    }

    static bool Matches(ParameterInfo[] ps, object[] args)
    {
        for (int i = 0; i < args.Length; i++)
        {
            Type p = ps[i].ParameterType;
            object a = args[i];
            if (a == null) { if (p.IsValueType && Nullable.GetUnderlyingType(p) == null) return false; continue; }
            if (p.IsInstanceOfType(a)) continue;
            if (p.IsEnum && Enum.GetUnderlyingType(p) == a.GetType()) continue;
            return false;
        }
        return true;
    }

    static object[] Convert(ParameterInfo[] ps, object[] args, object info)
    {
        var call = new object[ps.Length];
        for (int i = 0; i < args.Length; i++)
            call[i] = args[i] != null && ps[i].ParameterType.IsEnum && !ps[i].ParameterType.IsInstanceOfType(args[i]) ? Enum.ToObject(ps[i].ParameterType, args[i]) : args[i];
        if (ps.Length > args.Length) call[ps.Length - 1] = info;
        return call;
    }

    static string ArgTypes(object[] args)
    {
        var names = new string[args.Length];
        for (int i = 0; i < args.Length; i++) names[i] = args[i]?.GetType().Name ?? "null";
        return string.Join(", ", names);
    }

    // ---- callbacks ----
    // PUN sends its callbacks by name to every GameObject that has a MonoBehaviour (one parameter as itself, more as an object[]).
    internal static void SendMonoMessage(string methodName, params object[] parameters)
    {
        var targets = new List<GameObject>();
        var seen = new HashSet<GameObject>();
        foreach (var mb in UnityEngine.Object.FindObjectsOfType<UnityEngine.MonoBehaviour>())
            if (mb != null && seen.Add(mb.gameObject)) targets.Add(mb.gameObject);
        foreach (var go in targets)
        {
            if (go == null) continue;
            if (parameters == null || parameters.Length == 0) go.SendMessage(methodName, SendMessageOptions.DontRequireReceiver);
            else if (parameters.Length == 1) go.SendMessage(methodName, parameters[0], SendMessageOptions.DontRequireReceiver);
            else go.SendMessage(methodName, parameters, SendMessageOptions.DontRequireReceiver);
        }
    }
}
