// Stand-in for Photon Voice (PUN classic): no microphone or voice stream is present, so nothing is transmitted or received; the game's own mute switch (mutear) is kept.
public class PhotonVoiceNetwork : UnityEngine.MonoBehaviour
{
    public bool mutear;
}

public class PhotonVoiceRecorder : Photon.MonoBehaviour
{
    public bool IsTransmitting => false;
}

public class PhotonVoiceSpeaker : Photon.MonoBehaviour
{
    public long LastRecvTime { get; private set; }
}
