// Stand-in for the Thrustmaster FFB SDK's pad data types (ScePadData, tm_vendor_extra_input_data): no Thrustmaster wheel is connected, so nothing fills them.
public class Thrustmaster_FFB_SDK
{
    public struct ScePadData
    {
        public uint buttons;
        public byte deviceUniqueDataLen;
        public byte[] deviceUniqueData;
    }

    public struct tm_vendor_extra_input_data
    {
    }
}
