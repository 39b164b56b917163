// Stand-in for Unity's ParticleSystem, AudioSource, AudioClip and AnimationCurve: state only, nothing is shown or heard; written for this game's scripts.
using System.Collections.Generic;

namespace UnityEngine
{
    public class ParticleSystem : Component
    {
        [SerializeField] float m_Duration = 5f;
        [SerializeField] Color m_StartColor = Color.white;
        public bool isPlaying { get; private set; }
        public void Play() => isPlaying = true;
        public void Stop() => isPlaying = false;
        public MainModule main => new MainModule(this);

        public struct MainModule
        {
            readonly ParticleSystem ps;
            internal MainModule(ParticleSystem ps) { this.ps = ps; }
            public float duration { get => ps.m_Duration; set => ps.m_Duration = value; }
            public Color startColor { get => ps.m_StartColor; set => ps.m_StartColor = value; }
        }
    }

    public class AudioClip : Object
    {
        // Host-facing: clip length in seconds.
        public float length;
    }

    public class AudioSource : Behaviour
    {
        public AudioClip clip;
        public bool loop;
        bool playing;
        float playEnd, oneShotEnd;
        // Host-facing: the clip last started by Play or PlayOneShot.
        public AudioClip lastPlayed { get; private set; }

        public bool isPlaying =>
            playing && (loop || clip == null || clip.length <= 0 || Time.time < playEnd) || Time.time < oneShotEnd;
        public void Play() { playing = true; lastPlayed = clip; playEnd = Time.time + (clip != null ? clip.length : 0); }
        public void PlayDelayed(float delay) { Play(); playEnd += delay; }
        public void Stop() { playing = false; oneShotEnd = 0; }
        public void PlayOneShot(AudioClip clip)
        {
            lastPlayed = clip;
            if (clip != null) oneShotEnd = Mathf.Max(oneShotEnd, Time.time + clip.length);
        }
    }

    [System.Serializable]
    public class AnimationCurve
    {
        [SerializeField] List<Vector2> keys = new List<Vector2>();

        // Keys stay sorted by time; a key at a time already used is refused (-1), as in Unity.
        public int AddKey(float time, float value)
        {
            int i = 0;
            while (i < keys.Count && keys[i].x < time) i++;
            if (i < keys.Count && keys[i].x == time) return -1;
            keys.Insert(i, new Vector2(time, value));
            return i;
        }

        // Linear between keys, held flat outside them.
        public float Evaluate(float time)
        {
            if (keys.Count == 0) return 0;
            if (time <= keys[0].x) return keys[0].y;
            for (int i = 1; i < keys.Count; i++)
                if (time <= keys[i].x)
                    return Mathf.Lerp(keys[i - 1].y, keys[i].y, (time - keys[i - 1].x) / (keys[i].x - keys[i - 1].x));
            return keys[keys.Count - 1].y;
        }
    }
}
