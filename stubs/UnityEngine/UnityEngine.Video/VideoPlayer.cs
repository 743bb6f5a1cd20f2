// Stand-in for the engine's VideoPlayer: plays nothing. It keeps what the game sets, reports the
// state the game asked for (prepared, playing, paused), and has no frames to show, so a clip that
// does not loop is over as soon as it starts and code waiting on the movie goes on.
namespace UnityEngine.Video
{
    public enum VideoRenderMode
    {
        RenderTexture = 2,
        APIOnly = 4
    }

    public enum VideoAudioOutputMode
    {
        None = 0
    }

    public enum VideoTimeReference
    {
        Freerun = 0,
        ExternalTime = 2
    }

    public enum VideoSource
    {
        Url = 1
    }

    public sealed class VideoPlayer : Behaviour
    {
        public delegate void ErrorEventHandler(VideoPlayer source, string message);

        public event ErrorEventHandler errorReceived;

        public bool playOnAwake { get; set; } = true;
        public VideoAudioOutputMode audioOutputMode { get; set; }
        public VideoRenderMode renderMode { get; set; }
        public RenderTexture targetTexture { get; set; }
        public VideoTimeReference timeReference { get; set; }
        public VideoSource source { get; set; }
        public string url { get; set; }
        public bool isLooping { get; set; }
        public bool skipOnDrop { get; set; }
        public double externalReferenceTime { get; set; }

        public bool canSetSkipOnDrop => true;

        public bool isPrepared { get; private set; }

        public bool isPlaying { get; private set; }

        // The index of the frame shown: -1 before playback. The clip has no frames here, so
        // playback stands at its end.
        public long frame { get; private set; } = -1;

        public ulong frameCount => 0;

        public Texture texture => renderMode == VideoRenderMode.RenderTexture ? targetTexture : null;

        public void Prepare()
        {
            isPrepared = true;
        }

        public void Play()
        {
            isPrepared = true;
            isPlaying = true;
            if (frame < 0)
                frame = 0;
        }

        public void Pause()
        {
            isPlaying = false;
        }

        public void Stop()
        {
            isPlaying = false;
            isPrepared = false;
            frame = -1;
        }
    }
}
