/*
 * Declares a manager that starts a named operation with optional data and callback, and a handle
 * it returns for cancelling that operation.
 */
using System.Collections.Generic;

namespace gs.async
{
	public interface AsyncOpHandler 
	{
		void Cancel();
	}

	public interface AsyncOpManager
	{
		AsyncOpHandler AsyncOp(string name, IDictionary<string, object> data = null, AsyncOpCallback callback = null);
	}
}
