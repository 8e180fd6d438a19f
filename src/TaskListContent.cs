/*
 * Builds and animates the task list page of a multi-task menu for the current park. Init runs once
 * per instance: it clears the park controller's available-task list, picks the first node in the
 * park that has a purchasable stage, and InitNode creates a row for each purchasable stage,
 * registers each stage id with the park controller, inserts a row for a just-purchased stage, lays
 * the rows out and updates the progress bar. When no node yields rows, InitAnimalTaskList shows a
 * gate-unlock row, a prompt to play more levels or an all-done panel instead. Static helpers scan
 * every world for purchasable stages without touching instance state.
 */
using System;
using System.Linq;
using System.Collections.Generic;

using UnityEngine;
using UnityEngine.UI;

public class TaskListContent : TaskMenuContent
{
    public Transform AnimalLocator;
    public Image ProgressBar;
    public Text ProgressLabel;
    public Text AnimalDescription;
    public GameObject AnimalTaskListPrefab;
    public RectTransform TaskPanelParent;
    public GameObject TopAnimalContent;
    public GameObject AllTasksDoneObject;
    public Text GoToParkLabel;
    public GameObject PlayMoreLevelsObject;
    public Image GateMainIcon;
    public GameObject BarEffectCollision;

    [Header("Animal Bubble")]
    public GameObject AnimalBubbleObject;
    public Text AnimalBubbleLabel;
    public Button AnimalTapButton;
    public float BubbleAutoHideTime = 3.0f;
    public float DelayBetweenBubbles = 5.0f;

    /// <summary>
    /// Rows in display order; layout places each row at its list index, so inserting the
    /// just-purchased row moves every later row down one slot.
    /// </summary>
    private List<AnimalTask> _tasks;
    private string _animalName;
    private AnimalData _animalData;
    private SafariNodeData _node;
    private SafariData _parkData;
    private GameObject _animalObj;
    /// <summary>
    /// Counts rows created by InitNode plus the just-purchased row, and drives row height and the
    /// empty-state checks; it can differ from _tasks.Count when a prefab instance has no AnimalTask
    /// component.
    /// </summary>
    private int _taskCount;
    /// <summary>
    /// Set after the first Init, so a reopened menu keeps its rows instead of building duplicates.
    /// </summary>
    private bool _isLoaded;
    /// <summary>
    /// Bubble index from the previous GetBubbleText call; it is 0 until then, which lies outside
    /// the 1 to 5 roll, so the first roll is never rejected.
    /// </summary>
    private int _lastBubbleIndex;
    private const int _bubbleDialogMaxOptions = 5;
    /// <summary>
    /// Exists only while an animated fill runs; it is created in UpdateProgress and destroyed when
    /// the tween completes or in OnDestroy.
    /// </summary>
    private TaskMenuBarEffectController _barEffect;

    public override void Init(MultiTaskMenu menu)
    {
        base.Init(menu);

        // ClearAvailableTasks runs before any row is built, so afterwards the controller's list
        // holds only the stage ids this build adds.
        if (!_isLoaded)
        {
            _tasks = new List<AnimalTask>();

            if (ParkController.instance != null)
            {
                ParkController.instance.ClearAvailableTasks();
                _parkData = ParkController.instance.GetCurrentPark();
            }

            InitAnimalTaskList();

            _isLoaded = true;
        }
    }

    private void OnEnable()
    {
        // The bubble is scheduled only when rows exist, using the same 0.8 s delay that InitNode
        // uses.
        if (_taskCount > 0)
        {
            Util.Invoke(this, ShowBubble, 0.8f);
        }
    }

    private void OnDisable()
    {
        DismissBubble(true);
    }

    private void InitAnimalTaskList()
    {
        // Without park data nothing is built, and the empty and gate panels are left as they are.
        if (_parkData == null)
            return;

        List<SafariNodeData> nodes = SafariManager.GetSafariNodesForPark(_parkData.Name);
        if (nodes != null)
        {
            // Only the first node with at least one purchasable stage is shown; the break after
            // InitNode skips every later node, even nodes that have purchasable stages of their
            // own.
            foreach (SafariNodeData node in nodes)
            {
                if (node != null)
                {
                    bool showNodeTask = false;
                    for (int stageIndex = 0; stageIndex < node.Stages.Count; stageIndex++)
                    {
                        var stageData = node.Stages[stageIndex];
                        if (SafariData.IsStageAvailableToPurchase(node, stageData))
                        {
                            showNodeTask = true;
                            break;
                        }
                    }

                    if (showNodeTask)
                    {
                        InitNode(node);
                        break;
                    }
                }
            }

            if (TopAnimalContent != null && AllTasksDoneObject != null)
            {
                bool handledTypeInitTask = false;
                // Example with LastLevel 40: MaxPlayableLevel 40 locks the next world and blocks
                // the gate branch; MaxLevelCompleted 39 or 40 sets one of the two completion
                // flags; MaxLevelCompleted 30 sets neither.
                bool isNextWorldLocked = GameManager.MaxPlayableLevel == _parkData.LastLevel;
                bool needToCompleteLastLevelOfWorld = PlayerState.MaxLevelCompleted == _parkData.LastLevel - 1;
                bool levelAlreadyCompletedOnMaxPlayable = PlayerState.MaxLevelCompleted == _parkData.LastLevel;

                // The gate branch needs no node rows, an unfinished gate stage and an unlocked
                // next world; it either asks for more levels or builds a single gate row, and in
                // both cases the top and all-done toggling below is skipped.
                if (_taskCount <= 0 && _parkData.GateUnlockStage != null && !PlayerState.IsParkStepComplete(_parkData.GateUnlockStage.StageId) && !isNextWorldLocked)
                {
                    handledTypeInitTask = true;
                    // If neither of the park's last two levels is completed, the player is pointed
                    // back to levels; otherwise the gate stage becomes the only row.
                    if (!needToCompleteLastLevelOfWorld && !levelAlreadyCompletedOnMaxPlayable)
                    {
                        TopAnimalContent.SetActive(false);
                        PlayMoreLevelsObject.SetActive(true);
                    }
                    else
                    {
                        SafariNodeStageData gateTask = _parkData.GateUnlockStage;
                        if (gateTask != null)
                        {
                            InventoryExchange exchange = SafariManager.GetExchangeForStage(gateTask);
                            GameObject taskObj = (GameObject)Instantiate(AnimalTaskListPrefab);
                            if (taskObj != null && exchange != null && TaskPanelParent != null)
                            {
                                taskObj.SetActive(true);
                                taskObj.transform.SetParent(TaskPanelParent, false);
                                AnimalTask task = taskObj.GetComponent<AnimalTask>();
                                if (task != null)
                                {
                                    task.Init(_multiTaskMenu, null, gateTask, _parkData.Name, 0, false, true);
                                    // Height and position are set directly here because
                                    // positionTasksAndBumpOldOnesDown does not run on this path.
                                    task.UpdateLayoutHeight(45.0f);
                                    _tasks.Add(task);

                                    RectTransform rt = task.GetComponent<RectTransform>();
                                    if (rt != null)
                                    {
                                        rt.sizeDelta = new Vector2(rt.sizeDelta.x, 45.0f);
                                        rt.anchoredPosition = new Vector2(0.0f, 0.0f);
                                    }
                                }

                                // Runs even when the instance has no AnimalTask component, as long
                                // as the exchange and the panel parent exist.
                                ShowGateTask();

                                if (ParkController.instance != null)
                                {
                                    ParkController.instance.AddAvailableTasks(gateTask.StageId);
                                }
                            }
                        }
                    }
                }


                if (!handledTypeInitTask)
                {
                    // With rows the animal panel is shown; with none the all-done panel is shown
                    // instead.
                    TopAnimalContent.SetActive(_taskCount > 0);
                    AllTasksDoneObject.SetActive(_taskCount <= 0);

                    if (GoToParkLabel != null)
                    {
                        // When no park has a purchase available, the label's parent is hidden
                        // rather than left with stale text.
                        string nextParkWithTasks = SafariManager.GetParkWithAvailablePurchase();
                        if (!string.IsNullOrEmpty(nextParkWithTasks))
                        {
                            GoToParkLabel.text = Localizer.Key(SafariManager.GetParkLocKey(nextParkWithTasks));
                        }
                        else if (GoToParkLabel.transform.parent != null)
                        {
                            GoToParkLabel.transform.parent.gameObject.SetActive(false);
                        }
                    }

                    // Rows use height 45, or 32 once there are more than three; this runs after
                    // the RectTransform sizing in positionTasksAndBumpOldOnesDown, which uses its
                    // own 45 or 34 thresholds.
                    float defaultHeight = 45.0f;
                    if (_taskCount > 3)
                    {
                        defaultHeight = 32.0f;
                    }
                    for (int taskIndex = 0; taskIndex < _tasks.Count; taskIndex++)
                    {
                        _tasks[taskIndex].UpdateLayoutHeight(defaultHeight);
                    }
                }
            }
        }
    }

	public void RemoveClickListeners()
	{
		// Null checks skip rows that have already been destroyed, because Unity's equality treats
		// destroyed components as null.
		if (_tasks != null)
		{
			foreach (AnimalTask task in _tasks)
			{
				if (task != null)
					task.RemoveClick();
			}
		}
	}

    /// <summary>
    /// Builds one row for each purchasable stage of the node, in stage order, but only when the
    /// prefab instance, the stage's exchange and TaskPanelParent all exist; it then adds the
    /// just-purchased row, lays out the rows, updates progress and schedules the bubble. Rows
    /// accumulate in _tasks, so a second call keeps the earlier rows while _taskCount restarts at
    /// zero.
    /// </summary>
    public void InitNode(SafariNodeData node)
    {
        _node = node;

        if (_node != null && _parkData != null)
        {
            _animalName = _node.AnimalName;
            _animalData = AnimalConfig.instance.GetAnimal(_animalName);

            if (_animalData != null)
            {
                if (AnimalDescription != null)
                {
                    // The description fills task_ui_desc with the animal's name key plus _pos and
                    // a pronoun key; any gender other than She uses the he key.
                    string genderPronounKey = "task_ui_he";
                    if (_animalData.Gender == AnimalData.AnimalGender.She)
                        genderPronounKey = "task_ui_she";

                    AnimalDescription.text = Localizer.Key("task_ui_desc", Localizer.Key(_animalData.NameLocalizerKey + "_pos"), Localizer.Key(genderPronounKey));
                }
            }

            LoadAnimal();

            _taskCount = 0;
            for (int stageIndex = 0; stageIndex < _node.Stages.Count; stageIndex++)
            {
                var stageData = _node.Stages[stageIndex];
                if (stageData != null && SafariData.IsStageAvailableToPurchase(_node, stageData))
                {
                    InventoryExchange exchange = SafariManager.GetExchangeForStage(stageData);
                    GameObject taskObj = (GameObject)Instantiate(AnimalTaskListPrefab);
                    if (taskObj != null && exchange != null && TaskPanelParent != null)
                    {
                        taskObj.SetActive(true);
                        taskObj.transform.SetParent(TaskPanelParent, false);
                        AnimalTask task = taskObj.GetComponent<AnimalTask>();
                        if (task != null)
                        {
                            // _taskCount gives the row's index among the created rows; only stage
                            // index 0 is passed as first, so if stage 0 is not purchasable no row
                            // gets that flag.
                            task.Init(_multiTaskMenu, node, stageData, _parkData.Name, _taskCount, (stageIndex == 0), false);
                            _tasks.Add(task);
                        }

                        if (ParkController.instance != null)
                        {
                            ParkController.instance.AddAvailableTasks(stageData.StageId);
                        }

                        _taskCount++;
                    }
                }
            }

            // The just-purchased row must be in _tasks before layout, so that every later row is
            // positioned and marked relative to it.
            ShowFakeLastTask(node);
            positionTasksAndBumpOldOnesDown();
            UpdateProgress();
            Util.Invoke(this, ShowBubble, 0.8f);
        }
    }

    /// <summary>
    /// Counts the rows flagged IsNewTask; a count of zero switches the layout to its no-new-tasks
    /// branch.
    /// </summary>
    private int numNewTasks() { 
        int result = 0;

        if (_tasks != null)
        {
            foreach (AnimalTask task in _tasks)
            {
                if (task.IsNewTask) result++;
            }
        }

        return result;
    }
    /// <summary>
    /// Works in two passes: the first sizes each row, places it at y = -index * (height + 2) and
    /// marks the rows that must slide; the second tweens each marked row by whole slots after a 1 s
    /// delay, over 0.2 s. Example at height 45: index 2 sits at y = -94.
    /// </summary>
    private void positionTasksAndBumpOldOnesDown() {
        bool hasJustPurchasedTheTask = false;
        bool foundNewTask = false;

        int numNewTasks = this.numNewTasks();
        bool hasNewTasks = (numNewTasks > 0);

        float taskHeight = 45.0f;
        float taskVerticalSpacing = 2.0f;

        // Rows shrink to 34 at five or more rows when new rows exist, or at four or more
        // otherwise; _taskCount here includes the just-purchased row.
        bool smallerTasksRequired = (hasNewTasks && _taskCount >= 5) || (!hasNewTasks && _taskCount >= 4);

        if (smallerTasksRequired)
        {
            taskHeight = 34.0f;
        }

        if (_tasks != null)
        {
            for (int taskIndex = 0; taskIndex < _tasks.Count; taskIndex++)
            {
                AnimalTask task = _tasks[taskIndex];

                // Without new rows, every row after the just-purchased one is marked, because the
                // flag is raised only after the purchased row's own check.
                if (!hasNewTasks) {
                    //We just finished a task and have to scoot all the tasks down 1
                    if (hasJustPurchasedTheTask)
                        task.NeedsToBeShifted = true;

                    if (task.IsJustPurchasedTask)
                        hasJustPurchasedTheTask = true;


                    RectTransform rt = task.GetComponent<RectTransform>();
                    if (rt != null)
                    {
                        rt.sizeDelta = new Vector2(rt.sizeDelta.x, taskHeight);
                        rt.anchoredPosition = new Vector2(0.0f, taskIndex * -taskHeight + taskIndex * -taskVerticalSpacing);
                    }
                }
                else {
                    //We have more than one new task, don't want any tasks that were bumped out of the way
                    //by new tasks to move again
                    if (task.IsJustPurchasedTask)
                    {
                        // The just-purchased row keeps its own index with no offset; the continue
                        // also skips UpdateIconSize for this row.
                        hasJustPurchasedTheTask = true;

                        RectTransform rt = task.GetComponent<RectTransform>();
                        if (rt != null)
                        {
                            rt.sizeDelta = new Vector2(rt.sizeDelta.x, taskHeight);
                            rt.anchoredPosition = new Vector2(0.0f, taskIndex * -taskHeight + taskIndex * -taskVerticalSpacing);
                        }
                        continue;
                    }

                    // Non-new rows that come after the first new row are marked only when more
                    // than one new row exists.
                    if (task.IsNewTask)
                        foundNewTask = true;
                        

                    if (!task.IsNewTask)
                    {
                        if (foundNewTask && numNewTasks > 1)
                            task.NeedsToBeShifted = true;
                    }

                    int offsetIndex = taskIndex;
                    // Example: with three new rows and a marked row at index 5 after the
                    // just-purchased one, offsetIndex is 5 - 2 - 1 = 2; the second pass then
                    // slides that row from slot 2 to slot 4.
                    if (task.NeedsToBeShifted) { offsetIndex = taskIndex - (numNewTasks - 1); }
                    if (hasJustPurchasedTheTask) { offsetIndex--; }

                    RectTransform rt2 = task.GetComponent<RectTransform>();
                    if (rt2 != null)
                        {
                        rt2.sizeDelta = new Vector2(rt2.sizeDelta.x, taskHeight);
                        rt2.anchoredPosition = new Vector2(0.0f, offsetIndex * -taskHeight + offsetIndex * -taskVerticalSpacing);
                    }
                }

                task.UpdateIconSize();
            }

            {
                // When new rows exist, marked rows move by numNewTasks - 1 slots with decreasing
                // y.
                int offsetByIndex = numNewTasks-1;
                for (int taskIndex = 0; taskIndex < _tasks.Count; taskIndex++)
                {
                    AnimalTask task = _tasks[taskIndex];
                    if (task.NeedsToBeShifted)
                    {
                        RectTransform rt = task.GetComponent<RectTransform>();
                        if (rt != null)
                        {
                            float delay = 1.0f;

                            float toVal = rt.anchoredPosition.y - offsetByIndex * taskHeight - offsetByIndex * taskVerticalSpacing;

                            // Without new rows the move is one slot with increasing y: at height
                            // 45, a row at -141 tweens to -94.
                            if (!hasNewTasks) {
                                offsetByIndex = 1;
                                delay = 1.0f;
                                toVal = rt.anchoredPosition.y + offsetByIndex * taskHeight + offsetByIndex * taskVerticalSpacing;
                            }

                            // Only y is tweened; x is reread from the current position on each
                            // update.
                            LeanTween.value(rt.gameObject, rt.anchoredPosition.y, toVal, 0.2f).setDelay(delay).setOnUpdate((float value) =>
                            {
                                rt.anchoredPosition = new Vector2(rt.anchoredPosition.x, value);
                            }).setEase(LeanTweenType.easeOutSine);
                        }
                    }
                }
            }
        }

    }

    /// <summary>
    /// Recreates a row for the stage that ParkController reports as just purchased and inserts it
    /// at JustPurchasedIndex, which must lie between 0 and _tasks.Count or List.Insert throws
    /// ArgumentOutOfRangeException; unlike InitNode rows, this row needs no exchange and does not
    /// register its stage id.
    /// </summary>
    private void ShowFakeLastTask(SafariNodeData node) {
        if (ParkController.instance != null && ParkController.instance.JustPurchasedTask && ParkController.instance.JustPurchasedStage != null)
        {
            int insertIndex = ParkController.instance.JustPurchasedIndex;
            GameObject taskObj = (GameObject)Instantiate(AnimalTaskListPrefab);
            if (taskObj != null && TaskPanelParent != null)
            {
                taskObj.SetActive(true);
                taskObj.transform.SetParent(TaskPanelParent, false);
                AnimalTask task = taskObj.GetComponent<AnimalTask>();
                if (task != null)
                {
                    task.Init(_multiTaskMenu, node, ParkController.instance.JustPurchasedStage, _parkData.Name, insertIndex, false, false);
                    _tasks.Insert(insertIndex, task);
                }

                _taskCount++;
            }
        }
    }

    /// <summary>
    /// Despawns any earlier animal, then spawns the new prefab asynchronously through AssetLoader.
    /// </summary>
    private void LoadAnimal()
    {
        if (_animalObj != null)
        {
            AssetLoader.Despawn(gameObject, _animalObj);
        }

        if (_animalData != null && AnimalLocator != null)
        {
            AssetLoader.Spawn<AssetLoader>(gameObject, _animalData.PrefabName, (GameObject animObj) =>
                {
                    // this != null uses Unity's destroyed-object check, so a load that finishes
                    // after the page is destroyed is ignored.
                    if (animObj != null && this != null)
                    {
                        _animalObj = animObj;
                        _animalObj.transform.SetParent(AnimalLocator);
                        Util.SetLayerAll(_animalObj, LayerMask.NameToLayer("UI"));
                        Util.ResetTransformLocal(_animalObj);
                        // Scale starts at zero so that the easeOutBack tween below pops the animal
                        // in after 0.2 s.
                        _animalObj.transform.localScale = Vector3.zero;

                        AnimalController animCtrl = _animalObj.GetComponent<AnimalController>();
                        if (animCtrl != null)
                        {
                            animCtrl.SetOrthographicMaterials();
                            animCtrl.PlayAnim(AnimalConfig.instance.SafariDialogIdle);
                            animCtrl.UpdateAppearance(_animalName);
                        }

                        LeanTween.scale(_animalObj, Vector3.one, 0.25f).setEase(LeanTweenType.easeOutBack).setDelay(0.2f);
                    }
                });
        }
    }

    /// <summary>
    /// Progress is the share of the node's stages that PlayerState marks complete; for example, 3
    /// of 4 gives a fill of 0.75 and the label 3 / 4.
    /// </summary>
    public void UpdateProgress(bool animate = false)
    {
        if (_node != null && _node.Stages != null)
        {
            int numStagesComplete = _node.Stages.Count(s => PlayerState.IsParkStepComplete(s.StageId));
            if (numStagesComplete <= _node.Stages.Count && _node.Stages.Count > 0 && ProgressBar != null && ProgressLabel != null)
            {
                float fillAmount = (float)numStagesComplete / (float)_node.Stages.Count;

                // An animated fill starts one stage back, at (n - 1) / total, and grows to n /
                // total over half of TaskLeafFlyTime, while a particle effect follows the bar tip.
                if (animate && numStagesComplete > 0)
                {
                    float startAmount = (float)(numStagesComplete - 1) / (float)_node.Stages.Count;
                    ProgressLabel.text = (numStagesComplete - 1).ToString() + " / " + _node.Stages.Count.ToString();
                    ProgressBar.fillAmount = startAmount;

                    Vector3 position = GetProgressBarTipPosition();
                    _barEffect = ParticleManager.instance.CreateEffect(ParticleManager.instance.TaskMenuBarEffect, position) as TaskMenuBarEffectController;
                    if (_barEffect != null && BarEffectCollision != null)
                    {
                        _barEffect.AssignDotsEffectCollider(BarEffectCollision.transform);
                    }

                    SoundManager.PlaySFX("task_bar_fill", 0.2f);

                    LeanTween.value(ProgressBar.gameObject, startAmount, fillAmount, GameConfig.instance.UI.TaskLeafFlyTime * 0.5f)
                        .setEase(LeanTweenType.easeOutQuad).setOnUpdate(ProgressCallback)
                        .setOnComplete(() =>
                        {
                            // When this fill completes the node, the animal's ForceInteract runs
                            // after the bar reaches full.
                            if (numStagesComplete >= _node.Stages.Count && _animalObj != null)
                            {
                                AnimalController animCtrl = _animalObj.GetComponent<AnimalController>();
                                if (animCtrl != null)
                                {
                                    animCtrl.ForceInteract(true);
                                }
                            }

                            Vector3 bounceOffPosition = GetProgressBarTipPosition();
                            ParticleManager.instance.CreateEffect(ParticleManager.instance.TaskMenuBarExplosionEffect, bounceOffPosition);

                            if (_barEffect != null)
                            {
                                Destroy(_barEffect.gameObject);
                                _barEffect = null;
                            }

                            // The label keeps the previous count during the tween and shows the
                            // new count only here; it then scales to 1.2 and back with
                            // easeOutBack.
                            if (ProgressLabel != null)
                            {
                                ProgressLabel.text = numStagesComplete.ToString() + " / " + _node.Stages.Count.ToString();

                                LeanTween.scale(ProgressLabel.gameObject, Vector3.one * 1.2f, 0.2f).setOnComplete(() =>
                                    {
                                        if (ProgressLabel != null)
                                        {
                                            LeanTween.scale(ProgressLabel.gameObject, Vector3.one, 0.5f).setEase(LeanTweenType.easeOutBack);
                                        }
                                    });
                            }
                        });
                }
                else
                {
                    ProgressBar.fillAmount = fillAmount;
                    ProgressLabel.text = numStagesComplete.ToString() + " / " + _node.Stages.Count.ToString();
                }
            }
        }
    }

    /// <summary>
    /// Fill must be set before the tip is read, because GetProgressBarTipPosition derives x from
    /// the current fillAmount.
    /// </summary>
    private void ProgressCallback(float value)
    {
        if (ProgressBar != null)
        {
            ProgressBar.fillAmount = value;

            Vector3 position = GetProgressBarTipPosition();
            if (_barEffect != null)
            {
                _barEffect.transform.position = position;
            }
        }
    }

    /// <summary>
    /// GetWorldCorners returns bottom-left, top-left, top-right and bottom-right; x runs from the
    /// left edge by fillAmount of the width, and y is the vertical middle. Example: left 100, width
    /// 200 and fill 0.25 give x 150. Returns the zero vector when ProgressBar is missing.
    /// </summary>
    private Vector3 GetProgressBarTipPosition()
    {
        Vector3 position = default(Vector3);
        if (ProgressBar != null)
        {
            Vector3[] corners = new Vector3[4];
            ProgressBar.rectTransform.GetWorldCorners(corners);

            float barLength = corners[2].x - corners[1].x;

            float xPos = corners[1].x + barLength * ProgressBar.fillAmount;
            float yPos = corners[0].y + (corners[1].y - corners[0].y) * 0.5f;
            position = new Vector3(xPos, yPos, corners[1].z);
        }

        return position;
    }

    public void ShowBubble()
    {
    }

    public void AnimalTapped()
    {
    }

    /// <summary>
    /// Builds the key TaskBubbleLocalizerKey + _0 + n, with n from 1 to 5 because Random.Range
    /// excludes its int maximum, and re-rolls until n differs from the previous pick. Returns empty
    /// without animal data, and logs a warning when the key localizes to empty text.
    /// </summary>
    private string GetBubbleText()
    {
        string result = string.Empty;

        if (_animalData != null)
        {
            string key = _animalData.TaskBubbleLocalizerKey + "_0";
            int randomLocKeyIndex = UnityEngine.Random.Range(1, _bubbleDialogMaxOptions+1);

            while (randomLocKeyIndex == _lastBubbleIndex)
            {
                randomLocKeyIndex = UnityEngine.Random.Range(1, _bubbleDialogMaxOptions + 1);
            }
            _lastBubbleIndex = randomLocKeyIndex;  //cache last bubble

            key += randomLocKeyIndex.ToString();
            result = Localizer.Key(key);
            if (result.Length <= 0)
            {
                Log.Warning(this, "No bubble text found for " + _animalData.Name);
            }
        }

        return result;
    }

    public void HideBubble()
    {
    }

    private void DismissBubble(bool quick = false)
    {
    }

    /// <summary>
    /// Shows the next world's icon in place of the animal panel; nothing changes when the current
    /// world is last in WorldList or a required reference is missing.
    /// </summary>
    public void ShowGateTask()
    {
        SafariData nextWorld = null;
        int nextWorldIndex = SafariManager.GetCurrentWorldIndex() + 1;
        if (nextWorldIndex >= 0 && nextWorldIndex < SafariConfig.instance.WorldList.Count)
            nextWorld = SafariConfig.instance.WorldList[nextWorldIndex];

        if (nextWorld != null && GateMainIcon != null && TaskPanelParent != null && TopAnimalContent != null)
        {
            TopAnimalContent.gameObject.SetActive(false);

            GateMainIcon.sprite = GameResourceManager.instance.LoadSprite(nextWorld.IconPath);
            GateMainIcon.gameObject.SetActive(true);

            // offsetMax moves the panel's top edge down by 100 and its right edge in by 3.
            TaskPanelParent.offsetMax = new Vector2(-3.0f, -100.0f);
        }
    }

    /// <summary>
    /// Scans every node of every world but checks only each node's first purchasable stage; the
    /// result is true if any such stage's exchange costs no more than the leaves balance. The scan
    /// does not stop at the first hit, so every missing exchange gets logged.
    /// </summary>
    public static bool HasPurchasableTasks()
    {
        bool result = false;

        foreach (SafariData world in SafariConfig.instance.WorldList)
        {
            List<SafariNodeData> nodes = SafariManager.GetSafariNodesForPark(world.Name);
            if (nodes != null)
            {
                foreach (SafariNodeData node in nodes)
                {
                    if (node != null)
                    {
                        for (int stageIndex = 0; stageIndex < node.Stages.Count; stageIndex++)
                        {
                            var stageData = node.Stages[stageIndex];
                            if (SafariData.IsStageAvailableToPurchase(node, stageData))
                            {
                                InventoryExchange exchange = SafariManager.GetExchangeForStage(stageData);
                                if (exchange == null)
                                {
                                    Log.Warning(typeof(TaskListContent), "Exchange doesn't exist for " + stageData.StageId);
                                }
                                else if (exchange.Cost <= PlayerState.GetLeavesBalance())
                                {
                                    result = true;
                                }

                                break;
                            }
                        }
                    }
                }
            }
        }

        return result;
    }

    /// <summary>
    /// Later nodes overwrite earlier results, so this returns the exchange of the first purchasable
    /// stage of the last node, in world and node order, that has one; it returns null when no node
    /// matches or when that last node's exchange is missing.
    /// </summary>
    public static InventoryExchange GetExchangeForAvailableTask()
    {
        InventoryExchange exchange = null;
        foreach (SafariData world in SafariConfig.instance.WorldList)
        {
            List<SafariNodeData> nodes = SafariManager.GetSafariNodesForPark(world.Name);
            if (nodes != null)
            {
                foreach (SafariNodeData node in nodes)
                {
                    if (node != null)
                    {
                        for (int stageIndex = 0; stageIndex < node.Stages.Count; stageIndex++)
                        {
                            var stageData = node.Stages[stageIndex];
                            if (SafariData.IsStageAvailableToPurchase(node, stageData))
                            {
                                exchange = SafariManager.GetExchangeForStage(stageData);
                                break;
                            }
                        }
                    }
                }
            }
        }

        return exchange;
    }

    public void HideAnimal()
    {
        // Dismisses the bubble first, then shrinks the animal to zero over 0.1 s while leaving it
        // spawned.
        DismissBubble();

        if (_animalObj != null)
        {
            LeanTween.scale(_animalObj, Vector3.zero, 0.1f).setEase(LeanTweenType.easeInBack);
        }
    }

    /// <summary>
    /// Pops every action state and closes the menu before pushing ActionStartLatestLevel;
    /// PlayLevels does the same but pushes through GameManager.PushState with false instead of
    /// ActionFSM.PushState with true.
    /// </summary>
    public void GoToCurrentPark()
    {
        GameManager.ActionFSM.PopAll();

        if (_multiTaskMenu != null)
        {
            _multiTaskMenu.Close();
        }

        GameManager.ActionFSM.PushState(new ActionStartLatestLevel(), true);
    }

    public void PlayLevels()
    {
        GameManager.ActionFSM.PopAll();

        if (_multiTaskMenu != null)
        {
            _multiTaskMenu.Close();
        }


        GameManager.PushState(new ActionStartLatestLevel(), false);
    }

    /// <summary>
    /// Finds the GameObject named SafariLoader and returns the scenery controller whose node's
    /// stages contain this exact stage object; GetComponentsInChildren without arguments skips
    /// inactive children, and when several controllers match the last one wins. Returns null when
    /// the loader or a match is missing.
    /// </summary>
    public static SafariSceneryController GetSceneryController(SafariNodeStageData task)
    {
        SafariSceneryController result = null;

        GameObject safariLoaderObj = GameObject.Find("SafariLoader");
        if (safariLoaderObj != null)
        {
            SafariSceneryController[] controllers = safariLoaderObj.GetComponentsInChildren<SafariSceneryController>();
            foreach (SafariSceneryController controller in controllers)
            {
                if (controller.SceneryNode.Stages.Contains(task))
                {
                    result = controller;
                }
            }
        }

        return result;
    }

    /// <summary>
    /// Cancels pending invokes and tweens on the objects this page drives, so no callback runs
    /// against a destroyed component, and destroys any bar effect left over from an interrupted
    /// fill.
    /// </summary>
    private void OnDestroy()
    {
        Util.CancelInvoke(this, HideBubble);
        Util.CancelInvoke(this, ShowBubble);

        if (AnimalBubbleObject != null)
            LeanTween.cancel(AnimalBubbleObject);

        if (_animalObj != null)
            LeanTween.cancel(_animalObj);

        if (ProgressBar != null)
            LeanTween.cancel(ProgressBar.gameObject);

        if (ProgressLabel != null)
            LeanTween.cancel(ProgressLabel.gameObject);

        if (_barEffect != null)
            Destroy(_barEffect.gameObject);
    }
}
