using System;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.Audio;

namespace WelbeVel.Audio
{
    /// <summary>
    /// Plays short sounds that are not tied to an object, each through the mixer group of its
    /// sound type.
    /// </summary>
    public class AudioManager : Singleton<AudioManager>
    {
        [Serializable]
        public class MixerGroup
        {
            public SoundType Type;
            public AudioMixerGroup Group;
        }

        public List<MixerGroup> MixerGroups = new List<MixerGroup>();

        private Dictionary<SoundType, AudioSource> _sources = new Dictionary<SoundType, AudioSource>();

        public void PlayOneShot(AudioClip clip, float volume, SoundType type, float pitch = 1f)
        {
            if (clip == null)
                return;

            AudioSource source = GetSource(type);
            source.pitch = pitch;
            source.PlayOneShot(clip, volume);
        }

        /// <summary>
        /// The mixer group set for the type, or null.
        /// </summary>
        public AudioMixerGroup GetAudioMixerGroup(SoundType type)
        {
            MixerGroup group = MixerGroups.Find(x => x.Type == type);
            return group != null ? group.Group : null;
        }

        /// <summary>
        /// One source per sound type, made on first use.
        /// </summary>
        private AudioSource GetSource(SoundType type)
        {
            AudioSource source;
            if (!_sources.TryGetValue(type, out source) || source == null)
            {
                source = gameObject.AddComponent<AudioSource>();
                source.playOnAwake = false;
                source.outputAudioMixerGroup = GetAudioMixerGroup(type);
                _sources[type] = source;
            }

            return source;
        }
    }
}
