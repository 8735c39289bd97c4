// Stand-in for Unity's AudioSource, AudioClip and AudioListener: there is no speaker, so a playing source only runs
// its clip's clock (time, timeSamples, isPlaying) in real time for the clip's length.
using System;

namespace UnityEngine {
    public sealed class AudioClip : Object {
        public float length { get { return frequency > 0 ? (float)samples / frequency : 0f; } }
        public int samples { get; private set; }
        public int frequency { get; private set; }
        public int channels { get; private set; }

        public static AudioClip Create(string name, int lengthSamples, int channels, int frequency, bool stream) {
            return new AudioClip { name = name, samples = lengthSamples, channels = channels, frequency = frequency };
        }
    }

    public static class AudioListener {
        public static float volume = 1f;
        public static bool pause;
    }

    public sealed class AudioSource : Behaviour {
        public AudioClip clip;
        public float volume = 1f;
        public float pitch = 1f;
        public bool loop;
        public bool playOnAwake = true;
        public float spatialBlend;
        [NonSerialized] float position;
        [NonSerialized] bool playing;

        public bool isPlaying { get { return playing; } }

        public float time {
            get { return position; }
            set { position = clip == null ? 0f : Mathf.Clamp(value, 0f, clip.length); }
        }

        public int timeSamples {
            get { return clip == null ? 0 : (int)(position * clip.frequency); }
            set { time = clip == null || clip.frequency == 0 ? 0f : (float)value / clip.frequency; }
        }

        public void Play() {
            if (clip == null || !isActiveAndEnabled) return;
            if (playing) position = 0f;
            playing = true;
        }

        public void PlayOneShot(AudioClip oneShot) { }

        public void PlayOneShot(AudioClip oneShot, float volumeScale) { }

        public void Stop() {
            playing = false;
            position = 0f;
        }

        public void Pause() { playing = false; }

        internal override void OnEngineEnable() {
            if (playOnAwake && clip != null) Play();
        }

        internal override void OnEngineDisable() { playing = false; }

        internal override void OnEngineFrame(float deltaTime, float unscaledDeltaTime) {
            if (!playing || AudioListener.pause || clip == null) return;
            position += unscaledDeltaTime * pitch;
            if (position < clip.length) return;
            if (loop && clip.length > 0f) {
                position %= clip.length;
            }
            else {
                playing = false;
                position = 0f;
            }
        }
    }
}
