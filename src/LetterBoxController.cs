using UnityEngine;

/// <summary>
/// Handles cleanup and animation when dialog letterboxing are no longer needed.
/// </summary>
public class LetterBoxController : MonoBehaviour
{
    /// <summary>
    /// The animator on the letterbox object. When closing, this will play the LetterBoxingOut animation.
    /// </summary>
    public Animator MainAnim;
    /// <summary>
    /// The fullscreen canvas.
    /// </summary>
    public Canvas MainCanvas;

    /// <summary>
    /// Flag for whether or not the closing animation has started, preventing the menu from closing several times.
    /// </summary>
    private bool _removed = false;
    /// <summary>
    /// Name of the close animation.
    /// </summary>
    private const string _animClose = "LetterBoxingOut";

    /// <summary>
    /// Registers here rather than in Start so the DIALOG_SEQUENCE_ENDED hook exists from the first
    /// frame. OnDestroy undoes it.
    /// </summary>
    private void Awake()
    {
        if (MainCanvas != null)
        {
            // set the canvas camera to the UI camera, so that it displays on top of all UI elements.
            MainCanvas.worldCamera = CameraManager.GetUICamera();
        }

        // Listen for whether or not there are any more dialogs.
        WorldEventManager.RegisterForEvent(WorldEventType.DIALOG_SEQUENCE_ENDED, Remove);
    }

    private void Update()
    {
        // Fallback for when the end-of-sequence event never arrives. Once the action queue is
        // empty, the letterbox closes itself.
        if (!_removed)
        {
            if (GameManager.ActionFSM.IsEmpty())
            {
                Log.Warning(this, "Letterbox menu left in limbo. Removing itself.");
                Remove();
            }
        }
    }

    /// <summary>
    /// Removes the letterbox container by playing the close animation.
    /// </summary>
    /// <param name="param">The data sent in via the WorldEvent hook.</param>
    private void Remove(object param = null)
    {
        // Both the event and the Update fallback can call this. The flag makes the animation and
        // the pop happen only once.
        if (!_removed)
        {
            _removed = true;
            if (MainAnim != null)
            {
                MainAnim.Play(_animClose);
            }

            // The one-second delay gives the close animation time to play before the menu is
            // popped. The call is tied to this gameObject, so OnDestroy can cancel it.
            LeanTween.delayedCall(this.gameObject, 1f, () => {
                MenuManager.PopMenu(this.gameObject);
            });
        }
    }

    private void OnDestroy()
    {
        LeanTween.cancel(this.gameObject);
        // Without this, a later DIALOG_SEQUENCE_ENDED would call Remove on a destroyed object.
        WorldEventManager.UnRegisterForEvent(WorldEventType.DIALOG_SEQUENCE_ENDED, Remove);
    }
}
