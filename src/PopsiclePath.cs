using UnityEngine;

/// <summary>
/// Pairs an animator state to play with the clip name whose length times the flight.
/// </summary>
public class PopsiclePath {
    public string Mecanim; // Which mecanim to use
    public string AnimationName; // Name of the animation to play
    public PopsiclePath(string mecanim, string animationName) {
        Mecanim = mecanim;
        AnimationName = animationName;
    }
}
