/*
 * Wraps dialog and stage data as INodeData for the node editor. Most getters and setters pass
 * straight through to the wrapped object, so edits made through the graph change that data. Each
 * adapter caches its localized text on first read. Dialog nodes expose upcoming tasks and a Last
 * flag. Stage nodes expose an icon instead and ignore writes to Last and UpcomingTasks.
 */
using UnityEngine;
using System.Collections.Generic;

namespace NodeEditor
{
    public class DialogNodeAdapter : INodeData
    {
        private SafariDialog _data;
        /// <summary>
        /// Holds the localized description, filled on first read and never refreshed. A later
        /// change to the loc key is therefore not shown.
        /// </summary>
        private string _cachedLoc;

        public DialogNodeAdapter(SafariDialog data)
        {
            _data = data;
        }

        public string Id
        {
            get { return _data.Id; }
            set { _data.Id = value; }
        }

        /// <summary>
        /// Title is the raw loc key and Description its translation; the stage adapter does the
        /// reverse.
        /// </summary>
        public string Title
        {
            get { return _data.DescriptionLocKey; }
        }

        public string Description
        {
            get
            {
                if (_cachedLoc == null)
                {
                    _cachedLoc = Localizer.Key(_data.DescriptionLocKey);
                }

                return _cachedLoc;
            }
        }

        public string Camera
        {
            get { return _data.CameraLocatorName; }
            set { _data.CameraLocatorName = value; }
        }

        public NodeType Type
        {
            get { return NodeType.DIALOG; }
        }

        public bool Last
        {
            get { return _data.Last; }
            set { _data.Last = value; }
        }

        public Color BackgroundColor
        {
            get
            {
                return Color.green;
            }
        }

        public Vector2 GraphPosition
        {
            get { return _data.GraphPosition; }
            set { _data.GraphPosition = value; }
        }

        public List<string> IncomingEdges
        {
            // Returns the wrapped list itself, so changing it edits the dialog's dependencies
            // directly.
            get { return _data.StageDependencies ; }
            set
            {
                _data.StageDependencies = value;
            }
        }

        public List<string> UpcomingTasks
        {
            get
            {
                return _data.UpcomingTasks;
            }

            set
            {
                _data.UpcomingTasks = value;
            }
        }

        public Texture Icon { get { return null; } }
    }

    public class StageNodeAdapter : INodeData
    {
        private SafariNodeStageData _data;
        /// <summary>
        /// Holds the cached localized title, filled once on first read like the dialog adapter's.
        /// </summary>
        private string _cachedLoc;

        public StageNodeAdapter(SafariNodeStageData data)
        {
            _data = data;
        }

        public string Id
        {
            get { return _data.StageId; }
            set { _data.StageId = value; }
        }

        public string Title
        {
            get
            {
                if (_cachedLoc == null)
                {
                    _cachedLoc = Localizer.Key(_data.DescriptionLocKey);
                }

                return _cachedLoc;
            }
        }

        public string Description
        {
            get { return _data.StageId; }
        }

        public string Camera
        {
            get { return _data.CameraLocatorName; }
            set { _data.CameraLocatorName = value; }
        }

        public NodeType Type
        {
            get { return NodeType.STAGE; }
        }

        /// <summary>
        /// Stage nodes never report Last, and assignments to it are discarded.
        /// </summary>
        public bool Last
        {
            get { return false; }
            set { }
        }

        public Color BackgroundColor
        {
            get
            {
                return Color.white;
            }
        }

        public Vector2 GraphPosition
        {
            get { return _data.GraphPosition; }
            set { _data.GraphPosition = value; }
        }

        public List<string> IncomingEdges
        {
            get
            {
                return _data.StageDependencies;
            }
            set
            {
                _data.StageDependencies = value;
            }
        }

        /// <summary>
        /// Stage nodes have no task list, so reads return null and writes are dropped.
        /// </summary>
        public List<string> UpcomingTasks
        {
            get
            {
                return null;
            }

            set { }
        }

        public Texture Icon
        {
            get
            {
                Texture iconTexture = null;
                // This is the only member that checks the wrapped data for null; it returns a null
                // texture in that case.
                if (_data != null)
                {
                    iconTexture = _data.Icon;
                }
                return iconTexture;
            }
        }
    }
}
