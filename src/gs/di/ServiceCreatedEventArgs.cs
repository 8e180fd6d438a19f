/*
 * Event arguments that carry no data of their own.
 */
using System;

namespace gs.di
{
	public class ServiceCreatedEventArgs : EventArgs
	{
	}
}
