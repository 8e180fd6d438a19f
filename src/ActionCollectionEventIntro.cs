/*
 * Runs the collection event intro as a state. It hides the HUD, shows a talking panel that names
 * the tier's goal, then shows a game-loop popup, and exits when that popup reports it closed. With
 * goToLoop set it skips straight to the loop popup. The menu-popped handler and the loop-closed
 * event listener carry control from one step to the next. OnExit removes both listeners and
 * restores the full HUD, whichever path led to the exit.
 */
using UnityEngine;
using System;

public class ActionCollectionEventIntro : FSMBase
{
    /// <summary>
    /// Supplies the goal name used in the texts and the index that decides the panel's fade delay.
    /// </summary>
    CollectionTier _tier;
    bool _goToLoop;
    
    public ActionCollectionEventIntro(CollectionTier tier, bool goToLoop = false) {
        _tier = tier;
        _goToLoop = goToLoop;
    }

    public override void OnEnter()
    {
        base.OnEnter();

        GameManager.HUDState = HUDState.NONE;

        if (_goToLoop) {
            startLoop();
        } else {
            startTalkingTextIntro();
        }
    }

    void startTalkingTextIntro() {
        // The letterbox menu is pushed before the intro menu, so the intro is shown inside the
        // letterboxing.
        MenuManager.PushMenu("LetterBoxingMenu", true);
        GameObject menuGO = MenuManager.PushMenu("CollectionEventIntro-1", true);
        // Without a menu or a tier the state exits at once, since no handled pop would ever arrive
        // to continue it.
        if (menuGO != null && _tier != null) {
            
            //Register for menu popped so we can continue logic
            MenuManager.MenuPoppedEvent.Register(menuPopped);

            FTUETalkingPanel ftuePanel = menuGO.GetComponent<FTUETalkingPanel>();
            if (ftuePanel != null) {
                ftuePanel.TypingText.TextLabel.text = Localizer.Key("collection_event_intro_2", "005EFF", CollectionGoal.GetTextFromBockName(_tier.Goal.Name));

                GameObject panel2 = Util.FindChildRecursive(menuGO, "TextPanel");
                if(panel2 != null)
                {
                    CanvasGroup panelCG = panel2.GetComponent<CanvasGroup>();
                    if(panelCG != null)
                    {
                        // The text panel starts hidden and fades in over 0.2 seconds. The first
                        // tier (Index 0) waits 2 seconds before fading, and later tiers fade
                        // immediately.
                        panelCG.alpha = 0.0f;
                        float panelDelay = 2.0f;
                        if(_tier.Index > 0)
                        {
                            panelDelay = 0.0f;
                        }

                        LeanTween.value(menuGO, 0.0f, 1.0f, 0.2f).setDelay(panelDelay).setOnUpdate ((float value) => {
                            panelCG.alpha = value;
                            // This runs on every tween update, so the typing text is switched on
                            // from the first frame of the fade.
                            ftuePanel.TypingText.gameObject.SetActive(true);
                        });
                    }
                }
            }
        } else {
            ExitState();
        }
    }

    void menuPopped(string name) {
        // Only the pop of the intro menu advances the flow; any other menu popping while this
        // state runs is ignored.
        if (name == "CollectionEventIntro-1") {
            WorldEventManager.TriggerEvent(WorldEventType.DIALOG_SEQUENCE_ENDED, null);
            // Unregistering here stops a later pop from calling startLoop a second time.
            MenuManager.MenuPoppedEvent.UnRegister(menuPopped);
            startLoop();
        }
    }

    void startLoop() {

        // The loop popup is filled only when an active collection event exists; otherwise the
        // state exits.
        CollectionEvent collEvent = (CollectionEvent)ServiceManager.SocialEventsManager.GetActiveEvent<CollectionEvent>();
        GameObject menuGO = MenuManager.PushMenu("CollectionEventIntro-2", true);
        if (menuGO != null && collEvent != null) {
            GameLoopPopup loopPopup = menuGO.GetComponent<GameLoopPopup>();
            if(loopPopup != null)
            {
                // The same sprite, looked up from the goal's block type, goes into both images.
                Sprite collectionSprite = LevelEditor.LevelEditorUtil.GetSpriteForBlockType(_tier.Goal.Name);

                loopPopup.Text1.text = Localizer.Key("collection_event_loop_1", "005EFF", CollectionGoal.GetTextFromBockName(_tier.Goal.Name) );
                loopPopup.Text2.text = Localizer.Key("collection_event_loop_2");
                loopPopup.Text3.text = Localizer.Key("collection_event_loop_3");
                loopPopup.Image1.sprite = collectionSprite;
                loopPopup.Image2.sprite = collectionSprite;
            }
            else
            {
                ExitState();
            }
        } else {
            ExitState();
        }

        // This state ends when the game-loop popup reports that it closed, not when a menu pops.
        WorldEventManager.RegisterForEvent(WorldEventType.GAME_LOOP_POPUP_CLOSED, loopEnded);
    }

    void loopEnded(object param) {        
        ExitState();
    }

    public override void OnExit()
    {
        // Both listeners are removed here, so leaving by any path leaves no handler from this
        // state behind.
        MenuManager.MenuPoppedEvent.UnRegister(menuPopped);
        WorldEventManager.UnRegisterForEvent(WorldEventType.GAME_LOOP_POPUP_CLOSED, loopEnded);

        GameManager.HUDState = HUDState.ALL;
        base.OnExit();
    }
}
