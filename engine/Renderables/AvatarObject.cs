using System;
using System.Collections.Generic;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.GamerServices;
using Microsoft.Xna.Framework.Graphics;

namespace XnaGame.Renderables
{
    /// <summary>
    /// The player's 3D avatar. Position is her feet and a Scale of 100 makes her 100 units high.
    /// </summary>
    public class AvatarObject : GameObject
    {
        public AvatarRenderer Renderer;
        public AvatarDescription Description;
        private Matrix[] _boneTransforms = new Matrix[AvatarRenderer.BoneCount];

        public AvatarObject(AvatarDescription description)
        {
            Description = description;
            Renderer = new AvatarRenderer(description);
            for (int i = 0; i < _boneTransforms.Length; i++)
                _boneTransforms[i] = Matrix.Identity;
        }

        /// <summary>
        /// Adds the bone and every bone below it in the skeleton to the list.
        /// </summary>
        public static List<int> FindInfluencedBones(List<int> bones, AvatarBone bone, IList<int> parentBones)
        {
            bones.Add((int)bone);
            for (int i = 0; i < parentBones.Count; i++)
            {
                if (parentBones[i] == (int)bone)
                    FindInfluencedBones(bones, (AvatarBone)i, parentBones);
            }
            return bones;
        }

        /// <summary>
        /// Sets the pose of the listed bones from the transforms.
        /// </summary>
        public void TransformAvatar(IList<Matrix> transforms, List<int> bones)
        {
            foreach (int bone in bones)
                _boneTransforms[bone] = transforms[bone];
        }

        public void Draw(GraphicsDevice device, Matrix world, Camera camera)
        {
            Renderer.World = world;
            Renderer.View = camera.View;
            Renderer.Projection = camera.Projection;
            Renderer.Draw(device, _boneTransforms);
        }
    }
}
