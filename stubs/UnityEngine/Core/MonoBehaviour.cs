// Stand-in for UnityEngine.MonoBehaviour (Unity can't be had here): messages come from Engine, plus coroutines.
using System.Collections;
using System.Reflection;

namespace UnityEngine
{
    public class MonoBehaviour : Behaviour
    {
        internal bool awoken;
        internal bool awakePending;
        internal bool started;

        /// <summary>Runs the routine at once up to its first yield, then on the frame loop.</summary>
        public Coroutine StartCoroutine(IEnumerator routine) => Coroutine.Start(this, routine, null);

        /// <summary>Starts the named method (any visibility) as a coroutine; only these stop by name.</summary>
        public Coroutine StartCoroutine(string methodName)
        {
            MethodInfo method = Messages.Find(GetType(), methodName, 0);
            if (method == null || !typeof(IEnumerator).IsAssignableFrom(method.ReturnType))
            {
                Debug.LogError("Coroutine '" + methodName + "' couldn't be started: no such method on " + GetType().Name + ".");
                return null;
            }
            return Messages.Invoke(method, this, null) is IEnumerator routine ? Coroutine.Start(this, routine, methodName) : null;
        }

        public void StopCoroutine(string methodName) => Coroutine.Stop(this, c => c.methodName == methodName);

        public void StopCoroutine(Coroutine routine) => Coroutine.Stop(this, c => c == routine);
    }
}
