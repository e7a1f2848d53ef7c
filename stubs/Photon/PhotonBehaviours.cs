// Stand-in for PUN classic's Photon.MonoBehaviour and Photon.PunBehaviour (the photonView shortcut and the callbacks the game overrides), with IPunObservable and the [PunRPC] attribute.
using System;

namespace Photon
{
    public class MonoBehaviour : UnityEngine.MonoBehaviour
    {
        PhotonView pvCache;

        public PhotonView photonView
        {
            get
            {
                if (pvCache == null) pvCache = PhotonView.Get(this);
                return pvCache;
            }
        }
    }

    public class PunBehaviour : MonoBehaviour
    {
        public virtual void OnPhotonPlayerConnected(PhotonPlayer newPlayer) { }
        public virtual void OnPhotonPlayerDisconnected(PhotonPlayer otherPlayer) { }
        public virtual void OnPhotonInstantiate(PhotonMessageInfo info) { }
    }
}

public interface IPunObservable
{
    void OnPhotonSerializeView(PhotonStream stream, PhotonMessageInfo info);
}

[AttributeUsage(AttributeTargets.Method)]
public class PunRPC : Attribute
{
}
