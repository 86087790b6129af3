/*
 * A static high-score screen: one background image, and a button handler that reports whether the
 * dialog should close.
 */
using System;
using System.Collections.Generic;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Input;
using XnaGame.Renderables;

namespace GoAvatarGo.Dialogs
{
    class HighScoresDialog : Dialog
    {
        protected SpriteObject scoresBack;

        public HighScoresDialog()
        {
            GoAvatarGoGame game = (GoAvatarGoGame)XnaGame.XnaGame.GameContext;
            Dictionary<String, Texture2D> textureAssets = game.Textures;

            scoresBack = new SpriteObject(textureAssets["Art/Menu/highscores"]);
            scoresBack.Position = new Vector3(0, 0, 0);
            this.AddChild(scoresBack);
        }

        /// <summary>
        /// Returns 1 for A, B, X, Y or Start, meaning any of these dismisses the screen. Every
        /// other button returns -1.
        /// </summary>
        public int ButtonPushed(Buttons b)
        {
            int choice = -1;

            switch (b)
            {
                case Buttons.A:
                case Buttons.B:
                case Buttons.X:
                case Buttons.Y:
                case Buttons.Start:
                    choice = 1;
                    break;
            }
            return choice;
        }
    }
}
