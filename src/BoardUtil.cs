using System;
using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// Shortcuts to the level in play: its models, views, root object and camera, plus board-wide
/// helpers. The objects are found in the scene on first use and kept until ClearRefs.
/// </summary>
public static class BoardUtil
{
    /// <summary>
    /// Depth of each sprite layer on the board; lower (more negative) is nearer the camera.
    /// </summary>
    private static readonly Dictionary<string, float> _spriteLayerOffsets = new Dictionary<string, float>
    {
        { "Background", 0f },
        { "GamePieceUnder", -5f },
        { "GamePiece", -10f },
        { "GamePieceOver", -15f },
        { "Foreground", -20f },
        { "Foreground2", -25f },
        { "Booster", -30f }
    };

    private static BoardModel _boardModel;
    private static GameObject _boardRoot;
    private static GameObject _gameBoard;

    public static BoardModel BoardModel
    {
        get { return _boardModel; }
    }

    public static void SetBoardModel(BoardModel board)
    {
        _boardModel = board;
    }

    public static InGameModel InGameModel
    {
        get { return InGameRoot.instance != null ? InGameRoot.instance.MyInGameModel : null; }
    }

    public static InGameView InGameView
    {
        get { return InGameRoot.instance != null ? InGameRoot.instance.MyInGameView : null; }
    }

    /// <summary>
    /// The "BoardRoot" object the level is built under.
    /// </summary>
    public static GameObject BoardRoot
    {
        get
        {
            if (_boardRoot == null)
            {
                _boardRoot = GameObject.Find("BoardRoot");
            }
            return _boardRoot;
        }
    }

    /// <summary>
    /// The "Board" object that holds the tiles.
    /// </summary>
    public static GameObject GameBoard
    {
        get
        {
            if (_gameBoard == null)
            {
                _gameBoard = GameObject.Find("Board");
            }
            return _gameBoard;
        }
        set { _gameBoard = value; }
    }

    public static BoardView BoardView
    {
        get { return GameBoard != null ? GameBoard.GetComponent<BoardView>() : null; }
    }

    public static Camera BoardCamera
    {
        get { return InGameRoot.instance != null ? InGameRoot.instance.BoardCamera : null; }
    }

    public static void ClearRefs()
    {
        _boardModel = null;
        _boardRoot = null;
        _gameBoard = null;
    }

    public static bool IsInfinitePath()
    {
        return InGameModel != null && InGameModel.IsInfinitePath();
    }

    /// <summary>
    /// The board's speed, which its timings are divided by: Board.FastGameplaySpeed while the
    /// player has fast gameplay on (the settings' toggle), else 1.
    /// </summary>
    public static float GetGameBoardSpeed()
    {
        float fast = GameConfig.instance.Board.FastGameplaySpeed;
        return GameManager.FastGameplay && fast > 0f ? fast : 1f;
    }

    public static float GetGravity()
    {
        return GameConfig.instance.Board.Gravity * GetGameBoardSpeed();
    }

    /// <summary>
    /// The z offset of a sprite layer by name; 0 for a name it does not know.
    /// </summary>
    public static float GetSpriteLayerOffset(string layerName)
    {
        float offset;
        return _spriteLayerOffsets.TryGetValue(layerName, out offset) ? offset : 0f;
    }

    /// <summary>
    /// The screen point of a board cell (whole numbers are cell centres).
    /// </summary>
    public static Vector3 TileCoordToScreenCoord(float x, float y)
    {
        Vector3 world = BoardView.BoardTransform(new Vector3(x, y, 0f));
        return BoardCamera != null ? BoardCamera.WorldToScreenPoint(world) : world;
    }

    /// <summary>
    /// Calls action with every cell of the board's active area.
    /// </summary>
    public static void ForAllActive(Action<int, int> action)
    {
        if (_boardModel != null)
        {
            for (int x = _boardModel.ActiveMinX; x < _boardModel.ActiveMaxX; x++)
            {
                for (int y = _boardModel.ActiveMinY; y < _boardModel.ActiveMaxY; y++)
                {
                    action(x, y);
                }
            }
        }
    }

    /// <summary>
    /// The component of the level's scene (its animal scene), if one is showing.
    /// </summary>
    public static T GetActiveSceneView<T>() where T : Component
    {
        T view = null;
        if (InGameView != null && InGameView.SceneChooser != null && InGameView.SceneChooser.ActiveScene != null)
        {
            view = InGameView.SceneChooser.ActiveScene.GetComponent<T>();
        }
        return view;
    }
}
