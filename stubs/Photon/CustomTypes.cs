// Stand-in for PUN's CustomTypes: the Unity types PUN registers with Photon (Vector2 'W', Vector3 'V', Quaternion 'Q', PhotonPlayer 'P').
using ExitGames.Client.Photon;
using UnityEngine;

internal static class CustomTypes
{
    internal static void Register()
    {
        PhotonPeer.RegisterType(typeof(Vector2), (byte)'W', SerializeVector2, DeserializeVector2);
        PhotonPeer.RegisterType(typeof(Vector3), (byte)'V', SerializeVector3, DeserializeVector3);
        PhotonPeer.RegisterType(typeof(Quaternion), (byte)'Q', SerializeQuaternion, DeserializeQuaternion);
        PhotonPeer.RegisterType(typeof(PhotonPlayer), (byte)'P', SerializePhotonPlayer, DeserializePhotonPlayer);
    }

    static short Floats(StreamBuffer outStream, params float[] values)
    {
        var mem = new byte[values.Length * 4];
        int index = 0;
        foreach (float v in values) Protocol.Serialize(v, mem, ref index);
        outStream.Write(mem, 0, mem.Length);
        return (short)mem.Length;
    }

    static float[] Floats(StreamBuffer inStream, int count)
    {
        var mem = new byte[count * 4];
        inStream.Read(mem, 0, mem.Length);
        var values = new float[count];
        int index = 0;
        for (int i = 0; i < count; i++) Protocol.Deserialize(out values[i], mem, ref index);
        return values;
    }

    static short SerializeVector2(StreamBuffer outStream, object customobject)
    {
        var v = (Vector2)customobject;
        return Floats(outStream, v.x, v.y);
    }

    static object DeserializeVector2(StreamBuffer inStream, short length)
    {
        var f = Floats(inStream, 2);
        return new Vector2(f[0], f[1]);
    }

    static short SerializeVector3(StreamBuffer outStream, object customobject)
    {
        var v = (Vector3)customobject;
        return Floats(outStream, v.x, v.y, v.z);
    }

    static object DeserializeVector3(StreamBuffer inStream, short length)
    {
        var f = Floats(inStream, 3);
        return new Vector3(f[0], f[1], f[2]);
    }

    static short SerializeQuaternion(StreamBuffer outStream, object customobject)
    {
        var q = (Quaternion)customobject;
        return Floats(outStream, q.w, q.x, q.y, q.z);
    }

    static object DeserializeQuaternion(StreamBuffer inStream, short length)
    {
        var f = Floats(inStream, 4);
        return new Quaternion(f[1], f[2], f[3], f[0]);
    }

    static short SerializePhotonPlayer(StreamBuffer outStream, object customobject)
    {
        var mem = new byte[4];
        int index = 0;
        Protocol.Serialize(((PhotonPlayer)customobject).ID, mem, ref index);
        outStream.Write(mem, 0, 4);
        return 4;
    }

    static object DeserializePhotonPlayer(StreamBuffer inStream, short length)
    {
        var mem = new byte[4];
        inStream.Read(mem, 0, 4);
        int index = 0;
        Protocol.Deserialize(out int id, mem, ref index);
        return PhotonPlayer.Find(id);
    }
}
