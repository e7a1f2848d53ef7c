// Stand-in helper for the iRDS stand-ins: finds the game's own iRDS classes (compiled after this assembly) by name, for members whose type is a game class.
using System;
using System.Collections.Generic;

internal static class IRDSGameTypes
{
    static readonly Dictionary<string, Type> found = new Dictionary<string, Type>();

    public static Type Find(string fullName)
    {
        if (found.TryGetValue(fullName, out var t) && t != null) return t;
        t = null;
        foreach (var asm in AppDomain.CurrentDomain.GetAssemblies())
        {
            t = asm.GetType(fullName, false);
            if (t != null) break;
        }
        found[fullName] = t;
        return t;
    }

    // A List<T> of the named game class (List<fallback> when the game is not loaded).
    public static object NewList(string fullName, Type fallback)
    {
        var t = Find(fullName) ?? fallback;
        return Activator.CreateInstance(typeof(List<>).MakeGenericType(t));
    }

    // A value of the named game enum (null when the game is not loaded).
    public static object EnumValue(string fullName, string value)
    {
        var t = Find(fullName);
        return t != null && t.IsEnum ? Enum.Parse(t, value) : null;
    }
}
