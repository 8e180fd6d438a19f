/*
 * Coroutine that waits until the end of the current frame, then finishes.
 */
using System.Collections;
using UnityEngine;

public static class CanvasFacebookReloader
{
    public static IEnumerator Reload()
    {
        yield return new WaitForEndOfFrame();
        yield break;
    }
}
