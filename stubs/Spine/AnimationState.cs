// Stand-in for the Spine runtime's AnimationState and TrackEntry, written from the calls in
// src/; not Spine's code.
using System;
using System.Collections.Generic;

namespace Spine
{
    /// <summary>
    /// One animation playing, or queued, on a track.
    /// </summary>
    public class TrackEntry
    {
        internal int passesDone;
        internal int nextEvent;

        internal TrackEntry(Animation animation, bool loop, float delay)
        {
            Animation = animation;
            Loop = loop;
            Delay = delay;
        }

        public Animation Animation { get; private set; }
        public bool Loop { get; private set; }

        /// <summary>
        /// Seconds before this entry starts: while queued, from the start of the entry before it
        /// on the track; once current, what is left of its wait (0 when it has started).
        /// </summary>
        public float Delay { get; internal set; }

        /// <summary>Seconds this entry has played.</summary>
        public float TrackTime { get; internal set; }

        public string AnimationName
        {
            get { return Animation.Name; }
        }
    }

    /// <summary>
    /// Plays animations on numbered tracks as time passes and reports their events.
    /// </summary>
    public class AnimationState
    {
        private class Track
        {
            public TrackEntry current;
            public readonly List<TrackEntry> queue = new List<TrackEntry>();
        }

        private readonly Dictionary<int, Track> tracks = new Dictionary<int, Track>();

        /// <summary>Where animations are looked up by name; may be null.</summary>
        public SkeletonData Data { get; set; }

        /// <summary>Raised for each event keyed in a playing animation when its time is reached.</summary>
        public event Action<TrackEntry, Spine.Event> Event;

        /// <summary>
        /// Plays the animation on the track at once, in place of what played there, and drops the
        /// entries queued on that track.
        /// </summary>
        public TrackEntry SetAnimation(int trackIndex, string animationName, bool loop)
        {
            Track track = GetTrack(trackIndex);
            TrackEntry entry = new TrackEntry(FindAnimation(animationName), loop, 0f);
            track.queue.Clear();
            track.current = entry;
            return entry;
        }

        /// <summary>
        /// Queues the animation to start delay seconds after the entry before it on the track
        /// started. A delay of 0 or less counts from the end of that entry instead. On an empty
        /// track it becomes current and starts after delay seconds.
        /// </summary>
        public TrackEntry AddAnimation(int trackIndex, string animationName, bool loop, float delay)
        {
            Track track = GetTrack(trackIndex);
            Animation animation = FindAnimation(animationName);
            if (track.current == null)
            {
                TrackEntry first = new TrackEntry(animation, loop, Math.Max(0f, delay));
                track.current = first;
                return first;
            }
            TrackEntry previous = track.queue.Count > 0 ? track.queue[track.queue.Count - 1] : track.current;
            if (delay <= 0f)
            {
                delay = Math.Max(0f, previous.Animation.Duration + delay);
            }
            TrackEntry entry = new TrackEntry(animation, loop, delay);
            track.queue.Add(entry);
            return entry;
        }

        /// <summary>
        /// The entry playing on the track, or null.
        /// </summary>
        public TrackEntry GetCurrent(int trackIndex)
        {
            Track track;
            return tracks.TryGetValue(trackIndex, out track) ? track.current : null;
        }

        /// <summary>
        /// Moves every track on by delta seconds: queued entries start when their time comes and
        /// events fire when their time is reached.
        /// </summary>
        public void Update(float delta)
        {
            List<int> indices = new List<int>(tracks.Keys);
            indices.Sort();
            foreach (int index in indices)
            {
                Track track;
                if (tracks.TryGetValue(index, out track))
                {
                    UpdateTrack(track, delta);
                }
            }
        }

        private void UpdateTrack(Track track, float delta)
        {
            TrackEntry entry = track.current;
            if (entry == null)
            {
                return;
            }
            if (entry.Delay > 0f)
            {
                entry.Delay -= delta;
                if (entry.Delay > 0f)
                {
                    return;
                }
                delta = -entry.Delay;
                entry.Delay = 0f;
            }
            while (track.queue.Count > 0 && entry.TrackTime + delta >= track.queue[0].Delay)
            {
                TrackEntry next = track.queue[0];
                float step = Math.Max(0f, next.Delay - entry.TrackTime);
                if (!Advance(track, entry, step))
                {
                    return;
                }
                delta -= step;
                track.queue.RemoveAt(0);
                next.Delay = 0f;
                track.current = next;
                entry = next;
            }
            Advance(track, entry, delta);
        }

        /// <summary>
        /// Moves one entry on and fires the events it reaches. Returns false when a listener
        /// replaced the track's entry meanwhile.
        /// </summary>
        private bool Advance(Track track, TrackEntry entry, float step)
        {
            entry.TrackTime += step;
            float duration = entry.Animation.Duration;
            float passTime;
            if (entry.Loop && duration > 0f)
            {
                int pass = (int)Math.Floor(entry.TrackTime / duration);
                while (entry.passesDone < pass)
                {
                    if (!FireUpTo(track, entry, duration))
                    {
                        return false;
                    }
                    entry.passesDone++;
                    entry.nextEvent = 0;
                }
                passTime = entry.TrackTime - pass * duration;
            }
            else
            {
                passTime = Math.Min(entry.TrackTime, duration);
            }
            return FireUpTo(track, entry, passTime);
        }

        private bool FireUpTo(Track track, TrackEntry entry, float passTime)
        {
            List<Spine.Event> events = entry.Animation.Events;
            while (entry.nextEvent < events.Count && events[entry.nextEvent].Time <= passTime)
            {
                Spine.Event e = events[entry.nextEvent];
                entry.nextEvent++;
                if (Event != null)
                {
                    Event(entry, e);
                }
                if (track.current != entry || !tracks.ContainsValue(track))
                {
                    return false;
                }
            }
            return true;
        }

        private Animation FindAnimation(string animationName)
        {
            Animation animation = Data != null ? Data.FindAnimation(animationName) : null;
            return animation ?? new Animation(animationName, 1f);
        }

        private Track GetTrack(int trackIndex)
        {
            Track track;
            if (!tracks.TryGetValue(trackIndex, out track))
            {
                track = new Track();
                tracks[trackIndex] = track;
            }
            return track;
        }
    }
}
