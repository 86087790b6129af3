/*
 * Shows the instructions artwork as a dialog and turns controller buttons into a result code for
 * the caller.
 */
using XnaGame.Renderables;
using XnaGame.Actions;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.GamerServices;
using XnaGame.Utillities;

namespace GoAvatarGo.Dialogs
{
    class InstructionsDialog : Dialog
    {
        protected SpriteObject instructionsBackground;

        public InstructionsDialog(){
            GoAvatarGoGame game = (GoAvatarGoGame)XnaGame.XnaGame.GameContext;
            // The texture is looked up by key in the game's shared dictionary, so it must already
            // be loaded under this name, or the lookup throws.
            instructionsBackground = new SpriteObject(game.Textures["Art/Menu/instructions"]);
            instructionsBackground.Position = new Vector3(0, 0, 0);

            AddChild(instructionsBackground);
        }

        /// <summary>
        /// Returns 1 for A, B, X, Y or Start and -1 for any other button, so any face button or
        /// Start dismisses the screen in the same way.
        /// </summary>
        public int ButtonPushed(Microsoft.Xna.Framework.Input.Buttons b)
        {
            int toRtn = -1;

            switch (b)
            {
                case Microsoft.Xna.Framework.Input.Buttons.A:
                case Microsoft.Xna.Framework.Input.Buttons.B:
                case Microsoft.Xna.Framework.Input.Buttons.X:
                case Microsoft.Xna.Framework.Input.Buttons.Y:
                    toRtn = 1;
                    break;
                // Start gets the same code as the face buttons, so callers cannot tell them apart.
                case Microsoft.Xna.Framework.Input.Buttons.Start:
                    toRtn = 1;
                    break;
            }
            return toRtn;
        }
    }
}
