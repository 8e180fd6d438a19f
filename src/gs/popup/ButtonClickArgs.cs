/*
 * Event arguments naming the clicked button; ViewPopup passes the button object's name.
 */
using System;

namespace gs.popup
{
	public class ButtonClickArgs : EventArgs
	{
		public readonly string id;

		public ButtonClickArgs(string id)
		{
			this.id = id;
		}
	}
}
