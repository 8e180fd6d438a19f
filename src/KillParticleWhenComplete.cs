using UnityEngine;

//Helper class (added and required to a particle prefab if needed) that will destroy itself on particle complete.
[RequireComponent(typeof(ParticleSystem))]
public class KillParticleWhenComplete : MonoBehaviour {
    private void Start () {
        var ps = GetComponent<ParticleSystem>();
        // Destruction is scheduled one main.duration after Start.
        LeanTween.delayedCall(gameObject, ps.main.duration, destroy);
    }

    private void destroy(){
        Destroy(gameObject);
    }

    /// <summary>
    /// Cancels the pending call if the object is destroyed earlier.
    /// </summary>
    private void OnDestroy(){
        LeanTween.cancel(gameObject);
    }
}
