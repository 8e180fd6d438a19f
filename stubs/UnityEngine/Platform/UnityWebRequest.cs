// Stand-in for the Unity engine (UnityEngine.Networking: UnityWebRequest, DownloadHandler): nothing goes to the network; a request ends at once with the network error "offline".
using System;

namespace UnityEngine.Networking
{
    public class UnityWebRequest : IDisposable
    {
        /// <summary>
        /// The version and crc arguments are ignored here, unlike Unity, which uses them to cache
        /// the bundle and to check it.
        /// </summary>
        public static UnityWebRequest GetAssetBundle(string uri, uint version, uint crc)
        {
            return new UnityWebRequest { url = uri, downloadHandler = new DownloadHandlerAssetBundle() };
        }

        public string url { get; set; }
        public DownloadHandler downloadHandler { get; set; }
        public bool isDone { get; private set; }
        public bool isNetworkError { get { return isDone; } }
        public bool isHttpError { get { return false; } }
        public bool isError { get { return isNetworkError; } }
        public string error { get { return isDone ? "offline" : null; } }
        public float downloadProgress { get { return 0f; } }

        public AsyncOperation SendWebRequest()
        {
            isDone = true;
            return new AsyncOperation();
        }

        public AsyncOperation Send() { return SendWebRequest(); }
        public void Abort() { }
        public void Dispose() { }
    }

    public class DownloadHandler
    {
        public bool isDone { get { return true; } }
    }

    public class DownloadHandlerAssetBundle : DownloadHandler
    {
        public AssetBundle assetBundle { get { return null; } }
    }
}
