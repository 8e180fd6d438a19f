using UnityEngine;

/// <summary>
/// The root of a level in play, on the BoardRoot object: it loads the chosen level and joins its
/// model to the in-game view.
/// </summary>
public class InGameRoot : MonoBehaviour
{
    public static InGameRoot instance;

    /// <summary>
    /// The level to play next, chosen before the board root is created.
    /// </summary>
    public static ILevelSelection CurrentLevelSelection;

    public Camera BoardCamera;
    public InGameView MyInGameView;
    public InGameModel MyInGameModel;

    private void Awake()
    {
        instance = this;
        if (MyInGameView == null)
        {
            MyInGameView = GetComponentInChildren<InGameView>();
        }
    }

    private void OnDestroy()
    {
        if (instance == this)
        {
            instance = null;
        }
    }

    /// <summary>
    /// Loads the level, sets its board and in-game model up, and builds the view from them.
    /// </summary>
    public void InitFromLevelName(ILevelSelection level)
    {
        LevelDefinition definition = JsonLoadingUtil.LoadLevelFromJson(level.GetJson());
        if (definition == null || definition.BoardModel == null)
        {
            Log.Error(typeof(InGameRoot), "Level " + level.Name + " could not be loaded.");
            return;
        }

        Log.Info(typeof(InGameRoot), "Loading level " + level.Name);
        BoardUtil.SetBoardModel(definition.BoardModel);
        MyInGameModel = new InGameModel();
        MyInGameModel.InitFromBoardModel(definition.BoardModel, definition);
        if (MyInGameView != null)
        {
            MyInGameView.InitFromInGameModel(MyInGameModel);
        }
    }
}
