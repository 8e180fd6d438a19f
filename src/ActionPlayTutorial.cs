/*
 * Plays one tutorial by name as a finite-state action and stays active until the last tutorial in
 * its chain is dismissed. An empty name exits at once. Otherwise the tutorial is queued behind one
 * already playing, or started, and menu-killed events are watched until OnExit unregisters the
 * handler.
 */
using UnityEngine;

public class ActionPlayTutorial : FSMBase
{
    private string _tutorialName;

    public ActionPlayTutorial(string tutorialName)
    {
        _tutorialName = tutorialName;
    }

    public override void OnEnter()
    {
        if (string.IsNullOrEmpty(_tutorialName))
        {
            ExitState();
        }
        else
        {
            MenuManager.MenuKilledEvent.Register(tutorialDismissed);

            if (TutorialManager.IsPlayingTutorial())
            {
                TutorialManager.instance.PlayNextTutorial(_tutorialName, false);
            }
            else
            {
                TutorialManager.instance.PlayTutorial(_tutorialName, false, true);
            }
        }
    }

    public override void OnExit()
    {
        MenuManager.MenuKilledEvent.UnRegister(tutorialDismissed);
        base.OnExit();
    }

    private void tutorialDismissed(object param)
    {
        // The expected name moves along NextTutorial before the match. For a chain A then B,
        // killing A's menu does not end the state, but killing B's does.
        GameObject currentTutorial = TutorialManager.instance.CurrentlyPlaying;
        if (currentTutorial != null)
        {
            FTUEObject ftueObj = TutorialManager.instance.CurrentlyPlaying.GetComponent<FTUEObject>();
            if (ftueObj != null && ftueObj.NextTutorial != null)
            {
                // When tutorials get chained together on the level node, we need to be aware of it and not exit until they're all complete
                _tutorialName = ftueObj.NextTutorial.name;
            }
        }

        if ((string)param == _tutorialName)
        {
            ExitState();
        }
    }
}
