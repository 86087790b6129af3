// Stand-in for the outside custom avatar animation library (keyframed avatar animations
// loaded through the content pipeline), which cannot be had. Reads its own XNB layout
// (see CustomAvatarAnimationDataReader) and plays the keyframes over the animation's length.
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Content;
using Microsoft.Xna.Framework.GamerServices;

namespace CustomAnimations
{
    /// <summary>One bone's transform from a point in time on.</summary>
    public class Keyframe
    {
        /// <summary>The bone index (see AvatarBone).</summary>
        public int Bone;

        /// <summary>When the keyframe takes effect.</summary>
        public TimeSpan Time;

        /// <summary>The bone's transform.</summary>
        public Matrix Transform;
    }

    /// <summary>A named keyframed animation.</summary>
    public class CustomAvatarAnimationData
    {
        /// <summary>The animation's name.</summary>
        public string Name;

        /// <summary>The animation's length.</summary>
        public TimeSpan Length;

        /// <summary>The keyframes.</summary>
        public List<Keyframe> Keyframes;
    }

    /// <summary>
    /// Reads CustomAvatarAnimationData from an XNB: name (string), length ticks (Int64),
    /// keyframe count (Int32), then per keyframe bone (Int32), time ticks (Int64), transform (Matrix).
    /// </summary>
    public class CustomAvatarAnimationDataReader : ContentTypeReader<CustomAvatarAnimationData>
    {
        /// <summary>Reads one animation.</summary>
        protected override CustomAvatarAnimationData Read(ContentReader input, CustomAvatarAnimationData existingInstance)
        {
            CustomAvatarAnimationData data = existingInstance ?? new CustomAvatarAnimationData();
            data.Name = input.ReadString();
            data.Length = TimeSpan.FromTicks(input.ReadInt64());

            int count = input.ReadInt32();
            data.Keyframes = new List<Keyframe>(count);
            for (int i = 0; i < count; i++)
            {
                Keyframe keyframe = new Keyframe();
                keyframe.Bone = input.ReadInt32();
                keyframe.Time = TimeSpan.FromTicks(input.ReadInt64());
                keyframe.Transform = input.ReadMatrix();
                data.Keyframes.Add(keyframe);
            }
            return data;
        }
    }

    /// <summary>Plays a CustomAvatarAnimationData's keyframes over its length.</summary>
    public class CustomAvatarAnimation
    {
        private readonly Keyframe[] keyframes;
        private readonly TimeSpan length;
        private readonly Matrix[] transforms;
        private readonly ReadOnlyCollection<Matrix> boneTransforms;
        private int nextKeyframe;

        /// <summary>Creates a player for the animation data.</summary>
        public CustomAvatarAnimation(CustomAvatarAnimationData data)
        {
            length = data.Length;
            keyframes = data.Keyframes.OrderBy(k => k.Time).ToArray();

            transforms = new Matrix[AvatarRenderer.BoneCount];
            boneTransforms = new ReadOnlyCollection<Matrix>(transforms);
            ResetPose();
        }

        /// <summary>The current time in the animation.</summary>
        public TimeSpan CurrentPosition { get; private set; }

        /// <summary>The bone transforms of the current pose.</summary>
        public ReadOnlyCollection<Matrix> BoneTransforms
        {
            get { return boneTransforms; }
        }

        /// <summary>Advances the animation, wrapping when looping and clamping otherwise, and applies the keyframes reached.</summary>
        public void Update(TimeSpan elapsed, bool loop)
        {
            long ticks = CurrentPosition.Ticks + elapsed.Ticks;
            if (ticks >= length.Ticks)
            {
                if (loop && length.Ticks > 0)
                {
                    ticks %= length.Ticks;
                    ResetPose();
                }
                else
                {
                    ticks = length.Ticks;
                }
            }
            CurrentPosition = TimeSpan.FromTicks(ticks);

            while (nextKeyframe < keyframes.Length && keyframes[nextKeyframe].Time <= CurrentPosition)
            {
                transforms[keyframes[nextKeyframe].Bone] = keyframes[nextKeyframe].Transform;
                nextKeyframe++;
            }
        }

        private void ResetPose()
        {
            for (int i = 0; i < transforms.Length; i++)
                transforms[i] = Matrix.Identity;
            nextKeyframe = 0;
        }
    }
}
