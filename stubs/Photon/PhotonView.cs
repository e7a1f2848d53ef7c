// Stand-in for PUN classic's PhotonView: the network identity of a GameObject (view ID, owner, instantiation data), its registry lookup and RPCs to the local receivers.
using UnityEngine;

public enum PhotonTargets { All, Others, MasterClient, AllBuffered, OthersBuffered, AllViaServer, AllBufferedViaServer }

public enum OwnershipOption { Fixed, Takeover, Request }

public class PhotonView : Photon.MonoBehaviour
{
    [SerializeField] int viewIdField;
    public int ownerId;
    public int currentMasterID = -1;
    public OwnershipOption ownershipTransfer = OwnershipOption.Fixed;
    internal int instantiationId;
    object[] instantiationDataField;
    bool didAwake;

    public int viewID
    {
        get => viewIdField;
        set
        {
            if (didAwake) PhotonNetwork.UnregisterView(this);
            ownerId = value / PhotonNetwork.MAX_VIEW_IDS;
            viewIdField = value;
            if (didAwake) PhotonNetwork.RegisterView(this);
        }
    }

    public object[] instantiationData
    {
        get => instantiationDataField ??= PhotonNetwork.FetchInstantiationData(instantiationId);
        set => instantiationDataField = value;
    }
    public bool isSceneView => ownerId == 0;
    public PhotonPlayer owner => PhotonPlayer.Find(ownerId);
    bool isOwnerActive => ownerId != 0 && PhotonPlayer.Find(ownerId) != null;
    public bool isMine => PhotonNetwork.offlineMode || ownerId == PhotonNetwork.player.ID || (!isOwnerActive && PhotonNetwork.isMasterClient);

    internal void SetNetworkIdentity(int id, int instantiation)
    {
        viewIdField = id;
        ownerId = id / PhotonNetwork.MAX_VIEW_IDS;
        instantiationId = instantiation;
    }

    // A view placed in a scene gets its scene view ID (owner 0) when it wakes, as the editor would have given it.
    void Awake()
    {
        didAwake = true;
        if (viewIdField == 0 && gameObject.scene.IsValid())
        {
            int id = PhotonNetwork.AllocateViewID(0);
            if (id != 0) SetNetworkIdentity(id, 0);
        }
        PhotonNetwork.RegisterView(this);
    }

    void OnDestroy() => PhotonNetwork.UnregisterView(this);

    public void RequestOwnership()
    {
        if (ownershipTransfer == OwnershipOption.Takeover && ownerId != PhotonNetwork.player.ID) ownerId = PhotonNetwork.player.ID;
    }

    public void RPC(string methodName, PhotonTargets target, params object[] parameters) => PhotonNetwork.RPC(this, methodName, target, null, false, parameters);

    public void RPC(string methodName, PhotonPlayer targetPlayer, params object[] parameters) => PhotonNetwork.RPC(this, methodName, PhotonTargets.Others, targetPlayer, true, parameters);

    public static PhotonView Get(Component component) => component == null ? null : component.GetComponent<PhotonView>();

    public static PhotonView Get(GameObject gameObj) => gameObj == null ? null : gameObj.GetComponent<PhotonView>();

    public static PhotonView Find(int viewID) => PhotonNetwork.FindView(viewID);

    public override string ToString() => "View (" + viewID + ") on " + (gameObject != null ? gameObject.name : "GO==null") + (isSceneView ? " (scene)" : "");
}
