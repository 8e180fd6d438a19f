// Stand-in for the mobile movie texture plugin (MediaPlayerCtrl): plays a blank video of a few seconds, in game time: ready, first frame, then its seek position runs on to its length, where it ends.
using UnityEngine;

public class MediaPlayerCtrl : MonoBehaviour
{
    public enum MEDIAPLAYER_ERROR
    {
    }

    public delegate void VideoReady();
    public delegate void VideoFirstFrameReady();
    public delegate void VideoEnd();
    public delegate void VideoError(MEDIAPLAYER_ERROR errorCode, MEDIAPLAYER_ERROR errorCodeExtra);

    public VideoReady OnReady;
    public VideoFirstFrameReady OnVideoFirstFrameReady;
    public VideoEnd OnEnd;
    public VideoError OnVideoError;
    public bool m_bLoop;

    /// <summary>The blank video's length in milliseconds.</summary>
    public const int Length = 5000;

    // 0 idle, 1 loaded, 2 playing, 3 first frame shown
    int _step;
    float _seconds;

    public void Load(string url) { _step = 1; _seconds = 0f; }
    public void Play() { _step = 2; }
    public void Pause() { _step = 0; }
    public void Stop() { _step = 0; _seconds = 0f; }

    /// <summary>Milliseconds played.</summary>
    public int GetSeekPosition() { return (int)(_seconds * 1000f); }

    void Update()
    {
        if (_step == 1)
        {
            _step = 0;
            OnReady?.Invoke();
        }
        else if (_step == 2)
        {
            _step = 3;
            OnVideoFirstFrameReady?.Invoke();
        }
        else if (_step == 3)
        {
            _seconds += Time.deltaTime;
            if (GetSeekPosition() >= Length)
            {
                if (m_bLoop)
                {
                    _seconds = 0f;
                }
                else
                {
                    _seconds = Length / 1000f;
                    _step = 0;
                    OnEnd?.Invoke();
                }
            }
        }
    }
}
