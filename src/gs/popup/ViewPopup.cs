/*
 * Popup that shows a Unity prefab named in its data. init only stores the data and sets scale to
 * 1. show loads the prefab from Resources, instantiates it, and wires each Button to click with
 * that button's name. It then raises PopupLoaded and onPopupShown, or raises only PopupLoadFailed
 * when no prefab loads. hide and Dispose destroy the instance.
 */
using System;
using System.Collections.Generic;
using gs.data;
using gs.system;
using UnityEngine;
using UnityEngine.UI;

namespace gs.popup
{
	/// <summary>
	/// A CRM event's popup: its view is the prefab its data names under Resources ("prefab"),
	/// "width" by "height" in size; a button in the view clicks with its object's name as the id.
	/// </summary>
	public class ViewPopup : Popup
	{
		private GameObject _view;

		public ViewPopup(string eventId, IDictionary<string, object> data)
		{
			// init ignores the factory, files and sys, so nulls are passed for them.
			init(null, eventId, data, null, null);
		}

		public event EventHandler onPopupShown;
		public event EventHandler<ButtonClickArgs> onButtonClick;
		public event EventHandler<PopupEventArgs> PopupLoaded;
		public event EventHandler<PopupEventArgs> PopupLoadFailed;

		public IDictionary<string, object> data { get; private set; }
		public IDictionary<string, object> assets { get { return null; } }
		public double scale { get; set; }
		public int x { get; set; }
		public int y { get; set; }
		public int height { get { return Data.Opt(data, "height", 0); } }
		public int width { get { return Data.Opt(data, "width", 0); } }

		public void init(PopupFactory factory, string eventId, IDictionary<string, object> _data, List<string> files, SystemServices sys)
		{
			data = _data;
			scale = 1;
		}

		public void click(string id)
		{
			if (onButtonClick != null) onButtonClick(this, new ButtonClickArgs(id));
		}

		public void show()
		{
			GameObject prefab = Resources.Load<GameObject>(Data.Opt<string>(data, "prefab"));
			if (prefab == null)
			{
				if (PopupLoadFailed != null) PopupLoadFailed(this, new PopupEventArgs());
				return;
			}
			_view = UnityEngine.Object.Instantiate(prefab);
			foreach (Button button in _view.GetComponentsInChildren<Button>())
			{
				// The name is read once here, so renaming the button later does not change the id
				// its click reports.
				string id = button.name;
				button.onClick.AddListener(() => click(id));
			}
			if (PopupLoaded != null) PopupLoaded(this, new PopupEventArgs());
			if (onPopupShown != null) onPopupShown(this, EventArgs.Empty);
		}

		public void hide()
		{
			if (_view != null)
			{
				UnityEngine.Object.Destroy(_view);
				// Unity destroys the object only at the end of the frame, so clearing _view makes
				// hasDisplayObject false at once and turns a second hide into a no-op.
				_view = null;
			}
		}

		public bool isLoaded()
		{
			// Loads the prefab only to test that it exists; nothing is instantiated.
			return Resources.Load<GameObject>(Data.Opt<string>(data, "prefab")) != null;
		}

		public bool hasDisplayObject()
		{
			return _view != null;
		}

		public void Dispose()
		{
			hide();
		}
	}
}
