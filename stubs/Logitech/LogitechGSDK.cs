// Stand-in for the Logitech Gaming SDK's steering-wheel API (LogitechGSDK): no wheel is ever connected; after LogiSteeringInitialize force commands are accepted and the last one per device and effect is recorded.
using System.Collections.Generic;

public static class LogitechGSDK
{
    // Recorded state (stand-in only): effects are keyed "Spring", "Damper", "DirtRoad", "CarAirborne", "FrontalCollision" (a one-shot, never "playing").
    public static bool Initialized { get; private set; }
    public static readonly Dictionary<(int index, string effect), int[]> LastForces = new Dictionary<(int, string), int[]>();
    public static readonly HashSet<(int index, string effect)> PlayingForces = new HashSet<(int, string)>();
    public static readonly Dictionary<int, int> OperatingRanges = new Dictionary<int, int>();

    public static int[] LastForce(int index, string effect) => LastForces.TryGetValue((index, effect), out var p) ? p : null;
    public static bool IsPlaying(int index, string effect) => PlayingForces.Contains((index, effect));

    static bool Play(int index, string effect, bool lasting, params int[] parameters)
    {
        if (!Initialized) return false;
        LastForces[(index, effect)] = parameters;
        if (lasting) PlayingForces.Add((index, effect));
        return true;
    }

    static bool Stop(int index, string effect)
    {
        if (!Initialized) return false;
        PlayingForces.Remove((index, effect));
        return true;
    }

    public static bool LogiSteeringInitialize(bool ignoreXInputControllers) => Initialized = true;
    public static bool LogiUpdate() => Initialized;
    public static void LogiSteeringShutdown() { Initialized = false; PlayingForces.Clear(); }

    public static bool LogiIsConnected(int index) => false;
    public static bool LogiIsDeviceConnected(int index, int deviceType) => false;

    public static bool LogiSetOperatingRange(int index, int range)
    {
        if (!Initialized) return false;
        OperatingRanges[index] = range;
        return true;
    }

    public static bool LogiPlaySpringForce(int index, int offsetPercentage, int saturationPercentage, int coefficientPercentage)
        => Play(index, "Spring", true, offsetPercentage, saturationPercentage, coefficientPercentage);
    public static bool LogiPlayDamperForce(int index, int coefficientPercentage) => Play(index, "Damper", true, coefficientPercentage);
    public static bool LogiStopDamperForce(int index) => Stop(index, "Damper");
    public static bool LogiPlayDirtRoadEffect(int index, int magnitudePercentage) => Play(index, "DirtRoad", true, magnitudePercentage);
    public static bool LogiStopDirtRoadEffect(int index) => Stop(index, "DirtRoad");
    public static bool LogiPlayCarAirborne(int index) => Play(index, "CarAirborne", true);
    public static bool LogiStopCarAirborne(int index) => Stop(index, "CarAirborne");
    public static bool LogiPlayFrontalCollisionForce(int index, int magnitudePercentage) => Play(index, "FrontalCollision", false, magnitudePercentage);
}
