/*
 * Event arguments that carry a single flag, IsSocialConnected, settable by whoever raises the
 * event.
 */
using System;

namespace gs
{
	public class StateEventArgs : EventArgs
	{
		public bool IsSocialConnected { get; set; }
	}
}
