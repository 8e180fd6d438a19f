/*
 * Serializable pairing of a BlockColors value with a sprite.
 */
using System;
using UnityEngine;
[System.Serializable]
public struct ResourceImage
{
	public BlockColors type;
	public Sprite image;
}
