using System.Collections.Generic;

namespace gs.async
{
	/// <summary>
	/// Receives the server's response to an async op.
	/// </summary>
	public delegate void AsyncOpCallback(IDictionary<string, object> response);
}
