using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// One entry of the park's "new task" popup: the task's icon and text, popping in after the ones
/// before it.
/// </summary>
public class NewTaskPopupController : MonoBehaviour
{
    public RawImage Icon;
    public Text DescriptionLabel;
    public GameObject GateMarker;
    public float StaggerDelay = 0.1f;

    public void Init(SafariNodeStageData stage, int index, bool isGate)
    {
        if (stage != null)
        {
            if (Icon != null)
            {
                Icon.texture = TrackManager.GetTaskIcon(stage.IconName);
            }
            if (DescriptionLabel != null)
            {
                DescriptionLabel.text = Localizer.Key(stage.DescriptionLocKey);
            }
        }

        if (GateMarker != null)
        {
            GateMarker.SetActive(isGate);
        }

        transform.localScale = Vector3.zero;
        LeanTween.scale(gameObject, Vector3.one, 0.3f).setEase(LeanTweenType.easeOutBack).setDelay(index * StaggerDelay);
    }

    void OnDestroy()
    {
        LeanTween.cancel(gameObject);
    }
}
