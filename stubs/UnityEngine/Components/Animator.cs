// Stand-in for Unity's Animator, Animation and state machine behaviours: parameters are stored and read back, nothing animates.
using System.Collections.Generic;

namespace UnityEngine
{
    public struct AnimatorStateInfo
    {
        public string name;
        public AnimatorStateInfo(string name) { this.name = name; }
        public bool IsName(string stateName) { return name == stateName; }
    }

    public abstract class StateMachineBehaviour : Object
    {
        public virtual void OnStateEnter(Animator animator, AnimatorStateInfo stateInfo, int layerIndex) { }
        public virtual void OnStateExit(Animator animator, AnimatorStateInfo stateInfo, int layerIndex) { }
    }

    public class Animator : Behaviour
    {
        public float speed = 1f;
        public Dictionary<string, object> parameters = new Dictionary<string, object>();
        // Current state name per layer, as set by Play.
        public Dictionary<int, string> states = new Dictionary<int, string>();

        T Get<T>(string name) { return parameters.TryGetValue(name, out var v) && v is T t ? t : default(T); }
        public void SetBool(string name, bool value) { parameters[name] = value; }
        public bool GetBool(string name) { return Get<bool>(name); }
        public void SetFloat(string name, float value) { parameters[name] = value; }
        public float GetFloat(string name) { return Get<float>(name); }
        public void SetInteger(string name, int value) { parameters[name] = value; }
        public int GetInteger(string name) { return Get<int>(name); }
        public void SetTrigger(string name) { parameters[name] = true; }
        public void ResetTrigger(string name) { parameters.Remove(name); }

        public void Play(string stateName, int layer = -1) { states[layer < 0 ? 0 : layer] = stateName; }

        public AnimatorStateInfo GetCurrentAnimatorStateInfo(int layerIndex)
        {
            return new AnimatorStateInfo(states.TryGetValue(layerIndex, out var s) ? s : null);
        }
    }

    public class Animation : Behaviour
    {
        public int playCount;
        public bool Play() { playCount++; return true; }
    }
}
