/*
 * Caches and exposes the first Animator found on this object or its children.
 */
using UnityEngine;

public class SafariSubObjectController : MonoBehaviour {

	private Animator _animator;

	public void Awake()
	{
		_animator = GetComponentInChildren<Animator>();
	}

	public Animator GetAnimator()
	{
		return _animator;
	}
}
