using ExitGames.Client.Photon;
using UnityEngine;

/// <summary>
/// A helper class for Photon. Rather than Photon creating several dozen classes,
/// this single class is used to register custom variables that Photon can serialize
/// and thereby send between the game clients as it needs to
/// </summary>
public class HelperCustomTypesPhoton
{
    /// <summary>
    /// One scratch buffer shared by both directions, so every use is locked; 36 must equal the
    /// bytes the nine fields serialize to.
    /// </summary>
    public static readonly byte[] memDatosOnlineKart = new byte[36];

    /// <summary>
    /// A setter to add the methods to the dictionaries in Photon
    /// </summary>
    public static void RegistrarTipos()
    {
        // Code 71 must be the same on every client and not used by any other registered custom
        // type.
        PhotonPeer.RegisterType(typeof(PartidaSync.DatosOnlineKart), 71, SerializeDatosOnlineKart, DeserializeDatosOnlineKart);
    }

    static short SerializeDatosOnlineKart(StreamBuffer outStream, object customobject)
    {
        PartidaSync.DatosOnlineKart target = (PartidaSync.DatosOnlineKart)customobject;

        lock (memDatosOnlineKart)
        {
            byte[] mem = memDatosOnlineKart;
            int idx = 0;
            Protocol.Serialize(target.posicion, mem, ref idx);
            Protocol.Serialize(target.vueltaActual, mem, ref idx);
            Protocol.Serialize(target.ownerId, mem, ref idx);
            Protocol.Serialize(target.touringkartsId, mem, ref idx);
            Protocol.Serialize(target.idPhoton, mem, ref idx);
            Protocol.Serialize(target.waypointActual, mem, ref idx);
            Protocol.Serialize(target.esDeIA, mem, ref idx);
            Protocol.Serialize(target.campoAuxiliar, mem, ref idx);
            Protocol.Serialize(target.derrape, mem, ref idx);

            outStream.Write(mem, 0, 36);
        }

        // The return value is the byte count written and must stay equal to the Write length.
        return 36;
    }

    static object DeserializeDatosOnlineKart(StreamBuffer inStream, short length)
    {
        PartidaSync.DatosOnlineKart result = new PartidaSync.DatosOnlineKart();

        lock (memDatosOnlineKart)
        {
            inStream.Read(memDatosOnlineKart, 0, 36);
            int index = 0;
            // The read order must match the serializer exactly, since the bytes carry no field
            // names.
            Protocol.Deserialize(out result.posicion, memDatosOnlineKart, ref index);
            Protocol.Deserialize(out result.vueltaActual, memDatosOnlineKart, ref index);
            Protocol.Deserialize(out result.ownerId, memDatosOnlineKart, ref index);
            Protocol.Deserialize(out result.touringkartsId, memDatosOnlineKart, ref index);
            Protocol.Deserialize(out result.idPhoton, memDatosOnlineKart, ref index);
            Protocol.Deserialize(out result.waypointActual, memDatosOnlineKart, ref index);
            Protocol.Deserialize(out result.esDeIA, memDatosOnlineKart, ref index);
            Protocol.Deserialize(out result.campoAuxiliar, memDatosOnlineKart, ref index);
            Protocol.Deserialize(out result.derrape, memDatosOnlineKart, ref index);
        }

        return result;
    }
}
