/*
 * Declares a popup and a delegate that receives button clicks by id. The popup is initialised from
 * a factory, event id, data, file list and system services, and raises shown, click and load
 * events. It exposes position, scale and size, and has show, hide, click and dispose calls.
 */
using System.Collections.Generic;
using gs.log;
using System;
using gs.util;
using gs.analytics;
using gs.system;

namespace gs.popup
{
		public interface Popup
		{
				/// <summary>
				/// init takes all of its inputs in one call. Load results are reported through the
				/// events below.
				/// </summary>
				void init (PopupFactory factory, string eventId, IDictionary<string, object> _data, List<string> files, SystemServices sys);

				event EventHandler onPopupShown;

				// Called when a button was clicked
				event EventHandler<ButtonClickArgs> onButtonClick;

				// Called when the popup end of loading, with an error or not
				event EventHandler<PopupEventArgs> PopupLoaded;
				/// <summary>
				/// PopupLoadFailed uses the same PopupEventArgs as PopupLoaded.
				/// </summary>
				event EventHandler<PopupEventArgs> PopupLoadFailed;

				IDictionary<string, object> data { get; }

				IDictionary<string, object> assets { get; }

				/// <summary>
				/// scale, x and y can be set, while height and width are read-only.
				/// </summary>
				double scale { set; get; }

				int x { set; get; }

				int y { set; get; }

				int height { get; }

				int width { get; }

				void click (string id);

				void show ();

				void hide ();

				/// <summary>
				/// isLoaded and hasDisplayObject return bools.
				/// </summary>
				bool isLoaded ();

				bool hasDisplayObject ();

				void Dispose ();
		}

		public interface PopupDelegate
		{
				void buttonClick (string id);
		}
}
