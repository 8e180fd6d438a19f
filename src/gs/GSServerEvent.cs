using System;
using System.Collections.Generic;

namespace gs
{
	/// <summary>
	/// An event pushed by the server: its type and its data.
	/// </summary>
	public class GSServerEvent : EventArgs
	{
		public string Type { get; set; }
		public IDictionary<string, object> Data { get; set; }
	}
}
