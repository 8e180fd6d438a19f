/*
 * Declares untyped debug values that are read and set by flag name, with a change event.
 */
using System;

namespace gs.debug
{
	public interface Debug
	{
		event EventHandler OnChange;

		object GetDebug(string flag); 

		object SetDebug(string flag, object val);
	}
}
