// Stand-in for the Unity engine (UnityEngine.Video.VideoPlayer): no video is shown.
namespace UnityEngine.Video
{
    public class VideoPlayer : Behaviour
    {
        public void Pause() { }
    }
}
