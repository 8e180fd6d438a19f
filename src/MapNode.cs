/*
 * Abstract base for scene objects on the map. It tracks focus and a UI-shown flag, caches its
 * transform on spawn for the position and rotation properties, and moves the object to the "World"
 * layer. On despawn it cancels the object's tweens, and subclasses override the virtual hooks.
 */
using UnityEngine;
using System;
using System.Xml.Serialization;

public abstract class MapNode : MonoBehaviour
{
	// Variables ============================
    private bool _hasFocus = false;
    protected bool _requestLoseFocus = false;
    protected bool _UIActive = true;
    Transform _transform;

    // for debug camera lerps
    [System.NonSerialized]
    public PRTransform CameraView;

	// Properties ===========================
	public Vector3 position {
		// Reads through the transform cached in OnSpawned, so it must not be used before that
		// runs.
		get { return _transform.position; }
		set { _transform.position = value; }
	}

	public Quaternion rotation {
		get { return _transform.rotation; }
		set { _transform.rotation = value; }
	}

    protected virtual void OnSpawned()
    {
        this._hasFocus = false;
        this._UIActive = true;

        this._transform = base.transform;

        // Map is in its own layer, make sure all nodes are there too
        gameObject.layer = LayerMask.NameToLayer("World");
    }
    
    public virtual void Reset() { }
	
	public virtual bool OnGainFocus()
    {
        _hasFocus = true;

        return _hasFocus;
    }
    
	/// <summary>
	/// Losing focus advances the tutorial only when the action state machine has no current state
	/// and a tutorial manager exists.
	/// </summary>
	public virtual void OnLoseFocus()
    {
        _hasFocus = false;
        
        // advance wfte if no current level club is open
        if (GameManager.ActionFSM.GetState() == null && TutorialManager.instance != null)
            TutorialManager.instance.OnWFTUEAdvance();
    }
    
    /// <summary>
    /// Only records the request in the flag; focus itself is left unchanged here.
    /// </summary>
    public void RequestLoseFocus()
    {
        _requestLoseFocus = true;
    }

    public bool HasFocus()
    {
        return this._hasFocus;
    }
    
	public virtual bool CanSelect()
    {
        return false;
    }

    public virtual void OnTap() {

	}

    public virtual void ShowUI(bool show)
    {
        this._UIActive = show;
    }

    protected virtual void OnDespawned()
    {
        LeanTween.cancel(gameObject);
    }

}
