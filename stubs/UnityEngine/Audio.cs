// Stand-in for the Unity engine (UnityEngine): audio (AudioClip, AudioSource keeping its state, AudioListener); nothing is heard.
namespace UnityEngine
{
    public class AudioClip : Object
    {
        public float length;
    }

    public class AudioBehaviour : Behaviour
    {
    }

    public class AudioSource : AudioBehaviour
    {
        [System.NonSerialized]
        bool playing;
        [System.NonSerialized]
        float startedAt;

        public AudioClip clip;
        public float volume = 1;
        public float pitch = 1;
        public bool loop;
        public bool mute;
        public bool playOnAwake = true;

        public bool isPlaying { get { return playing; } }

        void OnEnable()
        {
            if (playOnAwake && clip != null)
                Play();
        }

        void OnDisable() { playing = false; }

        public void Play()
        {
            if (clip == null)
                return;
            playing = true;
            startedAt = Time.unscaledTime;
        }

        public void Stop() { playing = false; }

        public void Pause() { playing = false; }

        /// <summary>
        /// These bodies are empty, so a one-shot clip plays nothing and leaves isPlaying as it was;
        /// Unity plays it alongside the source's own clip.
        /// </summary>
        public void PlayOneShot(AudioClip oneShot) { }

        public void PlayOneShot(AudioClip oneShot, float volumeScale) { }

        // a clip that is not looped ends after its length
        internal override void EngineUpdate()
        {
            if (playing && !loop && clip != null && Time.unscaledTime - startedAt >= clip.length)
                playing = false;
        }
    }

    public class AudioListener : Behaviour
    {
        public static float volume { get; set; } = 1;
        public static bool pause { get; set; }
    }
}
