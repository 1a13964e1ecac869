// Stand-in for UnityEngine.MonoBehaviour (Unity engine): plain, no rendering.
using System.Collections;
using System.Reflection;

namespace UnityEngine
{
    public class MonoBehaviour : Behaviour
    {
        internal bool awoken;
        internal bool enableSent;
        internal bool started;
        internal int enabledFrame = -1;
        // The fields the view leaves empty on purpose (EngineHost.LeaveEmpty): no blank placeholder fills them.
        internal string[] leftEmpty = new string[0];
        public Coroutine StartCoroutine(IEnumerator routine) => CoroutineScheduler.Start(this, routine, null);

        public Coroutine StartCoroutine(string methodName)
        {
            MethodInfo method = Messages.FindByName(GetType(), methodName);
            if (method == null || !typeof(IEnumerator).IsAssignableFrom(method.ReturnType))
            {
                Debug.LogError("Coroutine '" + methodName + "' couldn't be started!");
                return null;
            }
            return CoroutineScheduler.Start(this, (IEnumerator)method.Invoke(this, new object[method.GetParameters().Length]), methodName);
        }

        public void StopCoroutine(Coroutine routine) => CoroutineScheduler.Stop(this, c => c == routine);
        public void StopCoroutine(string methodName) => CoroutineScheduler.Stop(this, c => c.methodName == methodName);
        public void StopAllCoroutines() => CoroutineScheduler.Stop(this, c => true);
        public void Invoke(string methodName, float time) => InvokeScheduler.Add(this, methodName, time);
    }
}
