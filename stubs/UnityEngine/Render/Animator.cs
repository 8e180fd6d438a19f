// Stand-in for the Unity engine (UnityEngine.Animator, AnimatorStateInfo, RuntimeAnimatorController,
// StateMachineBehaviour): keeps the state last played on each layer and the parameters set; nothing is animated.
using System.Collections.Generic;

namespace UnityEngine
{
    public class Animator : Behaviour
    {
        private readonly Dictionary<int, AnimatorStateInfo> _states = new Dictionary<int, AnimatorStateInfo>();
        private readonly Dictionary<int, object> _parameters = new Dictionary<int, object>();

        public RuntimeAnimatorController runtimeAnimatorController { get; set; }
        public float speed { get; set; } = 1f;

        // A stable hash of the name (FNV-1a).
        public static int StringToHash(string name)
        {
            uint hash = 2166136261;
            foreach (char c in name)
            {
                hash = (hash ^ c) * 16777619;
            }
            return (int)hash;
        }

        public void Play(string stateName, int layer = -1, float normalizedTime = float.NegativeInfinity) => Play(StringToHash(stateName), layer, normalizedTime);

        public void Play(int stateNameHash, int layer = -1, float normalizedTime = float.NegativeInfinity)
        {
            AnimationClip clip = FindClip(stateNameHash);
            // Layer -1 is stored as layer 0 here, while Unity searches the layers for the state;
            // the stored normalizedTime never advances.
            _states[System.Math.Max(layer, 0)] = new AnimatorStateInfo(stateNameHash, float.IsNegativeInfinity(normalizedTime) ? 0f : normalizedTime, clip != null ? clip.length : 0f);
        }

        // A state exists when the controller holds a clip of that name.
        public bool HasState(int layerIndex, int stateID) => FindClip(stateID) != null;

        public AnimatorStateInfo GetCurrentAnimatorStateInfo(int layerIndex)
        {
            _states.TryGetValue(layerIndex, out AnimatorStateInfo info);
            return info;
        }

        public void SetBool(string name, bool value) => _parameters[StringToHash(name)] = value;
        public void SetInteger(string name, int value) => _parameters[StringToHash(name)] = value;
        public void SetTrigger(string name) => _parameters[StringToHash(name)] = true;

        /// <summary>
        /// Unity advances the animation by deltaTime; here nothing changes.
        /// </summary>
        public void Update(float deltaTime) { }

        private AnimationClip FindClip(int hash)
        {
            if (runtimeAnimatorController != null)
            {
                foreach (AnimationClip clip in runtimeAnimatorController.animationClips)
                {
                    if (clip != null && StringToHash(clip.name) == hash)
                    {
                        return clip;
                    }
                }
            }
            return null;
        }
    }

    public struct AnimatorStateInfo
    {
        private readonly int _hash;

        internal AnimatorStateInfo(int hash, float normalizedTime, float length)
        {
            _hash = hash;
            this.normalizedTime = normalizedTime;
            this.length = length;
        }

        public float normalizedTime { get; }
        public float length { get; }

        public bool IsName(string name) => _hash != 0 && Animator.StringToHash(name) == _hash;
    }

    public class RuntimeAnimatorController : Object
    {
        public AnimationClip[] animationClips { get; set; } = new AnimationClip[0];
    }

    public abstract class StateMachineBehaviour : ScriptableObject
    {
        public virtual void OnStateEnter(Animator animator, AnimatorStateInfo stateInfo, int layerIndex) { }
    }
}
