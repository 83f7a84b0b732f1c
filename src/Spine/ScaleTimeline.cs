/*
 * Scale keys for one bone, stored in the inherited frames array as triples of time, x and y. Apply
 * either leaves the bone untouched before the first key, holds the last key's values, or
 * interpolates between two neighbouring keys. The keyed values multiply the setup scale, and alpha
 * blends the current scale toward that target.
 */
namespace Spine {
	public class ScaleTimeline : TranslateTimeline {
		public ScaleTimeline (int frameCount)
			: base(frameCount) {
		}

		override public void Apply (Skeleton skeleton, float lastTime, float time, ExposedList<Event> firedEvents, float alpha) {
			float[] frames = this.frames;
			if (time < frames[0]) return; // Time is before first frame.

			Bone bone = skeleton.bones.Items[this.boneIndex];
			if (time >= frames[frames.Length - 3]) { // Time is after last frame.
				bone.scaleX += (bone.data.scaleX * frames[frames.Length - 2] - bone.scaleX) * alpha;
				bone.scaleY += (bone.data.scaleY * frames[frames.Length - 1] - bone.scaleY) * alpha;
				return;
			}

			// Interpolate between the previous frame and the current frame.
			int frameIndex = Animation.binarySearch(frames, time, 3);
			float prevFrameX = frames[frameIndex - 2];
			float prevFrameY = frames[frameIndex - 1];
			float frameTime = frames[frameIndex];
			// The index returned is used as the next key's time slot, with the previous key three
			// entries earlier. With keys [0,1,1, 1,2,2] and time 0.5, frameIndex is 3 and the raw
			// fraction is 0.5. Curve 0 then reshapes it, so a linear curve gives x = 1.5 times the
			// setup scale.
			float percent = GetCurvePercent(frameIndex / 3 - 1, 1 - (time - frameTime) / (frames[frameIndex - 3] - frameTime));

			// alpha 1 sets the target outright; alpha 0.5 moves the scale halfway toward it.
			bone.scaleX += (bone.data.scaleX * (prevFrameX + (frames[frameIndex + 1] - prevFrameX) * percent) - bone.scaleX) * alpha;
			bone.scaleY += (bone.data.scaleY * (prevFrameY + (frames[frameIndex + 2] - prevFrameY) * percent) - bone.scaleY) * alpha;
		}
	}
}
