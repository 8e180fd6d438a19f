using System;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

namespace LANVANIA.GameServices
{
    // Fake popup class is the pop up class which uses to testing
    public class FakePopup : gs.popup.Popup {
        private GameObject _fakeGameObjectPrefab;
        private GameObject _fakeGameObjectInstance;
        private string _clickArg;

        public FakePopup(GameObject prefab, string clickArg)
        {
            _fakeGameObjectPrefab = prefab;
            _clickArg = clickArg;
        }

        public int height
        {
            get { return 0; }
        }

        public int width
        {
            get { return 0; }
        }
        /// <summary>
        /// The setter discards the value, so scale always reads 0.
        /// </summary>
        public double scale { 
            get { return 0; }
            set { }
        }

        public int x
        {
            get;
            set;
        }

        public int y
        {
            get;
            set;
        }

        /// <summary>
        /// Neither data nor assets is assigned anywhere in this class, so both stay null.
        /// </summary>
        public IDictionary<string, object> data
        {
            get;
            private set;
        }
        public IDictionary<string, object> assets
        {
            get;
            private set;
        }

        /// <summary>
        /// Each event starts with an empty delegate, so raising it needs no null check even with no
        /// subscribers; PopupLoaded and PopupLoadFailed are never raised here.
        /// </summary>
        public event EventHandler<gs.popup.PopupEventArgs> PopupLoaded = delegate { };
        public event EventHandler<gs.popup.PopupEventArgs> PopupLoadFailed = delegate { };
        public event EventHandler<gs.popup.ButtonClickArgs> onButtonClick = delegate { };
        public event EventHandler onPopupShown = delegate { };

        public void init(gs.popup.PopupFactory factory, string eventId, IDictionary<string, object> _data, List<string> files, gs.system.SystemServices sys)
        {
        }

        public void hide()
        {
            if (_fakeGameObjectInstance != null)
            {
                UnityEngine.Object.Destroy(_fakeGameObjectInstance);
                _fakeGameObjectInstance = null;
            }
        }

        /// <summary>
        /// Only the latest copy is stored, so after two show calls hide destroys only the second.
        /// </summary>
        public void show()
        {
            if (_fakeGameObjectPrefab != null)
            {
                _fakeGameObjectInstance = UnityEngine.Object.Instantiate(_fakeGameObjectPrefab) as GameObject;
                if (_fakeGameObjectInstance != null)
                {
                    // The shown event fires with null event args, and before the button listener
                    // is attached.
                    onPopupShown(this, null);
                    Button button = _fakeGameObjectInstance.GetComponentInChildren<Button>();
                    if (button != null)
                    {
                        button.onClick.AddListener(onClick);
                    }
                }
            }
        }
        private void onClick()
        {
            onButtonClick(this, new gs.popup.ButtonClickArgs(_clickArg));
        }

        public void click(string id)
        {
            onButtonClick(this, new gs.popup.ButtonClickArgs(id));
        }

        public bool isLoaded()
        {
            return true;
        }

        public bool hasDisplayObject()
        {
            return true;
        }

        public void Dispose()
        {
        }
    }
}
