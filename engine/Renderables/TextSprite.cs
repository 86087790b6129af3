using System;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;

namespace XnaGame.Renderables
{
    /// <summary>
    /// HUD text: Position is in screen pixels of the 1920x1080 frame, y downward. The game ticks
    /// its own text sprites.
    /// </summary>
    public class TextSprite : GameObject
    {
        public SpriteFont Font;
        public string Text = "";

        public TextSprite(SpriteFont font)
        {
            Font = font;
        }

        /// <summary>
        /// The measured width of Text at the current scale.
        /// </summary>
        public int Width
        {
            get { return (int)(Font.MeasureString(Text ?? "").X * Scale.X); }
        }
    }
}
