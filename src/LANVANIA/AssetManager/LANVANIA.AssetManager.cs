/*
 * Holds one pending asset load: bundle and asset names, an id, a callback for the loaded
 * GameObject, a status and a start time; callers poll CanRun until the game clock reaches that
 * time.
 */
using UnityEngine;
using System;


namespace LANVANIA.AssetManager
{
    public class RequestTask
    {
        public enum LoadStatus
        {
            WAITING,
            LOADING_BUNDLE,
            LOADING_ASSET,
            COMPLETE,
            CANCELLED
        };

        public string BundleName;
        public string AssetName;
        public AssetRequest Request;
        public float BeginTime;
        public uint UID;
        public Action<GameObject> Callback;
        public LoadStatus Status;

        public RequestTask(string bundle, string asset, uint id, float delayTime, Action<GameObject> callback)
        {
            BundleName = bundle;
            AssetName = asset;
            Request = null;
            // Stored as absolute game time, e.g. created at 10 with delay 2.5 gives 12.5.
            BeginTime = (Time.time + delayTime);
            UID = id;
            Callback = callback;
            Status = LoadStatus.WAITING;
        }

        public bool CanRun()
        {
            // With zero delay this is already true when created.
            return Time.time >= BeginTime;
        }
    }
}
