// Stand-in for Unity's ScriptableObject: plain data assets created by CreateInstance (Awake and OnEnable are called).
using System;
using StandIn;

namespace UnityEngine
{
    public class ScriptableObject : Object
    {
        public static T CreateInstance<T>() where T : ScriptableObject => (T)CreateInstance(typeof(T));
        public static ScriptableObject CreateInstance(Type type)
        {
            if (type == null || !typeof(ScriptableObject).IsAssignableFrom(type) || type.IsAbstract) return null;
            var so = (ScriptableObject)Activator.CreateInstance(type, true);
            Engine.CallPlain(so, "Awake");
            Engine.CallPlain(so, "OnEnable");
            return so;
        }
    }
}
