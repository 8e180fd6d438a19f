// Stand-in for the mobile movie texture plugin (MediaPlayerCtrl): plays a blank video of no length, frame by frame: ready, first frame, end.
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

    // 0 idle, 1 loaded, 2 playing, 3 first frame shown
    int _step;

    public void Load(string url) { _step = 1; }
    public void Play() { _step = 2; }
    public void Pause() { _step = 0; }
    public void Stop() { _step = 0; }

    /// <summary>Milliseconds played: always 0.</summary>
    public int GetSeekPosition() { return 0; }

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
        else if (_step == 3 && !m_bLoop)
        {
            _step = 0;
            OnEnd?.Invoke();
        }
    }
}
