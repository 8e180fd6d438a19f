// Stand-in for the MasterAudio audio package (DarkTonic.MasterAudio.MasterAudio): holds the playlist volume.
namespace DarkTonic.MasterAudio
{
    public static class MasterAudio
    {
        public static float PlaylistMasterVolume { get; set; } = 1f;
    }
}
