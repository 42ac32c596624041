// Stands in for the Spine runtime (Spine, Spine.Unity): skeleton animation state that records the animations set and times them.
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

namespace Spine
{
    public class ExposedList<T>
    {
        public T[] Items = new T[0];
        /// <summary>
        /// Count is always the whole array length here, unlike Spine's ExposedList, where Items can
        /// hold spare capacity past Count.
        /// </summary>
        public int Count { get { return Items.Length; } }
    }

    public class Animation
    {
        public Animation(string name, float duration) { Name = name; Duration = duration; }
        public string Name { get; private set; }
        public float Duration { get; set; }
    }

    public class SkeletonData
    {
        public ExposedList<Animation> Animations { get; } = new ExposedList<Animation>();

        /// <summary>Animations not in the data play as if they lasted one second, since no art is loaded.</summary>
        public Animation FindAnimation(string name)
        {
            foreach (var a in Animations.Items) if (a.Name == name) return a;
            // A name not in the data gives a new one-second animation, unlike Spine, where
            // FindAnimation returns null and SetAnimation throws for an unknown name.
            return new Animation(name, 1f);
        }
    }

    public class AnimationStateData
    {
        public AnimationStateData(SkeletonData skeletonData) { this.skeletonData = skeletonData; }
        public SkeletonData skeletonData { get; private set; }
    }

    public class TrackEntry
    {
        internal float _nextComplete;
        public int TrackIndex { get; internal set; }
        public Animation Animation { get; internal set; }
        public bool Loop { get; set; }
        public float TrackTime { get; set; }
        public override string ToString() { return Animation.Name; }
    }

    public delegate void TrackEntryDelegate(TrackEntry trackEntry);

    /// <summary>Plays the animation set on each track; a track raises Complete at the end of each play.</summary>
    public class AnimationState
    {
        readonly AnimationStateData _data;
        readonly Dictionary<int, TrackEntry> _tracks = new Dictionary<int, TrackEntry>();
        public event TrackEntryDelegate Complete;

        public AnimationState(AnimationStateData data) { _data = data; }
        public AnimationStateData Data { get { return _data; } }

        public TrackEntry SetAnimation(int trackIndex, string animationName, bool loop)
        {
            var a = _data.skeletonData.FindAnimation(animationName);
            var e = new TrackEntry { TrackIndex = trackIndex, Animation = a, Loop = loop, _nextComplete = a.Duration };
            _tracks[trackIndex] = e;
            return e;
        }

        public TrackEntry GetCurrent(int trackIndex) { return _tracks.TryGetValue(trackIndex, out var e) ? e : null; }

        public void Update(float delta)
        {
            foreach (var e in new List<TrackEntry>(_tracks.Values))
            {
                e.TrackTime += delta;
                while (e.TrackTime >= e._nextComplete)
                {
                    e._nextComplete = e.Loop && e.Animation.Duration > 0f ? e._nextComplete + e.Animation.Duration : float.PositiveInfinity;
                    Complete?.Invoke(e);
                    if (GetCurrent(e.TrackIndex) != e) break;
                }
            }
        }
    }
}

namespace Spine.Unity
{
    public class SkeletonDataAsset : ScriptableObject
    {
        readonly Spine.SkeletonData _skeletonData = new Spine.SkeletonData();
        public Spine.AnimationStateData GetAnimationStateData() { return new Spine.AnimationStateData(_skeletonData); }
    }

    /// <summary>A skeleton drawn in the UI; its animation state advances every frame while it is active.</summary>
    public class SkeletonGraphic : MaskableGraphic
    {
        static readonly List<SkeletonGraphic> _live = new List<SkeletonGraphic>();
        public SkeletonDataAsset skeletonDataAsset;
        Spine.AnimationState _state;

        static SkeletonGraphic()
        {
            PlayerLoop.OnFrame += () =>
            {
                _live.RemoveAll(g => g == null);
                foreach (var g in _live.ToArray()) if (g != null && g.isActiveAndEnabled) g._state.Update(Time.deltaTime);
            };
            PlayerLoop.OnReset += () => _live.Clear();
        }

        public SkeletonDataAsset SkeletonDataAsset
        {
            // With no asset set, a blank one is created and kept in the field, unlike Spine, whose
            // getter returns the field as it is, null included.
            get { return skeletonDataAsset != null ? skeletonDataAsset : (skeletonDataAsset = ScriptableObject.CreateInstance<SkeletonDataAsset>()); }
        }

        public Spine.AnimationState AnimationState
        {
            get
            {
                if (_state == null)
                {
                    _state = new Spine.AnimationState(SkeletonDataAsset.GetAnimationStateData());
                    _live.Add(this);
                }
                return _state;
            }
        }
    }
}
