/*
 * Purchase outcomes; Failed is 0, so an unset result reads as failed.
 */
using UnityEngine;

public enum PurchaseResultType
{
	Failed,
	Cancelled,
	Succeeded,
	DoesntExist,
	Initiated
}
