/*
 * Event arguments with no data of their own beyond EventArgs.
 */
using System;

namespace gs.bootstrap
{
	public class BootstrapEventArgs : EventArgs
	{
	}
}
