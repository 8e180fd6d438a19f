/*
 * Menu that shows BlockedLayout, then swaps to UnblockedLayout after UserBlockSeconds through a
 * delayed call tied to this object.
 */
using UnityEngine;

public class WaitingController : BaseMenuController
{
    public GameObject BlockedLayout;
    public GameObject UnblockedLayout;

    public float UserBlockSeconds = 5.0f;

    protected override void Start()
    {
        base.Start();

        LeanTween.delayedCall(gameObject, UserBlockSeconds, OnUserBlockFinished);
    }

    private void OnUserBlockFinished()
    {
        BlockedLayout.SetActive(false);
        UnblockedLayout.SetActive(true);
    }
}
