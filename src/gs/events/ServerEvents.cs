/*
 * Declares a single event that carries GSServerEvent arguments.
 */
using System;

namespace gs.events
{
	public interface ServerEvents
	{
		event EventHandler<GSServerEvent> OnEvent;
	}
}
