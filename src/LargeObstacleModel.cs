/*
 * Abstract base for multi-cell board obstacles. It holds an anchor cell, a direction, and the cell
 * list that subclasses rebuild in InitLocations. It also handles bubble shielding, loot and
 * compressed JSON. Break lets a bubble absorb one hit. Otherwise it applies the layered break, and
 * once that reports zero hits it removes the obstacle from the board and may drop loot. Compressed
 * JSON stores only name, hits, x and y; LargeObstacleFromJson looks up a prototype by name,
 * restores those values and rebuilds the cells.
 */
using System.Collections.Generic;
using System.Text;
using LitJson;
using UnityEngine;

[System.Serializable]
public abstract class LargeObstacleModel : LayeredBlockModel {

    public LANVANIAEvent AddBubbleEvent = new LANVANIAEvent();
    public LANVANIAEvent PopBubbleEvent = new LANVANIAEvent();

    public const string JSON_X = "x";
    public const string JSON_Y = "y";

    /// <summary>
    /// Public so JsonUtility serializes it. Writing the field directly does not rebuild the cells;
    /// the Direction property does, so subclass constructors set the field and then call
    /// InitLocations themselves.
    /// </summary>
    public BoardModel.Direction _direction;

    bool _hasBubble = false;
    /// <summary>
    /// After a bubble pops, _bubbleCounter is set to BUBBLE_COUNT and each board swap lowers it by
    /// one. A new bubble is allowed only once it is at or below zero and no bubble is present.
    /// Traced: pop sets 1, one swap sets 0, and CanAddBubble is then true.
    /// </summary>
    const int BUBBLE_COUNT = 1;
    int _bubbleCounter = 0;

    protected List<Vector2Int> _locations;
    protected LootType _lootable;
    protected int _lootCount;

    /// <summary>
    /// The parameterless form defaults to UP, while the positioned form below defaults to DOWN.
    /// </summary>
    public LargeObstacleModel() : base() {
        Color = BlockColors.NONE;
        Swappable = false;
        Matchable = false;
        TileLayer = 6;
        _locations = new List<Vector2Int>();
        _direction = BoardModel.Direction.UP;
        _pointValue = 1000;
        _bubbleCounter = 0;
    }

    public LargeObstacleModel(int x, int y) : base() {
        Color = BlockColors.NONE;
        Swappable = false;
        Matchable = false;
        TileLayer = 6;
        X = x; 
        Y = y;
        _locations = new List<Vector2Int>();
        _direction = BoardModel.Direction.DOWN;
        _pointValue = 1000;
        _bubbleCounter = 0;
    }

    public BoardModel.Direction Direction {
        get { return _direction; }
        // Changing the direction rebuilds the cell list, so the footprint moves with it.
        set {
            _direction = value;
            InitLocations();
        }
    }
    public List<Vector2Int> Locations { 
        get { return _locations; } 
        set { _locations = value; } 
    }

    public override bool IsLarge {
        get {
            return true;
        }
    }

    public override bool IsStationary {
        get {
            return true;
        }
    }
    
    protected virtual void AddLocation(int x, int y) {
        if (_locations == null) {
            _locations = new List<Vector2Int>();
        }
        _locations.Add(new Vector2Int(x,y));
    }

    protected virtual void InitLocations() {
        // Has no null check; it relies on the constructors having created the list. Subclasses
        // call it first and then add their own cells.
        _locations.Clear();
    }

    public void AddBubble() {
        _hasBubble = true;

        if (MyBoardModel != null) {
            // Unregistering before registering keeps a single onSwap subscription when AddBubble
            // runs more than once.
            MyBoardModel.UnregisterForSwapEvent(onSwap);
            MyBoardModel.RegisterForSwapEvent(onSwap);
        }

        AddBubbleEvent.Invoke();
    }

    public bool CanAddBubble() {
        bool _canAdd = _bubbleCounter <= 0 && !_hasBubble;
        return _canAdd;
    }

    void onSwap(int x1, int y1, int x2, int y2) {
        _bubbleCounter--;
    }

    public bool HasBubble() {
        return _hasBubble;
    }

    public override bool Break(float delay = 0.0f, bool ignoreEffect = false) {
        // A lootable obstacle drops its loot on the hit that breaks it, once.
        bool looted = !Broken && _lootable == LootType.REWARD;
        // When one hit or fewer remain, the delay grows by one second. That longer delay is passed
        // to both the layered break and the board removal.
        if (Breaks <= 1) {
            delay += 1f;
        }
        
        // A bubble takes the whole hit: no layer is lost, the pop event fires, and the hippo-mode
        // manager, if present, is told which animal type lost its bubble.
        if (_hasBubble) {
            _hasBubble = false;
            _bubbleCounter = BUBBLE_COUNT;
            PopBubbleEvent.Invoke();

            if (MyBoardModel != null && MyBoardModel.HippoModeMgr != null) {
                MyBoardModel.HippoModeMgr.BubblePoppedForAnimal(ManagerType());
            }
        } else if (base.Break(delay)) {
            MyBoardModel.RemoveLargeObstacle(this, delay);
            if (looted) {
                MyBoardModel.DropLoot(X, Y, _lootCount, this, true);
            }
        }
        return Broken;
    }

    /// <summary>
    /// Gives the type reported to the hippo-mode manager; subclasses can override it to report
    /// something other than their own Type.
    /// </summary>
    public virtual BlockTypes ManagerType() {
        return Type;
    }

    /// <summary>
    /// The compressed form writes name (from ToString), hit, x and y. When a writer is passed in,
    /// the output goes to that writer and the returned string stays empty. Direction is not written
    /// in either branch of the compressed form.
    /// </summary>
    public override string ToJson(bool compressed = false, LitJson.JsonWriter writer = null) {
        StringBuilder sb = new StringBuilder();
        string _b = string.Empty;
        if (compressed) {
            if (writer == null) {
                writer = new JsonWriter(sb);
            }
            writer.WriteObjectStart();
            writer.WritePropertyName("name");
            writer.Write(ToString());
            writer.WritePropertyName(JSON_BREAKS);
            writer.Write(Breaks);
            writer.WritePropertyName(JSON_X);
            writer.Write(X);
            writer.WritePropertyName(JSON_Y);
            writer.Write(Y);
            writer.WriteObjectEnd();
            _b = sb.ToString();
        } else {
            _b = JsonUtility.ToJson(this);
        }
        
        return _b;
    }
    
    /// <summary>
    /// Accepts an object such as {"name":"croc","hit":3,"x":2,"y":4} or a bare name string. Keys
    /// that are absent keep the prototype's values, and direction always comes from the prototype.
    /// </summary>
    public static LargeObstacleModel LargeObstacleFromJson(LitJson.JsonData jsonData) {
        LargeObstacleModel _lom = null;
        if (jsonData != null) {
            if (jsonData.IsObject && jsonData.Keys.Contains("name")) {
                _lom = GameResourceManager.instance.GetBlockModel((string)jsonData["name"]) as LargeObstacleModel;
                if (jsonData.Keys.Contains(JSON_BREAKS)) {
                    _lom.Breaks = (int)jsonData[JSON_BREAKS];
                }
                if (jsonData.Keys.Contains(JSON_X)) {
                    _lom.X = (int)jsonData[JSON_X];
                }
                if (jsonData.Keys.Contains(JSON_Y)) {
                    _lom.Y = (int)jsonData[JSON_Y];
                }
            } else {
                _lom = GameResourceManager.instance.GetBlockModel((string)jsonData) as LargeObstacleModel;
            }
            // The cells must be rebuilt here, because X and Y may have changed after the
            // prototype's cells were built.
            _lom.InitLocations();
        }
        
        return _lom;
    }

    public override BlockModel Copy() {
        return JsonUtility.FromJson<LargeObstacleModel>(ToJson());
    }
}
