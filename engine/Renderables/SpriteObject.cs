using System;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;

namespace XnaGame.Renderables
{
    /// <summary>
    /// A textured quad: Position is its top-left corner and it covers X to X + Width and
    /// Y - Height to Y (Y grows upward in the scene).
    /// </summary>
    public class SpriteObject : GameObject
    {
        public Texture2D Texture;

        public SpriteObject(Texture2D texture)
        {
            Texture = texture;
        }

        /// <summary>
        /// Texture pixels; callers multiply by Scale themselves.
        /// </summary>
        public int Width { get { return Texture.Width; } }
        public int Height { get { return Texture.Height; } }

        protected override BoundingBox GetBoundingBox()
        {
            BoundingBox own = new BoundingBox(new Vector3(0, -Height, 0), new Vector3(Width, 0, 0));
            BoundingBox children = ChildrenBoundingBox;
            return children.Min == children.Max ? own : BoundingBox.CreateMerged(own, children);
        }
    }
}
