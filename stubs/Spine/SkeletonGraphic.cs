// Stands in for spine-unity's SkeletonGraphic (a Spine skeleton shown as a UI graphic), its
// AnimationState, and the SpineAnimation inspector attribute. Nothing is drawn.
using System;
using UnityEngine;
using UnityEngine.UI;

namespace Spine
{
    // Plays nothing: the game starts animations and never reads them back.
    public class AnimationState
    {
        public void SetAnimation(int trackIndex, string animationName, bool loop)
        {
        }
    }
}

namespace Spine.Unity
{
    public class SkeletonGraphic : MaskableGraphic
    {
        [NonSerialized] AnimationState state;

        public AnimationState AnimationState => state ?? (state = new AnimationState());
    }

    [AttributeUsage(AttributeTargets.Field)]
    public class SpineAnimation : Attribute
    {
    }
}
