// Stand-in for UnityEngine.Events: UnityAction and UnityEvent with runtime listeners and persistent (scene-wired) calls.
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using System.Reflection;
using System.Runtime.ExceptionServices;

namespace UnityEngine.Events
{
    public delegate void UnityAction();
    public delegate void UnityAction<T0>(T0 arg0);

    /// A call wired in a scene: target's method by name, with an optional argument. Instantiate remaps the target into the clone.
    [Serializable]
    public class PersistentCall
    {
        public Object target;
        public string methodName;
        /// <summary>
        /// Kept as text and parsed to the parameter type when the call is made. Unity stores a
        /// persistent argument already typed, as an int, float, string, bool or object.
        /// </summary>
        public string argument;
    }

    [Serializable]
    public abstract class UnityEventBase
    {
        List<PersistentCall> m_PersistentCalls = new List<PersistentCall>();

        /// Stand-in hook for the host: wires a call as a scene would (a GameObject target takes "SetActive" or a message).
        public void AddPersistentListener(Object target, string methodName, string argument = null)
        {
            m_PersistentCalls.Add(new PersistentCall { target = target, methodName = methodName, argument = argument });
        }
        public int GetPersistentEventCount() { return m_PersistentCalls.Count; }
        public Object GetPersistentTarget(int index) { return m_PersistentCalls[index].target; }
        public string GetPersistentMethodName(int index) { return m_PersistentCalls[index].methodName; }

        /// Calls each persistent call; `dynamicArg` is passed when the call has no argument of its own.
        protected void InvokePersistent(bool hasDynamic, object dynamicArg)
        {
            foreach (var call in m_PersistentCalls.ToList())
            {
                if (call.target == null || string.IsNullOrEmpty(call.methodName)) continue;
                bool hasArg = call.argument != null || hasDynamic;
                object arg = call.argument != null ? call.argument : dynamicArg;
                if (call.target is GameObject go)
                {
                    if (call.methodName == "SetActive") go.SetActive(arg is bool b ? b : Convert(arg, typeof(bool)) is bool c && c);
                    else if (hasArg) go.SendMessage(call.methodName, arg, SendMessageOptions.DontRequireReceiver);
                    else go.SendMessage(call.methodName, SendMessageOptions.DontRequireReceiver);
                    continue;
                }
                var m = FindMethod(call.target.GetType(), call.methodName, hasArg ? 1 : 0);
                if (m == null) { Debug.LogWarning("UnityEvent: " + call.target.GetType().Name + " has no method " + call.methodName); continue; }
                var ps = m.GetParameters();
                try { m.Invoke(call.target, ps.Length == 0 ? null : new[] { Convert(arg, ps[0].ParameterType) }); }
                catch (TargetInvocationException ex) { ExceptionDispatchInfo.Capture(ex.InnerException).Throw(); }
            }
        }

        static MethodInfo FindMethod(Type type, string name, int preferredParams)
        {
            MethodInfo fallback = null;
            for (var t = type; t != null; t = t.BaseType)
                foreach (var m in t.GetMethods(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
                {
                    if (m.Name != name || m.GetParameters().Length > 1) continue;
                    if (m.GetParameters().Length == preferredParams) return m;
                    if (fallback == null) fallback = m;
                }
            return fallback;
        }

        static object Convert(object value, Type type)
        {
            if (value == null) return type.IsValueType ? Activator.CreateInstance(type) : null;
            if (type.IsInstanceOfType(value)) return value;
            string s = System.Convert.ToString(value, CultureInfo.InvariantCulture);
            if (type == typeof(string)) return s;
            if (type == typeof(bool)) return s == "1" || s.Equals("true", StringComparison.OrdinalIgnoreCase);
            if (type == typeof(int)) return int.Parse(s, CultureInfo.InvariantCulture);
            if (type == typeof(float)) return float.Parse(s, CultureInfo.InvariantCulture);
            if (type.IsEnum) return Enum.Parse(type, s);
            return System.Convert.ChangeType(s, type, CultureInfo.InvariantCulture);
        }
    }

    [Serializable]
    public class UnityEvent : UnityEventBase
    {
        [NonSerialized] List<UnityAction> listeners = new List<UnityAction>();
        List<UnityAction> Listeners { get { return listeners ?? (listeners = new List<UnityAction>()); } }

        public void AddListener(UnityAction call) { Listeners.Add(call); }
        public void RemoveListener(UnityAction call) { Listeners.Remove(call); }
        public void RemoveAllListeners() { Listeners.Clear(); }
        public void Invoke()
        {
            InvokePersistent(false, null);
            foreach (var l in Listeners.ToList()) l();
        }
    }

    [Serializable]
    public class UnityEvent<T0> : UnityEventBase
    {
        [NonSerialized] List<UnityAction<T0>> listeners = new List<UnityAction<T0>>();
        List<UnityAction<T0>> Listeners { get { return listeners ?? (listeners = new List<UnityAction<T0>>()); } }

        public void AddListener(UnityAction<T0> call) { Listeners.Add(call); }
        public void RemoveListener(UnityAction<T0> call) { Listeners.Remove(call); }
        public void RemoveAllListeners() { Listeners.Clear(); }
        public void Invoke(T0 arg0)
        {
            InvokePersistent(true, arg0);
            foreach (var l in Listeners.ToList()) l(arg0);
        }
    }
}
