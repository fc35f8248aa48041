// Stand-in for the Spine runtime's SkeletonData, Animation, Skeleton and event types, written
// from the calls in src/; not Spine's code. There is no skeleton art: a SkeletonData only lists
// animations by name, with their lengths and the times of their events.
using System.Collections.Generic;

namespace Spine
{
    /// <summary>
    /// The animations of one skeleton.
    /// </summary>
    public class SkeletonData
    {
        private readonly List<Animation> animations = new List<Animation>();

        public SkeletonData(params Animation[] animations)
        {
            if (animations != null)
            {
                this.animations.AddRange(animations);
            }
        }

        /// <summary>
        /// The animation with this name, or null.
        /// </summary>
        public Animation FindAnimation(string animationName)
        {
            foreach (Animation animation in animations)
            {
                if (animation.Name == animationName)
                {
                    return animation;
                }
            }
            return null;
        }
    }

    /// <summary>
    /// A named animation: its length in seconds and the events keyed in it, sorted by time.
    /// </summary>
    public class Animation
    {
        private readonly List<Event> events = new List<Event>();

        public Animation(string name, float duration, params (float time, string eventName)[] events)
        {
            Name = name;
            Duration = duration;
            if (events != null)
            {
                foreach (var (time, eventName) in events)
                {
                    this.events.Add(new Event(time, new EventData(eventName)));
                }
            }
            this.events.Sort((x, y) => x.Time.CompareTo(y.Time));
        }

        public string Name { get; private set; }
        public float Duration { get; private set; }

        public List<Event> Events
        {
            get { return events; }
        }
    }

    /// <summary>
    /// The drawn skeleton; only its tint alpha a is used.
    /// </summary>
    public class Skeleton
    {
        public float a = 1f;
    }

    /// <summary>
    /// The name of a kind of event.
    /// </summary>
    public class EventData
    {
        public string name;

        public EventData(string name)
        {
            this.name = name;
        }
    }

    /// <summary>
    /// An event keyed at a time of an animation.
    /// </summary>
    public class Event
    {
        public Event(float time, EventData data)
        {
            Time = time;
            Data = data;
        }

        public float Time { get; private set; }
        public EventData Data { get; private set; }
    }
}
