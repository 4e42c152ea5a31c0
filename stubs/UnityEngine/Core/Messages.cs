// Part of the UnityEngine stand-in (Unity can't be had here): finds and calls script messages by name, by reflection.
using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;

namespace UnityEngine
{
    internal static class Messages
    {
        private const BindingFlags Flags = BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly;

        private static readonly Dictionary<(Type, string, int), MethodInfo> cache = new Dictionary<(Type, string, int), MethodInfo>();

        /// <summary>The most derived method of that name and parameter count, of any visibility, above MonoBehaviour.</summary>
        internal static MethodInfo Find(Type type, string name, int parameterCount)
        {
            (Type, string, int) key = (type, name, parameterCount);
            if (!cache.TryGetValue(key, out MethodInfo found))
            {
                for (Type t = type; found == null && t != null && t != typeof(MonoBehaviour); t = t.BaseType)
                {
                    found = t.GetMethods(Flags).FirstOrDefault(m => m.Name == name && m.GetParameters().Length == parameterCount && !m.ContainsGenericParameters);
                }
                cache[key] = found;
            }
            return found;
        }

        /// <summary>Calls the method; an exception in it is logged, as Unity does, and null returned.</summary>
        internal static object Invoke(MethodInfo method, object target, object[] args)
        {
            try
            {
                return method.Invoke(target, args);
            }
            catch (Exception e)
            {
                Debug.LogException(e is TargetInvocationException && e.InnerException != null ? e.InnerException : e);
            }
            return null;
        }

        /// <summary>Sends a parameterless message (Awake, Start, Update...) if the script has it.</summary>
        internal static void Send(MonoBehaviour behaviour, string name)
        {
            MethodInfo method = Find(behaviour.GetType(), name, 0);
            if (method != null)
            {
                Invoke(method, behaviour, null);
            }
        }

        /// <summary>Calls the named method (any visibility) on every MonoBehaviour of an active object,
        /// passing value when the method takes one parameter.</summary>
        internal static void SendMessage(GameObject go, string name, object value)
        {
            if (go == null || !go.activeInHierarchy)
            {
                return;
            }
            foreach (MonoBehaviour behaviour in go.components.OfType<MonoBehaviour>().ToArray())
            {
                MethodInfo withValue = Find(behaviour.GetType(), name, 1);
                MethodInfo without = Find(behaviour.GetType(), name, 0);
                Type parameter = withValue?.GetParameters()[0].ParameterType;
                if (parameter != null && (value != null ? parameter.IsInstanceOfType(value) : without == null && !parameter.IsValueType))
                {
                    Invoke(withValue, behaviour, new[] { value });
                }
                else if (without != null)
                {
                    Invoke(without, behaviour, null);
                }
            }
        }
    }
}
