// Stand-in for spine-unity's SkeletonAnimation and SpineEvent attribute, written from the calls
// in src/; not Spine's code.
using System;
using UnityEngine;

namespace Spine.Unity
{
    /// <summary>
    /// A Spine skeleton on a GameObject. Its animation state runs on scaled time each frame
    /// while the component is enabled and its object active.
    /// </summary>
    public class SkeletonAnimation : MonoBehaviour
    {
        /// <summary>The animations this skeleton can play; set by the scene builder.</summary>
        public Spine.SkeletonData skeletonData;

        private Spine.AnimationState mState;
        private Spine.Skeleton mSkeleton;

        public Spine.AnimationState state
        {
            get
            {
                if (mState == null)
                {
                    mState = new Spine.AnimationState();
                }
                mState.Data = skeletonData;
                return mState;
            }
        }

        public Spine.Skeleton skeleton
        {
            get
            {
                if (mSkeleton == null)
                {
                    mSkeleton = new Spine.Skeleton();
                }
                return mSkeleton;
            }
        }

        private void Update()
        {
            state.Update(Time.deltaTime);
        }
    }

    /// <summary>
    /// Marks a string field as holding the name of a Spine event; it only helps the editor.
    /// </summary>
    [AttributeUsage(AttributeTargets.Field)]
    public class SpineEvent : Attribute
    {
        public SpineEvent(string startsWith, string dataField, bool includeNone, bool fallbackToTextField)
        {
        }
    }
}
