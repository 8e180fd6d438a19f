// Stand-in for the Unity engine (UnityEngine.MonoBehaviour): the base of the game's scripts, with coroutines and Invoke.
using System.Collections;

namespace UnityEngine
{
    public class MonoBehaviour : Behaviour
    {
        /// <summary>Runs the routine up to its first yield now, then on each frame as its yields allow. Null when the object is inactive.</summary>
        public Coroutine StartCoroutine(IEnumerator routine)
        {
            if (!gameObject.activeInHierarchy) return null;
            var c = new Coroutine(this, routine);
            EngineHost._coroutines.Add(c);
            c.Step();
            return c;
        }

        public void StopCoroutine(IEnumerator routine)
        {
            foreach (Coroutine c in EngineHost._coroutines)
                if (c._owner == this && c._root == routine) c._done = true;
        }

        public void StopAllCoroutines()
        {
            foreach (Coroutine c in EngineHost._coroutines)
                if (c._owner == this) c._done = true;
        }

        /// <summary>Calls the method of that name on this script after time seconds of game time.</summary>
        public void Invoke(string methodName, float time) => EngineHost._invokes.Add(new EngineHost.Invocation { owner = this, method = methodName, due = Time.time + time });

        public void CancelInvoke() => EngineHost._invokes.RemoveAll(i => i.owner == this);
        public void CancelInvoke(string methodName) => EngineHost._invokes.RemoveAll(i => i.owner == this && i.method == methodName);
    }
}
