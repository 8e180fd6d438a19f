/*
 * Passes only the first goal tracker to its GoalTrackerView; with no trackers it switches to
 * trophy tracking and clears the text.
 */
using UnityEngine;

public class GoalsPanel : MonoBehaviour
{
	public GoalTrackerView GoalTrackerView;

    public void InitFromGoalTrackers(GoalTrackerModel[] goalsTrackerModels)
    {
        if (GoalTrackerView != null)
        {
            if (goalsTrackerModels != null && goalsTrackerModels.Length > 0)
            {
                GoalTrackerView.InitFromGoalTracker(goalsTrackerModels[0]);
            }
            else
            {
                GoalTrackerView.InitTrophyTracker();
                GoalTrackerView.GoalText.text = string.Empty;
            }
        }
    }

    public void SetGoalImageVisible(bool visible)
    {
        if(GoalTrackerView != null && GoalTrackerView.GoalImage != null)
        {
            // Toggles only the Image component; text and checkmark are left as they are.
            GoalTrackerView.GoalImage.enabled = visible;
        }
    }
}
