/*
 * Immutable result of a login attempt, holding the server status and a first-time redemption flag;
 * Unsuccessful builds a new Failed result on each read.
 */
using UnityEngine;

public class LoginResult
{
	public LoginResult(ResponseCode status, bool wasFirstTimeRedemption)
	{
		this.Status = status;
		this.WasFirstTimeRedemption = wasFirstTimeRedemption;
	}
	
	public ResponseCode Status { get; private set; }
	
	public bool WasFirstTimeRedemption { get; private set; }

	public static LoginResult Unsuccessful
	{
		get
		{
			return new LoginResult(ResponseCode.Failed, false);
		}
	}
}
