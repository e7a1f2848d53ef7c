// Stand-in for the QuPlay SimTools telemetry plugin: no SimTools is running, so telemetry is not sent anywhere; the last frame sent is recorded.
public static class QuPlaySimtools
{
    // Recorded telemetry (stand-in only).
    public static string[] LastTelemetry { get; private set; }
    public static int TelemetrySent { get; private set; }

    public static void QuSimtools_SendTelemetry(string roll, string pitch, string yaw, string heave, string sway, string surge, string extra1, string extra2, string extra3)
    {
        LastTelemetry = new[] { roll, pitch, yaw, heave, sway, surge, extra1, extra2, extra3 };
        TelemetrySent++;
    }
}
