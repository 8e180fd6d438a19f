/*
 * Carries no data; ViewPopup raises it when its prefab loads or fails to load.
 */
using System;

namespace gs.popup
{
	public class PopupEventArgs : EventArgs
	{
	}
}
