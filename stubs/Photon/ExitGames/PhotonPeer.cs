// Stand-in for ExitGames.Client.Photon.PhotonPeer: registering custom types with their serialise/deserialise functions (kept by Protocol).
using System;

namespace ExitGames.Client.Photon
{
    public delegate byte[] SerializeMethod(object customObject);
    public delegate object DeserializeMethod(byte[] serializedCustomObject);
    public delegate short SerializeStreamMethod(StreamBuffer outStream, object customObject);
    public delegate object DeserializeStreamMethod(StreamBuffer inStream, short length);

    public class PhotonPeer
    {
        public static bool RegisterType(Type customType, byte code, SerializeMethod serializeMethod, DeserializeMethod constructor)
        {
            if (customType == null || serializeMethod == null || constructor == null) return false;
            return Protocol.TryRegisterType(customType, code, o => serializeMethod(o) ?? new byte[0], b => constructor(b));
        }

        public static bool RegisterType(Type customType, byte code, SerializeStreamMethod serializeMethod, DeserializeStreamMethod constructor)
        {
            if (customType == null || serializeMethod == null || constructor == null) return false;
            return Protocol.TryRegisterType(customType, code,
                o => { var outStream = new StreamBuffer(); serializeMethod(outStream, o); return outStream.ToArray(); },
                b => constructor(new StreamBuffer(b), (short)b.Length));
        }
    }
}
