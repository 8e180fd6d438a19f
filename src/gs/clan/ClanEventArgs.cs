/*
 * Empty event data that DefaultClan passes with each OnChange it raises.
 */
using System;

namespace gs.clan
{
	public class ClanEventArgs : EventArgs
	{
	}
}
