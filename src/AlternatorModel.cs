/*
 * Base for blocks that cycle through a fixed list of states supplied by a subclass, and that may
 * drop loot when broken. Activating the block resets the current state to the initial one. After
 * that, each StateTransition call steps to the next entry in ValidStates, wrapping at the end, and
 * notifies subscribers. Break removes the block from the board's active list, drops loot if the
 * block was lootable, and clears its tile layer. ToJson has a compact form that carries only the
 * name and the initial state.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

[Serializable]
abstract public class AlternatorModel : BlockModel
{
    public const string JSON_BLOCK_NAME = "name";
    public const string JSON_INITIAL_STATE = "i_s";
    public enum AlternateTrigger
    {
        NONE,
        ALT_SWAP
    }
    public delegate void OnStateTransition(AlternatorState state);
    
    /// <summary>
    /// The empty lambda keeps the event non-null, so StateTransition can invoke it without a check.
    /// Outside code cannot unsubscribe the lambda.
    /// </summary>
    private event OnStateTransition _stateChange = (AlternatorState state) =>
    {
    };

    protected bool _active;
    
    protected AlternatorState _currentState;
    protected AlternatorState _initialState;
    /// <summary>
    /// Subclasses set _lootable and _lootCount; Break reads both to decide whether to drop loot and
    /// how much.
    /// </summary>
    protected LootType _lootable;
    protected int _lootCount;
    
    public AlternatorModel()
    {
        _pointValue = 400;
    }

    public void RegisterForStateTransition(OnStateTransition handler)
    {
        _stateChange += handler;
    }

    public void UnregisterForStateTransition(OnStateTransition handler)
    {
        _stateChange -= handler;
    }

    public override bool IsAlternator
    {
        get { return true; }
    }

    public bool Active
    {
        get
        {
            return _active;
        }
        set
        {
            // Any assignment, true or false, resets CurrentState to InitialState.
            _active = value;
            CurrentState = InitialState;
        }
    }

    public LootType Lootable
    {
        get { return _lootable; }
        set { _lootable = value; }
    }

    public virtual AlternateTrigger SCTrigger
    {
        get
        {
            return AlternateTrigger.NONE;
        }
    }

    public AlternatorState CurrentState
    {
        get
        {
            return _currentState;
        }
        set
        {
            _currentState = value;
        }
    }

    public AlternatorState InitialState
    {
        get
        {
            return _initialState;
        }
        set
        {
            _initialState = value;
        }
    }

    public override void FinalizeSpawn( Dictionary<string, float> colorRatio = null )
    {
        if ( MyBoardModel != null )
        {
            MyBoardModel.ActivateAlternator(this);
        }
    }

    public override bool Break(float delay = 0.0f, bool ignoreEffect = false)
    {
        // Broken in a lootable state, the block drops its loot (once, on the break itself).
        bool looted = !Broken && Lootable == LootType.REWARD;
        // looted is read before base.Break runs, so it reflects the block before this call. The
        // removal, loot and tile clearing below happen only when base.Break reports success, and
        // the method returns Broken either way.
        if (base.Break(delay, ignoreEffect))
        {
            if (MyBoardModel != null && MyBoardModel.ActiveAlternators != null)
            {
                MyBoardModel.ActiveAlternators.Remove(this);
            }

            if (looted && MyBoardModel != null)
            {
                MyBoardModel.DropLoot(X, Y, _lootCount, this, true);
            }
            
            if ( MyTileModel != null )
            {
                MyTileModel.RemoveBlockFromLayer( TileLayer );
            }
        }

        return Broken;
    }

    abstract public AlternatorState[] ValidStates { get; }
    abstract public int StateCount { get; }

    public void SetInitialState(AlternatorState state)
    {
        // Matches on NumID and stores the ValidStates element, not the object passed in. With no
        // match, InitialState keeps its old value.
        for (int i = 0; i < ValidStates.Length; i++)
        {
            if (ValidStates[i].Equals(state))
            {
                InitialState = ValidStates[i];
            }
        }
    }

    public virtual void StateTransition() {
        if (Active)
        {
            if(CurrentState != null)
            {
                // NumID is used as an array position, so each state's NumID must equal its index
                // in ValidStates. Example with two states: NumID 0 moves to index 1, and NumID 1
                // is the last index, so it wraps to 0.
                int idx = CurrentState.NumID;
                int i = idx + 1;
                if(idx == ValidStates.Length - 1)
                {
                    i = 0;
                }
                CurrentState = ValidStates[i];
                _stateChange(CurrentState);
            }
        }
        else
        {
            // On an inactive block the first call only activates it. That sets CurrentState to
            // InitialState and fires no event.
            Active = true;
        }
    }

    public override BlockModel Copy()
    {
        // Round-trips through the uncompressed JsonUtility form, using the runtime type so that
        // subclasses come back as themselves.
        return (BlockModel)JsonUtility.FromJson(ToJson(), GetType());
    }

    public override string ToJson(bool compressed = false, LitJson.JsonWriter wr = null)
    {
        string json = string.Empty;

        // The compact form is an object holding ToString() under the name key and the initial
        // state object under i_s. When a writer is passed in, output goes to it and the returned
        // string is empty, because sb is only attached to a writer created here.
        if (compressed)
        {
            System.Text.StringBuilder sb = new System.Text.StringBuilder();
            LitJson.JsonWriter writer;

            if (wr == null)
            {
                writer = new LitJson.JsonWriter(sb);
            }
            else
            {
                writer = wr;
            }

            writer.WriteObjectStart();
            writer.WritePropertyName(JSON_BLOCK_NAME);
            writer.Write(ToString());
            writer.WritePropertyName(JSON_INITIAL_STATE);
            InitialState.ToJson(writer);
            writer.WriteObjectEnd();

            json = sb.ToString();
        }
        else
        {
            json = JsonUtility.ToJson(this);
        }

        return json;
    }
}
