// Stand-in for UnityEngine.Animator (Unity engine): records its parameters and the state last played; no clip runs.
using System.Collections.Generic;

namespace UnityEngine
{
    public class Animator : Behaviour
    {
        readonly Dictionary<string, object> parameters = new Dictionary<string, object>();
        string stateName = "";

        public void SetTrigger(string name) => parameters[name] = true;
        public void ResetTrigger(string name) => parameters[name] = false;
        public void SetBool(string name, bool value) => parameters[name] = value;
        public bool GetBool(string name) => parameters.TryGetValue(name, out object value) && value is bool flag && flag;
        public void SetInteger(string name, int value) => parameters[name] = value;
        public int GetInteger(string name) => parameters.TryGetValue(name, out object value) && value is int number ? number : 0;

        public void Play(string stateName, int layer = -1, float normalizedTime = float.NegativeInfinity) =>
            this.stateName = stateName ?? "";

        // The state last given to Play, already at its end (no clip runs).
        public AnimatorStateInfo GetCurrentAnimatorStateInfo(int layerIndex) => new AnimatorStateInfo(stateName);
    }

    public struct AnimatorStateInfo
    {
        readonly string stateName;

        internal AnimatorStateInfo(string stateName) => this.stateName = stateName;

        public bool IsName(string name) => name == stateName;
        public bool IsTag(string tag) => tag == stateName;
    }
}
