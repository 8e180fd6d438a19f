// Stand-in for the Unity engine (UnityEngine.Video.VideoPlayer): holds whether it is playing; no video is shown.
namespace UnityEngine.Video
{
    public class VideoPlayer : Behaviour
    {
        public bool isPlaying { get; private set; }

        public void Play() => isPlaying = true;
        public void Pause() => isPlaying = false;
    }
}
