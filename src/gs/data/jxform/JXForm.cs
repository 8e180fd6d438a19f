/*
 * Declares combinable transform flags and the kinds of operation a transform can apply.
 */
using System;
using gs.util;
using gs.data.msgpack;

namespace gs.data.jxform
{
	/// <summary>
	/// Each flag is a distinct power of two, so flags combine with bitwise OR; for example, XformFP
	/// | OutputFP is 5.
	/// </summary>
	[Flags]
	public enum Flags
	{
		XformFP = 1,
		BaseFP = 2,
		OutputFP = 4,
		IsReplacement = 8,
		HasOldValues = 16,
	}

	/// <summary>
	/// DELETE is the zero value, so an unset JXformOpType reads as DELETE.
	/// </summary>
	public enum JXformOpType 
	{
		DELETE,
		SET,
		RECUR,
		TRUNCATE,
		APPEND,
		INSERT,
		MOVE,
		NONE,
	}
}
