/*
 * Declares two contracts. The first tracks named events and transactions, with optional values and
 * an optional completion callback. The second is a per-platform source of user ids, attributes,
 * query data and transaction recording.
 */
using System.Collections.Generic;
using System;

namespace gs.analytics
{
	public interface Analytics 
	{
		void TrackEvent(string id, IDictionary<string, object> values = null);
		/// <summary>
		/// The callback is optional and defaults to null; when given, it receives one bool.
		/// </summary>
		void TrackMTX(MTXTrackingData trackingData, Action<bool> callback = null);
		void Flush();
	}

	public interface PlatformHelper
	{
		string GetPlatformName();
		string GetUserId();
		string GetRealUserId();
		IDictionary<string, object> GetQueryData();
		IDictionary<string, object> GetAllAtributes();
		IDictionary<string, object> GetAllUserId();
		string GetSource();
		void RecordTransaction(string internalId, MTXTrackingData trackingData, Action<bool> callback = null);
		bool DelayStartSession();
		string GetAdvertisingId();
	}
}
