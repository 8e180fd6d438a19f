/*
 * Measures memory: the Mono heap's used size and the runtime memory size of one UnityEngine
 * Object.
 */
using UnityEngine;

namespace gs.profiler
{
    public interface Profiler
    {
        long GetMonoUsedSize();
        long GetRuntimeMemorySize(Object o);
    }
}
