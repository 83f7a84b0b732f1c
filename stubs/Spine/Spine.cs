// Stands in for the Spine runtime (spine-csharp) parts that ScaleTimeline and ShearTimeline build on:
// ExposedList, Event, BoneData, Bone, Skeleton, Animation.binarySearch, CurveTimeline, TranslateTimeline.
using System;

namespace Spine
{
    public class ExposedList<T>
    {
        public T[] Items = new T[4];
        public int Count;

        public void Add(T item)
        {
            if (Count == Items.Length)
                Array.Resize(ref Items, Count * 2);
            Items[Count++] = item;
        }
    }

    public class Event
    {
    }

    // A bone's setup pose.
    public class BoneData
    {
        public float x, y, scaleX = 1f, scaleY = 1f, shearX, shearY;
    }

    public class Bone
    {
        public BoneData data;
        public float x, y, scaleX, scaleY, shearX, shearY;

        // A new bone stands in its setup pose.
        public Bone(BoneData data)
        {
            this.data = data;
            x = data.x;
            y = data.y;
            scaleX = data.scaleX;
            scaleY = data.scaleY;
            shearX = data.shearX;
            shearY = data.shearY;
        }
    }

    public class Skeleton
    {
        public ExposedList<Bone> bones = new ExposedList<Bone>();
    }

    public class Animation
    {
        // Index (counted in values) of the first frame whose time is greater than target; frames are
        // step values long, and the caller knows frame 0 is at or before target.
        public static int binarySearch(float[] values, float target, int step)
        {
            int low = 1, high = values.Length / step - 1;
            while (low < high)
            {
                int mid = (low + high) >> 1;
                if (values[mid * step] > target)
                    high = mid;
                else
                    low = mid + 1;
            }
            return low * step;
        }
    }

    public abstract class CurveTimeline
    {
        // Every frame eases linearly: nothing here sets a stepped or bezier curve.
        public float GetCurvePercent(int frameIndex, float percent)
        {
            return percent < 0f ? 0f : percent > 1f ? 1f : percent;
        }
    }

    // Keys a bone's x and y offsets from its setup pose; frames hold time, x, y per frame.
    public class TranslateTimeline : CurveTimeline
    {
        public int boneIndex;
        public float[] frames;

        public TranslateTimeline(int frameCount)
        {
            frames = new float[frameCount * 3];
        }

        public void SetFrame(int frameIndex, float time, float x, float y)
        {
            frameIndex *= 3;
            frames[frameIndex] = time;
            frames[frameIndex + 1] = x;
            frames[frameIndex + 2] = y;
        }

        // Mixes the bone toward the keyed pose at time by alpha (1 sets it).
        public virtual void Apply(Skeleton skeleton, float lastTime, float time, ExposedList<Event> firedEvents, float alpha)
        {
            if (time < frames[0])
                return;
            Bone bone = skeleton.bones.Items[boneIndex];
            float x, y;
            int n = frames.Length;
            if (time >= frames[n - 3])
            {
                x = frames[n - 2];
                y = frames[n - 1];
            }
            else
            {
                int i = Animation.binarySearch(frames, time, 3);
                float frameTime = frames[i];
                float percent = GetCurvePercent(i / 3 - 1, 1 - (time - frameTime) / (frames[i - 3] - frameTime));
                x = frames[i - 2] + (frames[i + 1] - frames[i - 2]) * percent;
                y = frames[i - 1] + (frames[i + 2] - frames[i - 1]) * percent;
            }
            bone.x += (bone.data.x + x - bone.x) * alpha;
            bone.y += (bone.data.y + y - bone.y) * alpha;
        }
    }
}
