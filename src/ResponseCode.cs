/*
 * Network response codes; Failed is 0, so a default value reads as failure.
 */
using UnityEngine;

public enum ResponseCode
{
	Failed,
	Ok,
	Timeout,
	NoConnection,
	Cancelled,
}
