/*
 * Empty event data DefaultClanManager passes with each connect, disconnect and sync event.
 */
using System;

namespace gs.clan
{
	public class ClanManagerEventArgs : EventArgs
	{
	}
}
