// Stand-in for the engine's MonoBehaviour (UnityEngine): coroutines and the per-script callback state.
using System;
using System.Collections;
using System.Reflection;

namespace UnityEngine
{
    public class MonoBehaviour : Behaviour
    {
        internal bool awoken;          // Awake ran
        internal bool enableCalled;    // OnEnable ran and OnDisable has not yet
        internal bool started;         // Start ran
        internal Coroutine startRoutine; // the coroutine of an IEnumerator Start

        public static void print(object message) { Debug.Log(message); }

        public Coroutine StartCoroutine(IEnumerator routine) { return Coroutines.Start(this, routine); }
        public Coroutine StartCoroutine(string methodName) { return StartCoroutine(methodName, null); }
        public Coroutine StartCoroutine(string methodName, object value)
        {
            MethodInfo m = Callbacks.Find(GetType(), methodName, value == null ? 0 : 1);
            if (m == null) m = Callbacks.Find(GetType(), methodName, 1);
            if (m == null)
            {
                Debug.LogError("Coroutine '" + methodName + "' couldn't be started!");
                return null;
            }
            object[] args = m.GetParameters().Length == 0 ? null : new object[] { value };
            IEnumerator routine = m.Invoke(this, args) as IEnumerator;
            return Coroutines.Start(this, routine);
        }
    }
}
