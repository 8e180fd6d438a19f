namespace gs.async
{
	/// <summary>
	/// One async op: its answer goes to the callback unless the op was cancelled first.
	/// </summary>
	public class AsyncOpCall : AsyncOpHandler
	{
		private AsyncOpCallback _callback;

		public AsyncOpCall(AsyncOpCallback callback)
		{
			_callback = callback;
		}

		public void Answer(System.Collections.Generic.IDictionary<string, object> response)
		{
			AsyncOpCallback callback = _callback;
			_callback = null;
			if (callback != null)
			{
				callback(response);
			}
		}

		public void Cancel()
		{
			_callback = null;
		}
	}
}
