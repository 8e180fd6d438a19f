// Stand-in for the Unity engine (UnityEngine.Animation, AnimationState, AnimationClip, AnimationCullingType):
// keeps its clips, their states and whether one is playing; nothing is animated.
using System.Collections;
using System.Collections.Generic;

namespace UnityEngine
{
    public enum AnimationCullingType { AlwaysAnimate, BasedOnRenderers }

    public class AnimationClip : Object
    {
        public float length { get; set; }
    }

    public class AnimationState
    {
        public string name { get; set; }
        public AnimationClip clip { get; set; }
        public float speed { get; set; } = 1f;
        public float time { get; set; }
        public float length => clip != null ? clip.length : 0f;
        public float normalizedTime { get => length > 0f ? time / length : 0f; set => time = value * length; }
    }

    public class Animation : Behaviour, IEnumerable
    {
        // The clips it holds, as a prefab names them (m_Animations[0].name = idle); a state each, made on first use.
        private AnimationClip[] m_Animations = new AnimationClip[0];
        [System.NonSerialized] private List<AnimationState> _states;

        public AnimationClip clip { get; set; }
        public bool playAutomatically { get; set; } = true;
        public AnimationCullingType cullingType { get; set; }
        public bool isPlaying { get; private set; }

        // The state of the named clip, or null when there is none.
        public AnimationState this[string name] => States.Find(s => s.name == name);

        private List<AnimationState> States => _states ??= new List<AnimationState>(System.Array.ConvertAll(m_Animations, c => new AnimationState { name = c.name, clip = c }));

        public AnimationClip GetClip(string name) => this[name]?.clip;

        public bool Play() => clip != null && Play(clip.name);

        public bool Play(string animation)
        {
            if (this[animation] == null)
            {
                return false;
            }
            isPlaying = true;
            return true;
        }

        public void CrossFade(string animation) => Play(animation);

        public AnimationState PlayQueued(string animation)
        {
            if (!isPlaying)
            {
                Play(animation);
            }
            return this[animation];
        }

        public void Stop() => isPlaying = false;

        public IEnumerator GetEnumerator() => States.GetEnumerator();
    }
}
