/*
 * Turns a raw async-op response into a success or a failure for the challenge calls. A null
 * response gives Unknown. A top-level "error" or "_error" string, or an "r" object carrying
 * "error", gives a mapped error. Otherwise an "r" object succeeds with its contents, and a
 * response with none of these keys gives NotConnected.
 */
using System;
using System.Collections.Generic;
using gs.data;

public static class ChallengeAsyncOp
{
	public static void HandleAsyncResponse(IDictionary<string, object> response, Action<IDictionary<string, object>> onSuccess, Action<ChallengeError> onError)
	{
		if(response == null)
		{
			onError(ChallengeError.Unknown);
		}
		else if(Data.Has<string>(response, "error"))
		{
			ChallengeError error = GetChallengeErrorType(Data.Opt<string>(response, "error", "unknown"));
			onError(error);
		}
		else if(Data.Has<string>(response, "_error"))
		{
			ChallengeError error = GetChallengeErrorType(Data.Opt<string>(response, "_error", "unknown"));
			onError(error);
		}
		else if(Data.Has<IDictionary<string, object>>(response, "r"))
		{
			IDictionary<string, object> inner = Data.Get<IDictionary<string, object>>(response, "r");
			if(inner == null || Data.Has(inner, "error"))
			{
				ChallengeError error = GetChallengeErrorType(Data.Opt<string>(response, "error", "unknown"));
				onError(error);
			}
			else
			{
				onSuccess(inner);
			}
		}
		else
		{
			onError(ChallengeError.NotConnected);
		}
	}

	/// <summary>
	/// Returns InvalidState whatever string it is given.
	/// </summary>
	public static ChallengeError GetChallengeErrorType(string error)
	{
		return ChallengeError.InvalidState;
	}
}
