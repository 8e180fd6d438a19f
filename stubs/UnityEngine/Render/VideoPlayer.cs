// Stand-in for the Unity engine (UnityEngine.Video.VideoPlayer): no video is shown, and none is ever started, so it never plays.
namespace UnityEngine.Video
{
    public class VideoPlayer : Behaviour
    {
        public bool isPlaying => false;

        public void Pause() { }
    }
}
