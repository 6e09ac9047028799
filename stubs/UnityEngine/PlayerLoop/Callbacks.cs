// Stand-in for the engine's message dispatch (UnityEngine): finds callbacks such as Awake or Update by name.
using System;
using System.Collections.Generic;
using System.Reflection;

namespace UnityEngine
{
    internal static class Callbacks
    {
        const BindingFlags Flags = BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly;
        static readonly Dictionary<(Type, string, int), MethodInfo> cache = new Dictionary<(Type, string, int), MethodInfo>();

        // The most derived instance method of that name and parameter count, private or inherited.
        internal static MethodInfo Find(Type type, string name, int paramCount)
        {
            var key = (type, name, paramCount);
            MethodInfo found;
            if (cache.TryGetValue(key, out found)) return found;
            for (Type t = type; t != null && t != typeof(MonoBehaviour) && t != typeof(object); t = t.BaseType)
            {
                foreach (MethodInfo m in t.GetMethods(Flags))
                {
                    if (m.Name != name || m.IsGenericMethodDefinition || m.GetParameters().Length != paramCount) continue;
                    found = m;
                    break;
                }
                if (found != null) break;
            }
            cache[key] = found;
            return found;
        }

        internal static bool Has(MonoBehaviour b, string name) { return Find(b.GetType(), name, 0) != null; }

        // Calls the callback if the script has it; exceptions are logged like the engine does and the loop goes on.
        internal static object Call(MonoBehaviour b, string name, params object[] args)
        {
            int n = args == null ? 0 : args.Length;
            MethodInfo m = Find(b.GetType(), name, n);
            if (m == null) return null;
            try { return m.Invoke(b, n == 0 ? null : args); }
            catch (TargetInvocationException e)
            {
                Engine.Report(e.InnerException ?? e);
                return null;
            }
        }
    }
}
