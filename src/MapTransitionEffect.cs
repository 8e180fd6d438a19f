using UnityEngine;

/// <summary>
/// Animates a scroll over the map: the scroll group scales open while the
/// scroll's axle spins. Requires a model of the scroll.
/// </summary>
public class MapTransitionEffect : MonoBehaviour
{
    public GameObject ScrollGroup;
    public GameObject Scroll;
    public float ScaleStart;
    public float Duration = 1.5f;
    public float ScaleEnd = 1f;
    public float RotationRevolutions = 3f;

    private void Awake()
    {
        if (ScrollGroup != null && Scroll != null)
        {
            // unroll the scroll
            ScrollGroup.transform.localScale = new Vector3(1f, ScaleStart, ScaleStart);
            // X stays at 1 while Y and Z grow from ScaleStart to ScaleEnd, starting slowly with
            // the ease-in.
            LeanTween.scaleY(ScrollGroup, ScaleEnd, Duration).setEase(LeanTweenType.easeInQuad);
            LeanTween.scaleZ(ScrollGroup, ScaleEnd, Duration).setEase(LeanTweenType.easeInQuad);

            // spin the axle for the scroll
            LeanTween.value(Scroll, 0f, 1f, Duration).setOnUpdate((float value) =>
            {
                // The angle is set from the total each update, not accumulated. At value 1 with 3
                // revolutions it is -1080 degrees, ending where it began.
                Scroll.transform.localRotation = Quaternion.Euler(new Vector3(-360 * value * RotationRevolutions, 0f, 0f));
            });
        }
    }

    private void OnDestroy()
    {
        // The tweens are bound to these two objects, so they are cancelled here.
        if (ScrollGroup != null)
            LeanTween.cancel(ScrollGroup);

        if (Scroll != null)
            LeanTween.cancel(Scroll);
    }
}
