// Stand-in for PUN classic's PhotonStream and PhotonMessageInfo: the list of values a view writes in OnPhotonSerializeView and a receiver reads back (after their trip through Photon's byte form).
using ExitGames.Client.Photon;
using System.Collections.Generic;
using UnityEngine;

public class PhotonStream
{
    readonly bool write;
    readonly List<object> writeData;
    readonly object[] readData;
    int currentItem;

    // A reading stream holds what arrived: the written values after serialisation and deserialisation.
    public PhotonStream(bool write, object[] incomingData)
    {
        this.write = write;
        if (write) writeData = new List<object>(incomingData ?? new object[0]);
        else readData = incomingData == null ? new object[0] : Protocol.RoundTrip(incomingData);
    }

    public bool isWriting => write;
    public bool isReading => !write;
    public int Count => write ? writeData.Count : readData.Length;

    public void SendNext(object obj)
    {
        if (!write) { Debug.LogError("Error: you cannot write/send to this stream that you are reading!"); return; }
        writeData.Add(obj);
    }

    public object ReceiveNext()
    {
        if (write) { Debug.LogError("Error: you cannot read this stream that you are writing!"); return null; }
        return readData[currentItem++];
    }

    public object PeekNext()
    {
        if (write) { Debug.LogError("Error: you cannot read this stream that you are writing!"); return null; }
        return readData[currentItem];
    }

    public object[] ToArray() => write ? writeData.ToArray() : (object[])readData.Clone();
}

public struct PhotonMessageInfo
{
    readonly int timeInt;
    public readonly PhotonPlayer sender;
    public readonly PhotonView photonView;

    public PhotonMessageInfo(PhotonPlayer player, int timestamp, PhotonView view)
    {
        sender = player;
        timeInt = timestamp;
        photonView = view;
    }

    public double timestamp => (uint)timeInt / 1000.0;

    public override string ToString() => string.Format("[PhotonMessageInfo: Sender='{1}' Senttime={0}]", timestamp, sender);
}
