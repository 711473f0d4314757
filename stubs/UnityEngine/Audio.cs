// Stand-in for UnityEngine's audio (AudioClip, AudioSource, AudioListener, AudioRolloffMode,
// UnityEngine.Audio.AudioMixerGroup): playback is bookkeeping on the game clock; no sound is made.
using System;
using System.Collections.Generic;
using UnityEngine.Audio;

namespace UnityEngine.Audio
{
    public class AudioMixerGroup : Object { }
}

namespace UnityEngine
{
    public enum AudioRolloffMode { Logarithmic, Linear, Custom }

    public sealed class AudioClip : Object
    {
        [SerializeField] int clipSamples;
        [SerializeField] int clipFrequency;

        AudioClip() { }

        /// <summary>Seconds: samples per channel divided by the frequency.</summary>
        public float length { get { return clipFrequency > 0 ? (float)clipSamples / clipFrequency : 0f; } }

        public static AudioClip Create(string name, int lengthSamples, int channels, int frequency, bool stream)
        {
            if (lengthSamples <= 0) throw new ArgumentException("Length of created clip must be larger than 0");
            if (channels <= 0) throw new ArgumentException("Number of channels in created clip must be greater than 0");
            if (frequency <= 0) throw new ArgumentException("Frequency in created clip must be greater than 0");
            // Channels and stream are only checked or ignored, and no sample data is kept. This
            // clip therefore has no channel count and nothing to read, unlike Unity's clip, which
            // keeps its channel count and holds samples set through SetData.
            return new AudioClip { name = name, clipSamples = lengthSamples, clipFrequency = frequency };
        }
    }

    public sealed class AudioListener : Behaviour
    {
        static bool paused;

        static AudioListener() { EngineLoop.OnReset(() => { paused = false; volume = 1f; }); }

        /// <summary>Pauses every audio source's playback while true.</summary>
        public static bool pause
        {
            get { return paused; }
            set
            {
                if (paused == value) return;
                foreach (AudioSource source in Object.FindAll(typeof(AudioSource), true)) source.Sync();
                paused = value;
            }
        }

        public static float volume { get; set; } = 1f;
    }

    public sealed class AudioSource : Behaviour
    {
        /// <summary>Stand-in record (not Unity API): one entry per Play or PlayOneShot call that started a sound.</summary>
        public struct PlayRecord
        {
            public AudioSource source;
            public AudioClip clip;
            public float volume;
            public bool oneShot;
            /// <summary>Time.unscaledTime when it started.</summary>
            public float time;
        }

        static readonly List<PlayRecord> played = new List<PlayRecord>();

        /// <summary>Stand-in record (not Unity API): every sound started on any source since the last EngineLoop.Reset, in order.</summary>
        public static IReadOnlyList<PlayRecord> playLog { get { return played; } }

        static AudioSource() { EngineLoop.OnReset(() => played.Clear()); }

        [SerializeField] AudioClip sourceClip;
        [SerializeField] bool sourceLoop;
        [SerializeField] float sourceVolume = 1f;
        [SerializeField] float sourcePitch = 1f;
        [SerializeField] bool sourcePlayOnAwake = true;
        /// <summary>
        /// Spatial blend, doppler level, rolloff mode, max distance and the mixer output are only
        /// stored here and change nothing, whereas Unity uses them to attenuate, pan and route the
        /// sound.
        /// </summary>
        [SerializeField] float sourceSpatialBlend;
        [SerializeField] float sourceDopplerLevel = 1f;
        [SerializeField] AudioRolloffMode sourceRolloffMode = AudioRolloffMode.Logarithmic;
        [SerializeField] float sourceMaxDistance = 500f;
        [SerializeField] AudioMixerGroup sourceOutput;

        bool playing;
        bool paused;
        float position;
        float lastSync;

        public AudioClip clip { get { return sourceClip; } set { Sync(); sourceClip = value; } }
        public bool loop { get { return sourceLoop; } set { Sync(); sourceLoop = value; } }
        public float volume { get { return sourceVolume; } set { sourceVolume = Mathf.Clamp01(value); } }
        public float pitch { get { return sourcePitch; } set { Sync(); sourcePitch = value; } }
        public bool playOnAwake { get { return sourcePlayOnAwake; } set { sourcePlayOnAwake = value; } }
        public float spatialBlend { get { return sourceSpatialBlend; } set { sourceSpatialBlend = Mathf.Clamp01(value); } }
        public float dopplerLevel { get { return sourceDopplerLevel; } set { sourceDopplerLevel = value; } }
        public AudioRolloffMode rolloffMode { get { return sourceRolloffMode; } set { sourceRolloffMode = value; } }
        public float maxDistance { get { return sourceMaxDistance; } set { sourceMaxDistance = value; } }
        public AudioMixerGroup outputAudioMixerGroup { get { return sourceOutput; } set { sourceOutput = value; } }

        /// <summary>True from Play until the clip's length has passed (scaled by pitch) on the unscaled game clock, or for ever when looping.</summary>
        public bool isPlaying { get { Sync(); return playing && !paused; } }

        /// <summary>Playback position in seconds.</summary>
        public float time
        {
            get { Sync(); return position; }
            set { Sync(); position = Mathf.Clamp(value, 0f, sourceClip != null ? sourceClip.length : 0f); }
        }

        public void Play()
        {
            if (!CanPlay() || sourceClip == null) return;
            playing = true;
            paused = false;
            position = 0f;
            lastSync = Time.unscaledTime;
            Record(sourceClip, 1f, false);
        }

        public void Stop()
        {
            playing = false;
            paused = false;
            position = 0f;
        }

        public void Pause()
        {
            Sync();
            if (playing) paused = true;
        }

        public void PlayOneShot(AudioClip clip) { PlayOneShot(clip, 1f); }
        public void PlayOneShot(AudioClip clip, float volumeScale)
        {
            if (clip == null) { Debug.LogWarning("PlayOneShot was called with a null AudioClip."); return; }
            if (!CanPlay()) return;
            Record(clip, volumeScale, true);
        }

        bool CanPlay()
        {
            if (isActiveAndEnabled) return true;
            Debug.LogWarning("Can not play a disabled audio source");
            return false;
        }

        void Record(AudioClip c, float volumeScale, bool oneShot)
        {
            if (c == null) return;
            played.Add(new PlayRecord { source = this, clip = c, volume = sourceVolume * volumeScale, oneShot = oneShot, time = Time.unscaledTime });
        }

        // Moves the playback position on by the unscaled game time passed since the last look.
        internal void Sync()
        {
            float now = Time.unscaledTime;
            float dt = Mathf.Max(0f, now - lastSync);
            lastSync = now;
            if (!playing || paused || AudioListener.pause) return;
            if (sourceClip == null) { Stop(); return; }
            // A negative pitch moves the position forward at its absolute rate here, whereas Unity
            // plays the clip backwards.
            position += dt * Mathf.Abs(sourcePitch);
            float length = sourceClip.length;
            if (position < length) return;
            if (sourceLoop && length > 0f) position %= length;
            else Stop();
        }

        internal override void OnEnabled()
        {
            if (sourcePlayOnAwake && sourceClip != null) Play();
        }

        internal override void OnDisabled() { Stop(); }
    }
}
