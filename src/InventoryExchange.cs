/*
 * JSON-serializable record holding an id, a resource type with an integer cost, and redeemable
 * items.
 */
using System;
using UnityEngine;
using LitJson;

[Serializable]
public class InventoryExchange
{
	[JsonInclude]
	public string		Id;

	[JsonInclude]
	public ResourceType	Resource;

	[JsonInclude]
	public int			Cost;

	[JsonInclude]
	public SerializedRedeemableItem[] Items;
}
