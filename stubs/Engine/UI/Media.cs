// Stand-in for Unity's animation, audio and particle components: calls kept as state, nothing played.
using System.Collections.Generic;

namespace UnityEngine
{
    public class AnimationClip : Object
    {
        internal AnimationClip() { }
    }

    public struct AnimatorClipInfo
    {
        public AnimationClip clip { get; internal set; }
    }

    public class Animator : Behaviour
    {
        readonly Dictionary<string, bool> _bools = new Dictionary<string, bool>();
        string _state;
        AnimationClip _clip;
        /// <summary>A trigger stays set until read by a transition; nothing reads it here.</summary>
        public void SetTrigger(string name) { _bools[name] = true; }
        public void SetBool(string name, bool value) { _bools[name] = value; }
        public bool GetBool(string name) { return _bools.TryGetValue(name, out var b) && b; }
        public void Play(string stateName) { _state = stateName; _clip = null; }
        /// <summary>The clip of the state last played, named after it (unnamed before any Play).</summary>
        public AnimatorClipInfo[] GetCurrentAnimatorClipInfo(int layerIndex)
        {
            if (_clip == null) _clip = new AnimationClip { name = _state ?? "" };
            return new[] { new AnimatorClipInfo { clip = _clip } };
        }
    }

    public sealed class Animation : Behaviour
    {
        /// <summary>The clip last played; it plays until stopped.</summary>
        public string clipPlaying { get; private set; }
        public bool isPlaying { get { return clipPlaying != null; } }
        public bool Play(string animation) { clipPlaying = animation; return true; }
        public void Stop() { clipPlaying = null; }
    }

    public sealed class AudioClip : Object
    {
        internal AudioClip() { }
    }

    public sealed class AudioSource : Behaviour
    {
        public AudioClip clip { get; set; }
        public float volume { get; set; } = 1f;
        public bool loop { get; set; }
        public bool mute { get; set; }
        /// <summary>Playing from Play (with a clip) until Stop.</summary>
        public bool isPlaying { get; private set; }
        /// <summary>The clip last given to PlayOneShot.</summary>
        public AudioClip lastOneShot { get; private set; }
        public void Play() { isPlaying = clip != null; }
        public void Stop() { isPlaying = false; }
        public void PlayOneShot(AudioClip clip) { lastOneShot = clip; }
    }

    public sealed class ParticleSystem : Component
    {
        public bool isPlaying { get; private set; }
        public void Play() { isPlaying = true; }
        public void Stop() { isPlaying = false; }
    }
}
