using System;
using System.Collections.Generic;
using gs.gifting;

/// <summary>
/// Wraps a Gifting client that may be null. In that case every call invokes its callback at once
/// with a failure result, before the method returns.
/// </summary>
public class GiftingAccess
{
	private Gifting _gifting;
	
	public GiftingAccess(Gifting gifting)
	{
		_gifting = gifting;
	}
	
	/// <summary>
	/// Sends a gift request to a specified entity.
	/// </summary>
	/// <param name="id">Recepient ID</param>
	/// <param name="type">Request type</param>
	/// <param name="callback">callback(success, requestId)</param>
	public void Request(String id, String type, Dictionary<String, Object> gift, Action<bool, String> callback)
	{
		if (_gifting != null) 
		{
			_gifting.Request(id, type, gift, callback);
		}
		else
		{
			callback(false, null);
		}
	}
	
	/// <summary>
	/// Fulfills a specific request for gifts.
	/// </summary>
	/// <param name="id">Fulfiller ID</param>
	/// <param name="requestId">Request id</param>
	/// <param name="callback">callback(success)</param>
	public void Fulfill(String id, String requestId, Action<bool> callback)
	{
		if (_gifting != null) 
		{
			_gifting.Fulfill(id, requestId, callback);
		}
		else
		{
			callback(false);
		}
	}
	
	/// <summary>
	/// Accepts a gift fulfillment request.
	/// </summary>
	/// <param name="id">Accepter ID</param>
	/// <param name="requestId">Fulfill request ID</param>
	/// <param name="callback">callback(success)</param>
	public void Accept(String id, String requestId, Action<bool> callback)
	{
		if (_gifting != null) 
		{
			_gifting.Accept(id, requestId, callback);
		}
		else
		{
			callback(false);
		}
	}
	
	/// <summary>
	/// Gets pending gift items to a receiver.
	/// </summary>
	/// <param name="id">Receiver id</param>
	/// <param name="callback">callback(success, data)</param>
	public void GetItems(String id, Action<bool, List<Object>> callback)
	{
		if (_gifting != null) 
		{
			_gifting.GetItems(id, callback);
		}
		else
		{
			// On failure the callback receives a null list, not an empty one.
			callback(false, null);
		}
	}
}
